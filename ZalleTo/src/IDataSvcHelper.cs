/*
 * Reports network connectivity in general and over WiFi in particular.
 */
namespace ZalleTo
{
    public interface IDataSvcHelper
    {
        bool IsConnected();
        bool IsWiFiConnected();
    }
}
