/*
 * Builds the yes/no dialog entirely in code. Each button's Click handler sets returnValue before
 * closing, and callers read it after ShowDialog returns.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace pribeDor
{
    /// <summary>
    /// Asks whether to skip the mail server step; returnValue is true when the user goes on without it.
    /// </summary>
    public class FormPopup : Form
    {
        public bool returnValue;

        public FormPopup()
        {
            Text = "Skip SMTP Setup";
            ClientSize = new Size(380, 130);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;

            Label question = new Label
            {
                Text = "Without an SMTP mail server the Enterprise server sends no notification e-mails.\r\nSkip the SMTP setup?",
                Location = new Point(12, 12),
                Size = new Size(356, 60)
            };
            Button yes = new Button { Text = "Yes", Location = new Point(196, 90), DialogResult = DialogResult.Yes };
            Button no = new Button { Text = "No", Location = new Point(284, 90), DialogResult = DialogResult.No };
            // The handlers set returnValue explicitly because the buttons' DialogResult values are
            // not what callers read.
            yes.Click += (s, e) => { returnValue = true; Close(); };
            no.Click += (s, e) => { returnValue = false; Close(); };
            Controls.AddRange(new Control[] { question, yes, no });
            // Enter and Escape both choose No, so any keyboard dismissal leaves returnValue false.
            AcceptButton = no;
            CancelButton = no;
        }
    }
}
