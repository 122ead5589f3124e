using System;
using System.Drawing;
using System.Windows.Forms;

namespace pribeDor
{
    /// <summary>
    /// The wizard's tab control: its pages are the steps, and the tab headers are hidden and inert so only the buttons lead from step to step.
    /// </summary>
    public class BelvadorTabControl : TabControl
    {
        const int TCM_ADJUSTRECT = 0x1328;

        public BelvadorTabControl()
        {
            // Mono never sends TCM_ADJUSTRECT: there the headers are made too small to show or click.
            if (Type.GetType("Mono.Runtime") != null)
            {
                Appearance = TabAppearance.FlatButtons;
                ItemSize = new Size(0, 1);
                SizeMode = TabSizeMode.Fixed;
            }
        }

        protected override void WndProc(ref Message m)
        {
            // Windows asks for the display area: answering it leaves no room for the headers (outside the designer).
            if (m.Msg == TCM_ADJUSTRECT && !DesignMode)
                m.Result = (IntPtr)1;
            else
                base.WndProc(ref m);
        }

        // The keyboard moves between pages neither from the control (arrows, Home, End) nor from its pages (Ctrl+Tab, Ctrl+Page Up/Down).
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (DesignMode)
                base.OnKeyDown(e);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            Keys key = keyData & ~Keys.Shift;
            if (!DesignMode && (key == (Keys.Control | Keys.Tab) || key == (Keys.Control | Keys.PageUp) || key == (Keys.Control | Keys.PageDown)))
                return true;
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
