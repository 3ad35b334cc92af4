using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace ObleNix.Tests.App
{
    /// <summary>
    /// Types as a user does: the control's window gets the X display's focus and xdotool sends
    /// the keys (Latin letters, digits and key names such as Tab, Return, Down, BackSpace).
    /// </summary>
    public static class UserInput
    {
        public static void Type(Control control, string text)
        {
            Run(control, "type --delay 30 \"" + text.Replace("\"", "\\\"") + "\"");
        }

        public static void Keys(Control control, params string[] keys)
        {
            Run(control, "key --delay 30 " + string.Join(" ", keys));
        }

        /// <summary> Clicks the control with the mouse at a point of its own area. </summary>
        public static void Click(Control control, System.Drawing.Point point)
        {
            Run(control, "mousemove --window " + control.Handle.ToInt64() + " " + point.X + " " + point.Y + " click 1");
        }

        /// <summary>
        /// Sends the xdotool command to the control's window and leaves its input to the program's
        /// own message loop: keys that a control reads in ProcessCmdKey (the date box) pass there,
        /// not through Application.DoEvents, which Mono runs without that step.
        /// </summary>
        public static void Send(Control control, string command)
        {
            Control window = control.TopLevelControl ?? control;
            ((Form)window).Activate();
            control.Focus();
            using (Process p = Process.Start(new ProcessStartInfo("xdotool", "windowfocus --sync " + window.Handle.ToInt64() + " " + command) { UseShellExecute = false }))
                p.WaitForExit();
        }

        private static void Run(Control control, string command)
        {
            Control window = control.TopLevelControl ?? control;
            ((Form)window).Activate();
            control.Focus();
            Pump(100);
            Xdotool("windowfocus --sync " + window.Handle.ToInt64() + " " + command);
        }

        /// <summary> Runs the xdotool command as it is, with no focus given first (that closes an open list). </summary>
        public static void Xdotool(string command)
        {
            using (Process p = Process.Start(new ProcessStartInfo("xdotool", command) { UseShellExecute = false }))
                while (!p.HasExited)
                    Pump(10);
            Pump(300);
        }

        /// <summary> Clicks the main menu's entry of that name, wherever it stands in the menu. </summary>
        public static void Menu(Form main, string name)
        {
            MenuItem(main.MainMenuStrip.Items, name).PerformClick();
            Pump(300);
        }

        private static ToolStripMenuItem MenuItem(ToolStripItemCollection items, string name)
        {
            foreach (ToolStripMenuItem item in items.OfType<ToolStripMenuItem>())
                if (item.Name == name)
                    return item;
                else if (MenuItem(item.DropDownItems, name) is ToolStripMenuItem inner)
                    return inner;
            return null;
        }

        public static void Pump(int milliseconds)
        {
            for (var sw = Stopwatch.StartNew(); sw.ElapsedMilliseconds < milliseconds; System.Threading.Thread.Sleep(10))
                Application.DoEvents();
        }
    }
}
