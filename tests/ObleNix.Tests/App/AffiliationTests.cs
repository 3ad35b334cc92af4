using System.Linq;
using System.Windows.Forms;
using Common;
using DataBaseSQLite;
using ObleNix.Tests.CommonServices;
using ObleNix.Tests.CommonUI;
using Sets;
using Xunit;

namespace ObleNix.Tests.App
{
    public class AffiliationTests
    {
        [Fact]
        public void FirstStartAsksForTheAffiliationAndKeepsIt()
        {
            // The affiliation window is modal: OK is pressed as soon as it shows.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                var frm = Application.OpenForms.OfType<InitA_frm>().FirstOrDefault();
                if (frm != null && frm.Visible)
                {
                    timer.Stop();
                    ((Button)frm.Controls.Find("OKBtn", true)[0]).PerformClick();
                }
            };
            timer.Start();
            using (AppEnvironment.Start(""))
            {
                timer.Dispose();
                Assert.Equal("010000", SystemSet.Prinad);
                Assert.Equal("010000", MyIni.ReadIniVal("Prinad"));
            }
        }

        /// <summary>
        /// OK with the unit box checked for a base that has no active units asks for the
        /// affiliation and keeps the window; Отмена then leaves the affiliation as it was.
        /// </summary>
        [Fact]
        public void OkWithNoUnitOfTheBaseChosenAsksForTheAffiliation()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                VDB.SQLExec("insert into ALO (id, cod, act, alo_bzo, alo_sokr, alo_name) values ('0000000003', '020000', 1, '020000', 'АБ № 2', 'Авиабаза № 2')");
                string asked = null;
                UiHost.When<InitA_frm>(f =>
                {
                    UserInput.Keys(f.Find<ComboBox>("KBComboBox"), "Down");
                    UserInput.Keys(f.Find<CheckBox>("OtdelCheck"), "space");
                    f.Find<Button>("OKBtn").PerformClick();
                });
                UiHost.When<Common.MsgBox.MsgBox>(f =>
                {
                    asked = PluginTests.Find<Label>(f).First().Text;
                    UiHost.Press(f, "mbOk");
                });
                UiHost.When<InitA_frm>(f => f.Find<Button>("CancelBtn").PerformClick());
                UserInput.Menu(frm, "affiliationMenu");
                Assert.Equal("Необходимо указать принадлежность!", asked);
                Assert.Equal("010000", SystemSet.Prinad);
                Assert.Equal("010000", MyIni.ReadIniVal("Prinad"));
            }
        }

        /// <summary>
        /// A unit chosen in the list stays chosen when the focus leaves the list and comes back
        /// (Tab, Shift+Tab), and OK keeps it.
        /// </summary>
        [Fact]
        public void AUnitChosenStaysChosenWhenTheListIsEnteredAgain()
        {
            using (main_frm frm = AppEnvironment.Start("010100"))
            {
                VDB.SQLExec("insert into ALO (id, cod, act, alo_bzo, alo_sokr, alo_name) values ('0000000003', '010200', 1, '010200', 'АО № 2', 'Авиаотделение № 2 авиабазы № 1')");
                // the list shows the base's units once it is entered; Down takes the second. Tab
                // passes through the dialog's own loop, so the keys and the click on OK are sent
                // for it to read.
                UiHost.When<InitA_frm>(f => UserInput.Send(f.Find<ComboBox>("KZComboBox"),
                    "key --delay 30 Tab shift+Tab Down Tab shift+Tab mousemove --window " + f.Find<Button>("OKBtn").Handle.ToInt64() + " 10 10 click 1"));
                UserInput.Menu(frm, "affiliationMenu");
                Assert.Equal("010200", SystemSet.Prinad);
            }
        }
    }
}
