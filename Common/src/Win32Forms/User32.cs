/*
 * P/Invoke declarations for user32: caret position lookup and two SendMessage overloads, one
 * public taking HandleRef and ints, one private taking IntPtr values.
 */
using System;
using System.Runtime.InteropServices;

namespace Common.Win32Forms
{
    public static class User32
    {
        [DllImport("user32.dll")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32", EntryPoint = "GetCaretPos")]
        public static extern int GetCaretPos(ref System.Drawing.Point lpPoint);

        [DllImport("user32")]
        public static extern IntPtr SendMessage(HandleRef hWnd, int msg, int wParam, int lParam);

        /// <summary>
        /// Public entry point to the private IntPtr overload.
        /// </summary>
        public static int SendMessage32(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam)
        {
            return SendMessage(hWnd, Msg, wParam, lParam);
        }
    }
}
