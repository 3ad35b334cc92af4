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
            GlobSet.AppPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";
            TestDatabase.Open();
            // the program's ini.xml, not a copy that another run left in the user's folder
            XmlDocument ini = new XmlDocument();
            ini.Load(System.IO.Path.Combine(GlobSet.XMLSPath, "ini.xml"));
            XMLService.SetXML("ini", ini);
            if (CMFC == null)
            {
                CMFC = new CommonMainFormComponent();
                _timer = new Timer { Interval = 50 };
                _timer.Tick += Answer;
                _timer.Start();
            }
            if (Main == null || Main.IsDisposed)
            {
                Main = new Form { IsMdiContainer = true, Width = 1000, Height = 700 };
                CMFC.TheToolBox = new DToolBox();
                Main.Controls.Add(CMFC.TheToolBox.PanelControl);
                Main.Show();
            }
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
            Answers.Enqueue(Tuple.Create(typeof(T), (Action<Form>)(f => act((T)f))));
        }

        private static void Answer(object sender, EventArgs e)
        {
            if (Answers.Count == 0)
                return;
            Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
            if (top == null || !Answers.Peek().Item1.IsInstanceOfType(top))
                return;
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
