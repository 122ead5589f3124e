namespace WirelessSensorGatewayStatus
{
    partial class GatewayHeartbeat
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GatewayHeartbeat));
            this.label1 = new System.Windows.Forms.Label();
            this.btnSaveHeartbeat = new System.Windows.Forms.Button();
            this.txtHeartbeat = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(104, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Heartbeat (minutes)";
            // 
            // btnSaveHeartbeat
            // 
            this.btnSaveHeartbeat.Location = new System.Drawing.Point(128, 38);
            this.btnSaveHeartbeat.Name = "btnSaveHeartbeat";
            this.btnSaveHeartbeat.Size = new System.Drawing.Size(131, 23);
            this.btnSaveHeartbeat.TabIndex = 2;
            this.btnSaveHeartbeat.Text = "Save Settings";
            this.btnSaveHeartbeat.UseVisualStyleBackColor = true;
            this.btnSaveHeartbeat.Click += new System.EventHandler(this.btnSaveHeartbeat_Click);
            // 
            // txtHeartbeat
            // 
            this.txtHeartbeat.Location = new System.Drawing.Point(128, 10);
            this.txtHeartbeat.Name = "txtHeartbeat";
            this.txtHeartbeat.Size = new System.Drawing.Size(131, 20);
            this.txtHeartbeat.TabIndex = 1;
            // 
            // GatewayHeartbeat
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(271, 71);
            this.Controls.Add(this.txtHeartbeat);
            this.Controls.Add(this.btnSaveHeartbeat);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GatewayHeartbeat";
            this.Text = "Configure Gateway Heartbeat";
            this.Load += new System.EventHandler(this.GatewayHeartbeat_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnSaveHeartbeat;
        private System.Windows.Forms.TextBox txtHeartbeat;
    }
}
