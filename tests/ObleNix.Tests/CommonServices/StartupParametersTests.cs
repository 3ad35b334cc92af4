/*
 * Checks how the startup parser handles the setrights keyword, matched in either case: the next
 * argument must be Base64 text of a newline-separated list of paths.
 */
using System;
using System.IO;
using System.Text;
using Common;
using Xunit;

namespace ObleNix.Tests.CommonServices
{
    public class StartupParametersTests
    {
        [Fact]
        public void SetRightsTakesTheNextArgumentAsABase64ListOfPaths()
        {
            string file = Path.GetTempFileName();
            // The list repeats one temporary file with an empty line between, so blank entries and
            // duplicates must pass without error.
            string list = Convert.ToBase64String(Encoding.Default.GetBytes(file + "\n\n" + file + "\n"));

            // The value after "setrights" is consumed, so it is not read as another keyword.
            ProgramStartUpParametersParser.ParseStartupParameters(new[] { "setrights", list, "other" });

            // Text that is not Base64 fails the decode with FormatException. A keyword with no
            // following value reads past the array end.
            Assert.Throws<FormatException>(() =>
                ProgramStartUpParametersParser.ParseStartupParameters(new[] { "SetRights", "not base64!" }));
            Assert.Throws<IndexOutOfRangeException>(() =>
                ProgramStartUpParametersParser.ParseStartupParameters(new[] { "setrights" }));
        }
    }
}
