namespace WirelessSensorGatewayStatus
{
    partial class ServerLocation
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerLocation));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.btnSaveServerSettings = new System.Windows.Forms.Button();
            this.txtServerAddress = new System.Windows.Forms.TextBox();
            this.txtServerPort = new System.Windows.Forms.TextBox();
            this.lnkDefaults = new System.Windows.Forms.LinkLabel();
            this.lnkLocal = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(79, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Server Address";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(101, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Communication Port";
            // 
            // btnSaveServerSettings
            // 
            this.btnSaveServerSettings.Location = new System.Drawing.Point(128, 65);
            this.btnSaveServerSettings.Name = "btnSaveServerSettings";
            this.btnSaveServerSettings.Size = new System.Drawing.Size(131, 23);
            this.btnSaveServerSettings.TabIndex = 4;
            this.btnSaveServerSettings.Text = "Save Settings";
            this.btnSaveServerSettings.UseVisualStyleBackColor = true;
            this.btnSaveServerSettings.Click += new System.EventHandler(this.btnSaveServerSettings_Click);
            // 
            // txtServerAddress
            // 
            this.txtServerAddress.Location = new System.Drawing.Point(128, 10);
            this.txtServerAddress.Name = "txtServerAddress";
            this.txtServerAddress.Size = new System.Drawing.Size(131, 20);
            this.txtServerAddress.TabIndex = 5;
            // 
            // txtServerPort
            // 
            this.txtServerPort.Location = new System.Drawing.Point(128, 37);
            this.txtServerPort.Name = "txtServerPort";
            this.txtServerPort.Size = new System.Drawing.Size(131, 20);
            this.txtServerPort.TabIndex = 6;
            // 
            // lnkDefaults
            // 
            this.lnkDefaults.AutoSize = true;
            this.lnkDefaults.Location = new System.Drawing.Point(13, 70);
            this.lnkDefaults.Name = "lnkDefaults";
            this.lnkDefaults.Size = new System.Drawing.Size(41, 13);
            this.lnkDefaults.TabIndex = 7;
            this.lnkDefaults.TabStop = true;
            this.lnkDefaults.Text = "Default";
            this.lnkDefaults.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkDefaults_LinkClicked);
            // 
            // lnkLocal
            // 
            this.lnkLocal.AutoSize = true;
            this.lnkLocal.Location = new System.Drawing.Point(73, 70);
            this.lnkLocal.Name = "lnkLocal";
            this.lnkLocal.Size = new System.Drawing.Size(33, 13);
            this.lnkLocal.TabIndex = 8;
            this.lnkLocal.TabStop = true;
            this.lnkLocal.Text = "Local";
            this.lnkLocal.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkLocal_LinkClicked);
            // 
            // ServerLocation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(271, 98);
            this.Controls.Add(this.lnkLocal);
            this.Controls.Add(this.lnkDefaults);
            this.Controls.Add(this.txtServerPort);
            this.Controls.Add(this.txtServerAddress);
            this.Controls.Add(this.btnSaveServerSettings);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ServerLocation";
            this.Text = "Configure Server Location";
            this.Load += new System.EventHandler(this.ServerLocation_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnSaveServerSettings;
        private System.Windows.Forms.TextBox txtServerAddress;
        private System.Windows.Forms.TextBox txtServerPort;
        private System.Windows.Forms.LinkLabel lnkDefaults;
        private System.Windows.Forms.LinkLabel lnkLocal;
    }
}
