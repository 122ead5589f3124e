/*
 * Lets the user enter a gateway by hand. It validates six inputs, builds a Gateway from them and
 * the chosen GatewayType, and inserts it. It then hands the gateway to the hosting Desktop and
 * switches the main view to its details. Cancel returns to the Welcome view. Both handlers use
 * DesktopInstance, so the host must assign it before either button is clicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Belvador;
using EllaTix;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for ManualGatewayAdd.xaml
    /// </summary>
    public partial class ManualGatewayAdd : UserControl, IMainNavigation
    {
        public Desktop DesktopInstance {get; set;}

        public ManualGatewayAdd()
        {
            InitializeComponent();
            // Types come from GatewayType.LoadAll and are displayed by Name. Save_Click reads back
            // the selected GatewayType object itself.
            List<GatewayType> gtypes = GatewayType.LoadAll();
            uxGatewayType.ItemsSource = gtypes;
            uxGatewayType.DisplayMemberPath = "Name";
        }

        /// <summary>
        /// Every check runs and sets its own error label before the single return, so one click
        /// reports all missing fields at once. A passing check writes a space to clear an earlier
        /// message.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            GatewayType gType = uxGatewayType.SelectedItem as GatewayType;
            string gRadioBand = uxGatewayRadioBand.Text;
            Version apnVersion = null;
            bool invalid = false;

            if(string.IsNullOrEmpty(this.uxGatewayID.Text))
            {
                this.uxGatewayIDError.Content = "GatewayID is Required";
                invalid = true;
            }
            else
            {
                this.uxGatewayIDError.Content = " ";
            }

            if (string.IsNullOrEmpty(this.uxGatewayName.Text))
            {
                this.uxGatewayNameError.Content = "Gateway name is Required";
                invalid = true;
            }
            else
            {
                this.uxGatewayNameError.Content = " ";
            }

            if(gType == null)
            {
                this.uxGatewayTypeError.Content = "Gateway type is Required";
                invalid = true;
            }
            else
            {
                this.uxGatewayTypeError.Content = " ";
            }

            if (string.IsNullOrEmpty(gRadioBand))
            {
                this.uxGatewayRadioBandError.Content = "Gateway radio band is Required";
                invalid = true;
            }
            else
            {
                this.uxGatewayRadioBandError.Content = " ";
            }

            // System.Version needs at least major.minor, so "2.1" parses while "2" or an empty box
            // throws. A failed parse leaves apnVersion null, and the required message is shown.
            try { apnVersion = new System.Version(this.uxAPNFirmware.Text); }
            catch (Exception) { this.uxAPNFirmwareError.Content = "APN Firmware Version is Required"; }
            if (apnVersion == null)
            {
                this.uxAPNFirmwareError.Content = "APN Firmware Version is Required";
                invalid = true;
            }
            else
            {
                this.uxAPNFirmwareError.Content = " ";
            }

            System.Version gatewayVersion = null;
            try { gatewayVersion = new System.Version(this.uxGatewayFirmware.Text); }
            catch (Exception) { this.uxGatewayFirmwareError.Content = "Gateway Version Required"; }
            if (gatewayVersion == null)
            {
                this.uxGatewayFirmwareError.Content = "Gateway Version Required";
                invalid = true;
            }
            else
            {
                this.uxGatewayFirmwareError.Content = " ";
            }
            

            if (invalid)
                return;

            try
            {             
                // The raw firmware texts are stored, not the parsed Version objects, so the
                // parsing above serves only as validation. TransmitPower starts at the selected
                // type's default.
                Gateway gateway = new Gateway
                {
                    GatewayID = uxGatewayID.Text.ToInt(),
                    Name = this.uxGatewayName.Text,
                    RadioBand = gRadioBand,
                    APNFirmwareVersion = this.uxAPNFirmware.Text,
                    GatewayFirmwareVersion = this.uxGatewayFirmware.Text,          
                    GatewayTypeID = gType.GatewayTypeID,
                    MacAddress = this.uxMacAddress.Text,
                    TransmitPower = gType.DefaultTransmitPower,
                    CSNetID = 1,
                };

                if (gateway.GatewayTypeID == 7)
                    gateway.RequestConfigPage = true;

                // Property-change notifications are turned on only after the row is inserted. The
                // gateway joins the shared list only once the insert succeeds.
                gateway.ForceInsert();
                gateway.SuppressPropertyChangedEvent = false;

                DesktopInstance.GatewayList.Add(gateway);
                DesktopInstance.SetMainContent(new GatewayDetails(gateway));
            }
            catch (Exception ex)
            {
                // A duplicate GatewayID is recognised by the database error text and reported
                // without logging. Any other failure gets a generic message, and its full
                // exception is logged.
                if (ex.Message.Contains("PRIMARY KEY must be unique"))
                {
                    MessageBox.Show("This gateway exists in the database");
                }
                else
                {
                    MessageBox.Show("Error adding gateway to database");
                    Desktop.Log(ex.ToString());
                }
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DesktopInstance.SetMainContent(new Welcome(this.DesktopInstance));
        }
    }
}
