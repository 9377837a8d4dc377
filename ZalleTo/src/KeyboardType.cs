/*
 * Two keyboard kinds, QWERTY and MATH, with default values 0 and 1.
 */
namespace ZalleTo
{
    public enum KeyboardType
    {
        QWERTY, MATH
    }

}
