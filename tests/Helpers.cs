/*
 * Provides the two fixtures the test classes use: StandIn starts a bash script from stubs/ that
 * serves the given devices on a new pseudo-terminal path, and Ui builds the program's main window
 * and drives its screens in the test process. Ui relies on a 100 ms Windows Forms timer to answer
 * modal message boxes and file dialogs, which hold up the test's calls until closed; it records
 * message texts and takes file names from a queue. Screens live as Forms inside the main window's
 * panel1, which is where Screen, Shown and Dispose look. Click, Follow and WaitFor pump
 * Application.DoEvents so the program reacts before the test checks anything.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MINEFEN;
using Xunit;

namespace VALNEVIO.Tests
{
    // Runs the device stand-in of stubs/ on its own pseudo-terminal for one test.
    public sealed class StandIn : IDisposable
    {
        /// <summary>
        /// Shared by all StandIns in the test run; Interlocked.Increment hands each a distinct
        /// number, so the first port is /dev/ttyUSB21.
        /// </summary>
        static int next_port = 20;
        readonly Process process;
        public readonly string Port;

        public StandIn(params string[] devices) : this(null, devices) { }

        // The devices answer the boot prompt and write an uploaded image to firmware.
        public static StandIn Booting(string firmware, params string[] devices)
        {
            return new StandIn(firmware, devices);
        }

        /// <summary>
        /// Four levels up from the test binary's directory is taken as the root that holds stubs/;
        /// each device spec is wrapped in single quotes so it reaches the script as one argument.
        /// </summary>
        StandIn(string firmware, string[] devices)
        {
            Port = "/dev/ttyUSB" + Interlocked.Increment(ref next_port);
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
            string args = root + "/stubs/start.sh --no-program --port " + Port
                + (firmware == null ? "" : " --firmware " + firmware) + " '" + string.Join("' '", devices) + "'";
            process = Process.Start(new ProcessStartInfo("bash", args) { UseShellExecute = false });
            // Waits up to 100 times 100 ms, 10 seconds, for the script to create the port path,
            // then 300 ms more; the constructor returns even if the path never appeared.
            for (int i = 0; i < 100 && !File.Exists(Port); i++) Thread.Sleep(100);
            Thread.Sleep(300);
        }

        public void Dispose()
        {
            // Kills the script only if it is still running, then waits up to 5 seconds for it to
            // end.
            if (!process.HasExited) Process.Start("kill", process.Id.ToString()).WaitForExit();
            process.WaitForExit(5000);
        }
    }

    // Drives the program's own screens as a user would, and answers its dialogs.
    public sealed class Ui : IDisposable
    {
        /// <summary>
        /// Texts of every message box answered, oldest first.
        /// </summary>
        public readonly List<string> Messages = new List<string>();
        /// <summary>
        /// File names for the next file dialogs, one per dialog; when empty, a dialog is cancelled.
        /// </summary>
        public readonly Queue<string> FileNames = new Queue<string>();
        /// <summary>
        /// When set, each timer tick presses the visible Cancel button of VALNEVIOUtil.PRB.
        /// </summary>
        public bool CancelProgress = false;
        readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        public readonly background Main;

        public Ui()
        {
            // The main window is shown and its messages pumped before the timer starts.
            Main = new background();
            Main.Show();
            Application.DoEvents();
            timer.Interval = 100;
            timer.Tick += AnswerDialogs;
            timer.Start();
        }

        /// <summary>
        /// Returns the most recently added screen of that type in panel1; earlier screens of the
        /// same type may still be there.
        /// </summary>
        public T Screen<T>() where T : Form
        {
            return Main.panel1.Controls.OfType<T>().Last();
        }

        /// <summary>
        /// Throws unless exactly one screen in panel1 is visible.
        /// </summary>
        public Form Shown
        {
            get { return Main.panel1.Controls.OfType<Form>().Single(f => f.Visible); }
        }

        /// <summary>
        /// Goes from the start screen to ConnInfo and selects the port; the assertion fails if the
        /// port is not among the combo box items, since SelectedItem then leaves the text
        /// unchanged.
        /// </summary>
        public ConnInfo ConnInfo(string port)
        {
            Click(Screen<StartUp>(), "btnStart");
            ConnInfo conn = Screen<ConnInfo>();
            conn.cBoxCommPort.SelectedItem = port;
            Assert.Equal(port, conn.cBoxCommPort.Text);
            return conn;
        }

        /// <summary>
        /// Searches all nested controls and returns the first with that name; First throws if none
        /// exists and the cast throws if it is of another type.
        /// </summary>
        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).First();
        }

        /// <summary>
        /// Several buttons may share a name across pages; visible ones sort first because false
        /// orders before true.
        /// </summary>
        public static void Click(Control parent, string name)
        {
            Button button = parent.Controls.Find(name, true).OfType<Button>().OrderBy(b => !b.Visible).First();
            Assert.True(button.Enabled, name + " is disabled");
            button.PerformClick();
            Application.DoEvents();
        }

        /// <summary>
        /// LinkClicked is raised through the protected OnLinkClicked, reached by reflection, with
        /// the link's first Link.
        /// </summary>
        public static void Follow(LinkLabel link)
        {
            Assert.True(link.Enabled, link.Name + " is disabled");
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
            Application.DoEvents();
        }

        // Lets the program run until the condition holds, as a user would wait.
        public static void WaitFor(Func<bool> condition, int seconds)
        {
            // Checks every 50 ms while pumping messages; the condition is tested once more after
            // the deadline, so a success at the last moment still passes.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            Assert.True(condition(), "waited " + seconds + " s in vain");
        }

        public string LastMessage
        {
            get { return Messages.Count == 0 ? "" : Messages[Messages.Count - 1]; }
        }

        /// <summary>
        /// Runs on each tick, also inside a modal dialog's own message loop. The form list is
        /// copied first because answering a dialog closes it and changes Application.OpenForms.
        /// Message boxes and file dialogs are recognised by type names and private fields of the
        /// Windows Forms implementation in use.
        /// </summary>
        void AnswerDialogs(object sender, EventArgs e)
        {
            if (CancelProgress && VALNEVIOUtil.PRB != null && VALNEVIOUtil.PRB.btnCancel.Visible)
                VALNEVIOUtil.PRB.btnCancel.PerformClick();
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                Type type = form.GetType();
                if (type.Name == "MessageBoxForm")
                {
                    Messages.Add((string)type.GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form));
                    // OK, or Yes where the box asks yes or no
                    form.DialogResult = (MessageBoxButtons)type.GetField("msgbox_buttons", BindingFlags.Instance | BindingFlags.NonPublic)
                        .GetValue(form) == MessageBoxButtons.YesNo ? DialogResult.Yes : DialogResult.OK;
                }
                else if (type.Name == "DialogForm")
                {
                    // The dialog form's owner field holds the FileDialog; a queued name is typed
                    // into its file name box and the open/save handler invoked, otherwise Cancel's
                    // handler.
                    object dialog = type.GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                    BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
                    if (FileNames.Count > 0)
                    {
                        ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", flags).GetValue(dialog)).Text = FileNames.Dequeue();
                        typeof(FileDialog).GetMethod("OnClickOpenSaveButton", flags).Invoke(dialog, new object[] { null, EventArgs.Empty });
                    }
                    else
                        typeof(FileDialog).GetMethod("OnClickCancelButton", flags).Invoke(dialog, new object[] { null, EventArgs.Empty });
                }
            }
        }

        /// <summary>
        /// Stops the timer, then hides every screen and the main window.
        /// </summary>
        public void Dispose()
        {
            timer.Stop();
            foreach (Form form in Main.panel1.Controls.OfType<Form>().ToList())
                form.Hide();
            Main.Hide();
        }
    }
}
