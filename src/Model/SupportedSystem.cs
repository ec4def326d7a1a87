/*
 * Any is zero, and WindowsXP to Windows10 are 1 to 6, the same Os codes Sys sets for those
 * systems.
 */
using System.Diagnostics.Eventing.Reader;

namespace DoNotSpy11.Model
{
    public enum SupportedSystem
    {
        Any = 0,
        WindowsXP,
        WindowsVista,
        Windows7,
        Windows8,
        Windows81,
        Windows10
    }
}
