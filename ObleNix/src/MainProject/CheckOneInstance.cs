/*
 * Detects a second launch of the application with a named mutex and, when asked, brings the copy
 * that is already running to the front. IsInstanceExist creates or opens a mutex whose name is
 * built from Application.ProductName. If the mutex already existed, it looks for another process
 * that has the same executable path. It uses that process's main window handle, or, when the
 * handle is zero, asks FindWindowEngine for a top-level window owned by that process id. It then
 * restores the window or brings it to the foreground. FindWindowEngine passes the target id to
 * EnumWindows through lParam and keeps the matching handle in a static field, which Find returns.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

namespace MainProject
{
    /// <summary>
    /// Проверка на запуск запущенности только одной копии программы
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    sealed class CheckOneInstance
    {
        // Для сообщения было выбранно такое состояние окна
        private const int SW_RESTORE = 9;

        // Обнаружение запущенности приложения
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        static System.Threading.Mutex mutex;

        [DllImport("User32.dll")]
        [SuppressMessage("Microsoft.Interoperability", "CA1414:MarkBooleanPInvokeArgumentsWithMarshalAs")]
        [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("User32.dll")]
        [SuppressMessage("Microsoft.Interoperability", "CA1414:MarkBooleanPInvokeArgumentsWithMarshalAs")]
        [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("User32.dll")]
        [SuppressMessage("Microsoft.Interoperability", "CA1414:MarkBooleanPInvokeArgumentsWithMarshalAs")]
        [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass")]
        static extern bool IsIconic(IntPtr hWnd);

       /// <summary>
       /// Проверка запущен ли уже экземпляр процесса.
       /// </summary>
       /// <param name="activateFirstInstance">if set to <c>true</c> то пытаемся активировать первый экземляр </param>
       /// <returns></returns>
       public static bool IsInstanceExist(bool activateFirstInstance)
       {
            // The current process is needed later to skip itself and to compare executable paths
            // with the other processes.
            Process currentProcess = Process.GetCurrentProcess();

            bool createNew;
            string mutexName = Application.ProductName + " One Instance Mutex Name";
            // Only whether the name already exists matters here, so the mutex is opened without
            // being owned. The static field keeps it referenced for the life of the process.
            // createNew is false when another process already holds a mutex with this name.
            mutex = new System.Threading.Mutex(false, mutexName, out createNew);   // catch it
            if (!createNew)
            {
                // Without an activation request, the method reports the existing instance right
                // away and does no process search.
                if (!activateFirstInstance)
                    return true;

                string name = currentProcess.MainModule.ModuleName;
                // GetProcessesByName expects the name without its extension, so for example
                // "App.exe" becomes "App".
                name = name.Substring(0, name.IndexOf(".exe"));

                Process[] oddInstances = Process.GetProcessesByName(name);


                foreach (Process oddInstance in oddInstances)
                {
                    // A match needs a different id and the same full executable path, so copies
                    // started from other folders are not activated.
                    if (
                            (oddInstance.Id != currentProcess.Id) &&
                            (oddInstance.MainModule.FileName == currentProcess.MainModule.FileName)
                       )
                    {
                        IntPtr hWnd;
                        // MainWindowHandle is zero when the process has no visible main window,
                        // for example when it is hidden. The fallback then enumerates all
                        // top-level windows.
                        if (oddInstance.MainWindowHandle == IntPtr.Zero)
                        {

                            hWnd = FindWindowEngine.Find(oddInstance.Id);

                            // If no window is found, the search stops, but the method still
                            // returns true, so the new copy still exits.
                            if (hWnd == IntPtr.Zero)
                                break;
                        }
                        else
                            hWnd = oddInstance.MainWindowHandle;

                        // http://msdn.microsoft.com/library/default.asp?url=/library/en-us/winui/winui/windowsuserinterface/windowing/windows/windowreference/windowfunctions/iconic.asp
                        if (IsIconic(hWnd))
                            // http://msdn.microsoft.com/library/default.asp?url=/library/en-us/winui/winui/windowsuserinterface/windowing/windows/windowreference/windowfunctions/showwindow.asp
                            ShowWindow(hWnd, SW_RESTORE);
                        else
                            // http://msdn.microsoft.com/library/default.asp?url=/library/en-us/winui/winui/windowsuserinterface/windowing/windows/windowreference/windowfunctions/setforegroundwindow.asp
                            SetForegroundWindow(hWnd);

                        // Only the first matching instance is activated.
                        break;
                    }
                }

                // Returns true whether or not a window was actually activated.
                return true;
            }

            // This process created the mutex, so it is the first instance.
            return false;
        }
    }

    
    /// <summary>
    /// Finds a top-level window by owner process id. It is used when Process.MainWindowHandle is
    /// zero.
    /// </summary>
    sealed class FindWindowEngine
    {
        private delegate bool EnumWindowsProcDelegate(IntPtr hWnd,
                                                          IntPtr lParam);
        /// <summary>
        /// Set by the callback when a match is found. Find returns whatever value this field holds
        /// after the enumeration.
        /// </summary>
        private static IntPtr hWndFirstInstance;

        /// <summary>
        /// The private constructor prevents instances, because all members are static.
        /// </summary>
        private FindWindowEngine()
        {
        }

        public static IntPtr Find(int processID)
        {
            // The process id travels to the callback through lParam. EnumWindows returns only
            // after the whole enumeration is done or the callback stops it.
            EnumWindows(new EnumWindowsProcDelegate(EnumWindowsProc),
                            (IntPtr)processID);

            return hWndFirstInstance;
        }

        [DllImport("User32.dll")]
        [SuppressMessage("Microsoft.Interoperability", "CA1414:MarkBooleanPInvokeArgumentsWithMarshalAs")]
        [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass")]
        private static extern bool EnumWindows(EnumWindowsProcDelegate lpEnumFunc,
                                               IntPtr lParam);

        [DllImport("User32.dll")]
        [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass")]
        private static extern int GetWindowThreadProcessId(IntPtr hWnd,
                                                               out Int32 lpdwProcessId);

        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "MainProject.FindWindowEngine.GetWindowThreadProcessId(System.IntPtr,System.Int32@)")]
        private static bool EnumWindowsProc(IntPtr hWnd,
                                                IntPtr lParam)
        {
            int processID;
            // Only the out process id is used. The thread id that the function returns is ignored.
            GetWindowThreadProcessId(hWnd, out processID);

            if (processID == lParam.ToInt32())
            {
                hWndFirstInstance = hWnd;
                // Returning false makes EnumWindows stop at the first window owned by the process.
                return false;
            }

            // Returning true lets the enumeration go on to the next top-level window.
            return true;
        }
    }

}
