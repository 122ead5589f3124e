using System;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using EllaTix;

namespace ZalleDex
{
    /// <summary>
    /// The Admin screen (Help > Admin): runs an update script against the local database, the way Desktop runs
    /// DataBaseScript.UpdateScripts at start, then reloads the sensor and gateway lists.
    /// </summary>
    public partial class SqlUpdateEdit : UserControl, IMainNavigation
    {
        public Desktop DesktopInstance { get; set; }

        public SqlUpdateEdit()
        {
            InitializeComponent();
        }

        private void Run_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Database.ExecuteNonQuery(uxSql.Text);
                TimedCache.ClearAll();
                Desktop.Log("Admin SQL update run");
                uxMessage.Content = "Update complete";

                DesktopInstance.LoadSensors();
                DesktopInstance.LoadGateways();
            }
            catch (Exception ex)
            {
                uxMessage.Content = "Update failed: " + ex.Message;
                Desktop.Log(ex.Message);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DesktopInstance.SetMainContent(new Welcome(DesktopInstance));
        }
    }
}
