using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace WirelessSensorGatewayStatus
{
    partial class GatewayStatus
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GatewayStatus));
            this.label1 = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.actionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.messageViewerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.downloadNewSensorsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reformNetworkToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.resetDefaultConfigurationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gatewayHeartbeatToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configureServerLocationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stopServiceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.startServiceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnSendMessages = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lblChannel = new System.Windows.Forms.Label();
            this.lblDevices = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.lblGatewayID = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.lblGatewayAddress = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lnkSelectGateway = new System.Windows.Forms.LinkLabel();
            this.lbMsgHistory = new System.Windows.Forms.ListBox();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 49);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Status :";
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new System.Drawing.Point(84, 49);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(53, 13);
            this.lblStatus.TabIndex = 1;
            this.lblStatus.Text = "Unknown";
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.actionToolStripMenuItem,
            this.startServiceToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(394, 24);
            this.menuStrip1.TabIndex = 2;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // actionToolStripMenuItem
            // 
            this.actionToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.messageViewerToolStripMenuItem,
            this.downloadNewSensorsToolStripMenuItem,
            this.reformNetworkToolStripMenuItem,
            this.resetDefaultConfigurationsToolStripMenuItem,
            this.gatewayHeartbeatToolStripMenuItem,
            this.configureServerLocationToolStripMenuItem,
            this.stopServiceToolStripMenuItem});
            this.actionToolStripMenuItem.Name = "actionToolStripMenuItem";
            this.actionToolStripMenuItem.Size = new System.Drawing.Size(59, 20);
            this.actionToolStripMenuItem.Text = "Actions";
            // 
            // messageViewerToolStripMenuItem
            // 
            this.messageViewerToolStripMenuItem.Name = "messageViewerToolStripMenuItem";
            this.messageViewerToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.messageViewerToolStripMenuItem.Text = "Show Message Viewer";
            this.messageViewerToolStripMenuItem.Click += new System.EventHandler(this.messageViewerToolStripMenuItem_Click);
            // 
            // downloadNewSensorsToolStripMenuItem
            // 
            this.downloadNewSensorsToolStripMenuItem.Name = "downloadNewSensorsToolStripMenuItem";
            this.downloadNewSensorsToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.downloadNewSensorsToolStripMenuItem.Text = "Download New Sensors";
            this.downloadNewSensorsToolStripMenuItem.Click += new System.EventHandler(this.downloadNewSensorsToolStripMenuItem_Click);
            // 
            // reformNetworkToolStripMenuItem
            // 
            this.reformNetworkToolStripMenuItem.Name = "reformNetworkToolStripMenuItem";
            this.reformNetworkToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.reformNetworkToolStripMenuItem.Text = "Reform Network";
            this.reformNetworkToolStripMenuItem.Click += new System.EventHandler(this.reformNetworkMenuItem_Click);
            // 
            // resetDefaultConfigurationsToolStripMenuItem
            // 
            this.resetDefaultConfigurationsToolStripMenuItem.Name = "resetDefaultConfigurationsToolStripMenuItem";
            this.resetDefaultConfigurationsToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.resetDefaultConfigurationsToolStripMenuItem.Text = "Reset Default Configurations";
            this.resetDefaultConfigurationsToolStripMenuItem.Click += new System.EventHandler(this.resetDefaultConfigurationsToolStripMenuItem_Click);
            // 
            // gatewayHeartbeatToolStripMenuItem
            //             
            this.gatewayHeartbeatToolStripMenuItem.Name = "gatewayHeartbeatToolStripMenuItem";
            this.gatewayHeartbeatToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.gatewayHeartbeatToolStripMenuItem.Text = "Gateway Heartbeat";
            this.gatewayHeartbeatToolStripMenuItem.Click += new System.EventHandler(this.gatewayHeartbeatToolStripMenuItem_Click);            
            // 
            // configureServerLocationToolStripMenuItem
            // 
            this.configureServerLocationToolStripMenuItem.Name = "configureServerLocationToolStripMenuItem";
            this.configureServerLocationToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.configureServerLocationToolStripMenuItem.Text = "Configure Server Location";
            this.configureServerLocationToolStripMenuItem.Click += new System.EventHandler(this.configureServerLocationToolStripMenuItem_Click);
            // 
            // stopServiceToolStripMenuItem
            // 
            this.stopServiceToolStripMenuItem.Name = "stopServiceToolStripMenuItem";
            this.stopServiceToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.stopServiceToolStripMenuItem.Text = "Stop Local Service";
            this.stopServiceToolStripMenuItem.Click += new System.EventHandler(this.stopServiceToolStripMenuItem_Click);
            // 
            // startServiceToolStripMenuItem
            // 
            this.startServiceToolStripMenuItem.Name = "startServiceToolStripMenuItem";
            this.startServiceToolStripMenuItem.Size = new System.Drawing.Size(114, 20);
            this.startServiceToolStripMenuItem.Text = "Start Local Service";
            this.startServiceToolStripMenuItem.Click += new System.EventHandler(this.startServiceToolStripMenuItem_Click);
            // 
            // btnSendMessages
            // 
            this.btnSendMessages.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSendMessages.Location = new System.Drawing.Point(211, 98);
            this.btnSendMessages.Name = "btnSendMessages";
            this.btnSendMessages.Size = new System.Drawing.Size(171, 23);
            this.btnSendMessages.TabIndex = 3;
            this.btnSendMessages.Text = "Send Messages to Server";
            this.btnSendMessages.UseVisualStyleBackColor = true;
            this.btnSendMessages.Click += new System.EventHandler(this.btnSendMessages_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 88);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(52, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Channel :";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 108);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(52, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Devices :";
            // 
            // lblChannel
            // 
            this.lblChannel.AutoSize = true;
            this.lblChannel.Location = new System.Drawing.Point(84, 88);
            this.lblChannel.Name = "lblChannel";
            this.lblChannel.Size = new System.Drawing.Size(49, 13);
            this.lblChannel.TabIndex = 6;
            this.lblChannel.Text = "Selected";
            // 
            // lblDevices
            // 
            this.lblDevices.AutoSize = true;
            this.lblDevices.Location = new System.Drawing.Point(84, 108);
            this.lblDevices.Name = "lblDevices";
            this.lblDevices.Size = new System.Drawing.Size(35, 13);
            this.lblDevices.TabIndex = 7;
            this.lblDevices.Text = "Count";
            // 
            // lblGatewayID
            // 
            this.lblGatewayID.AutoSize = true;
            this.lblGatewayID.Location = new System.Drawing.Point(84, 68);
            this.lblGatewayID.Name = "lblGatewayID";
            this.lblGatewayID.Size = new System.Drawing.Size(70, 13);
            this.lblGatewayID.TabIndex = 9;
            this.lblGatewayID.Text = "lblGatewayID";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 68);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(69, 13);
            this.label5.TabIndex = 8;
            this.label5.Text = "Gateway ID :";
            // 
            // lblGatewayAddress
            // 
            this.lblGatewayAddress.AutoSize = true;
            this.lblGatewayAddress.Location = new System.Drawing.Point(84, 30);
            this.lblGatewayAddress.Name = "lblGatewayAddress";
            this.lblGatewayAddress.Size = new System.Drawing.Size(45, 13);
            this.lblGatewayAddress.TabIndex = 11;
            this.lblGatewayAddress.Text = "Address";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 30);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(55, 13);
            this.label4.TabIndex = 12;
            this.label4.Text = "Gateway :";
            // 
            // lnkSelectGateway
            // 
            this.lnkSelectGateway.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lnkSelectGateway.AutoSize = true;
            this.lnkSelectGateway.Location = new System.Drawing.Point(211, 29);
            this.lnkSelectGateway.Name = "lnkSelectGateway";
            this.lnkSelectGateway.Size = new System.Drawing.Size(82, 13);
            this.lnkSelectGateway.TabIndex = 13;
            this.lnkSelectGateway.TabStop = true;
            this.lnkSelectGateway.Text = "Select Gateway";
            this.lnkSelectGateway.VisitedLinkColor = System.Drawing.Color.Blue;
            this.lnkSelectGateway.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkSelectGateway_LinkClicked);
            // 
            // lbMsgHistory
            // 
            this.lbMsgHistory.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbMsgHistory.FormattingEnabled = true;
            this.lbMsgHistory.Location = new System.Drawing.Point(15, 132);
            this.lbMsgHistory.Name = "lbMsgHistory";
            this.lbMsgHistory.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lbMsgHistory.Size = new System.Drawing.Size(367, 4);
            this.lbMsgHistory.TabIndex = 14;
            this.lbMsgHistory.Visible = false;
            this.lbMsgHistory.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lbMsgHistory_KeyDown);
            // 
            // GatewayStatus
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(394, 132);
            this.Controls.Add(this.lbMsgHistory);
            this.Controls.Add(this.lnkSelectGateway);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.lblGatewayAddress);
            this.Controls.Add(this.lblGatewayID);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.lblDevices);
            this.Controls.Add(this.lblChannel);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnSendMessages);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.menuStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.MaximizeBox = false;
            this.Name = "GatewayStatus";
            this.Text = "Gateway Status";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.GatewayStatus_FormClosing);
            this.Load += new System.EventHandler(this.GatewayStatus_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem actionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem stopServiceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem downloadNewSensorsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reformNetworkToolStripMenuItem;
        private System.Windows.Forms.Button btnSendMessages;
        private System.Windows.Forms.ToolStripMenuItem configureServerLocationToolStripMenuItem;
        private System.Windows.Forms.NotifyIcon TrayIcon;
        private System.Windows.Forms.ToolStripMenuItem startServiceToolStripMenuItem;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblChannel;
        private System.Windows.Forms.Label lblDevices;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ToolStripMenuItem messageViewerToolStripMenuItem;        
        private System.Windows.Forms.Label lblGatewayID;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ToolStripMenuItem resetDefaultConfigurationsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem gatewayHeartbeatToolStripMenuItem;
        private System.Windows.Forms.Label lblGatewayAddress;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.LinkLabel lnkSelectGateway;
        private System.Windows.Forms.ListBox lbMsgHistory;
        
    }
}
