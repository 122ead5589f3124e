namespace GatewayService
{
    partial class DebugStart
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
            this.btnRunGateway = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnRunGateway
            // 
            this.btnRunGateway.Location = new System.Drawing.Point(13, 13);
            this.btnRunGateway.Name = "btnRunGateway";
            this.btnRunGateway.Size = new System.Drawing.Size(217, 23);
            this.btnRunGateway.TabIndex = 0;
            this.btnRunGateway.Text = "Run Gateway";
            this.btnRunGateway.UseVisualStyleBackColor = true;
            this.btnRunGateway.Click += new System.EventHandler(this.btnRunGateway_Click);
            // 
            // DebugStart
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(242, 49);
            this.Controls.Add(this.btnRunGateway);
            this.Name = "DebugStart";
            this.Text = "DebugStart";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnRunGateway;
    }
}
