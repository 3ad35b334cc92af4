using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Common;
using Common.AccessManage;
using Common.Forms;
using Common.ToolBox;
using DataBaseSQLite;
using Interfaces;
using Sets;

namespace ObleNix.Tests.CommonUI
{
    /// <summary>
    /// The main-window contract as a test host: a fresh database, GlobSet.AppPath, a
    /// CommonMainFormComponent on an MDI form with a DToolBox, a signed-in administrator; answers
    /// modal dialogs that the code under test opens.
    /// </summary>
    public static class UiHost
    {
        public static CommonMainFormComponent CMFC;
        public static Form Main;
        private static readonly Queue<Tuple<Type, Action<Form>>> Answers = new Queue<Tuple<Type, Action<Form>>>();
        private static Timer _timer;
        private static Exception Failure;

        public static void Start()
        {
            // The program's UI thread hands a BackgroundWorker's completion (the grids' async
            // fill, the dumper) to itself when it pumps, as WinForms' context does. Left with
            // xunit's context, a worker still running when the test returns makes xunit wait for
            // a completion posted to a queue nobody pumps any more; UiTest.Dispose pumps until
            // every started operation has ended instead.
            if (Context == null || Context.Thread != System.Threading.Thread.CurrentThread)
                Context = new UiContext();
            System.Threading.SynchronizationContext.SetSynchronizationContext(Context);
            GlobSet.AppPath = TestDatabase.Bin;
            TestDatabase.Open();
            // the program's ini.xml, not a copy that another run left in the user's folder
            XmlDocument ini = new XmlDocument();
            ini.Load(System.IO.Path.Combine(GlobSet.XMLSPath, "ini.xml"));
            XMLService.SetXML("ini", ini);
            if (CMFC == null)
                CMFC = new CommonMainFormComponent();
            AnswerDialogs();
            if (Main == null || Main.IsDisposed)
                MakeMainWindow();
            CMFC.TheForm = Main;
            // other tests set up their own main component: this one is the program's again
            GlobSet.CMFC = CMFC;
            VDB.CMFC = CMFC;
            SimpleGridForm.InitInstance(CMFC);
            DoubleGridForm.InitInstance(CMFC);
            foreach (Form f in Main.MdiChildren)
                f.Close();
            // the shared filter window hands its filter to the form that gets active: a new one
            // for each test
            foreach (Form f in Application.OpenForms.OfType<Common.Filter.FilterForm>().ToList())
                f.Dispose();
            Answers.Clear();
            Failure = null;
            SignIn(ObleNixUserType.Admin);
        }

        /// <summary>
        /// The main window as main_frm makes it: MDI container,
        /// tool box, forms bar, extended tool box, status strip with its labels and clock, and a
        /// menu whose items carry V tags (Menu["Admin"] for administrators, Menu["All"] for all).
        /// </summary>
        private static void MakeMainWindow()
        {
            Main = new Form { IsMdiContainer = true, Width = 1000, Height = 700 };
            CMFC.TheForm = Main;
            CMFC.TheToolBox = new DToolBox();
            Main.Controls.Add(CMFC.TheToolBox.PanelControl);
            Common.CustomControls.FormsControllerBar bar = new Common.CustomControls.FormsControllerBar { Dock = DockStyle.Top, Height = 24 };
            Main.Controls.Add(bar);
            CMFC.TheFormController = bar;
            CMFC.TheExtToolBox = new Common.ToolBox.ExtendedToolBox();

            StatusStrip status = new StatusStrip();
            CMFC.TheStatusStrip = status;
            CMFC.TheStatusLabel = Label(status);
            CMFC.TheProgressBar = new ToolStripProgressBar();
            status.Items.Add(CMFC.TheProgressBar);
            CMFC.TheImgLable = Label(status);
            CMFC.TheStateLabel = Label(status);
            CMFC.TheServerLabel = Label(status);
            CMFC.TheUserLabel = Label(status);
            CMFC.TheRowCounterLabel = Label(status);
            CMFC.TheClockLabel = Label(status);
            Main.Controls.Add(status);

            Menu = new MenuStrip();
            ToolStripMenuItem service = new ToolStripMenuItem("Сервис") { Tag = "{V(a;o;g)}" };
            service.DropDownItems.Add(new ToolStripMenuItem("Пользователи") { Name = "Admin", Tag = "{V(a)}" });
            service.DropDownItems.Add(new ToolStripMenuItem("О программе") { Name = "All", Tag = "{V(a;o;g)}" });
            Menu.Items.Add(service);
            Main.MainMenuStrip = Menu;
            Main.Controls.Add(Menu);
            CMFC.TheMainMenu = Menu;
            CMFC.ParseMenuItemsDown(Menu.Items);
            Main.Show();
        }

