/*
 * Entry point of the program. When there are command-line arguments, it only hands them to
 * ProgramStartUpParametersParser and exits, with no UI and no single-instance check. Otherwise it
 * exits if another copy is running, after activating that copy. It then attaches exception
 * handling, records the main thread, sets up WinForms rendering, and initializes XMLService,
 * GlobSet and SystemSet in that order. Finally it runs main_frm with the startup folder, and
 * XMLService is uninitialized when the application exits.
 */
using System;
using System.Windows.Forms;
using Common.Debugger;
using DataBaseSQLite;
using ObleNix;
using Common;
using System.Threading;
using Torsalin.Common;
using Sets;
using System.Diagnostics.CodeAnalysis;

//https://msdn.microsoft.com/en-us/library/system.diagnostics.codeanalysis.suppressmessageattribute(v=vs.110).aspx
[assembly: SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass", Scope = "member", Target = "~M:MainProject.CheckOneInstance.IsIconic~System.Boolean")]
[assembly: SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass", Scope = "member", Target = "~M:MainProject.CheckOneInstance.SetForegroundWindow~System.Boolean")]
[assembly: SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass", Scope = "member", Target = "~M:MainProject.CheckOneInstance.ShowWindow~System.Boolean")]
[assembly: SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass", Scope = "member", Target = "~M:MainProject.FindWindowEngine.EnumWindowsProc~System.Boolean")]
[assembly: SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass", Scope = "member", Target = "~M:MainProject.FindWindowEngine.EnumWindows~System.Boolean")]
[assembly: SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass", Scope = "member", Target = "~M:MainProject.FindWindowEngine.GetWindowThreadProcessId(System.IntPtr,System.Int32@)~System.Int32")]

namespace MainProject
{
    static class Program
    {
        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Any argument at all switches to parameter-processing mode, and no window is shown.
            if (args.Length != 0)
            {
                ProgramStartUpParametersParser.ParseStartupParameters(args);
                return;
            }

            // Проверка на запущеность
            if (CheckOneInstance.IsInstanceExist(true))
            {
                // Не запускать
                return;
            }

            // The handlers are attached only after the single-instance check, so a duplicate
            // launch exits before they are attached.
            ProgramAndThreadExceptionHandler.Attach();

            VDB.MainThread = Thread.CurrentThread;

            Application.EnableVisualStyles();
            // This must be called before any window is created, or WinForms throws
            // InvalidOperationException.
            Application.SetCompatibleTextRenderingDefault(false);

            // The handler is subscribed before Application.Run, so XMLService is uninitialized
            // when the message loop ends.
            Application.ApplicationExit += Application_ApplicationExit;
            XMLService.InitInstance();
            GlobSet.InitInstance(null);
            SystemSet.InitInstance();
            // Application.Run blocks until the main form closes and then raises ApplicationExit.
            Application.Run(new main_frm(Application.StartupPath));
        }

        private static void Application_ApplicationExit(object sender, EventArgs e)
        {
            XMLService.UnInitInstance();
        }
    }
}
