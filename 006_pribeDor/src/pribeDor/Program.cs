using System;
using System.Windows.Forms;

namespace pribeDor
{
    static class Program
    {
        /// <summary>
        /// Starts the setup wizard. The installer passes "Update" or "Repair" for an existing installation.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1(args.Length > 0 ? args[0] : "Install"));
        }
    }
}

// Named by Form1.InitializeComponent.cs's usings only.
namespace BelvadorEnterprise
{
}
