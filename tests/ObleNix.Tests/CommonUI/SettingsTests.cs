/*
 * Checks the settings form. Each page is bound to a named value of a registered source, and saving
 * copies the page values into static properties and stores them, one source in a file and one in
 * _Settings. Registering and loading the sources again must restore the saved values.
 */
using System.Windows.Forms;
using Common.Settings;
using Interfaces;
using Xunit;

namespace ObleNix.Tests.CommonUI
{
    public class SettingsTests : UiTest
    {
        /// <summary>
        /// Static properties the sources write to and load into; the test resets them to null.
        /// </summary>
        public static class Holder
        {
            public static string Town { get; set; }
            public static string Code { get; set; }
        }

        /// <summary> A settings page as the program's pages are made: a text box bound to a value. </summary>
        private class TextPage : SetsBase
        {
            public TextBox Box = new TextBox();
            /// <summary>
            /// Name of the bound value within the page's source.
            /// </summary>
            private readonly string value;

            public TextPage(string sign, string value)
            {
                SetsSign = sign;
                this.value = value;
                Controls.Add(Box);
            }

            /// <summary>
            /// When the form assigns the source element, the box is bound to the named value, so
            /// its text is what saving reads.
            /// </summary>
            public override SettingSourceElement DataSourceElement
            {
                get { return base.DataSourceElement; }
                set
                {
                    base.DataSourceElement = value;
                    value.SetBindings(this.value, Box);
                }
            }
        }

        /// <summary>
        /// Registers 'UiIni' as file-stored and 'UiDb' as read-write, which is kept in _Settings as
        /// the test shows. It binds each source to a Holder property by name, then loads the stored
        /// values into Holder.
        /// </summary>
        private static SettingsDataSource Source()
        {
            SettingsDataSource ds = new SettingsDataSource();
            ds.RegSource("UiIni", SetsValuesStoreTypeEnum.FilePropertys);
            ds.RegSource("UiDb", SetsValuesStoreTypeEnum.ReadWrite);
            ds["UiIni"].SetBindings("Town", typeof(Holder), null, "Town");
            ds["UiDb"].SetBindings("Code", typeof(Holder), null, "Code");
            ds.LoadValues();
            return ds;
        }

        [Fact]
        public void ValuesSetInTheSettingsFormAreStoredAndReadBack()
        {
            UiHost.Start();
            Holder.Town = Holder.Code = null;
            SettingsForm form = new SettingsForm(Source());
            TextPage ini = new TextPage("UiIni", "Town");
            TextPage db = new TextPage("UiDb", "Code");
            form.Settings.AddTab("Общие/Город", ini);
            form.Settings.AddTab("Общие/Код", db);
            form.Show();
            UiHost.Pump();
            ini.Box.Text = "Тверь";
            db.Box.Text = "A-17";
            // Typing changes only the boxes; Holder is written on save.
            Assert.Null(Holder.Town);
            form.Settings.Find<Button>("SaveBtn").PerformClick();
            Assert.Equal("Тверь", Holder.Town);
            Assert.Equal("A-17", Holder.Code);
            Assert.Equal("A-17", DataBaseSQLite.VDB.SQLExec("select cValue from _Settings where set_id = 'UiDb' and cName = 'Code'").GC(0, 0));

            // A fresh source loads both values from storage, showing they persisted.
            Holder.Town = Holder.Code = null;
            Source();
            Assert.Equal("Тверь", Holder.Town);
            Assert.Equal("A-17", Holder.Code);
        }
    }
}
