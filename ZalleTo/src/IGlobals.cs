using System;

namespace ZalleTo
{
    /// <summary>
    /// Declares platform services: version, culture and device queries, script injection into a
    /// chosen web view, logging, keychain user lookups, solving start and end hooks, localized
    /// strings and the bytes of an OCR image.
    /// </summary>
    public interface IGlobals
    {
        string GetVersion();
        string GetCulture();
        string GetDeviceName();
        void InjectJS(string js, WebViewType type);
        void LogMessage(string tag, string msg);
        void LogException(string tag, Exception ex);
        void AddUserToKeychain(string username);
        bool FindUserOnKeychain(string username);
        void SolvingStart();
        void SolvingDone();
        string GetLocalizedString(string key);
        byte[] GetOCRImage();
    }
}
