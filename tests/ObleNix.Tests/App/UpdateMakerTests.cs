using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Common.CustomControls.VirtualFolder;
using Common.Versions;
using DataBaseSQLite;
using ObleNix.Tests.CommonServices;
using ObleNix.Tests.CommonUI;
using Sets;
using Xunit;

namespace ObleNix.Tests.App
{
    public class UpdateMakerTests
    {
        private static void Click(Form form, string menuText)
        {
            form.MainMenuStrip.Items.Cast<ToolStripMenuItem>().SelectMany(i => i.DropDownItems.OfType<ToolStripMenuItem>()).Single(i => i.Text == menuText).PerformClick();
        }

        /// <summary> The item of the file list with that name, as the list retrieves it to draw it. </summary>
        private static ListViewItem Item(VirtualFolder files, string name)
        {
            return Enumerable.Range(0, files.VirtualListSize).Select(i => files.Items[i]).Single(i => i.Text == name);
        }

        /// <summary>
        /// Сервис → Сборка пакета обновления: the list is filled, the package saved and applied
        /// ("Применить обновление"), and "Закрыть" closes the window; the update is reported installed.
        /// </summary>
        private static void MakeAndApply(main_frm frm, DialogDriver driver, Action<UpdateMakerForm> fill)
        {
            UiHost.When<UpdateMakerForm>(maker =>
            {
                fill(maker);
                Click(maker, "Сохранить");
                Click(maker, "Применить обновление");
                Click(maker, "Закрыть");
            });
            UserInput.Menu(frm, "updateMakerMenu");
            Assert.Equal(new[] { "Обновление 1.0.1.0 установлено" }, driver.Messages);
        }

        /// <summary>
        /// Сервис → Сборка пакета обновления: two files are added and one of them removed
        /// ("Удалить"), the package is saved and applied ("Применить обновление"): its file lands
        /// in the program folder and its version is recorded; "Закрыть" closes the window.
        /// </summary>
        [Fact]
        public void APackageMadeInTheMakerIsAppliedToTheProgramFolder()
        {
            string folder = TestDatabase.TempFolder();
            string kept = Path.Combine(folder, "kept.txt"), removed = Path.Combine(folder, "removed.txt");
            File.WriteAllText(kept, "новый файл");
            File.WriteAllText(removed, "лишний файл");
            string package = Path.Combine(folder, "update.upd");
            using (main_frm frm = AppEnvironment.Start())
            using (var driver = new DialogDriver(kept, removed, package, package))
            {
                MakeAndApply(frm, driver, maker =>
                {
                    maker.Find<Button>("btnAddFile").PerformClick();
                    maker.Find<Button>("btnAddFile").PerformClick();
                    VirtualFolder files = maker.Find<VirtualFolder>("virtualFolder1");
                    ListViewItem item = Item(files, "removed.txt");
                    UserInput.Click(files, new System.Drawing.Point(item.Bounds.X + item.Bounds.Width / 2, item.Bounds.Y + 5));
                    maker.Find<Button>("btnRemoveFile").PerformClick();
                });
            }
            Assert.Equal("новый файл", File.ReadAllText(GlobSet.AppPath + "kept.txt"));
            Assert.False(File.Exists(GlobSet.AppPath + "removed.txt"));
            Assert.Equal("1.0.1.0", VDB.GetSystemValue("LastSetUpdate", null));
            Assert.Equal("1.0.1.0", VDB.SQLExec("select cVersion from Updates").GCstring(0, "cVersion"));
        }

        /// <summary> The names the file list shows, each item as the list retrieves it to draw it. </summary>
        private static string[] Shown(VirtualFolder files)
        {
            return Enumerable.Range(0, files.VirtualListSize).Select(i => files.Items[i].Text).ToArray();
        }

        /// <summary> A folder made with the list's "Добавить директорию". </summary>
        private static ListViewItem NewFolder(VirtualFolder files, string name)
        {
            UiHost.When<Form>(box =>
            {
                UserInput.Type(box.Find<TextBox>("txtValue"), name);
                ((Button)box.AcceptButton).PerformClick();
            });
            files.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Добавить директорию").PerformClick();
            return Item(files, name);
        }

        /// <summary> A folder made with the list's "Добавить директорию" and opened with a double click. </summary>
        private static void OpenNewFolder(VirtualFolder files, string name)
        {
            ListViewItem item = NewFolder(files, name);
            UserInput.Xdotool("mousemove --window " + files.Handle.ToInt64() + " " + (item.Bounds.X + item.Bounds.Width / 2) + " " + (item.Bounds.Y + 5) + " click --repeat 2 --delay 80 1");
        }

