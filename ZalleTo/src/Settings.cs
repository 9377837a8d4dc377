using Xamarin.Forms;

namespace ZalleTo
{
    /// <summary>
    /// Settings are used abstract configuration-specific functions that
    /// can then be implemented differently for each platform
    /// </summary>       
    class Settings
    {
        /// <summary>
        /// Gets essential string resources such as project directory paths
        /// </summary>
        /// <param name="key">Resource key</param>
        /// <returns>String Resource</returns>
        public static string GetStringResourceValue (string key)
        {
            // GlobalInstance returns one shared platform object, so all calls see the same
            // settings.
            var settings = DependencyService.Get <ISettings> (DependencyFetchTarget.GlobalInstance);

            // If no platform registered an ISettings, settings is null and this call throws.
            return settings.GetStringResourceValue (key);
        }

        /// <summary>
        /// Gets essential boolean resources such as project toggles
        /// </summary>
        /// <param name="key">Resource key</param>
        /// <returns>Boolean Resource</returns>
        public static bool GetBooleanResourceValue (string key)
        {
            var settings = DependencyService.Get <ISettings> (DependencyFetchTarget.GlobalInstance);

            // Each method looks up the service again instead of caching it, so registration must
            // happen before the first call.
            return settings.GetBooleanResourceValue (key);
        }

        /// <summary>
        /// Gets database path for local database storage
        /// </summary>
        /// <returns>
        /// Local data storage path
        /// </returns>
        public static string GetDBPath ()
        {
            var settings = DependencyService.Get <ISettings> (DependencyFetchTarget.GlobalInstance);

            // The path comes from the platform code, so it differs from one device system to
            // another.
            return settings.GetDBPath ();
        }

        /// <summary>
        /// Gets original database path for local database storage
        /// </summary>
        /// <returns>
        /// Original local data storage path
        /// </returns>
        public static string GetOriginalDBPath ()
        {
            var settings = DependencyService.Get <ISettings> (DependencyFetchTarget.GlobalInstance);

            // Kept separate from GetDBPath so both the original database location and the working
            // one can be reached.
            return settings.GetOriginalDBPath ();
        }

        /// <summary>
        /// Gets OCR Directory path for data storage
        /// </summary>
        /// <returns>OCR Local data storage directory path</returns>
        public static string GetOCRDirectory ()
        {
            var settings = DependencyService.Get <ISettings> (DependencyFetchTarget.GlobalInstance);

            // The OCR directory is resolved by the platform, with no check here that it exists.
            return settings.GetOCRDirectory ();
        }
    }
}
