/*
 * Builds the setup form: one tab control with nine pages whose fields, status icons and Next, Back
 * and Skip buttons call Form1 handlers.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Configuration;
using System.IO;
using Microsoft.Web.Administration;
using BelvadorEnterprise;
using System.Windows.Forms.VisualStyles;
using System.ServiceProcess;
using System.IO.Compression;
using System.DirectoryServices;

namespace pribeDor {
    public partial class Form1 : Form {

        /// <summary>
        /// Layout stays suspended on every container while children are added, then resumes, so
        /// positions are computed once.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.label7 = new System.Windows.Forms.Label();
            this.DBConnectionTab = new pribeDor.BelvadorTabControl();
            this.tbWelcome = new System.Windows.Forms.TabPage();
            this.cbSQL = new System.Windows.Forms.CheckBox();
            this.imgOS = new System.Windows.Forms.Label();
            this.imgNet = new System.Windows.Forms.Label();
            this.imgMVC4 = new System.Windows.Forms.Label();
            this.imgIIS = new System.Windows.Forms.Label();
            this.pnlPreReq = new System.Windows.Forms.Panel();
            this.btnValidationCheck = new System.Windows.Forms.Button();
            this.linkLabelInstallGuide = new System.Windows.Forms.LinkLabel();
            this.btnUpdateKey = new System.Windows.Forms.Button();
            this.lblOS = new System.Windows.Forms.Label();
            this.btnGetStarted = new System.Windows.Forms.Button();
            this.lblSQL = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.lblNet = new System.Windows.Forms.Label();
            this.lblMVC4 = new System.Windows.Forms.Label();
            this.lblWelcomeAlert = new System.Windows.Forms.Label();
            this.lblIIS = new System.Windows.Forms.Label();
            this.tbActKey = new System.Windows.Forms.TabPage();
            this.ActKey_ManKey_ToolTip = new System.Windows.Forms.Label();
            this.LoadingGif = new System.Windows.Forms.Label();
            this.label46 = new System.Windows.Forms.Label();
            this.label45 = new System.Windows.Forms.Label();
            this.label44 = new System.Windows.Forms.Label();
            this.uxEncodedKey = new System.Windows.Forms.TextBox();
            this.btn3 = new System.Windows.Forms.Button();
            this.txtManKey = new System.Windows.Forms.TextBox();
            this.btnAfterKey = new System.Windows.Forms.Button();
            this.lblActText = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.ActKey_AutoKey_ToolTip = new System.Windows.Forms.Label();
            this.label40 = new System.Windows.Forms.Label();
            this.txtActKey = new System.Windows.Forms.TextBox();
            this.ServInstaller = new System.Windows.Forms.TabPage();
            this.lblGatewayService = new System.Windows.Forms.Label();
            this.btn_BackTotbActKey = new System.Windows.Forms.Button();
            this.LoadingGif7 = new System.Windows.Forms.Label();
            this.label61 = new System.Windows.Forms.Label();
            this.CreateSrvByPassbtn = new System.Windows.Forms.Button();
            this.CreateSrvNextbtn = new System.Windows.Forms.Button();
            this.CreateSrvbtn = new System.Windows.Forms.Button();
            this.tbWebSiteInfo = new System.Windows.Forms.TabPage();
            this.lbWarning = new System.Windows.Forms.Label();
            this.btn_ServInstaller = new System.Windows.Forms.Button();
            this.LoadingGif1 = new System.Windows.Forms.Label();
            this.byPassPagebtn1 = new System.Windows.Forms.Button();
            this.IISConfig_HostName_ToolTip = new System.Windows.Forms.Label();
            this.IISConfig_Port_ToolTip = new System.Windows.Forms.Label();
            this.IISConfig_IPAddy_ToolTip = new System.Windows.Forms.Label();
            this.IISConfig_Path_ToolTip = new System.Windows.Forms.Label();
            this.label41 = new System.Windows.Forms.Label();
            this.label39 = new System.Windows.Forms.Label();
            this.btnWebSiteSave = new System.Windows.Forms.Button();
            this.btnAfterWebSiteDone = new System.Windows.Forms.Button();
            this.btnPathBrowse = new System.Windows.Forms.Button();
            this.txtWebsitePhysicalPath = new System.Windows.Forms.TextBox();
            this.IISConfig_HostName_TextBox = new System.Windows.Forms.TextBox();
            this.txtWebSitePort = new System.Windows.Forms.TextBox();
            this.cmboWebSiteIpAddress = new System.Windows.Forms.ComboBox();
            this.IISConfig_HostName_Label = new System.Windows.Forms.Label();
            this.label52 = new System.Windows.Forms.Label();
            this.label51 = new System.Windows.Forms.Label();
            this.label49 = new System.Windows.Forms.Label();
            this.tbCreateDBConf = new System.Windows.Forms.TabPage();
            this.btn_BackTotbWebSiteInfo = new System.Windows.Forms.Button();
            this.fillDataBaseButton = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.LoadingGif2 = new System.Windows.Forms.Label();
            this.byPassPage2 = new System.Windows.Forms.Button();
            this.label47 = new System.Windows.Forms.Label();
            this.DBConnection_DBPassword_ToolTip = new System.Windows.Forms.Label();
            this.DBConnection_DBUserName_ToolTip = new System.Windows.Forms.Label();
            this.DBConnection_DBName_ToolTip = new System.Windows.Forms.Label();
            this.DBConnection_DBServerName_ToolTip = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.txtbxPassword = new System.Windows.Forms.TextBox();
            this.txtbxUserName = new System.Windows.Forms.TextBox();
            this.txtbxDBName = new System.Windows.Forms.TextBox();
            this.txtbxServerName = new System.Windows.Forms.TextBox();
            this.btnTestAndCreateDB = new System.Windows.Forms.Button();
            this.lblServerName = new System.Windows.Forms.Label();
            this.lblDBPassword = new System.Windows.Forms.Label();
            this.lblDBUserName = new System.Windows.Forms.Label();
            this.lblDBName = new System.Windows.Forms.Label();
            this.tbSMTP = new System.Windows.Forms.TabPage();
            this.SMTPNote = new System.Windows.Forms.Label();
            this.button3 = new System.Windows.Forms.Button();
            this.LoadingGif3 = new System.Windows.Forms.Label();
            this.SMTP__FromEmail_ToolTip = new System.Windows.Forms.Label();
            this.txtFEmailAddy = new System.Windows.Forms.TextBox();
            this.label60 = new System.Windows.Forms.Label();
            this.SMTP_ReturnPath_ToolTip = new System.Windows.Forms.Label();
            this.SMTP__FromName_ToolTip = new System.Windows.Forms.Label();
            this.SMTP__SSL_ToolTip = new System.Windows.Forms.Label();
            this.SMTP__Password_ToolTip = new System.Windows.Forms.Label();
            this.SMTP__UserName_ToolTip = new System.Windows.Forms.Label();
            this.SMTP_Port_ToolTip = new System.Windows.Forms.Label();
            this.SMTP_HostServer_ToolTip = new System.Windows.Forms.Label();
            this.btnTestSmtpServer = new System.Windows.Forms.Button();
            this.label9 = new System.Windows.Forms.Label();
            this.btnPage1 = new System.Windows.Forms.Button();
            this.btnSMTPUpdate = new System.Windows.Forms.Button();
            this.cmbxUseSSL = new System.Windows.Forms.ComboBox();
            this.txtReturnPath = new System.Windows.Forms.TextBox();
            this.txtFName = new System.Windows.Forms.TextBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.txtUser = new System.Windows.Forms.TextBox();
            this.txtPort = new System.Windows.Forms.TextBox();
            this.txtSMTPHost = new System.Windows.Forms.TextBox();
            this.SMTP__ReturnPath_ToolTip = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tbEmailGatewayBehavior = new System.Windows.Forms.TabPage();
            this.btn_ToFirewall = new System.Windows.Forms.Button();
            this.LoadingGif4 = new System.Windows.Forms.Label();
            this.ByPassPage4 = new System.Windows.Forms.Button();
            this.label48 = new System.Windows.Forms.Label();
            this.EmailGatewayBehavior_InboundPacket_ToolTip = new System.Windows.Forms.Label();
            this.EmailGatewayBehavior_IpToListenOn_ToolTip = new System.Windows.Forms.Label();
            this.EmailGatewayBehavior_SendMaintanance_ToolTip = new System.Windows.Forms.Label();
            this.EmailGatewayBehavior_SendSubscription_ToolTip = new System.Windows.Forms.Label();
            this.EmailGatewayBehavior_SendInactivity_ToolTip = new System.Windows.Forms.Label();
            this.cmbMaintenanceNote = new System.Windows.Forms.ComboBox();
            this.txtInboundRetention = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.cmbSendSubNote = new System.Windows.Forms.ComboBox();
            this.btnPage2 = new System.Windows.Forms.Button();
            this.label13 = new System.Windows.Forms.Label();
            this.txtAddressListen = new System.Windows.Forms.TextBox();
            this.cmbSendInactive = new System.Windows.Forms.ComboBox();
            this.label14 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.btnFinish = new System.Windows.Forms.Button();
            this.tbFirewallRules = new System.Windows.Forms.TabPage();
            this.btn_ToServerTest = new System.Windows.Forms.Button();
            this.LoadingGif5 = new System.Windows.Forms.Label();
            this.ByPassPage5 = new System.Windows.Forms.Button();
            this.label50 = new System.Windows.Forms.Label();
            this.FireWall_InboundPort_ToolTip = new System.Windows.Forms.Label();
            this.BtnFirewallFinish = new System.Windows.Forms.Button();
            this.btnBackFirewall = new System.Windows.Forms.Button();
            this.txtInboundPort = new System.Windows.Forms.TextBox();
            this.label33 = new System.Windows.Forms.Label();
            this.label32 = new System.Windows.Forms.Label();
            this.tbStartEnterpriseService = new System.Windows.Forms.TabPage();
            this.btn_BackTotbFirewall = new System.Windows.Forms.Button();
            this.LoadingGif6 = new System.Windows.Forms.Label();
            this.label54 = new System.Windows.Forms.Label();
            this.WirelessGatewayServerTest_HostAddress_ToolTip = new System.Windows.Forms.Label();
            this.txtGatewayHost = new System.Windows.Forms.TextBox();
            this.label37 = new System.Windows.Forms.Label();
            this.label36 = new System.Windows.Forms.Label();
            this.btnFinalPage = new System.Windows.Forms.Button();
            this.btnTestGatewayService = new System.Windows.Forms.Button();
            this.label34 = new System.Windows.Forms.Label();
            this.DBConnectionTab.SuspendLayout();
            this.tbWelcome.SuspendLayout();
            this.pnlPreReq.SuspendLayout();
            this.tbActKey.SuspendLayout();
            this.ServInstaller.SuspendLayout();
            this.tbWebSiteInfo.SuspendLayout();
            this.tbCreateDBConf.SuspendLayout();
            this.tbSMTP.SuspendLayout();
            this.tbEmailGatewayBehavior.SuspendLayout();
            this.tbFirewallRules.SuspendLayout();
            this.tbStartEnterpriseService.SuspendLayout();
            this.SuspendLayout();
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.BackColor = System.Drawing.Color.Transparent;
            this.label7.Font = new System.Drawing.Font("Arial Narrow", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.ForeColor = System.Drawing.Color.Black;
            this.label7.Location = new System.Drawing.Point(565, 548);
            this.label7.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(95, 16);
            this.label7.TabIndex = 31;
            this.label7.Text = "Enterprise: 4.0.3.0";
            // 
            // DBConnectionTab
            // 
            this.DBConnectionTab.Controls.Add(this.tbWelcome);
            this.DBConnectionTab.Controls.Add(this.tbActKey);
            this.DBConnectionTab.Controls.Add(this.ServInstaller);
            this.DBConnectionTab.Controls.Add(this.tbWebSiteInfo);
            this.DBConnectionTab.Controls.Add(this.tbCreateDBConf);
            this.DBConnectionTab.Controls.Add(this.tbSMTP);
            this.DBConnectionTab.Controls.Add(this.tbEmailGatewayBehavior);
            this.DBConnectionTab.Controls.Add(this.tbFirewallRules);
            this.DBConnectionTab.Controls.Add(this.tbStartEnterpriseService);
            this.DBConnectionTab.Location = new System.Drawing.Point(36, 110);
            this.DBConnectionTab.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.DBConnectionTab.Name = "DBConnectionTab";
            this.DBConnectionTab.SelectedIndex = 0;
            this.DBConnectionTab.Size = new System.Drawing.Size(620, 422);
            this.DBConnectionTab.TabIndex = 1;
            // 
            // tbWelcome
            // 
            this.tbWelcome.BackColor = System.Drawing.Color.White;
            this.tbWelcome.Controls.Add(this.cbSQL);
            this.tbWelcome.Controls.Add(this.imgOS);
            this.tbWelcome.Controls.Add(this.imgNet);
            this.tbWelcome.Controls.Add(this.imgMVC4);
            this.tbWelcome.Controls.Add(this.imgIIS);
            this.tbWelcome.Controls.Add(this.pnlPreReq);
            this.tbWelcome.Controls.Add(this.btnUpdateKey);
            this.tbWelcome.Controls.Add(this.lblOS);
            this.tbWelcome.Controls.Add(this.btnGetStarted);
            this.tbWelcome.Controls.Add(this.lblSQL);
            this.tbWelcome.Controls.Add(this.label15);
            this.tbWelcome.Controls.Add(this.lblNet);
            this.tbWelcome.Controls.Add(this.lblMVC4);
            this.tbWelcome.Controls.Add(this.lblWelcomeAlert);
            this.tbWelcome.Controls.Add(this.lblIIS);
            this.tbWelcome.Location = new System.Drawing.Point(4, 24);
            this.tbWelcome.Name = "tbWelcome";
            this.tbWelcome.Padding = new System.Windows.Forms.Padding(3);
            this.tbWelcome.Size = new System.Drawing.Size(612, 394);
            this.tbWelcome.TabIndex = 10;
            this.tbWelcome.Text = "Welcome";
            // 
            // cbSQL
            // 
            this.cbSQL.AutoSize = true;
            this.cbSQL.Location = new System.Drawing.Point(204, 157);
            this.cbSQL.Name = "cbSQL";
            this.cbSQL.Size = new System.Drawing.Size(15, 14);
            this.cbSQL.TabIndex = 27;
            this.cbSQL.UseVisualStyleBackColor = true;
            this.cbSQL.CheckedChanged += new System.EventHandler(cbSQL_CheckedChanged);
            // 
            // imgOS
            // 
            this.imgOS.AutoSize = true;
            this.imgOS.Image = ((System.Drawing.Image)(resources.GetObject("imgOS.Image")));
            this.imgOS.Location = new System.Drawing.Point(193, 81);
            this.imgOS.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.imgOS.Name = "imgOS";
            this.imgOS.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.imgOS.Size = new System.Drawing.Size(37, 19);
            this.imgOS.TabIndex = 26;
            this.imgOS.Text = "        ";
            // 
            // imgNet
            // 
            this.imgNet.AutoSize = true;
            this.imgNet.Image = global::pribeDor.Properties.Resources.Failed;
            this.imgNet.Location = new System.Drawing.Point(193, 135);
            this.imgNet.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.imgNet.Name = "imgNet";
            this.imgNet.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.imgNet.Size = new System.Drawing.Size(37, 19);
            this.imgNet.TabIndex = 24;
            this.imgNet.Text = "        ";
            // 
            // imgMVC4
            // 
            this.imgMVC4.AutoSize = true;
            this.imgMVC4.Image = global::pribeDor.Properties.Resources.Failed;
            this.imgMVC4.Location = new System.Drawing.Point(193, 117);
            this.imgMVC4.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.imgMVC4.Name = "imgMVC4";
            this.imgMVC4.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.imgMVC4.Size = new System.Drawing.Size(37, 19);
            this.imgMVC4.TabIndex = 23;
            this.imgMVC4.Text = "        ";
            // 
            // imgIIS
            // 
            this.imgIIS.AutoSize = true;
            this.imgIIS.Image = global::pribeDor.Properties.Resources.Failed;
            this.imgIIS.Location = new System.Drawing.Point(193, 99);
            this.imgIIS.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.imgIIS.Name = "imgIIS";
            this.imgIIS.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.imgIIS.Size = new System.Drawing.Size(37, 19);
            this.imgIIS.TabIndex = 22;
            this.imgIIS.Text = "        ";
            // 
            // pnlPreReq
            // 
            this.pnlPreReq.Controls.Add(this.btnValidationCheck);
            this.pnlPreReq.Controls.Add(this.linkLabelInstallGuide);
            this.pnlPreReq.Location = new System.Drawing.Point(0, 174);
            this.pnlPreReq.Name = "pnlPreReq";
            this.pnlPreReq.Size = new System.Drawing.Size(612, 72);
            this.pnlPreReq.TabIndex = 14;
            // 
            // btnValidationCheck
            // 
            this.btnValidationCheck.AutoSize = true;
            this.btnValidationCheck.Location = new System.Drawing.Point(232, 35);
            this.btnValidationCheck.Name = "btnValidationCheck";
            this.btnValidationCheck.Size = new System.Drawing.Size(147, 25);
            this.btnValidationCheck.TabIndex = 21;
            this.btnValidationCheck.Text = "Recheck Prerequisites";
            this.btnValidationCheck.UseVisualStyleBackColor = true;
            this.btnValidationCheck.Click += new System.EventHandler(this.btnValidationCheck_Click);
            // 
            // linkLabelInstallGuide
            // 
            this.linkLabelInstallGuide.Font = new System.Drawing.Font("Arial Narrow", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.linkLabelInstallGuide.Location = new System.Drawing.Point(50, 3);
            this.linkLabelInstallGuide.Name = "linkLabelInstallGuide";
            this.linkLabelInstallGuide.Size = new System.Drawing.Size(511, 20);
            this.linkLabelInstallGuide.TabIndex = 4;
            this.linkLabelInstallGuide.TabStop = true;
            this.linkLabelInstallGuide.Text = "Please install all the pre-required software found in the Installation Guide befo" +
    "re continuing";
            this.linkLabelInstallGuide.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.linkLabelInstallGuide.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelInstallGuide_LinkClicked);
            // 
            // btnUpdateKey
            // 
            this.btnUpdateKey.AutoSize = true;
            this.btnUpdateKey.Location = new System.Drawing.Point(232, 294);
            this.btnUpdateKey.Name = "btnUpdateKey";
            this.btnUpdateKey.Size = new System.Drawing.Size(147, 25);
            this.btnUpdateKey.TabIndex = 3;
            this.btnUpdateKey.Text = "Update Key";
            this.btnUpdateKey.UseVisualStyleBackColor = true;
            this.btnUpdateKey.Visible = false;
            this.btnUpdateKey.Click += new System.EventHandler(this.btnUpdateKey_Click);
            // 
            // lblOS
            // 
            this.lblOS.AutoSize = true;
            this.lblOS.Font = new System.Drawing.Font("Arial Narrow", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblOS.ForeColor = System.Drawing.Color.Black;
            this.lblOS.Location = new System.Drawing.Point(228, 84);
            this.lblOS.Name = "lblOS";
            this.lblOS.Size = new System.Drawing.Size(143, 16);
            this.lblOS.TabIndex = 20;
            this.lblOS.Text = "Supported Operating System";
            // 
            // btnGetStarted
            // 
            this.btnGetStarted.AutoSize = true;
            this.btnGetStarted.Location = new System.Drawing.Point(232, 252);
            this.btnGetStarted.Name = "btnGetStarted";
            this.btnGetStarted.Size = new System.Drawing.Size(147, 25);
            this.btnGetStarted.TabIndex = 1;
            this.btnGetStarted.Text = "Install";
            this.btnGetStarted.UseVisualStyleBackColor = true;
            this.btnGetStarted.Click += new System.EventHandler(this.btnGetStarted_Click);
            // 
            // lblSQL
            // 
            this.lblSQL.AutoSize = true;
            this.lblSQL.Font = new System.Drawing.Font("Arial Narrow", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSQL.Location = new System.Drawing.Point(228, 156);
            this.lblSQL.Name = "lblSQL";
            this.lblSQL.Size = new System.Drawing.Size(257, 16);
            this.lblSQL.TabIndex = 18;
            this.lblSQL.Text = "SQL Server (2014+) installed and Credentials known";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Font = new System.Drawing.Font("Microsoft Sans Serif", 20.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label15.Location = new System.Drawing.Point(43, 6);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(524, 31);
            this.label15.TabIndex = 0;
            this.label15.Text = "Welcome to the Enterprise Setup Utility";
            // 
            // lblNet
            // 
            this.lblNet.AutoSize = true;
            this.lblNet.Font = new System.Drawing.Font("Arial Narrow", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNet.Location = new System.Drawing.Point(229, 138);
            this.lblNet.Name = "lblNet";
            this.lblNet.Size = new System.Drawing.Size(146, 16);
            this.lblNet.TabIndex = 17;
            this.lblNet.Text = "Microsoft .Net Framework 4.5";
            // 
            // lblMVC4
            // 
            this.lblMVC4.AutoSize = true;
            this.lblMVC4.Font = new System.Drawing.Font("Arial Narrow", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMVC4.Location = new System.Drawing.Point(229, 120);
            this.lblMVC4.Name = "lblMVC4";
            this.lblMVC4.Size = new System.Drawing.Size(87, 16);
            this.lblMVC4.TabIndex = 16;
            this.lblMVC4.Text = "ASP.NET MVC4";
            // 
            // lblWelcomeAlert
            // 
            this.lblWelcomeAlert.Font = new System.Drawing.Font("Arial Narrow", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblWelcomeAlert.Location = new System.Drawing.Point(6, 53);
            this.lblWelcomeAlert.Name = "lblWelcomeAlert";
            this.lblWelcomeAlert.Size = new System.Drawing.Size(600, 25);
            this.lblWelcomeAlert.TabIndex = 14;
            this.lblWelcomeAlert.Text = "Prerequisites before Installation:";
            this.lblWelcomeAlert.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblIIS
            // 
            this.lblIIS.AutoSize = true;
            this.lblIIS.Font = new System.Drawing.Font("Arial Narrow", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblIIS.Location = new System.Drawing.Point(228, 102);
            this.lblIIS.Name = "lblIIS";
            this.lblIIS.Size = new System.Drawing.Size(180, 16);
            this.lblIIS.TabIndex = 15;
            this.lblIIS.Text = "Internet Information Services (IIS 7+)";
            // 
            // tbActKey
            // 
            this.tbActKey.BackColor = System.Drawing.Color.White;
            this.tbActKey.Controls.Add(this.ActKey_ManKey_ToolTip);
            this.tbActKey.Controls.Add(this.LoadingGif);
            this.tbActKey.Controls.Add(this.label46);
            this.tbActKey.Controls.Add(this.label45);
            this.tbActKey.Controls.Add(this.label44);
            this.tbActKey.Controls.Add(this.uxEncodedKey);
            this.tbActKey.Controls.Add(this.btn3);
            this.tbActKey.Controls.Add(this.txtManKey);
            this.tbActKey.Controls.Add(this.btnAfterKey);
            this.tbActKey.Controls.Add(this.lblActText);
            this.tbActKey.Controls.Add(this.button2);
            this.tbActKey.Controls.Add(this.ActKey_AutoKey_ToolTip);
            this.tbActKey.Controls.Add(this.label40);
            this.tbActKey.Controls.Add(this.txtActKey);
            this.tbActKey.Location = new System.Drawing.Point(4, 22);
            this.tbActKey.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.tbActKey.Name = "tbActKey";
            this.tbActKey.Padding = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.tbActKey.Size = new System.Drawing.Size(612, 396);
            this.tbActKey.TabIndex = 6;
            this.tbActKey.Text = "actKey";
            // 
            // ActKey_ManKey_ToolTip
            // 
            this.ActKey_ManKey_ToolTip.AutoSize = true;
            this.ActKey_ManKey_ToolTip.Location = new System.Drawing.Point(404, 225);
            this.ActKey_ManKey_ToolTip.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.ActKey_ManKey_ToolTip.Name = "ActKey_ManKey_ToolTip";
            this.ActKey_ManKey_ToolTip.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ActKey_ManKey_ToolTip.Size = new System.Drawing.Size(16, 19);
            this.ActKey_ManKey_ToolTip.TabIndex = 30;
            this.ActKey_ManKey_ToolTip.Tag = "";
            this.ActKey_ManKey_ToolTip.Text = " ";
            this.ActKey_ManKey_ToolTip.Visible = false;
            // 
            // LoadingGif
            // 
            this.LoadingGif.AutoSize = true;
            this.LoadingGif.BackColor = System.Drawing.Color.White;
            this.LoadingGif.Location = new System.Drawing.Point(404, 105);
            this.LoadingGif.Name = "LoadingGif";
            this.LoadingGif.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.LoadingGif.Size = new System.Drawing.Size(43, 34);
            this.LoadingGif.TabIndex = 28;
            this.LoadingGif.Text = "         \r\n          ";
            this.LoadingGif.Visible = false;
            // 
            // label46
            // 
            this.label46.AutoSize = true;
            this.label46.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label46.Location = new System.Drawing.Point(184, 3);
            this.label46.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label46.Name = "label46";
            this.label46.Size = new System.Drawing.Size(245, 29);
            this.label46.TabIndex = 27;
            this.label46.Text = "Enter Activation Key";
            // 
            // label45
            // 
            this.label45.AutoSize = true;
            this.label45.Location = new System.Drawing.Point(124, 269);
            this.label45.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label45.Name = "label45";
            this.label45.Size = new System.Drawing.Size(60, 15);
            this.label45.TabIndex = 26;
            this.label45.Text = "Manual Key:";
            // 
            // label44
            // 
            this.label44.AutoSize = true;
            this.label44.Location = new System.Drawing.Point(124, 225);
            this.label44.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label44.Name = "label44";
            this.label44.Size = new System.Drawing.Size(69, 15);
            this.label44.TabIndex = 25;
            this.label44.Text = "Manual Token:";
            // 
            // uxEncodedKey
            // 
            this.uxEncodedKey.Location = new System.Drawing.Point(211, 225);
            this.uxEncodedKey.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.uxEncodedKey.Name = "uxEncodedKey";
            this.uxEncodedKey.ReadOnly = true;
            this.uxEncodedKey.Size = new System.Drawing.Size(179, 20);
            this.uxEncodedKey.TabIndex = 24;
            // 
            // btn3
            // 
            this.btn3.BackColor = System.Drawing.Color.Gainsboro;
            this.btn3.Location = new System.Drawing.Point(211, 311);
            this.btn3.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btn3.Name = "btn3";
            this.btn3.Size = new System.Drawing.Size(89, 27);
            this.btn3.TabIndex = 23;
            this.btn3.Text = "Manual Activation";
            this.btn3.UseVisualStyleBackColor = false;
            this.btn3.Click += new System.EventHandler(this.btn3_Click);
            // 
            // txtManKey
            // 
            this.txtManKey.Location = new System.Drawing.Point(211, 269);
            this.txtManKey.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.txtManKey.Name = "txtManKey";
            this.txtManKey.Size = new System.Drawing.Size(179, 20);
            this.txtManKey.TabIndex = 22;
            // 
            // btnAfterKey
            // 
            this.btnAfterKey.BackColor = System.Drawing.Color.Gainsboro;
            this.btnAfterKey.Enabled = false;
            this.btnAfterKey.Location = new System.Drawing.Point(315, 105);
            this.btnAfterKey.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnAfterKey.Name = "btnAfterKey";
            this.btnAfterKey.Size = new System.Drawing.Size(75, 27);
            this.btnAfterKey.TabIndex = 21;
            this.btnAfterKey.Text = "Next";
            this.btnAfterKey.UseVisualStyleBackColor = false;
            this.btnAfterKey.Click += new System.EventHandler(this.btnAfterKey_Click);
            // 
            // lblActText
            // 
            this.lblActText.ForeColor = System.Drawing.Color.Black;
            this.lblActText.Location = new System.Drawing.Point(91, 160);
            this.lblActText.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblActText.Name = "lblActText";
            this.lblActText.Size = new System.Drawing.Size(421, 33);
            this.lblActText.TabIndex = 20;
            this.lblActText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // button2
            // 
            this.button2.BackColor = System.Drawing.Color.Gainsboro;
            this.button2.Location = new System.Drawing.Point(211, 105);
            this.button2.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 27);
            this.button2.TabIndex = 11;
            this.button2.Text = "Activate";
            this.button2.UseVisualStyleBackColor = false;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // ActKey_AutoKey_ToolTip
            // 
            this.ActKey_AutoKey_ToolTip.AutoSize = true;
            this.ActKey_AutoKey_ToolTip.Location = new System.Drawing.Point(404, 66);
            this.ActKey_AutoKey_ToolTip.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.ActKey_AutoKey_ToolTip.Name = "ActKey_AutoKey_ToolTip";
            this.ActKey_AutoKey_ToolTip.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ActKey_AutoKey_ToolTip.Size = new System.Drawing.Size(16, 19);
            this.ActKey_AutoKey_ToolTip.TabIndex = 10;
            this.ActKey_AutoKey_ToolTip.Tag = "";
            this.ActKey_AutoKey_ToolTip.Text = " ";
            // 
            // label40
            // 
            this.label40.AutoSize = true;
            this.label40.Location = new System.Drawing.Point(124, 66);
            this.label40.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label40.Name = "label40";
            this.label40.Size = new System.Drawing.Size(70, 15);
            this.label40.TabIndex = 1;
            this.label40.Text = "Activation Key:";
            // 
            // txtActKey
            // 
            this.txtActKey.Location = new System.Drawing.Point(211, 66);
            this.txtActKey.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.txtActKey.Name = "txtActKey";
            this.txtActKey.Size = new System.Drawing.Size(179, 20);
            this.txtActKey.TabIndex = 0;
            // 
            // ServInstaller
            // 
            this.ServInstaller.BackColor = System.Drawing.Color.White;
            this.ServInstaller.Controls.Add(this.lblGatewayService);
            this.ServInstaller.Controls.Add(this.btn_BackTotbActKey);
            this.ServInstaller.Controls.Add(this.LoadingGif7);
            this.ServInstaller.Controls.Add(this.label61);
            this.ServInstaller.Controls.Add(this.CreateSrvByPassbtn);
            this.ServInstaller.Controls.Add(this.CreateSrvNextbtn);
            this.ServInstaller.Controls.Add(this.CreateSrvbtn);
            this.ServInstaller.Location = new System.Drawing.Point(4, 24);
            this.ServInstaller.Name = "ServInstaller";
            this.ServInstaller.Padding = new System.Windows.Forms.Padding(3);
            this.ServInstaller.Size = new System.Drawing.Size(612, 394);
            this.ServInstaller.TabIndex = 9;
            this.ServInstaller.Text = "service install";
            // 
            // lblGatewayService
            // 
            this.lblGatewayService.AutoSize = true;
            this.lblGatewayService.Font = new System.Drawing.Font("Arial Narrow", 8.5F);
            this.lblGatewayService.ForeColor = System.Drawing.Color.Black;
            this.lblGatewayService.Location = new System.Drawing.Point(168, 145);
            this.lblGatewayService.Name = "lblGatewayService";
            this.lblGatewayService.Size = new System.Drawing.Size(255, 16);
            this.lblGatewayService.TabIndex = 44;
            this.lblGatewayService.Text = "Enterprise Wireless Gateway Service created successfully";
            this.lblGatewayService.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblGatewayService.Visible = false;
            // 
            // btn_BackTotbActKey
            // 
            this.btn_BackTotbActKey.BackColor = System.Drawing.Color.Gainsboro;
            this.btn_BackTotbActKey.Font = new System.Drawing.Font("Arial Narrow", 8F);
            this.btn_BackTotbActKey.Location = new System.Drawing.Point(30, 350);
            this.btn_BackTotbActKey.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btn_BackTotbActKey.Name = "btn_BackTotbActKey";
            this.btn_BackTotbActKey.Size = new System.Drawing.Size(75, 27);
            this.btn_BackTotbActKey.TabIndex = 42;
            this.btn_BackTotbActKey.Text = "Back";
            this.btn_BackTotbActKey.UseVisualStyleBackColor = false;
            this.btn_BackTotbActKey.Click += new System.EventHandler(this.btn_BackTotbActKey_Click);
            // 
            // LoadingGif7
            // 
            this.LoadingGif7.AutoSize = true;
            this.LoadingGif7.BackColor = System.Drawing.Color.White;
            this.LoadingGif7.Location = new System.Drawing.Point(397, 73);
            this.LoadingGif7.Name = "LoadingGif7";
            this.LoadingGif7.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.LoadingGif7.Size = new System.Drawing.Size(43, 34);
            this.LoadingGif7.TabIndex = 41;
            this.LoadingGif7.Text = "         \r\n          ";
            this.LoadingGif7.Visible = false;
            // 
            // label61
            // 
            this.label61.AutoSize = true;
            this.label61.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold);
            this.label61.Location = new System.Drawing.Point(153, 3);
            this.label61.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label61.Name = "label61";
            this.label61.Size = new System.Drawing.Size(293, 29);
            this.label61.TabIndex = 29;
            this.label61.Text = "Create Gateway Service";
            // 
            // CreateSrvByPassbtn
            // 
            this.CreateSrvByPassbtn.Location = new System.Drawing.Point(505, 350);
            this.CreateSrvByPassbtn.Name = "CreateSrvByPassbtn";
            this.CreateSrvByPassbtn.Size = new System.Drawing.Size(75, 27);
            this.CreateSrvByPassbtn.TabIndex = 2;
            this.CreateSrvByPassbtn.Text = "Skip";
            this.CreateSrvByPassbtn.UseVisualStyleBackColor = true;
            this.CreateSrvByPassbtn.Visible = false;
            this.CreateSrvByPassbtn.Click += new System.EventHandler(this.CreateSrvByPassbtn_Click);
            // 
            // CreateSrvNextbtn
            // 
            this.CreateSrvNextbtn.Enabled = false;
            this.CreateSrvNextbtn.Location = new System.Drawing.Point(316, 80);
            this.CreateSrvNextbtn.Name = "CreateSrvNextbtn";
            this.CreateSrvNextbtn.Size = new System.Drawing.Size(75, 27);
            this.CreateSrvNextbtn.TabIndex = 1;
            this.CreateSrvNextbtn.Text = "Next";
            this.CreateSrvNextbtn.UseVisualStyleBackColor = true;
            this.CreateSrvNextbtn.Click += new System.EventHandler(this.CreateSrvNextbtn_Click);
            // 
            // CreateSrvbtn
            // 
            this.CreateSrvbtn.Location = new System.Drawing.Point(199, 80);
            this.CreateSrvbtn.Name = "CreateSrvbtn";
            this.CreateSrvbtn.Size = new System.Drawing.Size(75, 27);
            this.CreateSrvbtn.TabIndex = 0;
            this.CreateSrvbtn.Text = "Create";
            this.CreateSrvbtn.UseVisualStyleBackColor = true;
            this.CreateSrvbtn.Click += new System.EventHandler(this.CreateSrvbtn_Click);
            // 
            // tbWebSiteInfo
            // 
            this.tbWebSiteInfo.BackColor = System.Drawing.Color.White;
            this.tbWebSiteInfo.Controls.Add(this.lbWarning);
            this.tbWebSiteInfo.Controls.Add(this.btn_ServInstaller);
            this.tbWebSiteInfo.Controls.Add(this.LoadingGif1);
            this.tbWebSiteInfo.Controls.Add(this.byPassPagebtn1);
            this.tbWebSiteInfo.Controls.Add(this.IISConfig_HostName_ToolTip);
            this.tbWebSiteInfo.Controls.Add(this.IISConfig_Port_ToolTip);
            this.tbWebSiteInfo.Controls.Add(this.IISConfig_IPAddy_ToolTip);
            this.tbWebSiteInfo.Controls.Add(this.IISConfig_Path_ToolTip);
            this.tbWebSiteInfo.Controls.Add(this.label41);
            this.tbWebSiteInfo.Controls.Add(this.label39);
            this.tbWebSiteInfo.Controls.Add(this.btnWebSiteSave);
            this.tbWebSiteInfo.Controls.Add(this.btnAfterWebSiteDone);
            this.tbWebSiteInfo.Controls.Add(this.btnPathBrowse);
            this.tbWebSiteInfo.Controls.Add(this.txtWebsitePhysicalPath);
            this.tbWebSiteInfo.Controls.Add(this.IISConfig_HostName_TextBox);
            this.tbWebSiteInfo.Controls.Add(this.txtWebSitePort);
            this.tbWebSiteInfo.Controls.Add(this.cmboWebSiteIpAddress);
            this.tbWebSiteInfo.Controls.Add(this.IISConfig_HostName_Label);
            this.tbWebSiteInfo.Controls.Add(this.label52);
            this.tbWebSiteInfo.Controls.Add(this.label51);
            this.tbWebSiteInfo.Controls.Add(this.label49);
            this.tbWebSiteInfo.Location = new System.Drawing.Point(4, 22);
            this.tbWebSiteInfo.Name = "tbWebSiteInfo";
            this.tbWebSiteInfo.Padding = new System.Windows.Forms.Padding(3);
            this.tbWebSiteInfo.Size = new System.Drawing.Size(612, 396);
            this.tbWebSiteInfo.TabIndex = 8;
            this.tbWebSiteInfo.Text = "WebSite Info";
            // 
            // lbWarning
            // 
            this.lbWarning.AutoSize = true;
            this.lbWarning.ForeColor = System.Drawing.Color.DarkRed;
            this.lbWarning.Location = new System.Drawing.Point(116, 325);
            this.lbWarning.Name = "lbWarning";
            this.lbWarning.Size = new System.Drawing.Size(193, 15);
            this.lbWarning.TabIndex = 37;
            this.lbWarning.Text = "This process could take up to a few minutes.";
            this.lbWarning.Visible = false;
            // 
            // btn_ServInstaller
            // 
            this.btn_ServInstaller.BackColor = System.Drawing.Color.Gainsboro;
            this.btn_ServInstaller.Location = new System.Drawing.Point(30, 350);
            this.btn_ServInstaller.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btn_ServInstaller.Name = "btn_ServInstaller";
            this.btn_ServInstaller.Size = new System.Drawing.Size(75, 27);
            this.btn_ServInstaller.TabIndex = 36;
            this.btn_ServInstaller.Text = "Back";
            this.btn_ServInstaller.UseVisualStyleBackColor = false;
            this.btn_ServInstaller.Click += new System.EventHandler(this.btn_backtbServInstaller_Click);
            // 
            // LoadingGif1
            // 
            this.LoadingGif1.AutoSize = true;
            this.LoadingGif1.BackColor = System.Drawing.Color.White;
            this.LoadingGif1.Location = new System.Drawing.Point(476, 276);
            this.LoadingGif1.Name = "LoadingGif1";
            this.LoadingGif1.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.LoadingGif1.Size = new System.Drawing.Size(43, 34);
            this.LoadingGif1.TabIndex = 35;
            this.LoadingGif1.Text = "         \r\n          ";
            this.LoadingGif1.Visible = false;
            // 
            // byPassPagebtn1
            // 
            this.byPassPagebtn1.Location = new System.Drawing.Point(505, 350);
            this.byPassPagebtn1.Name = "byPassPagebtn1";
            this.byPassPagebtn1.Size = new System.Drawing.Size(75, 27);
            this.byPassPagebtn1.TabIndex = 34;
            this.byPassPagebtn1.Text = "Skip";
            this.byPassPagebtn1.UseVisualStyleBackColor = true;
            this.byPassPagebtn1.Visible = false;
            this.byPassPagebtn1.Click += new System.EventHandler(this.byPassPagebtn1_Click);
            // 
            // IISConfig_HostName_ToolTip
            // 
            this.IISConfig_HostName_ToolTip.AutoSize = true;
            this.IISConfig_HostName_ToolTip.Location = new System.Drawing.Point(476, 232);
            this.IISConfig_HostName_ToolTip.Name = "IISConfig_HostName_ToolTip";
            this.IISConfig_HostName_ToolTip.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.IISConfig_HostName_ToolTip.Size = new System.Drawing.Size(28, 19);
            this.IISConfig_HostName_ToolTip.TabIndex = 33;
            this.IISConfig_HostName_ToolTip.Text = "     ";
            // 
            // IISConfig_Port_ToolTip
            // 
            this.IISConfig_Port_ToolTip.AutoSize = true;
            this.IISConfig_Port_ToolTip.Location = new System.Drawing.Point(476, 165);
            this.IISConfig_Port_ToolTip.Name = "IISConfig_Port_ToolTip";
            this.IISConfig_Port_ToolTip.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.IISConfig_Port_ToolTip.Size = new System.Drawing.Size(28, 19);
            this.IISConfig_Port_ToolTip.TabIndex = 32;
            this.IISConfig_Port_ToolTip.Text = "     ";
            // 
            // IISConfig_IPAddy_ToolTip
            // 
            this.IISConfig_IPAddy_ToolTip.AutoSize = true;
            this.IISConfig_IPAddy_ToolTip.Location = new System.Drawing.Point(327, 165);
            this.IISConfig_IPAddy_ToolTip.Name = "IISConfig_IPAddy_ToolTip";
            this.IISConfig_IPAddy_ToolTip.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.IISConfig_IPAddy_ToolTip.Size = new System.Drawing.Size(28, 19);
            this.IISConfig_IPAddy_ToolTip.TabIndex = 31;
            this.IISConfig_IPAddy_ToolTip.Tag = "     ";
            this.IISConfig_IPAddy_ToolTip.Text = "     ";
            // 
            // IISConfig_Path_ToolTip
            // 
            this.IISConfig_Path_ToolTip.AutoSize = true;
            this.IISConfig_Path_ToolTip.Location = new System.Drawing.Point(327, 91);
            this.IISConfig_Path_ToolTip.Name = "IISConfig_Path_ToolTip";
            this.IISConfig_Path_ToolTip.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.IISConfig_Path_ToolTip.Size = new System.Drawing.Size(31, 19);
            this.IISConfig_Path_ToolTip.TabIndex = 30;
            this.IISConfig_Path_ToolTip.Text = "      ";
            // 
            // label41
            // 
            this.label41.AutoSize = true;
            this.label41.Location = new System.Drawing.Point(116, 356);
            this.label41.Name = "label41";
            this.label41.Size = new System.Drawing.Size(0, 15);
            this.label41.TabIndex = 29;
            // 
            // label39
            // 
            this.label39.AutoSize = true;
            this.label39.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold);
            this.label39.Location = new System.Drawing.Point(42, 3);
            this.label39.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label39.Name = "label39";
            this.label39.Size = new System.Drawing.Size(504, 58);
            this.label39.TabIndex = 28;
            this.label39.Text = "Internet Information Services (IIS) Website\r\n                  Configuration" +
    " Setup";
            // 
            // btnWebSiteSave
            // 
            this.btnWebSiteSave.BackColor = System.Drawing.Color.Gainsboro;
            this.btnWebSiteSave.Location = new System.Drawing.Point(118, 283);
            this.btnWebSiteSave.Name = "btnWebSiteSave";
            this.btnWebSiteSave.Size = new System.Drawing.Size(75, 27);
            this.btnWebSiteSave.TabIndex = 14;
            this.btnWebSiteSave.Text = "Save";
            this.btnWebSiteSave.UseVisualStyleBackColor = false;
            this.btnWebSiteSave.Click += new System.EventHandler(this.btnWebSiteSave_Click);
            // 
            // btnAfterWebSiteDone
            // 
            this.btnAfterWebSiteDone.BackColor = System.Drawing.Color.Gainsboro;
            this.btnAfterWebSiteDone.Enabled = false;
            this.btnAfterWebSiteDone.Location = new System.Drawing.Point(395, 283);
            this.btnAfterWebSiteDone.Name = "btnAfterWebSiteDone";
            this.btnAfterWebSiteDone.Size = new System.Drawing.Size(75, 27);
            this.btnAfterWebSiteDone.TabIndex = 13;
            this.btnAfterWebSiteDone.Text = "Next";
            this.btnAfterWebSiteDone.UseVisualStyleBackColor = false;
            this.btnAfterWebSiteDone.Click += new System.EventHandler(this.btnAfterWebSiteDone_Click);
            // 
            // btnPathBrowse
            // 
            this.btnPathBrowse.BackColor = System.Drawing.Color.Gainsboro;
            this.btnPathBrowse.Location = new System.Drawing.Point(395, 88);
            this.btnPathBrowse.Name = "btnPathBrowse";
            this.btnPathBrowse.Size = new System.Drawing.Size(75, 27);
            this.btnPathBrowse.TabIndex = 12;
            this.btnPathBrowse.Text = "Browse";
            this.btnPathBrowse.UseVisualStyleBackColor = false;
            this.btnPathBrowse.Click += new System.EventHandler(this.btnPathBrowse_Click);
            // 
            // txtWebsitePhysicalPath
            // 
            this.txtWebsitePhysicalPath.Location = new System.Drawing.Point(119, 91);
            this.txtWebsitePhysicalPath.Name = "txtWebsitePhysicalPath";
            this.txtWebsitePhysicalPath.Size = new System.Drawing.Size(203, 20);
            this.txtWebsitePhysicalPath.TabIndex = 11;
            // 
            // IISConfig_HostName_TextBox
            // 
            this.IISConfig_HostName_TextBox.Location = new System.Drawing.Point(118, 232);
            this.IISConfig_HostName_TextBox.Name = "IISConfig_HostName_TextBox";
            this.IISConfig_HostName_TextBox.Size = new System.Drawing.Size(352, 20);
            this.IISConfig_HostName_TextBox.TabIndex = 9;
            // 
            // txtWebSitePort
            // 
            this.txtWebSitePort.Location = new System.Drawing.Point(395, 165);
            this.txtWebSitePort.Name = "txtWebSitePort";
            this.txtWebSitePort.Size = new System.Drawing.Size(75, 20);
            this.txtWebSitePort.TabIndex = 8;
            // 
            // cmboWebSiteIpAddress
            // 
            this.cmboWebSiteIpAddress.FormattingEnabled = true;
            this.cmboWebSiteIpAddress.Location = new System.Drawing.Point(118, 162);
            this.cmboWebSiteIpAddress.Name = "cmboWebSiteIpAddress";
            this.cmboWebSiteIpAddress.Size = new System.Drawing.Size(203, 23);
            this.cmboWebSiteIpAddress.TabIndex = 7;
            // 
            // IISConfig_HostName_Label
            // 
            this.IISConfig_HostName_Label.AutoSize = true;
            this.IISConfig_HostName_Label.Location = new System.Drawing.Point(115, 213);
            this.IISConfig_HostName_Label.Name = "IISConfig_HostName_Label";
            this.IISConfig_HostName_Label.Size = new System.Drawing.Size(56, 15);
            this.IISConfig_HostName_Label.TabIndex = 5;
            this.IISConfig_HostName_Label.Text = "Host Name:";
            this.IISConfig_HostName_Label.Click += new System.EventHandler(this.label53_Click);
            // 
            // label52
            // 
            this.label52.AutoSize = true;
            this.label52.Location = new System.Drawing.Point(392, 147);
            this.label52.Name = "label52";
            this.label52.Size = new System.Drawing.Size(26, 15);
            this.label52.TabIndex = 4;
            this.label52.Text = "Port:";
            // 
            // label51
            // 
            this.label51.AutoSize = true;
            this.label51.Location = new System.Drawing.Point(116, 144);
            this.label51.Name = "label51";
            this.label51.Size = new System.Drawing.Size(55, 15);
            this.label51.TabIndex = 3;
            this.label51.Text = "IP Address:";
            // 
            // label49
            // 
            this.label49.AutoSize = true;
            this.label49.Location = new System.Drawing.Point(115, 73);
            this.label49.Name = "label49";
            this.label49.Size = new System.Drawing.Size(67, 15);
            this.label49.TabIndex = 1;
            this.label49.Text = "Physical Path:";
            // 
            // tbCreateDBConf
            // 
            this.tbCreateDBConf.BackColor = System.Drawing.Color.White;
            this.tbCreateDBConf.Controls.Add(this.btn_BackTotbWebSiteInfo);
            this.tbCreateDBConf.Controls.Add(this.fillDataBaseButton);
            this.tbCreateDBConf.Controls.Add(this.button1);
            this.tbCreateDBConf.Controls.Add(this.LoadingGif2);
            this.tbCreateDBConf.Controls.Add(this.byPassPage2);
            this.tbCreateDBConf.Controls.Add(this.label47);
            this.tbCreateDBConf.Controls.Add(this.DBConnection_DBPassword_ToolTip);
            this.tbCreateDBConf.Controls.Add(this.DBConnection_DBUserName_ToolTip);
            this.tbCreateDBConf.Controls.Add(this.DBConnection_DBName_ToolTip);
            this.tbCreateDBConf.Controls.Add(this.DBConnection_DBServerName_ToolTip);
            this.tbCreateDBConf.Controls.Add(this.label8);
            this.tbCreateDBConf.Controls.Add(this.txtbxPassword);
            this.tbCreateDBConf.Controls.Add(this.txtbxUserName);
            this.tbCreateDBConf.Controls.Add(this.txtbxDBName);
            this.tbCreateDBConf.Controls.Add(this.txtbxServerName);
            this.tbCreateDBConf.Controls.Add(this.btnTestAndCreateDB);
            this.tbCreateDBConf.Controls.Add(this.lblServerName);
            this.tbCreateDBConf.Controls.Add(this.lblDBPassword);
            this.tbCreateDBConf.Controls.Add(this.lblDBUserName);
            this.tbCreateDBConf.Controls.Add(this.lblDBName);
            this.tbCreateDBConf.Location = new System.Drawing.Point(4, 24);
            this.tbCreateDBConf.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.tbCreateDBConf.Name = "tbCreateDBConf";
            this.tbCreateDBConf.Padding = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.tbCreateDBConf.Size = new System.Drawing.Size(612, 394);
            this.tbCreateDBConf.TabIndex = 0;
            this.tbCreateDBConf.Text = "Database ";
            // 
            // btn_BackTotbWebSiteInfo
            // 
            this.btn_BackTotbWebSiteInfo.BackColor = System.Drawing.Color.Gainsboro;
            this.btn_BackTotbWebSiteInfo.Location = new System.Drawing.Point(30, 350);
            this.btn_BackTotbWebSiteInfo.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btn_BackTotbWebSiteInfo.Name = "btn_BackTotbWebSiteInfo";
            this.btn_BackTotbWebSiteInfo.Size = new System.Drawing.Size(75, 27);
            this.btn_BackTotbWebSiteInfo.TabIndex = 39;
            this.btn_BackTotbWebSiteInfo.Text = "Back";
            this.btn_BackTotbWebSiteInfo.UseVisualStyleBackColor = false;
            this.btn_BackTotbWebSiteInfo.Click += new System.EventHandler(this.btn_BackTotbWebSiteInfo_Click);
            // 
            // fillDataBaseButton
            // 
            this.fillDataBaseButton.BackColor = System.Drawing.Color.Gainsboro;
            this.fillDataBaseButton.Location = new System.Drawing.Point(198, 285);
            this.fillDataBaseButton.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.fillDataBaseButton.Name = "fillDataBaseButton";
            this.fillDataBaseButton.Size = new System.Drawing.Size(112, 27);
            this.fillDataBaseButton.TabIndex = 38;
            this.fillDataBaseButton.Text = "Fill Database";
            this.fillDataBaseButton.UseVisualStyleBackColor = false;
            this.fillDataBaseButton.Visible = false;
            this.fillDataBaseButton.Click += new System.EventHandler(this.button3_Click);
            // 
            // button1
            // 
            this.button1.BackColor = System.Drawing.Color.Gainsboro;
            this.button1.Location = new System.Drawing.Point(198, 250);
            this.button1.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(112, 27);
            this.button1.TabIndex = 37;
            this.button1.Text = "Create New Database";
            this.button1.UseVisualStyleBackColor = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // LoadingGif2
            // 
            this.LoadingGif2.AutoSize = true;
            this.LoadingGif2.BackColor = System.Drawing.Color.Transparent;
            this.LoadingGif2.Image = global::pribeDor.Properties.Resources.ajax_loader;
            this.LoadingGif2.Location = new System.Drawing.Point(394, 243);
            this.LoadingGif2.Name = "LoadingGif2";
            this.LoadingGif2.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.LoadingGif2.Size = new System.Drawing.Size(43, 34);
            this.LoadingGif2.TabIndex = 36;
            this.LoadingGif2.Text = "         \r\n          ";
            this.LoadingGif2.Visible = false;
            // 
            // byPassPage2
            // 
            this.byPassPage2.Location = new System.Drawing.Point(505, 350);
            this.byPassPage2.Name = "byPassPage2";
            this.byPassPage2.Size = new System.Drawing.Size(75, 27);
            this.byPassPage2.TabIndex = 15;
            this.byPassPage2.Text = "Skip";
            this.byPassPage2.UseVisualStyleBackColor = true;
            this.byPassPage2.Visible = false;
            this.byPassPage2.Click += new System.EventHandler(this.byPassPage2_Click);
            // 
            // label47
            // 
            this.label47.AutoSize = true;
            this.label47.Location = new System.Drawing.Point(196, 320);
            this.label47.Name = "label47";
            this.label47.Size = new System.Drawing.Size(0, 15);
            this.label47.TabIndex = 14;
            // 
            // DBConnection_DBPassword_ToolTip
            // 
            this.DBConnection_DBPassword_ToolTip.AutoSize = true;
            this.DBConnection_DBPassword_ToolTip.Location = new System.Drawing.Point(394, 204);
            this.DBConnection_DBPassword_ToolTip.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.DBConnection_DBPassword_ToolTip.Name = "DBConnection_DBPassword_ToolTip";
            this.DBConnection_DBPassword_ToolTip.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.DBConnection_DBPassword_ToolTip.Size = new System.Drawing.Size(37, 19);
            this.DBConnection_DBPassword_ToolTip.TabIndex = 13;
            this.DBConnection_DBPassword_ToolTip.Text = "        ";
            // 
            // DBConnection_DBUserName_ToolTip
            // 
            this.DBConnection_DBUserName_ToolTip.AutoSize = true;
            this.DBConnection_DBUserName_ToolTip.Location = new System.Drawing.Point(394, 158);
            this.DBConnection_DBUserName_ToolTip.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.DBConnection_DBUserName_ToolTip.Name = "DBConnection_DBUserName_ToolTip";
            this.DBConnection_DBUserName_ToolTip.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.DBConnection_DBUserName_ToolTip.Size = new System.Drawing.Size(37, 19);
            this.DBConnection_DBUserName_ToolTip.TabIndex = 12;
            this.DBConnection_DBUserName_ToolTip.Text = "        ";
            // 
            // DBConnection_DBName_ToolTip
            // 
            this.DBConnection_DBName_ToolTip.AutoSize = true;
            this.DBConnection_DBName_ToolTip.Location = new System.Drawing.Point(394, 112);
            this.DBConnection_DBName_ToolTip.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.DBConnection_DBName_ToolTip.Name = "DBConnection_DBName_ToolTip";
            this.DBConnection_DBName_ToolTip.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.DBConnection_DBName_ToolTip.Size = new System.Drawing.Size(37, 19);
            this.DBConnection_DBName_ToolTip.TabIndex = 11;
            this.DBConnection_DBName_ToolTip.Text = "        ";
            // 
            // DBConnection_DBServerName_ToolTip
            // 
            this.DBConnection_DBServerName_ToolTip.AutoSize = true;
            this.DBConnection_DBServerName_ToolTip.Image = global::pribeDor.Properties.Resources.help;
            this.DBConnection_DBServerName_ToolTip.Location = new System.Drawing.Point(394, 66);
            this.DBConnection_DBServerName_ToolTip.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.DBConnection_DBServerName_ToolTip.Name = "DBConnection_DBServerName_ToolTip";
            this.DBConnection_DBServerName_ToolTip.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.DBConnection_DBServerName_ToolTip.Size = new System.Drawing.Size(34, 19);
            this.DBConnection_DBServerName_ToolTip.TabIndex = 10;
            this.DBConnection_DBServerName_ToolTip.Text = "       ";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold);
            this.label8.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label8.Location = new System.Drawing.Point(89, 3);
            this.label8.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(407, 29);
            this.label8.TabIndex = 9;
            this.label8.Text = "Database Connection and Testing";
            this.label8.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // txtbxPassword
            // 
            this.txtbxPassword.Location = new System.Drawing.Point(198, 204);
            this.txtbxPassword.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.txtbxPassword.Name = "txtbxPassword";
            this.txtbxPassword.Size = new System.Drawing.Size(192, 20);
            this.txtbxPassword.TabIndex = 8;
            // 
            // txtbxUserName
            // 
            this.txtbxUserName.Location = new System.Drawing.Point(198, 158);
            this.txtbxUserName.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.txtbxUserName.Name = "txtbxUserName";
            this.txtbxUserName.Size = new System.Drawing.Size(192, 20);
            this.txtbxUserName.TabIndex = 7;
            // 
            // txtbxDBName
            // 
            this.txtbxDBName.Location = new System.Drawing.Point(198, 112);
            this.txtbxDBName.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.txtbxDBName.Name = "txtbxDBName";
            this.txtbxDBName.Size = new System.Drawing.Size(192, 20);
            this.txtbxDBName.TabIndex = 6;
            // 
            // txtbxServerName
            // 
            this.txtbxServerName.Location = new System.Drawing.Point(198, 66);
            this.txtbxServerName.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.txtbxServerName.Name = "txtbxServerName";
            this.txtbxServerName.Size = new System.Drawing.Size(192, 20);
            this.txtbxServerName.TabIndex = 5;
            // 
            // btnTestAndCreateDB
            // 
            this.btnTestAndCreateDB.BackColor = System.Drawing.Color.Gainsboro;
            this.btnTestAndCreateDB.Enabled = false;
            this.btnTestAndCreateDB.Location = new System.Drawing.Point(315, 250);
            this.btnTestAndCreateDB.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnTestAndCreateDB.Name = "btnTestAndCreateDB";
            this.btnTestAndCreateDB.Size = new System.Drawing.Size(75, 27);
            this.btnTestAndCreateDB.TabIndex = 4;
            this.btnTestAndCreateDB.Text = "Next";
            this.btnTestAndCreateDB.UseVisualStyleBackColor = false;
            this.btnTestAndCreateDB.Click += new System.EventHandler(this.btnTestAndCreateDB_Click);
            // 
            // lblServerName
            // 
            this.lblServerName.AutoSize = true;
            this.lblServerName.Location = new System.Drawing.Point(110, 66);
            this.lblServerName.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblServerName.Name = "lblServerName";
            this.lblServerName.Size = new System.Drawing.Size(66, 15);
            this.lblServerName.TabIndex = 1;
            this.lblServerName.Text = "Server Name:";
            // 
            // lblDBPassword
            // 
            this.lblDBPassword.AutoSize = true;
            this.lblDBPassword.Location = new System.Drawing.Point(110, 204);
            this.lblDBPassword.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblDBPassword.Name = "lblDBPassword";
            this.lblDBPassword.Size = new System.Drawing.Size(55, 15);
            this.lblDBPassword.TabIndex = 3;
            this.lblDBPassword.Text = "Password: ";
            // 
            // lblDBUserName
            // 
            this.lblDBUserName.AutoSize = true;
            this.lblDBUserName.Location = new System.Drawing.Point(110, 158);
            this.lblDBUserName.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblDBUserName.Name = "lblDBUserName";
            this.lblDBUserName.Size = new System.Drawing.Size(58, 15);
            this.lblDBUserName.TabIndex = 2;
            this.lblDBUserName.Text = "User Name:";
            // 
            // lblDBName
            // 
            this.lblDBName.AutoSize = true;
            this.lblDBName.Location = new System.Drawing.Point(110, 111);
            this.lblDBName.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblDBName.Name = "lblDBName";
            this.lblDBName.Size = new System.Drawing.Size(76, 15);
            this.lblDBName.TabIndex = 0;
            this.lblDBName.Text = "Database Name:";
            // 
            // tbSMTP
            // 
            this.tbSMTP.BackColor = System.Drawing.Color.White;
            this.tbSMTP.Controls.Add(this.SMTPNote);
            this.tbSMTP.Controls.Add(this.button3);
            this.tbSMTP.Controls.Add(this.LoadingGif3);
            this.tbSMTP.Controls.Add(this.SMTP__FromEmail_ToolTip);
            this.tbSMTP.Controls.Add(this.txtFEmailAddy);
            this.tbSMTP.Controls.Add(this.label60);
            this.tbSMTP.Controls.Add(this.SMTP_ReturnPath_ToolTip);
            this.tbSMTP.Controls.Add(this.SMTP__FromName_ToolTip);
            this.tbSMTP.Controls.Add(this.SMTP__SSL_ToolTip);
            this.tbSMTP.Controls.Add(this.SMTP__Password_ToolTip);
            this.tbSMTP.Controls.Add(this.SMTP__UserName_ToolTip);
            this.tbSMTP.Controls.Add(this.SMTP_Port_ToolTip);
            this.tbSMTP.Controls.Add(this.SMTP_HostServer_ToolTip);
            this.tbSMTP.Controls.Add(this.btnTestSmtpServer);
            this.tbSMTP.Controls.Add(this.label9);
            this.tbSMTP.Controls.Add(this.btnPage1);
            this.tbSMTP.Controls.Add(this.btnSMTPUpdate);
            this.tbSMTP.Controls.Add(this.cmbxUseSSL);
            this.tbSMTP.Controls.Add(this.txtReturnPath);
            this.tbSMTP.Controls.Add(this.txtFName);
            this.tbSMTP.Controls.Add(this.txtPassword);
            this.tbSMTP.Controls.Add(this.txtUser);
            this.tbSMTP.Controls.Add(this.txtPort);
            this.tbSMTP.Controls.Add(this.txtSMTPHost);
            this.tbSMTP.Controls.Add(this.SMTP__ReturnPath_ToolTip);
            this.tbSMTP.Controls.Add(this.label6);
            this.tbSMTP.Controls.Add(this.label5);
            this.tbSMTP.Controls.Add(this.label4);
            this.tbSMTP.Controls.Add(this.label3);
            this.tbSMTP.Controls.Add(this.label2);
            this.tbSMTP.Controls.Add(this.label1);
            this.tbSMTP.Location = new System.Drawing.Point(4, 22);
            this.tbSMTP.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.tbSMTP.Name = "tbSMTP";
            this.tbSMTP.Padding = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.tbSMTP.Size = new System.Drawing.Size(612, 396);
            this.tbSMTP.TabIndex = 1;
            this.tbSMTP.Text = "SMTP ";
            this.tbSMTP.UseVisualStyleBackColor = true;
            // 
            // SMTPNote
            // 
            this.SMTPNote.AutoSize = true;
            this.SMTPNote.Location = new System.Drawing.Point(211, 363);
            this.SMTPNote.Name = "SMTPNote";
            this.SMTPNote.Size = new System.Drawing.Size(0, 15);
            this.SMTPNote.TabIndex = 39;
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(505, 350);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(75, 27);
            this.button3.TabIndex = 38;
            this.button3.Text = "Skip";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.ByPassPage3_Click);
            // 
            // LoadingGif3
            // 
            this.LoadingGif3.AutoSize = true;
            this.LoadingGif3.BackColor = System.Drawing.Color.White;
            this.LoadingGif3.Image = global::pribeDor.Properties.Resources.ajax_loader;
            this.LoadingGif3.Location = new System.Drawing.Point(394, 321);
            this.LoadingGif3.Name = "LoadingGif3";
            this.LoadingGif3.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.LoadingGif3.Size = new System.Drawing.Size(43, 34);
            this.LoadingGif3.TabIndex = 37;
            this.LoadingGif3.Text = "         \r\n          ";
            this.LoadingGif3.Visible = false;
            // 
            // SMTP__FromEmail_ToolTip
            // 
            this.SMTP__FromEmail_ToolTip.AutoSize = true;
            this.SMTP__FromEmail_ToolTip.Image = global::pribeDor.Properties.Resources.help;
            this.SMTP__FromEmail_ToolTip.Location = new System.Drawing.Point(394, 220);
            this.SMTP__FromEmail_ToolTip.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.SMTP__FromEmail_ToolTip.Name = "SMTP__FromEmail_ToolTip";
            this.SMTP__FromEmail_ToolTip.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.SMTP__FromEmail_ToolTip.Size = new System.Drawing.Size(28, 19);
            this.SMTP__FromEmail_ToolTip.TabIndex = 29;
            this.SMTP__FromEmail_ToolTip.Text = "     ";
            // 
            // txtFEmailAddy
            // 
            this.txtFEmailAddy.Location = new System.Drawing.Point(211, 220);
            this.txtFEmailAddy.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.txtFEmailAddy.Name = "txtFEmailAddy";
            this.txtFEmailAddy.Size = new System.Drawing.Size(179, 20);
            this.txtFEmailAddy.TabIndex = 28;
            // 
            // label60
            // 
            this.label60.AutoSize = true;
            this.label60.Location = new System.Drawing.Point(103, 221);
            this.label60.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label60.Name = "label60";
            this.label60.Size = new System.Drawing.Size(95, 15);
            this.label60.TabIndex = 27;
            this.label60.Text = "From Email Address:";
            // 
            // SMTP_ReturnPath_ToolTip
            // 
            this.SMTP_ReturnPath_ToolTip.AutoSize = true;
            this.SMTP_ReturnPath_ToolTip.Image = global::pribeDor.Properties.Resources.help;
            this.SMTP_ReturnPath_ToolTip.Location = new System.Drawing.Point(394, 285);
            this.SMTP_ReturnPath_ToolTip.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.SMTP_ReturnPath_ToolTip.Name = "SMTP_ReturnPath_ToolTip";
            this.SMTP_ReturnPath_ToolTip.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.SMTP_ReturnPath_ToolTip.Size = new System.Drawing.Size(28, 19);
            this.SMTP_ReturnPath_ToolTip.TabIndex = 26;
            this.SMTP_ReturnPath_ToolTip.Text = "     ";
            // 
            // SMTP__FromName_ToolTip
            // 
            this.SMTP__FromName_ToolTip.AutoSize = true;
            this.SMTP__FromName_ToolTip.Image = global::pribeDor.Properties.Resources.help;
            this.SMTP__FromName_ToolTip.Location = new System.Drawing.Point(394, 253);
            this.SMTP__FromName_ToolTip.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.SMTP__FromName_ToolTip.Name = "SMTP__FromName_ToolTip";
            this.SMTP__FromName_ToolTip.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.SMTP__FromName_ToolTip.Size = new System.Drawing.Size(28, 19);
            this.SMTP__FromName_ToolTip.TabIndex = 25;
            this.SMTP__FromName_ToolTip.Text = "     ";
            // 
            // SMTP__SSL_ToolTip
            // 
            this.SMTP__SSL_ToolTip.AutoSize = true;
            this.SMTP__SSL_ToolTip.Image = global::pribeDor.Properties.Resources.help;
            this.SMTP__SSL_ToolTip.Location = new System.Drawing.Point(394, 184);
            this.SMTP__SSL_ToolTip.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.SMTP__SSL_ToolTip.Name = "SMTP__SSL_ToolTip";
            this.SMTP__SSL_ToolTip.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.SMTP__SSL_ToolTip.Size = new System.Drawing.Size(28, 19);
            this.SMTP__SSL_ToolTip.TabIndex = 24;
            this.SMTP__SSL_ToolTip.Text = "     ";
            // 
            // SMTP__Password_ToolTip
            // 
            this.SMTP__Password_ToolTip.AutoSize = true;
            this.SMTP__Password_ToolTip.Image = global::pribeDor.Properties.Resources.help;
            this.SMTP__Password_ToolTip.Location = new System.Drawing.Point(394, 151);
            this.SMTP__Password_ToolTip.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.SMTP__Password_ToolTip.Name = "SMTP__Password_ToolTip";
            this.SMTP__Password_ToolTip.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.SMTP__Password_ToolTip.Size = new System.Drawing.Size(28, 19);
            this.SMTP__Password_ToolTip.TabIndex = 23;
            this.SMTP__Password_ToolTip.Text = "     ";
            // 
            // SMTP__UserName_ToolTip
            // 
            this.SMTP__UserName_ToolTip.AutoSize = true;
            this.SMTP__UserName_ToolTip.Image = global::pribeDor.Properties.Resources.help;
            this.SMTP__UserName_ToolTip.Location = new System.Drawing.Point(394, 118);
            this.SMTP__UserName_ToolTip.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.SMTP__UserName_ToolTip.Name = "SMTP__UserName_ToolTip";
            this.SMTP__UserName_ToolTip.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.SMTP__UserName_ToolTip.Size = new System.Drawing.Size(28, 19);
            this.SMTP__UserName_ToolTip.TabIndex = 22;
            this.SMTP__UserName_ToolTip.Text = "     ";
            // 
            // SMTP_Port_ToolTip
            // 
            this.SMTP_Port_ToolTip.AutoSize = true;
            this.SMTP_Port_ToolTip.Image = global::pribeDor.Properties.Resources.help;
            this.SMTP_Port_ToolTip.Location = new System.Drawing.Point(394, 85);
            this.SMTP_Port_ToolTip.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.SMTP_Port_ToolTip.Name = "SMTP_Port_ToolTip";
            this.SMTP_Port_ToolTip.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.SMTP_Port_ToolTip.Size = new System.Drawing.Size(28, 19);
            this.SMTP_Port_ToolTip.TabIndex = 21;
            this.SMTP_Port_ToolTip.Text = "     ";
            // 
            // SMTP_HostServer_ToolTip
            // 
            this.SMTP_HostServer_ToolTip.AutoSize = true;
            this.SMTP_HostServer_ToolTip.Image = global::pribeDor.Properties.Resources.help;
            this.SMTP_HostServer_ToolTip.Location = new System.Drawing.Point(394, 50);
            this.SMTP_HostServer_ToolTip.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.SMTP_HostServer_ToolTip.Name = "SMTP_HostServer_ToolTip";
            this.SMTP_HostServer_ToolTip.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.SMTP_HostServer_ToolTip.Size = new System.Drawing.Size(28, 19);
            this.SMTP_HostServer_ToolTip.TabIndex = 20;
            this.SMTP_HostServer_ToolTip.Text = "     ";
            // 
            // btnTestSmtpServer
            // 
            this.btnTestSmtpServer.BackColor = System.Drawing.Color.Gainsboro;
            this.btnTestSmtpServer.Location = new System.Drawing.Point(211, 324);
            this.btnTestSmtpServer.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnTestSmtpServer.Name = "btnTestSmtpServer";
            this.btnTestSmtpServer.Size = new System.Drawing.Size(75, 27);
            this.btnTestSmtpServer.TabIndex = 18;
            this.btnTestSmtpServer.Text = "Test Email Server";
            this.btnTestSmtpServer.UseVisualStyleBackColor = false;
            this.btnTestSmtpServer.Click += new System.EventHandler(this.btnTestSmtpServer_Click);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold);
            this.label9.Location = new System.Drawing.Point(157, 3);
            this.label9.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(300, 29);
            this.label9.TabIndex = 17;
            this.label9.Text = "SMTP Mail Server Setup";
            // 
            // btnPage1
            // 
            this.btnPage1.BackColor = System.Drawing.Color.Gainsboro;
            this.btnPage1.Location = new System.Drawing.Point(30, 350);
            this.btnPage1.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnPage1.Name = "btnPage1";
            this.btnPage1.Size = new System.Drawing.Size(75, 27);
            this.btnPage1.TabIndex = 16;
            this.btnPage1.Text = "Back";
            this.btnPage1.UseVisualStyleBackColor = false;
            this.btnPage1.Click += new System.EventHandler(this.btnPage1_Click);
            // 
            // btnSMTPUpdate
            // 
            this.btnSMTPUpdate.BackColor = System.Drawing.Color.Gainsboro;
            this.btnSMTPUpdate.Location = new System.Drawing.Point(315, 324);
            this.btnSMTPUpdate.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnSMTPUpdate.Name = "btnSMTPUpdate";
            this.btnSMTPUpdate.Size = new System.Drawing.Size(75, 27);
            this.btnSMTPUpdate.TabIndex = 15;
            this.btnSMTPUpdate.Text = "Next";
            this.btnSMTPUpdate.UseVisualStyleBackColor = false;
            this.btnSMTPUpdate.Click += new System.EventHandler(this.btnSMTPUpdate_Click);
            // 
            // cmbxUseSSL
            // 
            this.cmbxUseSSL.FormattingEnabled = true;
            this.cmbxUseSSL.Location = new System.Drawing.Point(211, 184);
            this.cmbxUseSSL.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.cmbxUseSSL.Name = "cmbxUseSSL";
            this.cmbxUseSSL.Size = new System.Drawing.Size(179, 23);
            this.cmbxUseSSL.TabIndex = 14;
            // 
            // txtReturnPath
            // 
            this.txtReturnPath.Location = new System.Drawing.Point(211, 286);
            this.txtReturnPath.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.txtReturnPath.Name = "txtReturnPath";
            this.txtReturnPath.Size = new System.Drawing.Size(179, 20);
            this.txtReturnPath.TabIndex = 13;
            // 
            // txtFName
            // 
            this.txtFName.Location = new System.Drawing.Point(211, 253);
            this.txtFName.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.txtFName.Name = "txtFName";
            this.txtFName.Size = new System.Drawing.Size(179, 20);
            this.txtFName.TabIndex = 11;
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(211, 151);
            this.txtPassword.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(179, 20);
            this.txtPassword.TabIndex = 10;
            // 
            // txtUser
            // 
            this.txtUser.Location = new System.Drawing.Point(211, 118);
            this.txtUser.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new System.Drawing.Size(179, 20);
            this.txtUser.TabIndex = 9;
            // 
            // txtPort
            // 
            this.txtPort.Location = new System.Drawing.Point(211, 85);
            this.txtPort.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.txtPort.Name = "txtPort";
            this.txtPort.Size = new System.Drawing.Size(179, 20);
            this.txtPort.TabIndex = 8;
            // 
            // txtSMTPHost
            // 
            this.txtSMTPHost.Location = new System.Drawing.Point(211, 50);
            this.txtSMTPHost.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.txtSMTPHost.Name = "txtSMTPHost";
            this.txtSMTPHost.Size = new System.Drawing.Size(179, 20);
            this.txtSMTPHost.TabIndex = 7;
            // 
            // SMTP__ReturnPath_ToolTip
            // 
            this.SMTP__ReturnPath_ToolTip.AutoSize = true;
            this.SMTP__ReturnPath_ToolTip.Location = new System.Drawing.Point(103, 289);
            this.SMTP__ReturnPath_ToolTip.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.SMTP__ReturnPath_ToolTip.Name = "SMTP__ReturnPath_ToolTip";
            this.SMTP__ReturnPath_ToolTip.Size = new System.Drawing.Size(58, 15);
            this.SMTP__ReturnPath_ToolTip.TabIndex = 6;
            this.SMTP__ReturnPath_ToolTip.Text = "Return Path:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(103, 186);
            this.label6.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(47, 15);
            this.label6.TabIndex = 5;
            this.label6.Text = "Use SSL:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(103, 254);
            this.label5.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(60, 15);
            this.label5.TabIndex = 4;
            this.label5.Text = "From Name:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(103, 153);
            this.label4.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(52, 15);
            this.label4.TabIndex = 3;
            this.label4.Text = "Password:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(103, 120);
            this.label3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(30, 15);
            this.label3.TabIndex = 2;
            this.label3.Text = "User:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(103, 86);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(26, 15);
            this.label2.TabIndex = 1;
            this.label2.Text = "Port:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(103, 51);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(57, 15);
            this.label1.TabIndex = 0;
            this.label1.Text = "SMTP Host:";
            // 
            // tbEmailGatewayBehavior
            // 
            this.tbEmailGatewayBehavior.BackColor = System.Drawing.Color.White;
            this.tbEmailGatewayBehavior.Controls.Add(this.btn_ToFirewall);
            this.tbEmailGatewayBehavior.Controls.Add(this.LoadingGif4);
            this.tbEmailGatewayBehavior.Controls.Add(this.ByPassPage4);
            this.tbEmailGatewayBehavior.Controls.Add(this.label48);
            this.tbEmailGatewayBehavior.Controls.Add(this.EmailGatewayBehavior_InboundPacket_ToolTip);
            this.tbEmailGatewayBehavior.Controls.Add(this.EmailGatewayBehavior_IpToListenOn_ToolTip);
            this.tbEmailGatewayBehavior.Controls.Add(this.EmailGatewayBehavior_SendMaintanance_ToolTip);
            this.tbEmailGatewayBehavior.Controls.Add(this.EmailGatewayBehavior_SendSubscription_ToolTip);
            this.tbEmailGatewayBehavior.Controls.Add(this.EmailGatewayBehavior_SendInactivity_ToolTip);
            this.tbEmailGatewayBehavior.Controls.Add(this.cmbMaintenanceNote);
            this.tbEmailGatewayBehavior.Controls.Add(this.txtInboundRetention);
            this.tbEmailGatewayBehavior.Controls.Add(this.label16);
            this.tbEmailGatewayBehavior.Controls.Add(this.label11);
            this.tbEmailGatewayBehavior.Controls.Add(this.cmbSendSubNote);
            this.tbEmailGatewayBehavior.Controls.Add(this.btnPage2);
            this.tbEmailGatewayBehavior.Controls.Add(this.label13);
            this.tbEmailGatewayBehavior.Controls.Add(this.txtAddressListen);
            this.tbEmailGatewayBehavior.Controls.Add(this.cmbSendInactive);
            this.tbEmailGatewayBehavior.Controls.Add(this.label14);
            this.tbEmailGatewayBehavior.Controls.Add(this.label12);
            this.tbEmailGatewayBehavior.Controls.Add(this.label10);
            this.tbEmailGatewayBehavior.Controls.Add(this.btnFinish);
            this.tbEmailGatewayBehavior.Location = new System.Drawing.Point(4, 22);
            this.tbEmailGatewayBehavior.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.tbEmailGatewayBehavior.Name = "tbEmailGatewayBehavior";
            this.tbEmailGatewayBehavior.Padding = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.tbEmailGatewayBehavior.Size = new System.Drawing.Size(612, 396);
            this.tbEmailGatewayBehavior.TabIndex = 2;
            this.tbEmailGatewayBehavior.Text = "Email/Gateway";
            this.tbEmailGatewayBehavior.UseVisualStyleBackColor = true;
            // 
            // btn_ToFirewall
            // 
            this.btn_ToFirewall.BackColor = System.Drawing.Color.Gainsboro;
            this.btn_ToFirewall.Enabled = false;
            this.btn_ToFirewall.Location = new System.Drawing.Point(310, 291);
            this.btn_ToFirewall.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btn_ToFirewall.Name = "btn_ToFirewall";
            this.btn_ToFirewall.Size = new System.Drawing.Size(80, 27);
            this.btn_ToFirewall.TabIndex = 39;
            this.btn_ToFirewall.Text = "Next";
            this.btn_ToFirewall.UseVisualStyleBackColor = false;
            this.btn_ToFirewall.Click += new System.EventHandler(this.btn_ToFirewall_Click);
            // 
            // LoadingGif4
            // 
            this.LoadingGif4.AutoSize = true;
            this.LoadingGif4.BackColor = System.Drawing.Color.White;
            this.LoadingGif4.Image = global::pribeDor.Properties.Resources.ajax_loader;
            this.LoadingGif4.Location = new System.Drawing.Point(404, 284);
            this.LoadingGif4.Name = "LoadingGif4";
            this.LoadingGif4.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.LoadingGif4.Size = new System.Drawing.Size(43, 34);
            this.LoadingGif4.TabIndex = 38;
            this.LoadingGif4.Text = "         \r\n          ";
            this.LoadingGif4.Visible = false;
            // 
            // ByPassPage4
            // 
            this.ByPassPage4.Location = new System.Drawing.Point(505, 350);
            this.ByPassPage4.Name = "ByPassPage4";
            this.ByPassPage4.Size = new System.Drawing.Size(75, 27);
            this.ByPassPage4.TabIndex = 31;
            this.ByPassPage4.Text = "Skip";
            this.ByPassPage4.UseVisualStyleBackColor = true;
            this.ByPassPage4.Visible = false;
            this.ByPassPage4.Click += new System.EventHandler(this.ByPassPage4_Click);
            // 
            // label48
            // 
            this.label48.AutoSize = true;
            this.label48.Location = new System.Drawing.Point(208, 356);
            this.label48.Name = "label48";
            this.label48.Size = new System.Drawing.Size(0, 15);
            this.label48.TabIndex = 13;
            // 
            // EmailGatewayBehavior_InboundPacket_ToolTip
            // 
            this.EmailGatewayBehavior_InboundPacket_ToolTip.AutoSize = true;
            this.EmailGatewayBehavior_InboundPacket_ToolTip.Image = global::pribeDor.Properties.Resources.help;
            this.EmailGatewayBehavior_InboundPacket_ToolTip.Location = new System.Drawing.Point(394, 251);
            this.EmailGatewayBehavior_InboundPacket_ToolTip.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.EmailGatewayBehavior_InboundPacket_ToolTip.Name = "EmailGatewayBehavior_InboundPacket_ToolTip";
            this.EmailGatewayBehavior_InboundPacket_ToolTip.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.EmailGatewayBehavior_InboundPacket_ToolTip.Size = new System.Drawing.Size(37, 19);
            this.EmailGatewayBehavior_InboundPacket_ToolTip.TabIndex = 12;
            this.EmailGatewayBehavior_InboundPacket_ToolTip.Text = "        ";
            // 
            // EmailGatewayBehavior_IpToListenOn_ToolTip
            // 
            this.EmailGatewayBehavior_IpToListenOn_ToolTip.AutoSize = true;
            this.EmailGatewayBehavior_IpToListenOn_ToolTip.Image = global::pribeDor.Properties.Resources.help;
            this.EmailGatewayBehavior_IpToListenOn_ToolTip.Location = new System.Drawing.Point(394, 205);
            this.EmailGatewayBehavior_IpToListenOn_ToolTip.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.EmailGatewayBehavior_IpToListenOn_ToolTip.Name = "EmailGatewayBehavior_IpToListenOn_ToolTip";
            this.EmailGatewayBehavior_IpToListenOn_ToolTip.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.EmailGatewayBehavior_IpToListenOn_ToolTip.Size = new System.Drawing.Size(37, 19);
            this.EmailGatewayBehavior_IpToListenOn_ToolTip.TabIndex = 11;
            this.EmailGatewayBehavior_IpToListenOn_ToolTip.Text = "        ";
            // 
            // EmailGatewayBehavior_SendMaintanance_ToolTip
            // 
            this.EmailGatewayBehavior_SendMaintanance_ToolTip.AutoSize = true;
            this.EmailGatewayBehavior_SendMaintanance_ToolTip.Image = global::pribeDor.Properties.Resources.help;
            this.EmailGatewayBehavior_SendMaintanance_ToolTip.Location = new System.Drawing.Point(394, 160);
            this.EmailGatewayBehavior_SendMaintanance_ToolTip.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.EmailGatewayBehavior_SendMaintanance_ToolTip.Name = "EmailGatewayBehavior_SendMaintanance_ToolTip";
            this.EmailGatewayBehavior_SendMaintanance_ToolTip.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.EmailGatewayBehavior_SendMaintanance_ToolTip.Size = new System.Drawing.Size(34, 19);
            this.EmailGatewayBehavior_SendMaintanance_ToolTip.TabIndex = 10;
            this.EmailGatewayBehavior_SendMaintanance_ToolTip.Text = "       ";
            // 
            // EmailGatewayBehavior_SendSubscription_ToolTip
            // 
            this.EmailGatewayBehavior_SendSubscription_ToolTip.AutoSize = true;
            this.EmailGatewayBehavior_SendSubscription_ToolTip.Image = global::pribeDor.Properties.Resources.help;
            this.EmailGatewayBehavior_SendSubscription_ToolTip.Location = new System.Drawing.Point(394, 113);
            this.EmailGatewayBehavior_SendSubscription_ToolTip.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.EmailGatewayBehavior_SendSubscription_ToolTip.Name = "EmailGatewayBehavior_SendSubscription_ToolTip";
            this.EmailGatewayBehavior_SendSubscription_ToolTip.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.EmailGatewayBehavior_SendSubscription_ToolTip.Size = new System.Drawing.Size(34, 19);
            this.EmailGatewayBehavior_SendSubscription_ToolTip.TabIndex = 9;
            this.EmailGatewayBehavior_SendSubscription_ToolTip.Text = "       ";
            // 
            // EmailGatewayBehavior_SendInactivity_ToolTip
            // 
            this.EmailGatewayBehavior_SendInactivity_ToolTip.AutoSize = true;
            this.EmailGatewayBehavior_SendInactivity_ToolTip.Image = global::pribeDor.Properties.Resources.help;
            this.EmailGatewayBehavior_SendInactivity_ToolTip.Location = new System.Drawing.Point(394, 68);
            this.EmailGatewayBehavior_SendInactivity_ToolTip.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.EmailGatewayBehavior_SendInactivity_ToolTip.Name = "EmailGatewayBehavior_SendInactivity_ToolTip";
            this.EmailGatewayBehavior_SendInactivity_ToolTip.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.EmailGatewayBehavior_SendInactivity_ToolTip.Size = new System.Drawing.Size(37, 19);
            this.EmailGatewayBehavior_SendInactivity_ToolTip.TabIndex = 8;
            this.EmailGatewayBehavior_SendInactivity_ToolTip.Text = "        ";
            // 
            // cmbMaintenanceNote
            // 
            this.cmbMaintenanceNote.FormattingEnabled = true;
            this.cmbMaintenanceNote.Location = new System.Drawing.Point(211, 158);
            this.cmbMaintenanceNote.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.cmbMaintenanceNote.Name = "cmbMaintenanceNote";
            this.cmbMaintenanceNote.Size = new System.Drawing.Size(179, 23);
            this.cmbMaintenanceNote.TabIndex = 7;
            // 
            // txtInboundRetention
            // 
            this.txtInboundRetention.Location = new System.Drawing.Point(211, 250);
            this.txtInboundRetention.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.txtInboundRetention.Name = "txtInboundRetention";
            this.txtInboundRetention.Size = new System.Drawing.Size(179, 20);
            this.txtInboundRetention.TabIndex = 3;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(60, 151);
            this.label16.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(86, 30);
            this.label16.TabIndex = 6;
            this.label16.Text = "Send Maintenance \r\nNotifications:";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(60, 240);
            this.label11.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(119, 30);
            this.label11.TabIndex = 2;
            this.label11.Text = "Inbound Packet Retention\r\n(None | All | {GatewayID} ):";
            // 
            // cmbSendSubNote
            // 
            this.cmbSendSubNote.FormattingEnabled = true;
            this.cmbSendSubNote.Location = new System.Drawing.Point(211, 112);
            this.cmbSendSubNote.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.cmbSendSubNote.Name = "cmbSendSubNote";
            this.cmbSendSubNote.Size = new System.Drawing.Size(179, 23);
            this.cmbSendSubNote.TabIndex = 3;
            // 
            // btnPage2
            // 
            this.btnPage2.BackColor = System.Drawing.Color.Gainsboro;
            this.btnPage2.Location = new System.Drawing.Point(30, 350);
            this.btnPage2.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnPage2.Name = "btnPage2";
            this.btnPage2.Size = new System.Drawing.Size(75, 27);
            this.btnPage2.TabIndex = 1;
            this.btnPage2.Text = "Back";
            this.btnPage2.UseVisualStyleBackColor = false;
            this.btnPage2.Click += new System.EventHandler(this.btnPage2_Click);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(60, 105);
            this.label13.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(81, 30);
            this.label13.TabIndex = 2;
            this.label13.Text = "Send Subscription\r\nNotifications:";
            // 
            // txtAddressListen
            // 
            this.txtAddressListen.Location = new System.Drawing.Point(211, 204);
            this.txtAddressListen.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.txtAddressListen.Name = "txtAddressListen";
            this.txtAddressListen.Size = new System.Drawing.Size(179, 20);
            this.txtAddressListen.TabIndex = 1;
            // 
            // cmbSendInactive
            // 
            this.cmbSendInactive.FormattingEnabled = true;
            this.cmbSendInactive.Location = new System.Drawing.Point(211, 66);
            this.cmbSendInactive.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.cmbSendInactive.Name = "cmbSendInactive";
            this.cmbSendInactive.Size = new System.Drawing.Size(179, 23);
            this.cmbSendInactive.TabIndex = 1;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold);
            this.label14.Location = new System.Drawing.Point(17, 3);
            this.label14.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(574, 29);
            this.label14.TabIndex = 4;
            this.label14.Text = "Automated Emails and Gateway Server Behavior";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(60, 66);
            this.label12.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(123, 15);
            this.label12.TabIndex = 0;
            this.label12.Text = "Send Inactivity Notifications:";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(60, 194);
            this.label10.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(142, 30);
            this.label10.TabIndex = 0;
            this.label10.Text = "Address to Listen On\r\n(Any:3000 or 192.168.0.2:3000):";
            // 
            // btnFinish
            // 
            this.btnFinish.BackColor = System.Drawing.Color.Gainsboro;
            this.btnFinish.Location = new System.Drawing.Point(211, 291);
            this.btnFinish.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnFinish.Name = "btnFinish";
            this.btnFinish.Size = new System.Drawing.Size(80, 27);
            this.btnFinish.TabIndex = 0;
            this.btnFinish.Text = "Save";
            this.btnFinish.UseVisualStyleBackColor = false;
            this.btnFinish.Click += new System.EventHandler(this.btnFinish_Click);
            // 
            // tbFirewallRules
            // 
            this.tbFirewallRules.BackColor = System.Drawing.Color.White;
            this.tbFirewallRules.Controls.Add(this.btn_ToServerTest);
            this.tbFirewallRules.Controls.Add(this.LoadingGif5);
            this.tbFirewallRules.Controls.Add(this.ByPassPage5);
            this.tbFirewallRules.Controls.Add(this.label50);
            this.tbFirewallRules.Controls.Add(this.FireWall_InboundPort_ToolTip);
            this.tbFirewallRules.Controls.Add(this.BtnFirewallFinish);
            this.tbFirewallRules.Controls.Add(this.btnBackFirewall);
            this.tbFirewallRules.Controls.Add(this.txtInboundPort);
            this.tbFirewallRules.Controls.Add(this.label33);
            this.tbFirewallRules.Controls.Add(this.label32);
            this.tbFirewallRules.Location = new System.Drawing.Point(4, 22);
            this.tbFirewallRules.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.tbFirewallRules.Name = "tbFirewallRules";
            this.tbFirewallRules.Padding = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.tbFirewallRules.Size = new System.Drawing.Size(612, 396);
            this.tbFirewallRules.TabIndex = 3;
            this.tbFirewallRules.Text = "Firewall ";
            this.tbFirewallRules.UseVisualStyleBackColor = true;
            // 
            // btn_ToServerTest
            // 
            this.btn_ToServerTest.BackColor = System.Drawing.Color.Gainsboro;
            this.btn_ToServerTest.Enabled = false;
            this.btn_ToServerTest.Location = new System.Drawing.Point(315, 112);
            this.btn_ToServerTest.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btn_ToServerTest.Name = "btn_ToServerTest";
            this.btn_ToServerTest.Size = new System.Drawing.Size(75, 27);
            this.btn_ToServerTest.TabIndex = 40;
            this.btn_ToServerTest.Text = "Next";
            this.btn_ToServerTest.UseVisualStyleBackColor = false;
            this.btn_ToServerTest.Click += new System.EventHandler(this.btn_ToServerTest_Click);
            // 
            // LoadingGif5
            // 
            this.LoadingGif5.AutoSize = true;
            this.LoadingGif5.BackColor = System.Drawing.Color.White;
            this.LoadingGif5.Image = global::pribeDor.Properties.Resources.ajax_loader;
            this.LoadingGif5.Location = new System.Drawing.Point(395, 105);
            this.LoadingGif5.Name = "LoadingGif5";
            this.LoadingGif5.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.LoadingGif5.Size = new System.Drawing.Size(43, 34);
            this.LoadingGif5.TabIndex = 39;
            this.LoadingGif5.Text = "         \r\n          ";
            this.LoadingGif5.Visible = false;
            // 
            // ByPassPage5
            // 
            this.ByPassPage5.Location = new System.Drawing.Point(505, 350);
            this.ByPassPage5.Name = "ByPassPage5";
            this.ByPassPage5.Size = new System.Drawing.Size(75, 27);
            this.ByPassPage5.TabIndex = 32;
            this.ByPassPage5.Text = "Skip";
            this.ByPassPage5.UseVisualStyleBackColor = true;
            this.ByPassPage5.Visible = false;
            this.ByPassPage5.Click += new System.EventHandler(this.ByPassPage5_Click);
            // 
            // label50
            // 
            this.label50.AutoSize = true;
            this.label50.Location = new System.Drawing.Point(211, 176);
            this.label50.Name = "label50";
            this.label50.Size = new System.Drawing.Size(0, 15);
            this.label50.TabIndex = 10;
            // 
            // FireWall_InboundPort_ToolTip
            // 
            this.FireWall_InboundPort_ToolTip.AutoSize = true;
            this.FireWall_InboundPort_ToolTip.Image = global::pribeDor.Properties.Resources.help;
            this.FireWall_InboundPort_ToolTip.Location = new System.Drawing.Point(394, 66);
            this.FireWall_InboundPort_ToolTip.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.FireWall_InboundPort_ToolTip.Name = "FireWall_InboundPort_ToolTip";
            this.FireWall_InboundPort_ToolTip.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.FireWall_InboundPort_ToolTip.Size = new System.Drawing.Size(37, 19);
            this.FireWall_InboundPort_ToolTip.TabIndex = 9;
            this.FireWall_InboundPort_ToolTip.Text = "        ";
            // 
            // BtnFirewallFinish
            // 
            this.BtnFirewallFinish.BackColor = System.Drawing.Color.Gainsboro;
            this.BtnFirewallFinish.Location = new System.Drawing.Point(211, 112);
            this.BtnFirewallFinish.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.BtnFirewallFinish.Name = "BtnFirewallFinish";
            this.BtnFirewallFinish.Size = new System.Drawing.Size(75, 27);
            this.BtnFirewallFinish.TabIndex = 6;
            this.BtnFirewallFinish.Text = "Add Rule";
            this.BtnFirewallFinish.UseVisualStyleBackColor = false;
            this.BtnFirewallFinish.Click += new System.EventHandler(this.BtnFirewallFinish_Click);
            // 
            // btnBackFirewall
            // 
            this.btnBackFirewall.BackColor = System.Drawing.Color.Gainsboro;
            this.btnBackFirewall.Location = new System.Drawing.Point(30, 350);
            this.btnBackFirewall.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnBackFirewall.Name = "btnBackFirewall";
            this.btnBackFirewall.Size = new System.Drawing.Size(75, 27);
            this.btnBackFirewall.TabIndex = 5;
            this.btnBackFirewall.Text = "Back";
            this.btnBackFirewall.UseVisualStyleBackColor = false;
            this.btnBackFirewall.Click += new System.EventHandler(this.btnBackFirewall_Click);
            // 
            // txtInboundPort
            // 
            this.txtInboundPort.Location = new System.Drawing.Point(211, 66);
            this.txtInboundPort.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.txtInboundPort.Name = "txtInboundPort";
            this.txtInboundPort.Size = new System.Drawing.Size(179, 20);
            this.txtInboundPort.TabIndex = 3;
            // 
            // label33
            // 
            this.label33.AutoSize = true;
            this.label33.Location = new System.Drawing.Point(127, 66);
            this.label33.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label33.Name = "label33";
            this.label33.Size = new System.Drawing.Size(61, 15);
            this.label33.TabIndex = 1;
            this.label33.Text = "Inbound Port:";
            // 
            // label32
            // 
            this.label32.AutoSize = true;
            this.label32.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold);
            this.label32.Location = new System.Drawing.Point(209, 3);
            this.label32.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(181, 29);
            this.label32.TabIndex = 0;
            this.label32.Text = "Firewall Rules";
            // 
            // tbStartEnterpriseService
            // 
            this.tbStartEnterpriseService.BackColor = System.Drawing.Color.White;
            this.tbStartEnterpriseService.Controls.Add(this.btn_BackTotbFirewall);
            this.tbStartEnterpriseService.Controls.Add(this.LoadingGif6);
            this.tbStartEnterpriseService.Controls.Add(this.label54);
            this.tbStartEnterpriseService.Controls.Add(this.WirelessGatewayServerTest_HostAddress_ToolTip);
            this.tbStartEnterpriseService.Controls.Add(this.txtGatewayHost);
            this.tbStartEnterpriseService.Controls.Add(this.label37);
            this.tbStartEnterpriseService.Controls.Add(this.label36);
            this.tbStartEnterpriseService.Controls.Add(this.btnFinalPage);
            this.tbStartEnterpriseService.Controls.Add(this.btnTestGatewayService);
            this.tbStartEnterpriseService.Controls.Add(this.label34);
            this.tbStartEnterpriseService.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold);
            this.tbStartEnterpriseService.Location = new System.Drawing.Point(4, 22);
            this.tbStartEnterpriseService.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.tbStartEnterpriseService.Name = "tbStartEnterpriseService";
            this.tbStartEnterpriseService.Padding = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.tbStartEnterpriseService.Size = new System.Drawing.Size(612, 396);
            this.tbStartEnterpriseService.TabIndex = 4;
            this.tbStartEnterpriseService.Text = "EGSS";
            this.tbStartEnterpriseService.UseVisualStyleBackColor = true;
            // 
            // btn_BackTotbFirewall
            // 
            this.btn_BackTotbFirewall.BackColor = System.Drawing.Color.Gainsboro;
            this.btn_BackTotbFirewall.Font = new System.Drawing.Font("Arial Narrow", 8F);
            this.btn_BackTotbFirewall.Location = new System.Drawing.Point(30, 350);
            this.btn_BackTotbFirewall.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btn_BackTotbFirewall.Name = "btn_BackTotbFirewall";
            this.btn_BackTotbFirewall.Size = new System.Drawing.Size(75, 27);
            this.btn_BackTotbFirewall.TabIndex = 41;
            this.btn_BackTotbFirewall.Text = "Back";
            this.btn_BackTotbFirewall.UseVisualStyleBackColor = false;
            this.btn_BackTotbFirewall.Click += new System.EventHandler(this.btn_BackTotbFirewall_Click);
            // 
            // LoadingGif6
            // 
            this.LoadingGif6.AutoSize = true;
            this.LoadingGif6.BackColor = System.Drawing.Color.White;
            this.LoadingGif6.Font = new System.Drawing.Font("Arial Narrow", 8.25F);
            this.LoadingGif6.Image = global::pribeDor.Properties.Resources.ajax_loader;
            this.LoadingGif6.Location = new System.Drawing.Point(395, 105);
            this.LoadingGif6.Name = "LoadingGif6";
            this.LoadingGif6.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.LoadingGif6.Size = new System.Drawing.Size(43, 34);
            this.LoadingGif6.TabIndex = 40;
            this.LoadingGif6.Text = "         \r\n          ";
            this.LoadingGif6.Visible = false;
            // 
            // label54
            // 
            this.label54.AutoSize = true;
            this.label54.Font = new System.Drawing.Font("Arial Narrow", 8.25F);
            this.label54.Location = new System.Drawing.Point(208, 152);
            this.label54.Name = "label54";
            this.label54.Size = new System.Drawing.Size(0, 15);
            this.label54.TabIndex = 11;
            // 
            // WirelessGatewayServerTest_HostAddress_ToolTip
            // 
            this.WirelessGatewayServerTest_HostAddress_ToolTip.AutoSize = true;
            this.WirelessGatewayServerTest_HostAddress_ToolTip.Font = new System.Drawing.Font("Arial Narrow", 8.25F);
            this.WirelessGatewayServerTest_HostAddress_ToolTip.Image = global::pribeDor.Properties.Resources.help;
            this.WirelessGatewayServerTest_HostAddress_ToolTip.Location = new System.Drawing.Point(394, 66);
            this.WirelessGatewayServerTest_HostAddress_ToolTip.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.WirelessGatewayServerTest_HostAddress_ToolTip.Name = "WirelessGatewayServerTest_HostAddress_ToolTip";
            this.WirelessGatewayServerTest_HostAddress_ToolTip.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.WirelessGatewayServerTest_HostAddress_ToolTip.Size = new System.Drawing.Size(37, 19);
            this.WirelessGatewayServerTest_HostAddress_ToolTip.TabIndex = 10;
            this.WirelessGatewayServerTest_HostAddress_ToolTip.Text = "        ";
            // 
            // txtGatewayHost
            // 
            this.txtGatewayHost.Font = new System.Drawing.Font("Arial Narrow", 8.25F);
            this.txtGatewayHost.Location = new System.Drawing.Point(211, 66);
            this.txtGatewayHost.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.txtGatewayHost.Name = "txtGatewayHost";
            this.txtGatewayHost.Size = new System.Drawing.Size(179, 20);
            this.txtGatewayHost.TabIndex = 6;
            // 
            // label37
            // 
            this.label37.AutoSize = true;
            this.label37.Location = new System.Drawing.Point(132, 119);
            this.label37.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label37.Name = "label37";
            this.label37.Size = new System.Drawing.Size(0, 29);
            this.label37.TabIndex = 5;
            // 
            // label36
            // 
            this.label36.AutoSize = true;
            this.label36.Font = new System.Drawing.Font("Arial Narrow", 8.25F);
            this.label36.Location = new System.Drawing.Point(134, 66);
            this.label36.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label36.Name = "label36";
            this.label36.Size = new System.Drawing.Size(65, 15);
            this.label36.TabIndex = 4;
            this.label36.Text = "Host Address:";
            // 
            // btnFinalPage
            // 
            this.btnFinalPage.BackColor = System.Drawing.Color.Gainsboro;
            this.btnFinalPage.Font = new System.Drawing.Font("Arial Narrow", 8.25F);
            this.btnFinalPage.Location = new System.Drawing.Point(315, 112);
            this.btnFinalPage.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnFinalPage.Name = "btnFinalPage";
            this.btnFinalPage.Size = new System.Drawing.Size(75, 27);
            this.btnFinalPage.TabIndex = 3;
            this.btnFinalPage.Text = "Finish";
            this.btnFinalPage.UseVisualStyleBackColor = false;
            this.btnFinalPage.Enabled = false;
            this.btnFinalPage.Click += new System.EventHandler(this.btnFinalPage_Click);
            // 
            // btnTestGatewayService
            // 
            this.btnTestGatewayService.BackColor = System.Drawing.Color.Gainsboro;
            this.btnTestGatewayService.Font = new System.Drawing.Font("Arial Narrow", 8.25F);
            this.btnTestGatewayService.Location = new System.Drawing.Point(211, 112);
            this.btnTestGatewayService.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnTestGatewayService.Name = "btnTestGatewayService";
            this.btnTestGatewayService.Size = new System.Drawing.Size(75, 27);
            this.btnTestGatewayService.TabIndex = 2;
            this.btnTestGatewayService.Text = "Test Service";
            this.btnTestGatewayService.UseVisualStyleBackColor = false;
            this.btnTestGatewayService.Click += new System.EventHandler(this.btnTestGatewayService_Click);
            // 
            // label34
            // 
            this.label34.AutoSize = true;
            this.label34.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold);
            this.label34.Location = new System.Drawing.Point(130, 3);
            this.label34.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(365, 29);
            this.label34.TabIndex = 0;
            this.label34.Text = "Wireless Gateway Server Test";
            // 
            // Form1
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.ClientSize = new System.Drawing.Size(691, 615);
            this.Controls.Add(this.DBConnectionTab);
            this.Controls.Add(this.label7);
            this.Font = new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.DBConnectionTab.ResumeLayout(false);
            this.tbWelcome.ResumeLayout(false);
            this.tbWelcome.PerformLayout();
            this.pnlPreReq.ResumeLayout(false);
            this.pnlPreReq.PerformLayout();
            this.tbActKey.ResumeLayout(false);
            this.tbActKey.PerformLayout();
            this.ServInstaller.ResumeLayout(false);
            this.ServInstaller.PerformLayout();
            this.tbWebSiteInfo.ResumeLayout(false);
            this.tbWebSiteInfo.PerformLayout();
            this.tbCreateDBConf.ResumeLayout(false);
            this.tbCreateDBConf.PerformLayout();
            this.tbSMTP.ResumeLayout(false);
            this.tbSMTP.PerformLayout();
            this.tbEmailGatewayBehavior.ResumeLayout(false);
            this.tbEmailGatewayBehavior.PerformLayout();
            this.tbFirewallRules.ResumeLayout(false);
            this.tbFirewallRules.PerformLayout();
            this.tbStartEnterpriseService.ResumeLayout(false);
            this.tbStartEnterpriseService.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

    }
}
