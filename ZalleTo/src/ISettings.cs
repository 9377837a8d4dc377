/*
 * Declares lookups of string and boolean resources, plus database and OCR paths.
 */
namespace ZalleTo
{
    public interface ISettings
    {
        string GetStringResourceValue(string key);
        bool GetBooleanResourceValue(string key);
        string GetDBPath();
        string GetOriginalDBPath();
        string GetOCRDirectory();
    }
}
