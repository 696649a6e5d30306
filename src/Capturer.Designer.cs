namespace FingerprintReader
{
    partial class Capturer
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Capturer));
            this.fileOpen = new System.Windows.Forms.OpenFileDialog();
            this.saveFile = new System.Windows.Forms.SaveFileDialog();
            this.btnClose = new System.Windows.Forms.Button();
            this.lblStatus = new MetroFramework.Controls.MetroLabel();
            this.gbFingerprint = new System.Windows.Forms.GroupBox();
            this.btnCancel = new MetroFramework.Controls.MetroButton();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.btnExport = new MetroFramework.Controls.MetroButton();
            this.btnOK = new MetroFramework.Controls.MetroButton();
            this.pbFinger = new System.Windows.Forms.PictureBox();
            this.txtFinger = new MetroFramework.Controls.MetroTextBox();
            this.metroLabel6 = new MetroFramework.Controls.MetroLabel();
            this.imgHand = new FingerprintReader.Controls.ImageMap();
            this.pnlWindowButtons = new System.Windows.Forms.Panel();
            this.lblTitle = new FingerprintReader.Controls.DraggableLabel();
            this.tt = new System.Windows.Forms.ToolTip(this.components);
            this.gbFingerprint.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbFinger)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgHand)).BeginInit();
            this.pnlWindowButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // fileOpen
            // 
            this.fileOpen.Title = "Selecteer de afbeelding van de vinger";
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnClose.BackgroundImage")));
            this.btnClose.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.FlatAppearance.BorderSize = 0;
            this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnClose.Location = new System.Drawing.Point(12, 0);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(32, 32);
            this.btnClose.TabIndex = 0;
            // 
            // lblStatus
            // 
            this.lblStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblStatus.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(106)))), ((int)(((byte)(85)))), ((int)(((byte)(71)))));
            this.lblStatus.FontSize = MetroFramework.MetroLabelSize.Small;
            this.lblStatus.ForeColor = System.Drawing.Color.White;
            this.lblStatus.Location = new System.Drawing.Point(1, 496);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(701, 21);
            this.lblStatus.TabIndex = 6;
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblStatus.UseCustomBackColor = true;
            this.lblStatus.UseCustomForeColor = true;
            this.lblStatus.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lblStatus_MouseDoubleClick);
            // 
            // gbFingerprint
            // 
            this.gbFingerprint.Controls.Add(this.btnCancel);
            this.gbFingerprint.Controls.Add(this.pnlButtons);
            this.gbFingerprint.Controls.Add(this.pbFinger);
            this.gbFingerprint.Controls.Add(this.txtFinger);
            this.gbFingerprint.Controls.Add(this.metroLabel6);
            this.gbFingerprint.Location = new System.Drawing.Point(382, 76);
            this.gbFingerprint.Name = "gbFingerprint";
            this.gbFingerprint.Size = new System.Drawing.Size(297, 404);
            this.gbFingerprint.TabIndex = 5;
            this.gbFingerprint.TabStop = false;
            this.gbFingerprint.Text = "Vingerafdruk";
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = System.Drawing.Color.Gainsboro;
            this.btnCancel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnCancel.Location = new System.Drawing.Point(208, 358);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(71, 36);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "Annuleren";
            this.tt.SetToolTip(this.btnCancel, "Sluiten (zonder te bewaren)");
            this.btnCancel.UseCustomBackColor = true;
            this.btnCancel.UseSelectable = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // pnlButtons
            // 
            this.pnlButtons.BackColor = System.Drawing.Color.Transparent;
            this.pnlButtons.Controls.Add(this.btnExport);
            this.pnlButtons.Controls.Add(this.btnOK);
            this.pnlButtons.Enabled = false;
            this.pnlButtons.Location = new System.Drawing.Point(22, 358);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(182, 36);
            this.pnlButtons.TabIndex = 18;
            // 
            // btnExport
            // 
            this.btnExport.BackColor = System.Drawing.Color.Gainsboro;
            this.btnExport.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnExport.Location = new System.Drawing.Point(1, 0);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(73, 36);
            this.btnExport.TabIndex = 3;
            this.btnExport.Text = "Exporteren";
            this.tt.SetToolTip(this.btnExport, "Exporteer deze afdruk naar een afbeeldingsbestand");
            this.btnExport.UseCustomBackColor = true;
            this.btnExport.UseSelectable = true;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // btnOK
            // 
            this.btnOK.BackColor = System.Drawing.Color.Gainsboro;
            this.btnOK.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnOK.Location = new System.Drawing.Point(107, 0);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(73, 36);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "Bewaren";
            this.tt.SetToolTip(this.btnOK, "Bewaar deze vingerafdruk");
            this.btnOK.UseCustomBackColor = true;
            this.btnOK.UseSelectable = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // pbFinger
            // 
            this.pbFinger.BackColor = System.Drawing.Color.Gainsboro;
            this.pbFinger.Location = new System.Drawing.Point(22, 67);
            this.pbFinger.Name = "pbFinger";
            this.pbFinger.Size = new System.Drawing.Size(257, 282);
            this.pbFinger.TabIndex = 16;
            this.pbFinger.TabStop = false;
            this.pbFinger.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.pbFinger_MouseDoubleClick);
            // 
            // txtFinger
            // 
            this.txtFinger.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFinger.CustomButton.Image = null;
            this.txtFinger.CustomButton.Location = new System.Drawing.Point(160, 1);
            this.txtFinger.CustomButton.Name = "";
            this.txtFinger.CustomButton.Size = new System.Drawing.Size(21, 21);
            this.txtFinger.CustomButton.Style = MetroFramework.MetroColorStyle.Blue;
            this.txtFinger.CustomButton.TabIndex = 1;
            this.txtFinger.CustomButton.Theme = MetroFramework.MetroThemeStyle.Light;
            this.txtFinger.CustomButton.UseSelectable = true;
            this.txtFinger.CustomButton.Visible = false;
            this.txtFinger.Lines = new string[0];
            this.txtFinger.Location = new System.Drawing.Point(97, 28);
            this.txtFinger.MaxLength = 32767;
            this.txtFinger.Name = "txtFinger";
            this.txtFinger.PasswordChar = '\0';
            this.txtFinger.ReadOnly = true;
            this.txtFinger.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.txtFinger.SelectedText = "";
            this.txtFinger.SelectionLength = 0;
            this.txtFinger.SelectionStart = 0;
            this.txtFinger.ShortcutsEnabled = true;
            this.txtFinger.Size = new System.Drawing.Size(182, 23);
            this.txtFinger.TabIndex = 14;
            this.txtFinger.UseCustomBackColor = true;
            this.txtFinger.UseSelectable = true;
            this.txtFinger.WaterMarkColor = System.Drawing.Color.FromArgb(((int)(((byte)(109)))), ((int)(((byte)(109)))), ((int)(((byte)(109)))));
            this.txtFinger.WaterMarkFont = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel);
            // 
            // metroLabel6
            // 
            this.metroLabel6.AutoSize = true;
            this.metroLabel6.BackColor = System.Drawing.Color.Transparent;
            this.metroLabel6.Location = new System.Drawing.Point(22, 28);
            this.metroLabel6.Name = "metroLabel6";
            this.metroLabel6.Size = new System.Drawing.Size(47, 19);
            this.metroLabel6.TabIndex = 15;
            this.metroLabel6.Text = "Vinger";
            this.metroLabel6.UseCustomBackColor = true;
            // 
            // imgHand
            // 
            this.imgHand.Image = global::FingerprintReader.Properties.Resources.Hand;
            this.imgHand.Location = new System.Drawing.Point(26, 76);
            this.imgHand.Name = "imgHand";
            this.imgHand.Size = new System.Drawing.Size(340, 349);
            this.imgHand.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.imgHand.TabIndex = 4;
            this.imgHand.TabStop = false;
            // 
            // pnlWindowButtons
            // 
            this.pnlWindowButtons.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlWindowButtons.BackColor = System.Drawing.Color.White;
            this.pnlWindowButtons.Controls.Add(this.btnClose);
            this.pnlWindowButtons.Location = new System.Drawing.Point(658, 1);
            this.pnlWindowButtons.Name = "pnlWindowButtons";
            this.pnlWindowButtons.Size = new System.Drawing.Size(44, 36);
            this.pnlWindowButtons.TabIndex = 3;
            // 
            // lblTitle
            // 
            this.lblTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTitle.FontSize = MetroFramework.MetroLabelSize.Tall;
            this.lblTitle.Location = new System.Drawing.Point(1, 1);
            this.lblTitle.MaximizingAllowed = false;
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(701, 49);
            this.lblTitle.TabIndex = 2;
            this.lblTitle.Text = "   Lees de vingerafdruk";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Capturer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(703, 518);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.gbFingerprint);
            this.Controls.Add(this.imgHand);
            this.Controls.Add(this.pnlWindowButtons);
            this.Controls.Add(this.lblTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "Capturer";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Capturer";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Capturer_FormClosing);
            this.Load += new System.EventHandler(this.Capturer_Load);
            this.gbFingerprint.ResumeLayout(false);
            this.gbFingerprint.PerformLayout();
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbFinger)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgHand)).EndInit();
            this.pnlWindowButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Panel pnlWindowButtons;
        private System.Windows.Forms.Button btnClose;
        private Controls.DraggableLabel lblTitle;
        private Controls.ImageMap imgHand;
        private System.Windows.Forms.GroupBox gbFingerprint;
        private MetroFramework.Controls.MetroButton btnOK;
        private MetroFramework.Controls.MetroTextBox txtFinger;
        private MetroFramework.Controls.MetroLabel metroLabel6;
        private System.Windows.Forms.PictureBox pbFinger;
        private System.Windows.Forms.Panel pnlButtons;
        private MetroFramework.Controls.MetroLabel lblStatus;
        private System.Windows.Forms.OpenFileDialog fileOpen;
        private MetroFramework.Controls.MetroButton btnExport;
        private System.Windows.Forms.SaveFileDialog saveFile;
        private MetroFramework.Controls.MetroButton btnCancel;
        private System.Windows.Forms.ToolTip tt;
    }
}
