namespace UpdaterNORRORIO
{
    partial class MainForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.MainMenu = new System.Windows.Forms.MenuStrip();
            this.PortMainMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PortSetupMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AboutMainMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AboutProductMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MessageTextBox = new System.Windows.Forms.RichTextBox();
            this.CloseButton = new System.Windows.Forms.Button();
            this.CmdProgressBar = new System.Windows.Forms.ProgressBar();
            this.ScriptProgressBar = new System.Windows.Forms.ProgressBar();
            this.StartButton = new System.Windows.Forms.Button();
            this.UpdateStatusStrip = new System.Windows.Forms.StatusStrip();
            this.VersionStripStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.DeviceIdStripStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.UpdaterStripStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.MainMenu.SuspendLayout();
            this.UpdateStatusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainMenu
            // 
            this.MainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.PortMainMenuItem,
            this.AboutMainMenuItem});
            this.MainMenu.Location = new System.Drawing.Point(0, 0);
            this.MainMenu.Name = "MainMenu";
            this.MainMenu.Size = new System.Drawing.Size(532, 24);
            this.MainMenu.TabIndex = 0;
            this.MainMenu.Text = "menuStrip1";
            // 
            // PortMainMenuItem
            // 
            this.PortMainMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.PortSetupMenuItem});
            this.PortMainMenuItem.Name = "PortMainMenuItem";
            this.PortMainMenuItem.Size = new System.Drawing.Size(41, 20);
            this.PortMainMenuItem.Text = "Port";
            // 
            // PortSetupMenuItem
            // 
            this.PortSetupMenuItem.Name = "PortSetupMenuItem";
            this.PortSetupMenuItem.Size = new System.Drawing.Size(113, 22);
            this.PortSetupMenuItem.Text = "Setup...";
            this.PortSetupMenuItem.Click += new System.EventHandler(this.PortSetupMenuItem_Click);
            // 
            // AboutMainMenuItem
            // 
            this.AboutMainMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.AboutProductMenuItem});
            this.AboutMainMenuItem.Name = "AboutMainMenuItem";
            this.AboutMainMenuItem.Size = new System.Drawing.Size(52, 20);
            this.AboutMainMenuItem.Text = "About";
            // 
            // AboutProductMenuItem
            // 
            this.AboutProductMenuItem.Name = "AboutProductMenuItem";
            this.AboutProductMenuItem.Size = new System.Drawing.Size(152, 22);
            this.AboutProductMenuItem.Text = "About Product";
            this.AboutProductMenuItem.Click += new System.EventHandler(this.AboutProductMenuItem_Click);
            // 
            // MessageTextBox
            // 
            this.MessageTextBox.BackColor = System.Drawing.Color.Silver;
            this.MessageTextBox.Location = new System.Drawing.Point(12, 27);
            this.MessageTextBox.Name = "MessageTextBox";
            this.MessageTextBox.Size = new System.Drawing.Size(510, 135);
            this.MessageTextBox.TabIndex = 1;
            this.MessageTextBox.Text = "";
            // 
            // CloseButton
            // 
            this.CloseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.CloseButton.ForeColor = System.Drawing.SystemColors.ControlText;
            this.CloseButton.Location = new System.Drawing.Point(389, 208);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(133, 51);
            this.CloseButton.TabIndex = 2;
            this.CloseButton.Text = "QUIT";
            this.CloseButton.UseVisualStyleBackColor = true;
            this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // CmdProgressBar
            // 
            this.CmdProgressBar.ForeColor = System.Drawing.Color.DarkOrange;
            this.CmdProgressBar.Location = new System.Drawing.Point(12, 168);
            this.CmdProgressBar.Name = "CmdProgressBar";
            this.CmdProgressBar.Size = new System.Drawing.Size(510, 14);
            this.CmdProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.CmdProgressBar.TabIndex = 3;
            // 
            // ScriptProgressBar
            // 
            this.ScriptProgressBar.ForeColor = System.Drawing.Color.DarkOrange;
            this.ScriptProgressBar.Location = new System.Drawing.Point(12, 188);
            this.ScriptProgressBar.Name = "ScriptProgressBar";
            this.ScriptProgressBar.Size = new System.Drawing.Size(510, 14);
            this.ScriptProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.ScriptProgressBar.TabIndex = 4;
            // 
            // StartButton
            // 
            this.StartButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.StartButton.Location = new System.Drawing.Point(209, 208);
            this.StartButton.Name = "StartButton";
            this.StartButton.Size = new System.Drawing.Size(133, 51);
            this.StartButton.TabIndex = 5;
            this.StartButton.Text = "START";
            this.StartButton.UseVisualStyleBackColor = true;
            this.StartButton.Click += new System.EventHandler(this.StartButton_Click);
            // 
            // UpdateStatusStrip
            // 
            this.UpdateStatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.VersionStripStatus,
            this.toolStripStatusLabel1,
            this.DeviceIdStripStatus,
            this.toolStripStatusLabel2,
            this.UpdaterStripStatus});
            this.UpdateStatusStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.UpdateStatusStrip.Location = new System.Drawing.Point(0, 265);
            this.UpdateStatusStrip.Name = "UpdateStatusStrip";
            this.UpdateStatusStrip.Size = new System.Drawing.Size(532, 22);
            this.UpdateStatusStrip.TabIndex = 6;
            this.UpdateStatusStrip.Text = "statusStrip1";
            // 
            // VersionStripStatus
            // 
            this.VersionStripStatus.AutoSize = false;
            this.VersionStripStatus.ForeColor = System.Drawing.SystemColors.ButtonFace;
            this.VersionStripStatus.Name = "VersionStripStatus";
            this.VersionStripStatus.Size = new System.Drawing.Size(118, 17);
            this.VersionStripStatus.Text = "Version :";
            this.VersionStripStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.AutoSize = false;
            this.toolStripStatusLabel1.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.toolStripStatusLabel1.Enabled = false;
            this.toolStripStatusLabel1.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(5, 17);
            // 
            // DeviceIdStripStatus
            // 
            this.DeviceIdStripStatus.AutoSize = false;
            this.DeviceIdStripStatus.ForeColor = System.Drawing.Color.White;
            this.DeviceIdStripStatus.Name = "DeviceIdStripStatus";
            this.DeviceIdStripStatus.Size = new System.Drawing.Size(118, 17);
            this.DeviceIdStripStatus.Text = "ID :";
            this.DeviceIdStripStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // toolStripStatusLabel2
            // 
            this.toolStripStatusLabel2.AutoSize = false;
            this.toolStripStatusLabel2.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.toolStripStatusLabel2.Enabled = false;
            this.toolStripStatusLabel2.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            this.toolStripStatusLabel2.Size = new System.Drawing.Size(5, 17);
            // 
            // UpdaterStripStatus
            // 
            this.UpdaterStripStatus.AutoSize = false;
            this.UpdaterStripStatus.ForeColor = System.Drawing.Color.White;
            this.UpdaterStripStatus.Name = "UpdaterStripStatus";
            this.UpdaterStripStatus.Size = new System.Drawing.Size(270, 17);
            this.UpdaterStripStatus.Text = "Updater Status";
            this.UpdaterStripStatus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(532, 287);
            this.Controls.Add(this.UpdateStatusStrip);
            this.Controls.Add(this.StartButton);
            this.Controls.Add(this.ScriptProgressBar);
            this.Controls.Add(this.CmdProgressBar);
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.MessageTextBox);
            this.Controls.Add(this.MainMenu);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "NORRORIO Updater";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.MainMenu.ResumeLayout(false);
            this.MainMenu.PerformLayout();
            this.UpdateStatusStrip.ResumeLayout(false);
            this.UpdateStatusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip MainMenu;
        private System.Windows.Forms.ToolStripMenuItem PortMainMenuItem;
        private System.Windows.Forms.ToolStripMenuItem PortSetupMenuItem;
        private System.Windows.Forms.ToolStripMenuItem AboutMainMenuItem;
        private System.Windows.Forms.ToolStripMenuItem AboutProductMenuItem;
        private System.Windows.Forms.RichTextBox MessageTextBox;
        private System.Windows.Forms.Button CloseButton;
        private System.Windows.Forms.ProgressBar CmdProgressBar;
        private System.Windows.Forms.ProgressBar ScriptProgressBar;
        private System.Windows.Forms.Button StartButton;
        private System.Windows.Forms.StatusStrip UpdateStatusStrip;
        private System.Windows.Forms.ToolStripStatusLabel VersionStripStatus;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripStatusLabel UpdaterStripStatus;
        private System.Windows.Forms.ToolStripStatusLabel DeviceIdStripStatus;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel2;
    }
}
