// Stand-in of the engine's on-screen keyboard, written for this project. The stand-in's machine
// has no touch keyboard (isSupported is false), so text comes from Input.inputString; an opened
// keyboard keeps its text and status.
namespace UnityEngine
{
    public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }

    public partial class TouchScreenKeyboard
    {
        public enum Status { Visible = 0, Done = 1, Canceled = 2, LostFocus = 3 }
        public static bool isSupported { get { return false; } }
        public static bool hideInput { get; set; }
        public string text { get; set; }
        public bool active { get; set; }
        public Status status { get; set; }
        public int characterLimit { get; set; }
        public TouchScreenKeyboardType type { get; private set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "", int characterLimit = 0)
        {
            return new TouchScreenKeyboard { text = text, type = keyboardType, active = true, status = Status.Visible, characterLimit = characterLimit };
        }
    }
}
