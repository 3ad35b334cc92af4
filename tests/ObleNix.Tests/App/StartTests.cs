using System.Windows.Forms;
using Interfaces;
using Sets;
using Xunit;

namespace ObleNix.Tests.App
{
    public class StartTests
    {
        [Fact]
        public void MainWindowStartsAndSignsTheAdministratorIn()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                Assert.True(frm.IsMdiContainer);
                Assert.Equal(ObleNixUserType.Administrator, GlobSet.CMFC.CurrentUser.UserState);
                Assert.True(frm.MainMenuStrip.Items["dataMenu"].Visible);
                Assert.Equal("010000", SystemSet.Prinad);
            }
        }
    }
}
