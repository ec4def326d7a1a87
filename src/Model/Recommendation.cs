/*
 * Recommended is zero, so it is the default value, and None comes last.
 */
namespace DoNotSpy11.Model
{
    public enum Recommendation
    {
        Recommended = 0,
        Caution,
        NotRecommended,
        None
    }
}
