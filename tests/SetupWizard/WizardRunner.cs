/*
 * Drives the setup wizard form from tests. The constructor points the process's Program Files
 * variable and the default database at a fresh temp folder. It then runs the form on its own STA
 * thread with a message loop and blocks until the form is shown. Other access to the form goes
 * through Do, which marshals onto that thread. Meanwhile a WinForms timer on the same thread
 * closes every other open form and records its text. Control and Field read the form's private
 * fields by reflection, and Setting reads back what the wizard stored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EllaTix;
using pribeDor;
using Xunit;

namespace Tests.SetupWizard
{
    /// <summary>
    /// Tests in this collection run one at a time, because each runner changes process-wide state:
    /// the ProgramFiles variable and the default provider's connection string.
    /// </summary>
    [CollectionDefinition("SetupWizard", DisableParallelization = true)]
    public class SetupWizardCollection
    {
    }

    /// <summary>
    /// Runs the setup wizard's window on its own thread, as the program runs it, on a fresh local settings database.
    /// The dialogs it opens (message boxes, popups) are closed at once and their texts kept in Dialogs.
    /// </summary>
    sealed class WizardRunner : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "setupwizard-" + Guid.NewGuid().ToString("N"));
        public readonly List<string> Dialogs = new List<string>();
        public Form1 Form;
        readonly Thread _Thread;

        public WizardRunner(string installationType = "Install")
        {
            Directory.CreateDirectory(Folder);
            // Where Windows has "Program Files": the wizard makes its "Enterprise Server" folder there.
            Environment.SetEnvironmentVariable("ProgramFiles", Folder);
            // Set before the form is created on the thread below, so the wizard opens the temp
            // database, e.g. <temp>/setupwizard-<guid>/EnterpriseSetup.sqlite.
            Database.DefaultProvider.ConnectionString = "Data Source=" + Path.Combine(Folder, "EnterpriseSetup.sqlite");
            ManualResetEvent shown = new ManualResetEvent(false);
            _Thread = new Thread(() =>
            {
                Form = new Form1(installationType);
                // Created on the UI thread, so its Tick runs there every 100 ms while
                // Application.Run pumps messages, and it can reach the open forms.
                System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 100 };
                closer.Tick += (s, e) => CloseDialogs();
                closer.Start();
                Form.Shown += (s, e) => shown.Set();
                Application.Run(Form);
                closer.Dispose();
            });
            // Windows Forms needs a single-threaded apartment; a background thread does not keep
            // the test process alive if the wizard never closes.
            _Thread.SetApartmentState(ApartmentState.STA);
            _Thread.IsBackground = true;
            _Thread.Start();
            // The test waits for the Shown event; if it has not come after 20 s, the constructor
            // fails here.
            Assert.True(shown.WaitOne(20000), "the wizard did not open");
        }

        void CloseDialogs()
        {
            foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f != Form).ToList())
            {
                // Takes the text from a private msgbox_text field when the dialog's type has one;
                // any other dialog is described by its labels' texts joined with spaces.
                FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                string message = text != null ? (string)text.GetValue(dialog) : string.Join(" ", dialog.Controls.OfType<Label>().Select(l => l.Text));
                lock (Dialogs)
                {
                    // Dialogs keeps each distinct text once, however many ticks see the same
                    // dialog.
                    if (Dialogs.Contains(message))
                        continue;
                    Dialogs.Add(message);
                }
                dialog.BeginInvoke(new Action(dialog.Close));
            }
        }

        public T Control<T>(string name)
        {
            // Looks up a private instance field of Form1 by name; a wrong name makes GetField
            // return null and this call throw NullReferenceException.
            return (T)typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form);
        }

        public T Field<T>(string name)
        {
            // Also finds static fields, for which the Form argument is ignored.
            return (T)typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Static).GetValue(Form);
        }

        public void Do(Action action)
        {
            // Invoke runs the action synchronously on the wizard's thread and rethrows its
            // exception here, so a failure inside the action surfaces in the test.
            Form.Invoke(action);
        }

        public void SetText(string control, string text)
        {
            Do(() => Control<Control>(control).Text = text);
        }

        public string Text(string control)
        {
            string text = null;
            Do(() => text = Control<Control>(control).Text);
            return text;
        }

        /// <summary>Shows the page, as the wizard's buttons do, and clicks the button on it.</summary>
        public void Click(string page, string button)
        {
            Do(() =>
            {
                // The tab is selected first because PerformClick does nothing for a button that
                // cannot be selected, as on a page that is not shown.
                Control<TabControl>("DBConnectionTab").SelectedTab = Control<TabPage>(page);
                Control<Button>(button).PerformClick();
            });
        }

        public bool WaitFor(Func<bool> condition, int milliseconds = 15000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Polls every 100 ms, evaluating the condition on the UI thread; with the default
            // 15000 ms, a condition that stays false is checked about 150 times before this
            // returns false.
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                bool met = false;
                Do(() => met = condition());
                if (met)
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }

        /// <summary>A setting the wizard stored in its local database.</summary>
        public string Setting(string key)
        {
            string value = null;
            // The connection string is set again inside the call, on the provider that is default
            // there, so it points at the same file the wizard wrote.
            Database.UsingProvider("SQLite", () =>
            {
                Database.DefaultProvider.ConnectionString = "Data Source=" + Path.Combine(Folder, "EnterpriseSetup.sqlite");
                value = EnterpriseSetup.Find(key).Value;
            });
            return value;
        }

        public static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Dispose()
        {
            try
            {
                // Posted with BeginInvoke so Dispose does not block on the UI thread; an exception
                // from a form already gone is ignored.
                if (Form.IsHandleCreated)
                    Form.BeginInvoke(new Action(Form.Close));
            }
            catch (Exception)
            {
            }
            // Waits up to 5 s for Application.Run to return; folder deletion errors are then
            // swallowed so cleanup does not fail a test.
            _Thread.Join(5000);
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (Exception)
            {
            }
        }
    }
}
