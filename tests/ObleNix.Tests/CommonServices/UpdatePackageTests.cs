/*
 * Drives the update package editor form end to end. Files are added to its virtual folder, and the
 * package is saved through a file dialog. VersionManager then reads its header back, and a second
 * form loads the package so the file list and content can be compared. A separate test checks
 * part-by-part version comparison.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Common;
using Common.Versions;
using Xunit;

namespace ObleNix.Tests.CommonServices
{
    public class UpdatePackageTests
    {
        /// <summary>
        /// Clicks a second-level menu item by its text. Single fails the test if the form has more
        /// than one menu strip or if the text matches more than one item.
        /// </summary>
        static void Click(Form form, string menuText)
        {
            MenuStrip menu = PluginTests.Find<MenuStrip>(form).Single();
            menu.Items.Cast<ToolStripMenuItem>().SelectMany(i => i.DropDownItems.OfType<ToolStripMenuItem>()).Single(i => i.Text == menuText).PerformClick();
        }

        [Fact]
        public void AnUpdatePackageOfFilesIsBuiltAndLoadedBack()
        {
            using (ServicesEnvironment.Program())
            {
                string content = Path.GetTempFileName();
                File.WriteAllText(content, "новая версия файла " + new string('x', 5000));
                string[] names;
                // A unique name in the temp folder keeps runs from reading one another's package.
                string package = Path.Combine(Path.GetTempPath(), "ObleNix-" + Guid.NewGuid().ToString("N") + ".upd");

                // DialogDriver is created with the package path for as long as the form is used,
                // so the save here and the load below work on that file.
                using (UpdateMakerForm maker = new UpdateMakerForm())
                using (new DialogDriver(package))
                {
                    maker.Show();
                    TextBox description = PluginTests.Find<TextBox>(maker).Single(t => t.Multiline);
                    // A new package's description starts at version 1.0.1.0.
                    Assert.Contains("<Version>1.0.1.0</Version>", description.Text);
                    var folder = PluginTests.Find<Common.CustomControls.VirtualFolder.VirtualFolder>(maker).Single();
                    folder.AddVirtualFile("Common.dll", content);
                    names = folder.AllVirtualFilesList;
                    Click(maker, "Сохранить");
                }
                // The source file holds more than 5000 characters (5000 'x' plus a prefix), so a
                // smaller package shows its content is compressed.
                Assert.True(new FileInfo(package).Length < 5000);

                // Only the package header is read here, for its version and distributor, without
                // any form.
                UpdatePackageInfo info = new VersionManager().GetSinglePackageInfo(package);
                Assert.Equal("1.0.1.0", info.Version);
                Assert.Equal("TORSALIN", info.Distributor);

                using (UpdateMakerForm loader = new UpdateMakerForm())
                using (new DialogDriver(package))
                {
                    loader.Show();
                    Click(loader, "Загрузить");
                    var files = PluginTests.Find<Common.CustomControls.VirtualFolder.VirtualFolder>(loader).Single();
                    // The loaded package lists the same virtual names, and the first real file it
                    // extracted has the original text.
                    Assert.Equal(names, files.AllVirtualFilesList);
                    Assert.Equal(File.ReadAllText(content), File.ReadAllText(files.AllRealList[0]));
                }
            }
        }

        [Fact]
        public void VersionsCompareByTheirParts()
        {
            VersionManager manager = new VersionManager();
            Assert.True(manager.CompareVersions("1.0.9.0", "1.0.10.0") < 0);
            Assert.Equal(0, manager.CompareVersions("2.1", "2.1"));
            Assert.True(manager.CompareVersions("2.1.0.1", "2.1") > 0);
        }
    }
}
