/*
 * Binary starts at 1, so a zero value matches no named member.
 */
namespace DoNotSpy11.Model
{
    public enum RegistryValueType
    {
        Binary = 1,
        DWord,
        ExpandString,
        MultiString,
        QWord,
        String,
        None
    }
}