        public static MenuStrip Menu;

        private static ToolStripStatusLabel Label(StatusStrip status)
        {
            ToolStripStatusLabel label = new ToolStripStatusLabel();
            status.Items.Add(label);
            return label;
        }

        public static void SignIn(ObleNixUserType type)
        {
            ObleNixUser user = new ObleNixUser();
            user.Initialize("Тест", "0000000001", "admin", null, null);
            user.UserState = type;
            CMFC.CurrentUser = user;
        }

        /// <summary>
        /// Registers an in-memory XML document under name (as XMLService would load XMLS/name.xml).
        /// </summary>
        public static void SetXml(string name, string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            XMLService.SetXML(name, doc);
        }

        /// <summary>
        /// The next modal form of type T that shows up gets act applied to it (posted, so that a
        /// dialog that act opens in turn can be answered too).
        /// </summary>
        public static void When<T>(Action<T> act) where T : Form
        {
            AnswerDialogs();
            Answers.Enqueue(Tuple.Create(typeof(T), (Action<Form>)(f => act((T)f))));
        }

        /// <summary> Starts answering dialogs, once: at UiHost.Start or, in a test of the program (AppEnvironment), at the first When. </summary>
        private static void AnswerDialogs()
        {
            if (_timer != null)
                return;
            _timer = new Timer { Interval = 50 };
            _timer.Tick += Answer;
            _timer.Start();
        }

        private static Form _unexpected;
        private static DateTime _unexpectedSince;

        private static void Answer(object sender, EventArgs e)
        {
            Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
            if (top == null || Answers.Count == 0 || !Answers.Peek().Item1.IsInstanceOfType(top))
            {
                // a dialog that no answer waits for would block the test for good: after a few
                // seconds it fails the test with its text and is closed
                if (top != _unexpected)
                {
                    _unexpected = top;
                    _unexpectedSince = DateTime.Now;
                }
                else if (top != null && DateTime.Now - _unexpectedSince > TimeSpan.FromSeconds(5))
                {
                    Failure = new Exception("unexpected dialog " + top.GetType().Name + ": " + top.Text + " / " +
                        string.Join(" | ", All(top).Where(c => !(c is Button) && !string.IsNullOrEmpty(c.Text)).Select(c => c.Text)));
                    Answers.Clear();
                    _unexpected = null;
                    top.Close();
                }
                return;
            }
            _unexpected = null;
            Action<Form> act = Answers.Dequeue().Item2;
            top.BeginInvoke((Action)(() =>
            {
                try
                {
                    act(top);
                }
                catch (Exception ex)
                {
                    // no exception may escape into the message loop: the test reads it in Until
                    Answers.Clear();
                    Failure = ex;
                    top.Close();
                }
            }));
        }

        public static UiContext Context;

