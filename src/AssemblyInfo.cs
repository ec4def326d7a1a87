using System.Reflection;

namespace DoNotSpy11
{
    /// <summary>
    /// Information about the running program, written into the settings file.
    /// </summary>
    public class AssemblyInfo
    {
        public string AssemblyVersion => Assembly.GetExecutingAssembly().GetName().Version.ToString();
    }
}
