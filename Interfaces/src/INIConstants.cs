/*
 * String constants naming the sections and keys under which the main form's position, size and
 * window state are stored.
 */
namespace Interfaces
{
    public static class INIConstants
    {
        public const string CONST_INIXML_APP = "App";
        public const string CONST_INIXML_MAINFORM = "MainForm";
        public const string CONST_INIXML_POSITION = "Position";
        public const string CONST_INIXML_TOP = "Top";
        public const string CONST_INIXML_LEFT = "Left";
        public const string CONST_INIXML_HEIGHT = "Height";
        public const string CONST_INIXML_WIDTH = "Width";
        public const string CONST_INIXML_STATE = "State";
        public const string CONST_INIXML_WINDOWSTATE = "WindowState";
    }
}
