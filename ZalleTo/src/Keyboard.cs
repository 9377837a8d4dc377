using System;
using System.Collections.Generic;

namespace ZalleTo
{
    /// <summary>
    ///     Keyboard data model
    /// </summary>
    public class Keyboard
    {
        /// <summary>
        ///     Constructor
        /// </summary>
        public Keyboard ()
        {}

        /// <summary>
        ///     A list of keyboard rows
        /// </summary>
        public List <List <Key>> Rows
        {
            // Each inner list is one row of keys, so rows can differ in length; nothing here
            // checks a row against MaxCols.
            get; set;
        }

        /// <summary>
        ///     Keyboard type ex: Alphabet
        /// </summary>
        public KeyboardType Type
        {
            // Tells layouts apart, as in the alphabet keyboard.
            get; set;
        }

        /// <summary>
        ///     The maximum number of columns
        /// </summary>
        public int MaxCols
        {
            // The widest row's column count is stored separately from Rows and is not recomputed
            // when Rows changes.
            get; set;
        }
    }

    /// <summary>
    ///     Keyboard Key data model
    /// </summary>
    public class Key
    {
        /// <summary>
        ///     First key state, primary if Shift false, shift state if Shift true
        /// </summary>
        public KeyState Primary
        {
            // Holds the state used when Shift is off; it may carry its own nested Shift state.
            get; set;
        }

        /// <summary>
        ///     Second key state, primary if Shift false, shift state if Shift true
        /// </summary>
        public KeyState Secondary
        {
            // Second state of the key, kept apart from Primary so a key can offer two outputs.
            get; set;
        }

        /// <summary>
        ///     Style sets the K-style for the given key
        /// </summary>
        public string Style
        {
            // Kept as a plain string, so style names are not checked against any known set here.
            get; set;
        }

        /// <summary>
        ///     Style to use when joined directly adjacent to additional keys
        /// </summary>
        public string Span
        {
            // Style applied in place of Style when this key sits right next to other keys.
            get; set;
        }

        /// <summary>
        ///     Suppresspopup option tells the js to specifically ignore the presence
        ///     of a popup-swirl for this key, if one exists
        /// </summary>
        public bool Suppresspopup
        {
            // Defaults to false, so a popup-swirl is honored unless this is set.
            get; set;
        }

        /// <summary>
        ///     Constructor
        /// </summary>
        public Key ()
        {}

        /// <summary>
        ///     Onclick event handler
        /// </summary>
        public void OnClick ()
        {}
    }

    /// <summary>
    ///     Description for KeyState.
    /// </summary>
    public class KeyState
    {
        #region Properties

        /// <summary>
        ///     Id, the id attribute of the ws-keyscope tag that triggers that state
        /// </summary>
        public string Id
        {
            // Any of Id, Character, Uni or Keycode can trigger the state, and all may be null.
            get; set;
        }

        /// <summary>
        ///     Character represents the letter of the character to trigger that state
        /// </summary>
        public string Character
        {
            get; set;
        }

        /// <summary>
        ///     Uni, triggers the state if the result would give the provided unicode character
        /// </summary>
        public string Uni
        {
            get; set;
        }

        /// <summary>
        ///     Keycode, a keyboard nativecode that when generated triggers the state
        /// </summary>
        public int? Keycode
        {
            // Nullable so that having no native keycode differs from keycode zero.
            get; set;
        }

        /// <summary>
        ///     Shift, state definition that is used when shift key is provided
        /// </summary>
        public KeyState Shift
        {
            // Nesting lets a state define its shifted form, and the chain may go any depth.
            get; set;
        }
        #endregion

        /// <summary>
        ///     Constructor
        /// </summary>
        public KeyState ()
        {}
    }
}
