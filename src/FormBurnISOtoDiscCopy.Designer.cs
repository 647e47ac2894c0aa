namespace BurnMedia
{
    partial class FormBurnISOtoDiscCopy
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormBurnISOtoDiscCopy));
            this._lblBurner = new System.Windows.Forms.Label();
            this._cbxBurners = new System.Windows.Forms.ComboBox();
            this._lblSpeed = new System.Windows.Forms.Label();
            this._cbxSpeed = new System.Windows.Forms.ComboBox();
            this._btnSelectImage = new System.Windows.Forms.Button();
            this._ckbCloseMedia = new System.Windows.Forms.CheckBox();
            this._ckbEject = new System.Windows.Forms.CheckBox();
            this._lblFileImage = new System.Windows.Forms.Label();
            this._progBar = new System.Windows.Forms.ProgressBar();
            this._lblUpdate = new System.Windows.Forms.Label();
            this._backgroundWorkerBurn = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // _lblBurner
            // 
            this._lblBurner.AutoSize = true;
            this._lblBurner.Location = new System.Drawing.Point(19, 16);
            this._lblBurner.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._lblBurner.Name = "_lblBurner";
            this._lblBurner.Size = new System.Drawing.Size(54, 14);
            this._lblBurner.TabIndex = 34;
            this._lblBurner.Text = "Burner:";
            this._lblBurner.Visible = false;
            // 
            // _cbxBurners
            // 
            this._cbxBurners.DisplayMember = "Value";
            this._cbxBurners.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cbxBurners.FormattingEnabled = true;
            this._cbxBurners.Location = new System.Drawing.Point(81, 13);
            this._cbxBurners.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this._cbxBurners.Name = "_cbxBurners";
            this._cbxBurners.Size = new System.Drawing.Size(219, 22);
            this._cbxBurners.TabIndex = 35;
            this._cbxBurners.ValueMember = "Key";
            this._cbxBurners.Visible = false;
            this._cbxBurners.SelectedIndexChanged += new System.EventHandler(this._cbxBurners_SelectedIndexChanged);
            // 
            // _lblSpeed
            // 
            this._lblSpeed.AutoSize = true;
            this._lblSpeed.Location = new System.Drawing.Point(19, 56);
            this._lblSpeed.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._lblSpeed.Name = "_lblSpeed";
            this._lblSpeed.Size = new System.Drawing.Size(52, 14);
            this._lblSpeed.TabIndex = 36;
            this._lblSpeed.Text = "Speed:";
            this._lblSpeed.Visible = false;
            // 
            // _cbxSpeed
            // 
            this._cbxSpeed.DisplayMember = "Value";
            this._cbxSpeed.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cbxSpeed.FormattingEnabled = true;
            this._cbxSpeed.Location = new System.Drawing.Point(81, 53);
            this._cbxSpeed.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this._cbxSpeed.Name = "_cbxSpeed";
            this._cbxSpeed.Size = new System.Drawing.Size(175, 22);
            this._cbxSpeed.TabIndex = 37;
            this._cbxSpeed.ValueMember = "Key";
            this._cbxSpeed.Visible = false;
            // 
            // _btnSelectImage
            // 
            this._btnSelectImage.Location = new System.Drawing.Point(23, 98);
            this._btnSelectImage.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this._btnSelectImage.Name = "_btnSelectImage";
            this._btnSelectImage.Size = new System.Drawing.Size(109, 25);
            this._btnSelectImage.TabIndex = 40;
            this._btnSelectImage.Text = "Select &Image";
            this._btnSelectImage.UseVisualStyleBackColor = true;
            this._btnSelectImage.Visible = false;
            this._btnSelectImage.Click += new System.EventHandler(this._btnSelectImage_Click);
            // 
            // _ckbCloseMedia
            // 
            this._ckbCloseMedia.AutoSize = true;
            this._ckbCloseMedia.Checked = true;
            this._ckbCloseMedia.CheckState = System.Windows.Forms.CheckState.Checked;
            this._ckbCloseMedia.Location = new System.Drawing.Point(529, 57);
            this._ckbCloseMedia.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this._ckbCloseMedia.Name = "_ckbCloseMedia";
            this._ckbCloseMedia.Size = new System.Drawing.Size(103, 18);
            this._ckbCloseMedia.TabIndex = 44;
            this._ckbCloseMedia.Text = "Close media";
            this._ckbCloseMedia.UseVisualStyleBackColor = true;
            this._ckbCloseMedia.Visible = false;
            // 
            // _ckbEject
            // 
            this._ckbEject.AutoSize = true;
            this._ckbEject.Checked = true;
            this._ckbEject.CheckState = System.Windows.Forms.CheckState.Checked;
            this._ckbEject.Location = new System.Drawing.Point(529, 13);
            this._ckbEject.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this._ckbEject.Name = "_ckbEject";
            this._ckbEject.Size = new System.Drawing.Size(132, 18);
            this._ckbEject.TabIndex = 43;
            this._ckbEject.Text = "Eject when done";
            this._ckbEject.UseVisualStyleBackColor = true;
            this._ckbEject.Visible = false;
            // 
            // _lblFileImage
            // 
            this._lblFileImage.AutoSize = true;
            this._lblFileImage.Location = new System.Drawing.Point(140, 103);
            this._lblFileImage.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._lblFileImage.Name = "_lblFileImage";
            this._lblFileImage.Size = new System.Drawing.Size(28, 14);
            this._lblFileImage.TabIndex = 45;
            this._lblFileImage.Text = "xxx";
            this._lblFileImage.Visible = false;
            // 
            // _progBar
            // 
            this._progBar.Location = new System.Drawing.Point(20, 13);
            this._progBar.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this._progBar.Maximum = 200;
            this._progBar.Name = "_progBar";
            this._progBar.Size = new System.Drawing.Size(680, 25);
            this._progBar.Step = 1;
            this._progBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this._progBar.TabIndex = 46;
            // 
            // _lblUpdate
            // 
            this._lblUpdate.AutoSize = true;
            this._lblUpdate.Location = new System.Drawing.Point(23, 44);
            this._lblUpdate.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._lblUpdate.Name = "_lblUpdate";
            this._lblUpdate.Size = new System.Drawing.Size(28, 14);
            this._lblUpdate.TabIndex = 47;
            this._lblUpdate.Text = "xxx";
            // 
            // _backgroundWorkerBurn
            // 
            this._backgroundWorkerBurn.WorkerReportsProgress = true;
            this._backgroundWorkerBurn.WorkerSupportsCancellation = true;
            this._backgroundWorkerBurn.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerBurn_DoWork);
            this._backgroundWorkerBurn.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorkerBurn_ProgressChanged);
            this._backgroundWorkerBurn.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerBurn_RunWorkerCompleted);
            // 
            // FormBurnISOtoDiscCopy
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::EZBurner.Properties.Resources.gradientinverted;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(717, 51);
            this.Controls.Add(this._progBar);
            this.Controls.Add(this._lblUpdate);
            this.Controls.Add(this._lblFileImage);
            this.Controls.Add(this._ckbCloseMedia);
            this.Controls.Add(this._ckbEject);
            this.Controls.Add(this._btnSelectImage);
            this.Controls.Add(this._cbxSpeed);
            this.Controls.Add(this._lblSpeed);
            this.Controls.Add(this._lblBurner);
            this.Controls.Add(this._cbxBurners);
            this.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormBurnISOtoDiscCopy";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Burning destination disc ...";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormBurnISOtoDiscCopy_FormClosing);
            this.Load += new System.EventHandler(this.FormBurnISOtoDiscCopy_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label _lblBurner;
        private System.Windows.Forms.ComboBox _cbxBurners;
        private System.Windows.Forms.Label _lblSpeed;
        private System.Windows.Forms.ComboBox _cbxSpeed;
        private System.Windows.Forms.Button _btnSelectImage;
        private System.Windows.Forms.CheckBox _ckbCloseMedia;
        private System.Windows.Forms.CheckBox _ckbEject;
        private System.Windows.Forms.Label _lblFileImage;
        private System.Windows.Forms.ProgressBar _progBar;
        private System.Windows.Forms.Label _lblUpdate;
        private System.ComponentModel.BackgroundWorker _backgroundWorkerBurn;
    }
}
