/*
 * Holds three keyboard layouts, Qwerty, Small and Large. Create fills them from one JSON object,
 * and Newtonsoft matches each property by name.
 */
using Newtonsoft.Json;
using Solver;
using Xamarin.Forms;

namespace ZalleTo
{
    public class KeyboardMaster
    {

        public Keyboard Qwerty { get; set; }
        public Keyboard Small { get; set; }
        public Keyboard Large { get; set; }

        public static KeyboardMaster Create(string kJson = "")
        {
            //Parse keyboard JSON into Keyboard factory
            return JsonConvert.DeserializeObject<KeyboardMaster>(kJson);
        }

    }
}
