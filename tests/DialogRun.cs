using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using BurnMedia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EZBurner.Tests
{
    /// <summary>
    /// The test machine: stand-in drives under IMAPI2_DRIVES, settings in a folder of their own,
    /// and the output folder (with lang.ini) as the current directory.
    /// </summary>
    internal static class Stand
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "ezburner-tests-" + Guid.NewGuid().ToString("N"));

        public static readonly string Drives = Path.Combine(Root, "drives");

        static Stand()
        {
            Directory.CreateDirectory(Drives);
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(Root, true);
            Environment.SetEnvironmentVariable("IMAPI2_DRIVES", Drives);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "settings"));
            Directory.SetCurrentDirectory(Path.GetDirectoryName(typeof(Stand).Assembly.Location));
        }

        /// <summary>
        /// Removes every drive, then makes one per letter: no media for null, else a disc holding
        /// the bytes (none: blank).
        /// </summary>
        public static void Machine(params object[] drives)
        {
            foreach (string dir in Directory.GetDirectories(Drives))
                Directory.Delete(dir, true);
            for (int i = 0; i < drives.Length; i += 2)
            {
                string dir = Directory.CreateDirectory(Path.Combine(Drives, drives[i].ToString())).FullName;
                if (drives[i + 1] != null)
                    File.WriteAllBytes(Path.Combine(dir, "disc"), (byte[])drives[i + 1]);
            }
        }

        public static string Disc(char letter, string file = "disc")
        {
            return Path.Combine(Drives, letter.ToString(), file);
        }

        public static byte[] Image(int size)
        {
            byte[] data = new byte[size];
            new Random(size).NextBytes(data);
            return data;
        }
    }

    /// <summary>
    /// Starts EZBurner's entry point with a command line, answers the message boxes and the file
    /// picker that its dialog opens, and runs the test's steps on the dialog.
    /// </summary>
    internal class DialogRun
    {
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        private static readonly Type MessageBoxForm = typeof(Form).Assembly.GetType("System.Windows.Forms.MessageBox+MessageBoxForm");

        private static readonly BlockingCollection<Action> UiWork = new BlockingCollection<Action>();

        private static DialogRun _current;

        private static bool _stuck;

        /// <summary>The texts of the message boxes shown, in order.</summary>
        public readonly List<string> Messages = new List<string>();

        /// <summary>The button pressed in each message box.</summary>
        public Func<string, DialogResult> Answer = text => DialogResult.OK;

        /// <summary>The file chosen in the picker; null cancels it.</summary>
        public string Pick;

        private readonly List<Func<Form, bool>> _steps = new List<Func<Form, bool>>();

        private readonly Dictionary<Form, DateTime> _shown = new Dictionary<Form, DateTime>();

        private int _step;

        private bool _busy;

        private Exception _error;

        static DialogRun()
        {
            Thread ui = new Thread(() =>
            {
                Application.ThreadException += (s, e) => _current.Fail(e.Exception);
                foreach (Action work in UiWork.GetConsumingEnumerable())
                    work();
            });
            ui.IsBackground = true;
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
        }

        /// <summary>
        /// Runs the action on the one thread that every window of the tests lives on: Mono posts a
        /// BackgroundWorker's events to the thread that made the first window.
        /// </summary>
        public static void OnUiThread(Action action)
        {
            Assert.False(_stuck, "An earlier test left the windows' thread stuck.");
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            UiWork.Add(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                done.Set();
            });
            _stuck = !done.Wait(TimeSpan.FromSeconds(30));
            Assert.False(_stuck, "The windows' thread did not finish.");
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>Adds a step, run on the dialog until it returns true.</summary>
        public DialogRun Until(Func<Form, bool> step)
        {
            _steps.Add(step);
            return this;
        }

        public DialogRun Then(Action<Form> step)
        {
            return Until(f => { step(f); return true; });
        }

        /// <summary>Runs the program until its dialog closes, and checks that every step ran.</summary>
        public void Run(params string[] args)
        {
            OnUiThread(() =>
            {
                _current = this;
                // Mono's picker opens in the folder it used last, which may be gone by now.
                if (Pick != null)
                    typeof(Form).Assembly.GetType("System.Windows.Forms.MWFConfig").GetMethod("SetValue")
                        .Invoke(null, new object[] { "FileDialog", "LastFolder", Path.GetDirectoryName(Pick) });
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 20 };
                timer.Tick += Tick;
                timer.Start();
                try
                {
                    typeof(FormBurnISOtoDisk).Assembly.EntryPoint.Invoke(null, new object[] { args });
                }
                catch (TargetInvocationException ex)
                {
                    Fail(ex.InnerException);
                }
                timer.Dispose();
            });
            if (_error != null)
                throw new Exception("The dialog failed at step " + _step + "; messages: " + string.Join(" | ", Messages), _error);
            Assert.Equal(_steps.Count, _step);
        }

        public static T Find<T>(Form dialog, string name) where T : Control
        {
            return (T)dialog.Controls.Find(name, true).Single();
        }

        private void Fail(Exception ex)
        {
            if (_error == null)
                _error = ex;
            foreach (Form form in Application.OpenForms.Cast<Form>().Reverse().ToArray())
                form.Dispose();
        }

        private void Tick(object sender, EventArgs e)
        {
            try
            {
                Drive();
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        private void Drive()
        {
            // Mono keeps a form that closed while loading among the open forms, disposed.
            Form[] forms = Application.OpenForms.Cast<Form>().Where(f => !f.IsDisposed).ToArray();
            // A box or picker is answered as a user would: after a moment, and then on every tick
            // until it closes. Mono loses clicks that come while it is still opening.
            // The newest box is the one in front.
            foreach (Form form in forms.Reverse().Where(f => f.Visible && (f.GetType() == MessageBoxForm || f.GetType().Name == "DialogForm")))
            {
                bool box = form.GetType() == MessageBoxForm;
                string text = box ? (string)MessageBoxForm.GetField("msgbox_text", Private).GetValue(form) : null;
                if (!_shown.ContainsKey(form))
                {
                    _shown.Add(form, DateTime.Now);
                    if (box)
                        Messages.Add(text);
                }
                if (DateTime.Now - _shown[form] < TimeSpan.FromMilliseconds(300))
                    return;
                Button button;
                if (box)
                {
                    // Its buttons set the answer when clicked, and are known by their texts.
                    string answer = Answer(text).ToString();
                    button = ((Button[])MessageBoxForm.GetField("buttons", Private).GetValue(form)).First(b => b != null && b.Text.Replace("&", "") == answer);
                }
                else
                {
                    object picker = form.GetType().GetField("owner", Private).GetValue(form);
                    ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Private).GetValue(picker)).Text = Pick;
                    button = (Button)typeof(FileDialog).GetField(Pick == null ? "cancelButton" : "openSaveButton", Private).GetValue(picker);
                }
                // Posted, so that a box the click opens leaves this timer free to answer it.
                form.BeginInvoke((Action)button.PerformClick);
                return;
            }
            Form dialog = forms.FirstOrDefault(f => f is FormBurnISOtoDisk || f is FormBurnISOtoDiscCopy);
            if (_busy || dialog == null || !dialog.Visible || _step >= _steps.Count)
                return;
            // Posted, so that a step that opens a message box leaves this timer free to answer it.
            _busy = true;
            dialog.BeginInvoke((Action)(() =>
            {
                try
                {
                    // Steps wait for the dialog's own code: its loading (which pumps messages)
                    // and any message box or picker it has open.
                    string[] stack = new StackTrace().GetFrames().Select(f => f.GetMethod().Name).ToArray();
                    if (stack.Count(n => n == "RunLoop") == 1 && !stack.Contains("DoEvents") && _steps[_step](dialog))
                        _step++;
                }
                catch (Exception ex)
                {
                    Fail(ex);
                }
                finally
                {
                    _busy = false;
                }
            }));
        }
    }
}
