/*
 * Connection heading values; Minus, Sharp and Plus map to -1, 0 and 1.
 */
namespace FluffyUnderware.Curvy
{
    public enum ConnectionHeadingEnum
    {
        Minus = -1,
        Sharp = 0,
        Plus = 1,
        Auto = 2
    };
};
