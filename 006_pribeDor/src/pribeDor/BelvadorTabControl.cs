using System;
using System.Windows.Forms;

namespace pribeDor
{
    /// <summary>
    /// The wizard's tab control: its pages are the steps, and the tab headers are hidden so the buttons lead from step to step.
    /// </summary>
    public class BelvadorTabControl : TabControl
    {
        const int TCM_ADJUSTRECT = 0x1328;

        protected override void WndProc(ref Message m)
        {
            // Windows asks for the display area: answering it leaves no room for the headers (outside the designer).
            if (m.Msg == TCM_ADJUSTRECT && !DesignMode)
                m.Result = (IntPtr)1;
            else
                base.WndProc(ref m);
        }
    }
}
