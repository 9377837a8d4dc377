/*
 * Xamarin.Forms application class whose constructor sets no page and no state.
 */
using Xamarin.Forms;

namespace ZalleTo
{
    public class App : Application
    {
        public App()
        {
        }
    }
}
