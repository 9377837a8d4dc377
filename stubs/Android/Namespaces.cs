// Stand-in for Mono.Android namespaces that Syvilin's files import but take nothing from: each
// needs one type to exist.
namespace Android.Widget { internal static class Imported { } }
namespace Android.Views.Animations { internal static class Imported { } }
namespace Android.Views.InputMethods { internal static class Imported { } }
namespace Android.Runtime { internal static class Imported { } }
namespace Android.Test { internal static class Imported { } }
namespace Android.Text { internal static class Imported { } }
namespace Android.Media { internal static class Imported { } }
namespace Android.Hardware { internal static class Imported { } }
namespace Android.Preferences { internal static class Imported { } }
namespace Java.Net { internal static class Imported { } }
namespace Java.IO { internal static class Imported { } }

namespace Android.Views
{
    /// <summary>The base of the views an activity shows (here only the web view).</summary>
    public class View
    {
    }
}
