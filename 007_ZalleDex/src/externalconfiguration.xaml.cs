/*
 * Edits the SMTP settings used for notification emails, stored as named ConfigData values. Loading
 * fills each field from its stored value. Test sends one message with the values on screen, not
 * the stored ones, except that an empty password box falls back to the stored password. Save
 * writes every field back and then raises FormClose so the host can close the control; the
 * password box starts empty and is saved only when something was typed.
 */
using System;
using System.Net.Mail;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Belvador;
using EllaTix;

namespace ZalleDex
{
    public partial class ExternalConfiguration : UserControl, ISelfClosingControl
    {
        public ExternalConfiguration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the fields on each load; ToBool turns the stored text of the two flags into
        /// checkbox states.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            uxFullName.Text = ConfigData.FindValue("FullName");
            uxToEmail.Text = ConfigData.FindValue("ToEmail");
            uxSendEmail.IsChecked = ConfigData.FindValue("SendNotificationEmail").ToBool();
            uxFromEmail.Text = ConfigData.FindValue("FromEmail");
            uxFromName.Text = ConfigData.FindValue("FromName");
            uxSMTP.Text = ConfigData.FindValue("SMTP");
            uxSMTPPort.Text = ConfigData.FindValue("SMTPPort");
            uxSMTPUser.Text = ConfigData.FindValue("SMTPUser");
            uxEnableSSL.IsChecked = ConfigData.FindValue("EnableSSL").ToBool();
        }

        public event EventHandler FormClose;
        /// <summary>
        /// Raises FormClose only when a handler is attached; Save, Cancel and unloading all call
        /// it.
        /// </summary>
        void OnFormClose()
        {
            if (FormClose != null)
                FormClose(this, new EventArgs());
        }

        /// <summary>
        /// Tests with the current, possibly unsaved field values; the send runs synchronously on
        /// the UI thread, so the window does not respond until the server answers or the send
        /// fails.
        /// </summary>
        private void Test_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The host comes from uxSMTP; the using blocks dispose the client and the message
                // even when Send throws.
                using (SmtpClient client = new SmtpClient(uxSMTP.Text))
                {
                // Port text goes through the ToInt extension; a bad value and any SMTP error end
                // in the catch, which shows the exception message.
                client.Port = uxSMTPPort.Text.ToInt();
            
                string password = ConfigData.FindValue("SMTPPassword");
                // An empty password box means the stored password is kept, matching how Save
                // treats it.
                if(uxSMTPPassword.Password.Length > 0)
                    password = uxSMTPPassword.Password;
                client.Credentials = new System.Net.NetworkCredential(uxSMTPUser.Text, password);

                client.EnableSsl = uxEnableSSL.IsChecked.ToBool();

                using (MailMessage message = new MailMessage())
                {
                message.From = new MailAddress(uxFromEmail.Text, uxFromName.Text);
                message.To.Add(new MailAddress(uxToEmail.Text, uxFullName.Text));
                message.Subject = "Sensor Notification Test";
                message.Body = "This is a test message.";
                // The body is flagged as HTML, though the test text has no markup.
                message.IsBodyHtml = true;

                client.Send(message);
                // Message boxes are queued with BeginInvoke, so they appear after this handler
                // returns instead of inside it.
                this.Dispatcher.BeginInvoke(new Action<string>((String msg) => { 
                    MessageBox.Show(msg);
                }), "Email sent! Check inbox to ensure delivery");
                }
                }
            }
            catch (Exception ex)
            {
                this.Dispatcher.BeginInvoke(new Action<string>((String error) => { 
                    MessageBox.Show(error);
                }), ex.Message);

            }
        }

        /// <summary>
        /// Writes each field to its ConfigData entry and saves it one at a time; a throw midway
        /// leaves the earlier entries saved and the later ones unchanged, and FormClose is then not
        /// raised.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            ConfigData themp = ConfigData.Find("FullName");
            themp.Value = uxFullName.Text;
            themp.Save();

            themp = ConfigData.Find("ToEmail");
            themp.Value = uxToEmail.Text;
            themp.Save();

            themp = ConfigData.Find("SendNotificationEmail");
            // IsChecked is a nullable bool, so this stores "True" or "False", or an empty string
            // for the indeterminate state.
            themp.Value = uxSendEmail.IsChecked.ToString();
            themp.Save();

            themp = ConfigData.Find("FromEmail");
            themp.Value = uxFromEmail.Text;
            themp.Save();

            themp = ConfigData.Find("FromName");
            themp.Value = uxFromName.Text;
            themp.Save();

            themp = ConfigData.Find("SMTP");
            themp.Value = uxSMTP.Text;
            themp.Save();

            themp = ConfigData.Find("SMTPPort");
            themp.Value = uxSMTPPort.Text;
            themp.Save();

            themp = ConfigData.Find("SMTPUser");
            themp.Value = uxSMTPUser.Text;
            themp.Save();

            // The password is saved only when typed, so opening the dialog and saving it keeps the
            // stored password.
            if (uxSMTPPassword.Password.Length > 0)
            {
                themp = ConfigData.Find("SMTPPassword");
                themp.Value = uxSMTPPassword.Password;
                themp.Save();
            }

            themp = ConfigData.Find("EnableSSL");
            themp.Value = uxEnableSSL.IsChecked.ToString();
            themp.Save();

            OnFormClose();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            OnFormClose();
        }

        /// <summary>
        /// Unloading raises FormClose too, so the host hears of every removal, even one that
        /// skipped Save and Cancel.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            OnFormClose();
        }
    }
}
