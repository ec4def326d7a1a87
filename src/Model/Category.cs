/*
 * Lists the categories, with None as zero and the others numbered from 1 in declaration order.
 */
namespace DoNotSpy11.Model
{
    public enum Category
    {
        None = 0,
        Advertising,
        Apps,
        Defender,
        Edge,
        GameDvr,
        Privacy,
        Search,
        Start,
        Updates,
        Office,
        EdgeChromium,
        WindowsAI,
    }
}
