namespace WirelessSensorGatewayStatus
{
    partial class GatewayLocation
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GatewayLocation));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.btnSaveGatewaySettings = new System.Windows.Forms.Button();
            this.txtGatewayAddress = new System.Windows.Forms.TextBox();
            this.txtGatewayPort = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(90, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Gateway Address";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(62, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Status Port";
            // 
            // btnSaveGatewaySettings
            // 
            this.btnSaveGatewaySettings.Location = new System.Drawing.Point(128, 65);
            this.btnSaveGatewaySettings.Name = "btnSaveGatewaySettings";
            this.btnSaveGatewaySettings.Size = new System.Drawing.Size(131, 23);
            this.btnSaveGatewaySettings.TabIndex = 4;
            this.btnSaveGatewaySettings.Text = "Save Settings";
            this.btnSaveGatewaySettings.UseVisualStyleBackColor = true;
            this.btnSaveGatewaySettings.Click += new System.EventHandler(this.btnSaveGatewaySettings_Click);
            // 
            // txtGatewayAddress
            // 
            this.txtGatewayAddress.Location = new System.Drawing.Point(128, 10);
            this.txtGatewayAddress.Name = "txtGatewayAddress";
            this.txtGatewayAddress.Size = new System.Drawing.Size(131, 20);
            this.txtGatewayAddress.TabIndex = 2;
            // 
            // txtGatewayPort
            // 
            this.txtGatewayPort.Location = new System.Drawing.Point(128, 37);
            this.txtGatewayPort.Name = "txtGatewayPort";
            this.txtGatewayPort.Size = new System.Drawing.Size(131, 20);
            this.txtGatewayPort.TabIndex = 3;
            // 
            // GatewayLocation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(271, 98);
            this.Controls.Add(this.txtGatewayPort);
            this.Controls.Add(this.txtGatewayAddress);
            this.Controls.Add(this.btnSaveGatewaySettings);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GatewayLocation";
            this.Text = "Select Gateway";
            this.Load += new System.EventHandler(this.GatewayLocation_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnSaveGatewaySettings;
        private System.Windows.Forms.TextBox txtGatewayAddress;
        private System.Windows.Forms.TextBox txtGatewayPort;
    }
}
