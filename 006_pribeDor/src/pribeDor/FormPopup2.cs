/*
 * Builds a fixed-size completion notice in code with a single OK button that closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace pribeDor
{
    /// <summary>
    /// Tells that the setup is complete.
    /// </summary>
    public class FormPopup2 : Form
    {
        public FormPopup2()
        {
            Text = "Enterprise Setup";
            ClientSize = new Size(360, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;

            Label done = new Label
            {
                Text = "The Enterprise setup is complete.\r\nThe Enterprise server and its web site are ready to use.",
                Location = new Point(12, 12),
                Size = new Size(336, 50)
            };
            // DialogResult.OK lets the button close the modal dialog without a Click handler;
            // AcceptButton makes Enter do the same.
            Button ok = new Button { Text = "OK", Location = new Point(272, 72), DialogResult = DialogResult.OK };
            Controls.AddRange(new Control[] { done, ok });
            AcceptButton = ok;
        }
    }
}
