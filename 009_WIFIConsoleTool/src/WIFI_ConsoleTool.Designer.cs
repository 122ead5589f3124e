namespace WIFI_ConsoleTool
{
    partial class WIFI_ConsoleTool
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
            this.pbGetPorts = new System.Windows.Forms.Button();
            this.gbCommSettings = new System.Windows.Forms.GroupBox();
            this.pbComAction = new System.Windows.Forms.Button();
            this.cbComPorts = new System.Windows.Forms.ComboBox();
            this.lbRXData = new System.Windows.Forms.ListBox();
            this.pbStartConsole = new System.Windows.Forms.Button();
            this.pbFileSee = new System.Windows.Forms.Button();
            this.btnScan = new System.Windows.Forms.Button();
            this.pbWriteGWCFG = new System.Windows.Forms.Button();
            this.pbLoadImage = new System.Windows.Forms.Button();
            this.DialogOpen = new System.Windows.Forms.OpenFileDialog();
            this.gbButtons = new System.Windows.Forms.GroupBox();
            this.btPScan = new System.Windows.Forms.Button();
            this.btnConfigure = new System.Windows.Forms.Button();
            this.btnRunSensor = new System.Windows.Forms.Button();
            this.btnReset = new System.Windows.Forms.Button();
            this.pbConnect = new System.Windows.Forms.Button();
            this.tbFileToDelete = new System.Windows.Forms.TextBox();
            this.pbDeleteFile = new System.Windows.Forms.Button();
            this.gbCommSettings.SuspendLayout();
            this.gbButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // pbGetPorts
            // 
            this.pbGetPorts.Location = new System.Drawing.Point(6, 19);
            this.pbGetPorts.Name = "pbGetPorts";
            this.pbGetPorts.Size = new System.Drawing.Size(106, 28);
            this.pbGetPorts.TabIndex = 0;
            this.pbGetPorts.Text = "Refresh Ports";
            this.pbGetPorts.UseVisualStyleBackColor = true;
            this.pbGetPorts.Click += new System.EventHandler(this.pbGetPorts_Click);
            // 
            // gbCommSettings
            // 
            this.gbCommSettings.Controls.Add(this.pbComAction);
            this.gbCommSettings.Controls.Add(this.cbComPorts);
            this.gbCommSettings.Controls.Add(this.pbGetPorts);
            this.gbCommSettings.Location = new System.Drawing.Point(12, 12);
            this.gbCommSettings.Name = "gbCommSettings";
            this.gbCommSettings.Size = new System.Drawing.Size(358, 59);
            this.gbCommSettings.TabIndex = 2;
            this.gbCommSettings.TabStop = false;
            this.gbCommSettings.Text = "Communication Settings";
            // 
            // pbComAction
            // 
            this.pbComAction.Location = new System.Drawing.Point(245, 19);
            this.pbComAction.Name = "pbComAction";
            this.pbComAction.Size = new System.Drawing.Size(106, 28);
            this.pbComAction.TabIndex = 6;
            this.pbComAction.Text = "Open Port";
            this.pbComAction.UseVisualStyleBackColor = true;
            this.pbComAction.Click += new System.EventHandler(this.pbComAction_Click);
            // 
            // cbComPorts
            // 
            this.cbComPorts.DropDownWidth = 121;
            this.cbComPorts.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbComPorts.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbComPorts.FormattingEnabled = true;
            this.cbComPorts.Location = new System.Drawing.Point(118, 19);
            this.cbComPorts.Name = "cbComPorts";
            this.cbComPorts.Size = new System.Drawing.Size(121, 26);
            this.cbComPorts.TabIndex = 5;
            // 
            // lbRXData
            // 
            this.lbRXData.FormattingEnabled = true;
            this.lbRXData.Location = new System.Drawing.Point(6, 99);
            this.lbRXData.Name = "lbRXData";
            this.lbRXData.Size = new System.Drawing.Size(986, 342);
            this.lbRXData.TabIndex = 4;
            // 
            // pbStartConsole
            // 
            this.pbStartConsole.Location = new System.Drawing.Point(6, 19);
            this.pbStartConsole.Name = "pbStartConsole";
            this.pbStartConsole.Size = new System.Drawing.Size(123, 28);
            this.pbStartConsole.TabIndex = 7;
            this.pbStartConsole.Text = "(Re)Connect Console";
            this.pbStartConsole.UseVisualStyleBackColor = true;
            this.pbStartConsole.Click += new System.EventHandler(this.pbStartConsole_Click);
            // 
            // pbFileSee
            // 
            this.pbFileSee.Location = new System.Drawing.Point(359, 19);
            this.pbFileSee.Name = "pbFileSee";
            this.pbFileSee.Size = new System.Drawing.Size(106, 28);
            this.pbFileSee.TabIndex = 8;
            this.pbFileSee.Text = "See Files";
            this.pbFileSee.UseVisualStyleBackColor = true;
            this.pbFileSee.Click += new System.EventHandler(this.pbFileSee_Click);
            // 
            // btnScan
            // 
            this.btnScan.Location = new System.Drawing.Point(247, 19);
            this.btnScan.Name = "btnScan";
            this.btnScan.Size = new System.Drawing.Size(106, 28);
            this.btnScan.TabIndex = 9;
            this.btnScan.Text = "Run Active Scan";
            this.btnScan.UseVisualStyleBackColor = true;
            this.btnScan.Click += new System.EventHandler(this.btnScan_Click);
            // 
            // pbWriteGWCFG
            // 
            this.pbWriteGWCFG.Location = new System.Drawing.Point(801, 19);
            this.pbWriteGWCFG.Name = "pbWriteGWCFG";
            this.pbWriteGWCFG.Size = new System.Drawing.Size(106, 28);
            this.pbWriteGWCFG.TabIndex = 10;
            this.pbWriteGWCFG.Text = "Recover Sensor";
            this.pbWriteGWCFG.UseVisualStyleBackColor = true;
            this.pbWriteGWCFG.Click += new System.EventHandler(this.pbWriteGWCFG_Click);
            // 
            // pbLoadImage
            // 
            this.pbLoadImage.Location = new System.Drawing.Point(359, 53);
            this.pbLoadImage.Name = "pbLoadImage";
            this.pbLoadImage.Size = new System.Drawing.Size(106, 28);
            this.pbLoadImage.TabIndex = 11;
            this.pbLoadImage.Text = "Load FW Image";
            this.pbLoadImage.UseVisualStyleBackColor = true;
            this.pbLoadImage.Click += new System.EventHandler(this.pbLoadImage_Click);
            // 
            // DialogOpen
            // 
            this.DialogOpen.DefaultExt = "img";
            this.DialogOpen.FileName = "openFileDialog1";
            // 
            // gbButtons
            // 
            this.gbButtons.Controls.Add(this.btPScan);
            this.gbButtons.Controls.Add(this.btnConfigure);
            this.gbButtons.Controls.Add(this.btnRunSensor);
            this.gbButtons.Controls.Add(this.btnReset);
            this.gbButtons.Controls.Add(this.pbConnect);
            this.gbButtons.Controls.Add(this.tbFileToDelete);
            this.gbButtons.Controls.Add(this.pbDeleteFile);
            this.gbButtons.Controls.Add(this.btnScan);
            this.gbButtons.Controls.Add(this.lbRXData);
            this.gbButtons.Controls.Add(this.pbStartConsole);
            this.gbButtons.Controls.Add(this.pbWriteGWCFG);
            this.gbButtons.Controls.Add(this.pbLoadImage);
            this.gbButtons.Controls.Add(this.pbFileSee);
            this.gbButtons.Location = new System.Drawing.Point(12, 77);
            this.gbButtons.Name = "gbButtons";
            this.gbButtons.Size = new System.Drawing.Size(998, 456);
            this.gbButtons.TabIndex = 12;
            this.gbButtons.TabStop = false;
            this.gbButtons.Text = "Operations";
            // 
            // btPScan
            // 
            this.btPScan.Location = new System.Drawing.Point(247, 53);
            this.btPScan.Name = "btPScan";
            this.btPScan.Size = new System.Drawing.Size(106, 28);
            this.btPScan.TabIndex = 19;
            this.btPScan.Text = "Run Passive Scan";
            this.btPScan.UseVisualStyleBackColor = true;
            this.btPScan.Click += new System.EventHandler(this.btPScan_Click);
            // 
            // btnConfigure
            // 
            this.btnConfigure.Location = new System.Drawing.Point(689, 19);
            this.btnConfigure.Name = "btnConfigure";
            this.btnConfigure.Size = new System.Drawing.Size(106, 28);
            this.btnConfigure.TabIndex = 18;
            this.btnConfigure.Text = "Configure Sensor";
            this.btnConfigure.UseVisualStyleBackColor = true;
            this.btnConfigure.Click += new System.EventHandler(this.btnConfigure_Click);
            // 
            // btnRunSensor
            // 
            this.btnRunSensor.Location = new System.Drawing.Point(135, 19);
            this.btnRunSensor.Name = "btnRunSensor";
            this.btnRunSensor.Size = new System.Drawing.Size(106, 28);
            this.btnRunSensor.TabIndex = 17;
            this.btnRunSensor.Text = "Run Sensor";
            this.btnRunSensor.UseVisualStyleBackColor = true;
            this.btnRunSensor.Click += new System.EventHandler(this.btnRunSensor_Click);
            // 
            // btnReset
            // 
            this.btnReset.Location = new System.Drawing.Point(6, 53);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(123, 28);
            this.btnReset.TabIndex = 16;
            this.btnReset.Text = "Reset Sensor";
            this.btnReset.UseVisualStyleBackColor = true;
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // pbConnect
            // 
            this.pbConnect.Location = new System.Drawing.Point(135, 53);
            this.pbConnect.Name = "pbConnect";
            this.pbConnect.Size = new System.Drawing.Size(106, 28);
            this.pbConnect.TabIndex = 15;
            this.pbConnect.Text = "Run Gateway";
            this.pbConnect.UseVisualStyleBackColor = true;
            this.pbConnect.Click += new System.EventHandler(this.pbConnect_Click);
            // 
            // tbFileToDelete
            // 
            this.tbFileToDelete.Location = new System.Drawing.Point(583, 24);
            this.tbFileToDelete.Name = "tbFileToDelete";
            this.tbFileToDelete.Size = new System.Drawing.Size(100, 20);
            this.tbFileToDelete.TabIndex = 13;
            this.tbFileToDelete.Text = "0";
            // 
            // pbDeleteFile
            // 
            this.pbDeleteFile.Location = new System.Drawing.Point(471, 19);
            this.pbDeleteFile.Name = "pbDeleteFile";
            this.pbDeleteFile.Size = new System.Drawing.Size(106, 28);
            this.pbDeleteFile.TabIndex = 12;
            this.pbDeleteFile.Text = "Delete File";
            this.pbDeleteFile.UseVisualStyleBackColor = true;
            this.pbDeleteFile.Click += new System.EventHandler(this.pbDeleteFile_Click);
            // 
            // WIFI_ConsoleTool
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1022, 545);
            this.Controls.Add(this.gbButtons);
            this.Controls.Add(this.gbCommSettings);
            this.Name = "WIFI_ConsoleTool";
            this.Text = "WIFI_ConsoleTool";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.WIFI_ConsoleTool_FormClosed);
            this.gbCommSettings.ResumeLayout(false);
            this.gbButtons.ResumeLayout(false);
            this.gbButtons.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button pbGetPorts;
        private System.Windows.Forms.GroupBox gbCommSettings;
        private System.Windows.Forms.ListBox lbRXData;
        private System.Windows.Forms.ComboBox cbComPorts;
        private System.Windows.Forms.Button pbComAction;
        private System.Windows.Forms.Button pbStartConsole;
        private System.Windows.Forms.Button pbFileSee;
        private System.Windows.Forms.Button btnScan;
        private System.Windows.Forms.Button pbWriteGWCFG;
        private System.Windows.Forms.Button pbLoadImage;
        private System.Windows.Forms.OpenFileDialog DialogOpen;
        private System.Windows.Forms.GroupBox gbButtons;
        private System.Windows.Forms.Button pbDeleteFile;
        private System.Windows.Forms.TextBox tbFileToDelete;
        private System.Windows.Forms.Button pbConnect;
        private System.Windows.Forms.Button btnRunSensor;
        private System.Windows.Forms.Button btnReset;
        private System.Windows.Forms.Button btnConfigure;
        private System.Windows.Forms.Button btPScan;
    }
}
