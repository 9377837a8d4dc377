/*
 * Supplies the platform-specific SQLite.Net platform object.
 */
namespace ZalleTo
{
    public interface IDataLocalHelper
    {
        SQLite.Net.Interop.ISQLitePlatform GetPlatform();
    }
}
