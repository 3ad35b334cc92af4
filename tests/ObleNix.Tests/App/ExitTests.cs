using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace ObleNix.Tests.App
{
    /// <summary>
    /// The built program's end, seen from outside: ObleNix.exe runs as its own process in a
    /// program folder of AppEnvironment's (its libraries found in the tests' folder through
    /// MONO_PATH), on the tests' X display, and is driven with xdotool; a clean end is exit code 0.
    /// </summary>
    public class ExitTests
    {
        private static Process Run(string appPath, StringBuilder output)
        {
            File.Copy(TestDatabase.Bin + "ObleNix.exe.config", appPath + "ObleNix.exe.config");
            var psi = new ProcessStartInfo("mono", "ObleNix.exe")
            {
                WorkingDirectory = appPath,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            psi.EnvironmentVariables["MONO_PATH"] = TestDatabase.Bin;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["HOME"] = appPath + "home";
            psi.EnvironmentVariables["TMPDIR"] = appPath;
            Process program = Process.Start(psi);
            program.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            program.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            program.BeginOutputReadLine();
            program.BeginErrorReadLine();
            return program;
        }

        private static string Xdotool(string arguments)
        {
            using (Process p = Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                string text = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return text.Trim();
            }
        }

        /// <summary> The program's shown window of that title, once it is there. </summary>
        private static string Window(string title)
        {
            // xdotool's own name match knows no Cyrillic: the names are compared here
            string window = null;
            for (var sw = Stopwatch.StartNew(); window == null && sw.Elapsed.TotalSeconds < 60; UserInput.Pump(500))
                window = Xdotool("search --onlyvisible --name .").Split('\n').FirstOrDefault(w => w != "" && Xdotool("getwindowname " + w) == title);
            Assert.NotNull(window);
            UserInput.Pump(2000);
            return window;
        }

        /// <summary> Runs the program, acts on it as a user and sees it end with exit code 0. </summary>
        private static void Ends(string appPath, Action act)
        {
            var output = new StringBuilder();
            using (Process program = Run(appPath, output))
                try
                {
                    act();
                    Assert.True(program.WaitForExit(60000), "the program still runs: " + output);
                    program.WaitForExit();
                    Assert.True(program.ExitCode == 0, "exit code " + program.ExitCode + ": " + output);
                }
                finally
                {
                    if (!program.HasExited)
                        program.Kill();
                }
        }

        /// <summary> The program's shown windows of that title. </summary>
        private static string[] Windows(string title)
        {
            return Xdotool("search --onlyvisible --name .").Split('\n').Where(w => w != "" && Xdotool("getwindowname " + w) == title).ToArray();
        }

        /// <summary>
        /// A session's windows closed before the end: Таблица 1 from the menu (Данные, its second
        /// entry's first one), its record editor opened with Insert and cancelled with Esc from a
        /// field, several times; then the journal window (Сервис, its fourth entry) is left open.
        /// </summary>
        [Fact]
        public void FileExitEndsTheProgramWithExitCode0()
        {
            Ends(AppEnvironment.Folder(updateSource: "http://127.0.0.1:1/ObleNix/version"), () =>
            {
                string main = Window("ObleNix");
                Xdotool("mousemove --window " + main + " 110 14 click 1");
                UserInput.Pump(1000);
                Xdotool("key --delay 300 Down Down Right Return");
                string[] table = { Window("Таблица 1: Структура личного состава") };
                for (int i = 0; i < 8; i++)
                {
                    Xdotool("mousemove --window " + table[0] + " 300 300 click 1 key Insert");
                    UserInput.Pump(2500);
                    string editor = Windows("Таблица 1: Структура личного состава").Except(table).Single();
                    Xdotool("mousemove --window " + editor + " 350 40 click 1 key Escape");
                    UserInput.Pump(1500);
                }
                Xdotool("mousemove --window " + main + " 269 14 click 1");
                UserInput.Pump(1000);
                Xdotool("key --delay 300 Down Down Down Down Return");
                Window("Мониторинг изменения записей и системных событий");
                // Файл, the menu's first entry, and its last entry, Выход
                Xdotool("mousemove --window " + main + " 38 14 click 1");
                UserInput.Pump(1000);
                Xdotool("key --delay 300 Up Return");
            });
        }

        [Fact]
        public void UpdateEndsTheProgramWithExitCode0()
        {
            string newer = UpdateTests.NewerBuild(out string uri);
            using (var server = new UpdateServer.UpdateServer(newer, uri))
            {
                server.Start();
                // the offer's focused button, Обновить
                Ends(AppEnvironment.Folder(updateSource: uri), () => Xdotool("windowfocus --sync " + Window("Обновление программы") + " key Return"));
            }
        }
    }
}