        /// <summary> Pumps until the operations started in the UI context (workers) have ended. </summary>
        public static void Settle()
        {
            if (Context == null)
                return;
            DateTime end = DateTime.Now.AddSeconds(20);
            while (Context.Operations > 0 && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary> Pumps messages until cond holds (or fails after a timeout). </summary>
        public static void Until(Func<bool> cond, int timeoutMs = 20000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!cond())
            {
                if (Failure != null)
                    throw new Exception("answering a dialog failed", Failure);
                if (DateTime.Now > end)
                    throw new TimeoutException("condition not met; open: " + string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + "/" + f.Text + "/" + string.Join("|", f.Controls.Cast<Control>().Select(c => c.Text)))));
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary> The errors the UI thread raised (Application.ThreadException) while the action ran. </summary>
        public static List<Exception> Errors(Action act)
        {
            var errors = new List<Exception>();
            System.Threading.ThreadExceptionEventHandler record = (sender, e) => errors.Add(e.Exception);
            Application.ThreadException += record;
            try
            {
                act();
            }
            finally
            {
                Application.ThreadException -= record;
            }
            return errors;
        }

        public static void Pump(int ms = 200)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        public static IEnumerable<Control> All(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control d in All(child))
                    yield return d;
            }
        }

        public static T FirstOf<T>(Control c) where T : Control
        {
            foreach (Control child in c.Controls)
            {
                if (child is T)
                    return (T)child;
                T found = FirstOf<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary> Sets a field of the record editor and presses its save button. </summary>
        public static void FillAndSave(RowEditForm form, params object[] nameValues)
        {
            for (int i = 0; i < nameValues.Length; i += 2)
                form.MainEditor.RECI.GetControlRow((string)nameValues[i]).SetValue(nameValues[i + 1]);
            (form.Controls["SaveBtn"] as Button).PerformClick();
        }

        public static void Press(Form form, string buttonName)
        {
            (form.Controls.Find(buttonName, true).First() as Button).PerformClick();
        }

        public static int Count(string sql)
        {
            return Convert.ToInt32(VDB.SQLExec(sql).GC(0, 0));
        }
    }
}

namespace ObleNix.Tests.CommonUI
{
    public static class FormExtensions
    {
        public static T Find<T>(this Control form, string name) where T : Control
        {
            return form.Controls.Find(name, true).OfType<T>().First();
        }

        /// <summary> Presses the button of a message box (Mono's MessageBox too) that gives result. </summary>
        public static void PressResult(this Form form, DialogResult result)
        {
            foreach (Button b in AllButtons(form))
                if (b.DialogResult == result)
                {
                    b.PerformClick();
                    return;
                }
            form.DialogResult = result;
        }

        private static System.Collections.Generic.IEnumerable<Button> AllButtons(Control c)
        {
            foreach (Control child in c.Controls)
            {
                if (child is Button)
                    yield return (Button)child;
                foreach (Button b in AllButtons(child))
                    yield return b;
            }
        }
    }
}

namespace ObleNix.Tests.CommonUI
{
    /// <summary>
    /// The UI thread's synchronization context: posts run on the thread that made it when it
    /// pumps (through a control of its own); counts the asynchronous operations (BackgroundWorker
    /// runs) that have started and not yet ended.
    /// </summary>
    public sealed class UiContext : System.Threading.SynchronizationContext
    {
        private readonly Control target = new Control();
        private int operations;
        public readonly System.Threading.Thread Thread = System.Threading.Thread.CurrentThread;

        public UiContext()
        {
            target.CreateControl();
        }

        public int Operations
        {
            get { return operations; }
        }

        public override void Post(System.Threading.SendOrPostCallback d, object state)
        {
            target.BeginInvoke(d, state);
        }

        public override void Send(System.Threading.SendOrPostCallback d, object state)
        {
            if (target.InvokeRequired)
                target.Invoke(d, state);
            else
                d(state);
        }

        public override void OperationStarted()
        {
            System.Threading.Interlocked.Increment(ref operations);
        }

        public override void OperationCompleted()
        {
            System.Threading.Interlocked.Decrement(ref operations);
        }

        public override System.Threading.SynchronizationContext CreateCopy()
        {
            return this;
        }
    }

    /// <summary>
    /// A UI test: once it is over, pumps until the workers it started have handed in their
    /// completion, so that none stays pending in a queue nobody pumps (and none keeps a shared
    /// worker such as the dumper's busy for the tests after it).
    /// </summary>
    public abstract class UiTest : IDisposable
    {
        public void Dispose()
        {
            UiHost.Settle();
        }
    }
}
