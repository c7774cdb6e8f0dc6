using System.Windows.Forms;

namespace MidiPlayer.Forms
{
    partial class PlayerUI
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
            this.TrackProgressBar = new System.Windows.Forms.TrackBar();
            this.PlaybackSpeedSelector = new System.Windows.Forms.TrackBar();
            this.VolumeSelector = new System.Windows.Forms.TrackBar();
            this.PlaybackSpeedLabel = new System.Windows.Forms.Label();
            this.VolumeLabel = new System.Windows.Forms.Label();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.RepeatTrackToggle = new System.Windows.Forms.CheckBox();
            this.ReverbChorusToggle = new System.Windows.Forms.CheckBox();
            this.TrackProgressLabel = new System.Windows.Forms.Label();
            this.ExportButton = new System.Windows.Forms.Button();
            this.AboutButton = new System.Windows.Forms.Button();
            this.PlayPauseToggleButton = new System.Windows.Forms.Button();
            this.StopButton = new System.Windows.Forms.Button();
            this.SelectionPanelContainer = new System.Windows.Forms.SplitContainer();
            ((System.ComponentModel.ISupportInitialize)(this.TrackProgressBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PlaybackSpeedSelector)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.VolumeSelector)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SelectionPanelContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // TrackProgressBar
            // 
            this.TrackProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TrackProgressBar.Location = new System.Drawing.Point(3, 313);
            this.TrackProgressBar.Maximum = 0;
            this.TrackProgressBar.Name = "TrackProgressBar";
            this.TrackProgressBar.Size = new System.Drawing.Size(379, 42);
            this.TrackProgressBar.TabIndex = 4;
            this.TrackProgressBar.TickFrequency = 15000;
            this.TrackProgressBar.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.TrackProgressBar.Scroll += new System.EventHandler(this.TrackProgressBar_Scroll);
            // 
            // PlaybackSpeedSelector
            // 
            this.PlaybackSpeedSelector.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.PlaybackSpeedSelector.Location = new System.Drawing.Point(9, 262);
            this.PlaybackSpeedSelector.Maximum = 20;
            this.PlaybackSpeedSelector.Name = "PlaybackSpeedSelector";
            this.PlaybackSpeedSelector.Size = new System.Drawing.Size(170, 42);
            this.PlaybackSpeedSelector.TabIndex = 7;
            this.PlaybackSpeedSelector.TickFrequency = 10;
            this.PlaybackSpeedSelector.Value = 10;
            this.PlaybackSpeedSelector.Scroll += new System.EventHandler(this.PlaybackSpeedSelector_Scroll);
            this.PlaybackSpeedSelector.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PlaybackSpeedSelector_MouseDown);
            this.PlaybackSpeedSelector.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PlaybackSpeedSelector_MouseUp);
            // 
            // VolumeSelector
            // 
            this.VolumeSelector.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.VolumeSelector.Location = new System.Drawing.Point(195, 262);
            this.VolumeSelector.Maximum = 100;
            this.VolumeSelector.Name = "VolumeSelector";
            this.VolumeSelector.Size = new System.Drawing.Size(170, 42);
            this.VolumeSelector.TabIndex = 8;
            this.VolumeSelector.TickFrequency = 10;
            this.VolumeSelector.Value = 100;
            this.VolumeSelector.Scroll += new System.EventHandler(this.VolumeSelector_Scroll);
            this.VolumeSelector.MouseDown += new System.Windows.Forms.MouseEventHandler(this.VolumeSelector_MouseDown);
            this.VolumeSelector.MouseUp += new System.Windows.Forms.MouseEventHandler(this.VolumeSelector_MouseUp);
            // 
            // PlaybackSpeedLabel
            // 
            this.PlaybackSpeedLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.PlaybackSpeedLabel.AutoSize = true;
            this.PlaybackSpeedLabel.Location = new System.Drawing.Point(9, 246);
            this.PlaybackSpeedLabel.Name = "PlaybackSpeedLabel";
            this.PlaybackSpeedLabel.Size = new System.Drawing.Size(57, 13);
            this.PlaybackSpeedLabel.TabIndex = 9;
            this.PlaybackSpeedLabel.Text = "Frequency";
            // 
            // VolumeLabel
            // 
            this.VolumeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.VolumeLabel.AutoSize = true;
            this.VolumeLabel.Location = new System.Drawing.Point(192, 246);
            this.VolumeLabel.Name = "VolumeLabel";
            this.VolumeLabel.Size = new System.Drawing.Size(42, 13);
            this.VolumeLabel.TabIndex = 10;
            this.VolumeLabel.Text = "Volume";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.MinimumSize = new System.Drawing.Size(420, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.RepeatTrackToggle);
            this.splitContainer1.Panel1.Controls.Add(this.ReverbChorusToggle);
            this.splitContainer1.Panel1.Controls.Add(this.TrackProgressLabel);
            this.splitContainer1.Panel1.Controls.Add(this.ExportButton);
            this.splitContainer1.Panel1.Controls.Add(this.AboutButton);
            this.splitContainer1.Panel1.Controls.Add(this.PlayPauseToggleButton);
            this.splitContainer1.Panel1.Controls.Add(this.TrackProgressBar);
            this.splitContainer1.Panel1.Controls.Add(this.StopButton);
            this.splitContainer1.Panel1.Controls.Add(this.PlaybackSpeedSelector);
            this.splitContainer1.Panel1.Controls.Add(this.VolumeLabel);
            this.splitContainer1.Panel1.Controls.Add(this.VolumeSelector);
            this.splitContainer1.Panel1.Controls.Add(this.PlaybackSpeedLabel);
            this.splitContainer1.Panel1MinSize = 360;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.SelectionPanelContainer);
            this.splitContainer1.Size = new System.Drawing.Size(844, 361);
            this.splitContainer1.SplitterDistance = 385;
            this.splitContainer1.SplitterWidth = 1;
            this.splitContainer1.TabIndex = 15;
            // 
            // RepeatTrackToggle
            // 
            this.RepeatTrackToggle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.RepeatTrackToggle.AutoSize = true;
            this.RepeatTrackToggle.Location = new System.Drawing.Point(229, 213);
            this.RepeatTrackToggle.Name = "RepeatTrackToggle";
            this.RepeatTrackToggle.Size = new System.Drawing.Size(92, 17);
            this.RepeatTrackToggle.TabIndex = 17;
            this.RepeatTrackToggle.Text = "Repeat Track";
            this.RepeatTrackToggle.UseVisualStyleBackColor = true;
            this.RepeatTrackToggle.CheckedChanged += new System.EventHandler(this.RepeatTrackToggle_CheckedChanged);
            // 
            // ReverbChorusToggle
            // 
            this.ReverbChorusToggle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ReverbChorusToggle.AutoSize = true;
            this.ReverbChorusToggle.Checked = true;
            this.ReverbChorusToggle.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ReverbChorusToggle.Location = new System.Drawing.Point(124, 213);
            this.ReverbChorusToggle.Name = "ReverbChorusToggle";
            this.ReverbChorusToggle.Size = new System.Drawing.Size(99, 17);
            this.ReverbChorusToggle.TabIndex = 16;
            this.ReverbChorusToggle.Text = "Reverb/Chorus";
            this.ReverbChorusToggle.UseVisualStyleBackColor = true;
            this.ReverbChorusToggle.CheckedChanged += new System.EventHandler(this.ReverbChorusToggle_CheckedChanged);
            // 
            // TrackProgressLabel
            // 
            this.TrackProgressLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.TrackProgressLabel.AutoSize = true;
            this.TrackProgressLabel.Location = new System.Drawing.Point(121, 181);
            this.TrackProgressLabel.Name = "TrackProgressLabel";
            this.TrackProgressLabel.Size = new System.Drawing.Size(118, 13);
            this.TrackProgressLabel.TabIndex = 14;
            this.TrackProgressLabel.Text = "Welcome to MidiPlayer!";
            // 
            // ExportButton
            // 
            this.ExportButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ExportButton.Location = new System.Drawing.Point(89, 8);
            this.ExportButton.Name = "ExportButton";
            this.ExportButton.Size = new System.Drawing.Size(75, 23);
            this.ExportButton.TabIndex = 13;
            this.ExportButton.Text = "Export";
            this.ExportButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.ExportButton.UseVisualStyleBackColor = true;
            this.ExportButton.Click += new System.EventHandler(this.ExportButton_Click);
            // 
            // AboutButton
            // 
            this.AboutButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.AboutButton.Location = new System.Drawing.Point(8, 8);
            this.AboutButton.Name = "AboutButton";
            this.AboutButton.Size = new System.Drawing.Size(75, 23);
            this.AboutButton.TabIndex = 11;
            this.AboutButton.Text = "About";
            this.AboutButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.AboutButton.UseVisualStyleBackColor = true;
            this.AboutButton.Click += new System.EventHandler(this.AboutButton_Click);
            // 
            // PlayPauseToggleButton
            // 
            this.PlayPauseToggleButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.PlayPauseToggleButton.Location = new System.Drawing.Point(12, 181);
            this.PlayPauseToggleButton.Name = "PlayPauseToggleButton";
            this.PlayPauseToggleButton.Size = new System.Drawing.Size(50, 50);
            this.PlayPauseToggleButton.TabIndex = 1;
            this.PlayPauseToggleButton.Text = "Play";
            this.PlayPauseToggleButton.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.PlayPauseToggleButton.UseVisualStyleBackColor = true;
            this.PlayPauseToggleButton.Click += new System.EventHandler(this.PlayPauseToggleButton_Click);
            this.PlayPauseToggleButton.MouseEnter += new System.EventHandler(this.PlayPauseToggleButton_MouseEnter);
            this.PlayPauseToggleButton.MouseLeave += new System.EventHandler(this.PlayPauseToggleButton_MouseLeave);
            // 
            // StopButton
            // 
            this.StopButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.StopButton.Location = new System.Drawing.Point(68, 181);
            this.StopButton.Name = "StopButton";
            this.StopButton.Size = new System.Drawing.Size(50, 50);
            this.StopButton.TabIndex = 6;
            this.StopButton.Text = "Stop";
            this.StopButton.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.StopButton.UseVisualStyleBackColor = true;
            this.StopButton.Click += new System.EventHandler(this.StopButton_Click);
            this.StopButton.MouseEnter += new System.EventHandler(this.StopButton_MouseEnter);
            this.StopButton.MouseLeave += new System.EventHandler(this.StopButton_MouseLeave);
            // 
            // SelectionPanelContainer
            // 
            this.SelectionPanelContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.SelectionPanelContainer.Location = new System.Drawing.Point(0, 0);
            this.SelectionPanelContainer.MinimumSize = new System.Drawing.Size(400, 0);
            this.SelectionPanelContainer.Name = "SelectionPanelContainer";
            this.SelectionPanelContainer.Panel1MinSize = 200;
            this.SelectionPanelContainer.Size = new System.Drawing.Size(458, 361);
            this.SelectionPanelContainer.SplitterDistance = 226;
            this.SelectionPanelContainer.SplitterWidth = 1;
            this.SelectionPanelContainer.TabIndex = 0;
            // 
            // PlayerUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(844, 361);
            this.Controls.Add(this.splitContainer1);
            this.KeyPreview = true;
            this.Name = "PlayerUI";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Midi Player";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PlayerUI_FormClosing);
            this.Load += new System.EventHandler(this.PlayerUI_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PlayerUI_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.TrackProgressBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PlaybackSpeedSelector)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.VolumeSelector)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.SelectionPanelContainer.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private TrackBar TrackProgressBar;
        private Button PlayPauseToggleButton;
        private Button StopButton;
        private TrackBar PlaybackSpeedSelector;
        private TrackBar VolumeSelector;
        private Label PlaybackSpeedLabel;
        private Label VolumeLabel;
        private SplitContainer splitContainer1;
        private SplitContainer SelectionPanelContainer;
        private Button AboutButton;
        private Button ExportButton;
        private Label TrackProgressLabel;
        private CheckBox ReverbChorusToggle;
        private CheckBox RepeatTrackToggle;
    }
}