        /// <summary>
        /// A file whose name the package already has (kept.txt of another folder) takes that
        /// entry's place: the list keeps one kept.txt, and the package carries the file added last.
        /// </summary>
        [Fact]
        public void AFileOfANameAlreadyAddedTakesItsPlace()
        {
            string folder = TestDatabase.TempFolder();
            string first = Path.Combine(folder, "a", "kept.txt"), second = Path.Combine(folder, "b", "kept.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(first));
            Directory.CreateDirectory(Path.GetDirectoryName(second));
            File.WriteAllText(first, "старый файл");
            File.WriteAllText(second, "новый файл");
            string package = Path.Combine(folder, "update.upd");
            string[] shown = null;
            using (main_frm frm = AppEnvironment.Start())
            using (var driver = new DialogDriver(first, second, package, package))
            {
                MakeAndApply(frm, driver, maker =>
                {
                    maker.Find<Button>("btnAddFile").PerformClick();
                    maker.Find<Button>("btnAddFile").PerformClick();
                    shown = Shown(maker.Find<VirtualFolder>("virtualFolder1"));
                });
            }
            Assert.Equal(new[] { "kept.txt" }, shown);
            Assert.Equal("новый файл", File.ReadAllText(GlobSet.AppPath + "kept.txt"));
        }

        /// <summary>
        /// A package loaded ("Загрузить") while a folder of the list is open: the list shows the
        /// package's file, at the top of the package, where it goes.
        /// </summary>
        [Fact]
        public void APackageLoadedWhileAFolderIsOpenShowsItsFiles()
        {
            string folder = TestDatabase.TempFolder();
            string kept = Path.Combine(folder, "kept.txt");
            File.WriteAllText(kept, "новый файл");
            string package = Path.Combine(folder, "update.upd");
            string[] shown = null;
            string opened = null;
            using (main_frm frm = AppEnvironment.Start())
            using (new DialogDriver(kept, package, package))
            {
                UiHost.When<UpdateMakerForm>(maker =>
                {
                    VirtualFolder files = maker.Find<VirtualFolder>("virtualFolder1");
                    maker.Find<Button>("btnAddFile").PerformClick();
                    Click(maker, "Сохранить");
                    OpenNewFolder(files, "sub");
                    opened = files.CurrentDirectory;
                    Click(maker, "Загрузить");
                    UserInput.Pump(300);
                    shown = Shown(files);
                    Click(maker, "Закрыть");
                });
                UserInput.Menu(frm, "updateMakerMenu");
            }
            Assert.Equal("\\sub\\", opened);
            Assert.Equal(new[] { "kept.txt" }, shown);
        }

        /// <summary>
        /// A package with a folder: kept.txt at its top, and inner.txt in a folder made with
        /// "Добавить директорию" and opened; saved while that folder is open, it carries both
        /// files, the one outside that folder too, and applied, it puts inner.txt into that
        /// folder of the program folder.
        /// </summary>
        [Fact]
        public void APackageWithAFolderIsSavedWholeAndApplied()
        {
            string folder = TestDatabase.TempFolder();
            string kept = Path.Combine(folder, "kept.txt"), inner = Path.Combine(folder, "inner.txt");
            File.WriteAllText(kept, "новый файл");
            File.WriteAllText(inner, "файл папки");
            string package = Path.Combine(folder, "update.upd");
            using (main_frm frm = AppEnvironment.Start())
            using (var driver = new DialogDriver(kept, inner, package, package))
            {
                MakeAndApply(frm, driver, maker =>
                {
                    VirtualFolder files = maker.Find<VirtualFolder>("virtualFolder1");
                    maker.Find<Button>("btnAddFile").PerformClick();
                    OpenNewFolder(files, "sub");
                    maker.Find<Button>("btnAddFile").PerformClick();
                });
            }
            Assert.Equal("новый файл", File.ReadAllText(GlobSet.AppPath + "kept.txt"));
            Assert.Equal("файл папки", File.ReadAllText(GlobSet.AppPath + "sub/inner.txt"));
        }

        /// <summary>
        /// In a folder opened with a double click, the file clicked there is taken off the
        /// package with "Удалить", and nothing else.
        /// </summary>
        [Fact]
        public void AFileInAnOpenedFolderIsRemoved()
        {
            string folder = TestDatabase.TempFolder();
            string kept = Path.Combine(folder, "kept.txt"), removed = Path.Combine(folder, "removed.txt");
            File.WriteAllText(kept, "новый файл");
            File.WriteAllText(removed, "лишний файл");
            string package = Path.Combine(folder, "update.upd");
            using (main_frm frm = AppEnvironment.Start())
            using (var driver = new DialogDriver(kept, removed, package, package))
            {
                MakeAndApply(frm, driver, maker =>
                {
                    VirtualFolder files = maker.Find<VirtualFolder>("virtualFolder1");
                    maker.Find<Button>("btnAddFile").PerformClick();
                    OpenNewFolder(files, "sub");
                    maker.Find<Button>("btnAddFile").PerformClick();
                    ListViewItem item = Item(files, "removed.txt");
                    UserInput.Click(files, new System.Drawing.Point(item.Bounds.X + item.Bounds.Width / 2, item.Bounds.Y + 5));
                    maker.Find<Button>("btnRemoveFile").PerformClick();
                });
            }
            Assert.Equal("новый файл", File.ReadAllText(GlobSet.AppPath + "kept.txt"));
            Assert.False(File.Exists(GlobSet.AppPath + "sub/removed.txt"));
        }

        /// <summary>
        /// A folder clicked and removed with "Удалить", which is pressed again: the second press
        /// removes nothing more, and the file beside the folder stays listed and packed.
        /// </summary>
        [Fact]
        public void UdalitPressedAgainAfterAFolderIsRemovedRemovesNothingMore()
        {
            string folder = TestDatabase.TempFolder();
            string kept = Path.Combine(folder, "kept.txt");
            File.WriteAllText(kept, "новый файл");
            string package = Path.Combine(folder, "update.upd");
            string[] shown = null;
            using (main_frm frm = AppEnvironment.Start())
            using (var driver = new DialogDriver(kept, package, package))
            {
                MakeAndApply(frm, driver, maker =>
                {
                    VirtualFolder files = maker.Find<VirtualFolder>("virtualFolder1");
                    maker.Find<Button>("btnAddFile").PerformClick();
                    ListViewItem item = NewFolder(files, "sub");
                    UserInput.Click(files, new System.Drawing.Point(item.Bounds.X + item.Bounds.Width / 2, item.Bounds.Y + 5));
                    maker.Find<Button>("btnRemoveFile").PerformClick();
                    maker.Find<Button>("btnRemoveFile").PerformClick();
                    shown = Shown(files);
                });
            }
            Assert.Equal(new[] { "kept.txt" }, shown);
            Assert.Equal("новый файл", File.ReadAllText(GlobSet.AppPath + "kept.txt"));
        }

        /// <summary>
        /// A package without files loaded ("Загрузить") over a listed file empties the list: the
        /// file added then is the only one listed, and the package saved then carries it alone.
        /// </summary>
        [Fact]
        public void APackageWithoutFilesLoadedLeavesTheListToTheFilesAddedThen()
        {
            string folder = TestDatabase.TempFolder();
            string kept = Path.Combine(folder, "kept.txt"), removed = Path.Combine(folder, "removed.txt");
            File.WriteAllText(kept, "новый файл");
            File.WriteAllText(removed, "лишний файл");
            string empty = Path.Combine(folder, "empty.upd"), package = Path.Combine(folder, "update.upd");
            string[] shown = null;
            using (main_frm frm = AppEnvironment.Start())
            using (var driver = new DialogDriver(empty, removed, empty, kept, package, package))
            {
                MakeAndApply(frm, driver, maker =>
                {
                    Click(maker, "Сохранить");
                    maker.Find<Button>("btnAddFile").PerformClick();
                    Click(maker, "Загрузить");
                    maker.Find<Button>("btnAddFile").PerformClick();
                    shown = Shown(maker.Find<VirtualFolder>("virtualFolder1"));
                });
            }
            Assert.Equal(new[] { "kept.txt" }, shown);
            Assert.Equal("новый файл", File.ReadAllText(GlobSet.AppPath + "kept.txt"));
            Assert.False(File.Exists(GlobSet.AppPath + "removed.txt"));
        }

        /// <summary>
        /// A file list whose folder no window has set yet takes a file added to it into the top of
        /// its package.
        /// </summary>
        [Fact]
        public void AFileListWithNoFolderSetTakesAFileIntoItsTop()
        {
            string kept = Path.Combine(TestDatabase.TempFolder(), "kept.txt");
            File.WriteAllText(kept, "новый файл");
            using (var files = new VirtualFolder())
            {
                files.AddFile(kept);
                Assert.Equal(new[] { "kept.txt" }, files.AllVirtualFilesList.Select(Path.GetFileName));
            }
        }

        /// <summary> A file from a folder named in Russian is packed and applied with its content. </summary>
        [Fact]
        public void AFileFromAFolderNamedInRussianIsPackedAndApplied()
        {
            string folder = TestDatabase.TempFolder();
            string kept = Path.Combine(folder, "Новая версия", "kept.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(kept));
            File.WriteAllText(kept, "новый файл");
            string package = Path.Combine(folder, "update.upd");
            using (main_frm frm = AppEnvironment.Start())
            using (var driver = new DialogDriver(kept, package, package))
            {
                MakeAndApply(frm, driver, maker =>
                {
                    maker.Find<Button>("btnAddFile").PerformClick();
                });
            }
            Assert.Equal("новый файл", File.ReadAllText(GlobSet.AppPath + "kept.txt"));
        }
    }
}
