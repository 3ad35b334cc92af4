using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using ObleNix.Tests.CommonServices;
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

        [Fact]
        public void FileExitEndsTheProgramWithExitCode0()
        {
            Ends(AppEnvironment.Folder(updateSource: "http://127.0.0.1:1/ObleNix/version"), () =>
            {
                // Файл, the menu's first entry, and its last entry, Выход
                Xdotool("mousemove --window " + Window("ObleNix") + " 38 14 click 1");
                UserInput.Pump(1000);
                Xdotool("key --delay 300 Up Return");
            });
        }

        [Fact]
        public void UpdateEndsTheProgramWithExitCode0()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string uri = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/ObleNix/version";
            probe.Stop();
            // a newer build's package: a library, which the program starts and which ends at once
            string newer = ServicesEnvironment.Compile("[assembly: System.Reflection.AssemblyFileVersion(\"99.0.0.0\")]",
                Path.Combine(Path.GetTempPath(), "ObleNix-" + Guid.NewGuid().ToString("N"), "ObleNix.exe"));
            using (var server = new UpdateServer.UpdateServer(newer, uri))
            {
                server.Start();
                // the offer's focused button, Обновить
                Ends(AppEnvironment.Folder(updateSource: uri), () => Xdotool("windowfocus --sync " + Window("Обновление программы") + " key Return"));
            }
        }
    }
}
