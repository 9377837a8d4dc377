/*
 * Option values that the bitmap and graphics wrappers accept as parameters or, for smoothing, keep
 * in a field.
 */
namespace Syvilin
{
    public enum MWImageFormat
    {
        Gif,
    }
    public enum MWPixelFormat
    {
        Format24bppRgb,
        Format16bppRgb555,
        Format32bppArgb,
    }
    public enum MWStringFormat
    {
        GenericTypographic,
    }
    public enum MWSmoothingMode
    {
        AntiAlias,
        None,
    }
}
