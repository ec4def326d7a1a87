/*
 * Any is zero and the default, and each product follows in order from 1.
 */
namespace DoNotSpy11.Model
{
    public enum SupportedProduct
    {
        Any = 0,
        Office13,
        Office16,
        Office19,
        EdgeLegacy,
        EdgeChromium
    }
}
