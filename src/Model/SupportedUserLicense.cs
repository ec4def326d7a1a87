/*
 * Any is zero and the default, Pro is 1 and Free is 2.
 */
using System.Diagnostics.Eventing.Reader;

namespace DoNotSpy11.Model;

public enum SupportedUserLicense
{
  Any = 0,
  Pro,
  Free,
}
