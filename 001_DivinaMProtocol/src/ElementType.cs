/*
 * Element kinds as single-bit values, so several can combine with bitwise OR.
 */
namespace DivinaMProtocol
{
    public enum ElementType : int
    {
        None = 0,
        Fire = 1,
        Water = 2,
        Wind = 4,
        Earth = 8,
        Holy = 16,
        Dark = 32,
        MAX_ELEMENT_TYPE = 6,
    }
}
