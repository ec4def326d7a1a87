/*
 * Hive values are distinct powers of two, and None shares Coexisting's value of 4.
 */
namespace DoNotSpy11.Model;

public enum OverridingRegistryHive
{
    HKCU = 1,
    HKLM = 2,
    Coexisting = 4,
    None = Coexisting
}
