/*
 * Shows a gateway's name and an image chosen by its type; assigning Gateway refreshes both.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Belvador;

namespace ZalleDex
{
    public partial class GatewayLabel : UserControl
    {
        #region _Gateway
        private Belvador.Gateway _Gateway;
        public Belvador.Gateway Gateway
        {
            get { return _Gateway; }
            // Setting null throws in SetUI, which reads Gateway.Name.
            set
            {
                _Gateway = value;
                this.SetUI();
            }
        }
        #endregion

        public GatewayLabel()
        {
            InitializeComponent();
        }

        private void SetUI()
        {
            uxName.Text = Gateway.Name;
            // The theme entry PathForGateway is a format string whose {0} receives GatewayTypeID.
            // The result is appended to the pack URI of the Express assembly.
            string path = "pack://application:,,,/Express;component" + string.Format(Desktop.themeDict["PathForGateway"], Gateway.GatewayTypeID);
            uxGatewayImage.Source = new BitmapImage(new Uri(path, UriKind.Absolute));
        }
    }
}
