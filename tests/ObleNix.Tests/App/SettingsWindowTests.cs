using System;
using System.Linq;
using System.Windows.Forms;
using Common.Settings;
using ObleNix.Tests.CommonUI;
using Xunit;

namespace ObleNix.Tests.App
{
    public class SettingsWindowTests
    {
        /// <summary>
        /// Сервис → Настройки, "Общие настройки": the year typed is the first one of the choice
        /// (the seed's subject's); saved, the window reopens with that year and its subject.
        /// </summary>
        [Fact]
        public void SettingsReopenWithTheSavedYearAndSubject()
        {
            string year = (DateTime.Today.Year - 1).ToString();
            using (main_frm frm = AppEnvironment.Start())
            {
                UiHost.When<SettingsForm>(f =>
                {
                    // once shown, the window selects its first page (and moves the focus)
                    UserInput.Pump(500);
                    // the year's text box inside the up-down box; Return commits the year typed
                    TextBox yearText = f.Find<NumericUpDown>("numYear").Controls.OfType<TextBox>().Single();
                    UserInput.Keys(yearText, "End", "BackSpace", "BackSpace", "BackSpace", "BackSpace");
                    UserInput.Type(yearText, year);
                    UserInput.Keys(yearText, "Return");
                    f.Find<Button>("SaveBtn").PerformClick();
                });
                UserInput.Menu(frm, "settingsMenu");

                string shownYear = null, shownSubject = null;
                UiHost.When<SettingsForm>(f =>
                {
                    shownYear = f.Find<NumericUpDown>("numYear").Value.ToString();
                    shownSubject = f.Find<ComboBox>("cmbSubject").Text;
                    f.Close();
                });
                UserInput.Menu(frm, "settingsMenu");
                Assert.Equal(year, shownYear);
                Assert.Equal("Субъект № 1", shownSubject);
            }
        }
    }
}
