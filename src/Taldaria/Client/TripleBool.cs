/*
 * Two-state flag enum whose values are the integers 0 and 1.
 */
namespace Taldaria.Client
{
    public enum TripleBool
    {
        TR_BOOL_FALSE = 0,
        TR_BOOL_TRUE = 1
    }
}
