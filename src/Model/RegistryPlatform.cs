/*
 * Any is zero, so it is the default, and X64 and X86 follow as 1 and 2.
 */
namespace DoNotSpy11.Model;


public enum RegistryPlatform
{
  Any = 0,
  X64,
  X86
}
