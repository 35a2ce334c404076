namespace Conan_Stats
{
    partial class SendBadLogs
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
            this.lToolTipStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lToolTipStatus
            // 
            this.lToolTipStatus.AutoSize = true;
            this.lToolTipStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lToolTipStatus.Location = new System.Drawing.Point(12, 28);
            this.lToolTipStatus.Name = "lToolTipStatus";
            this.lToolTipStatus.Size = new System.Drawing.Size(179, 37);
            this.lToolTipStatus.TabIndex = 0;
            this.lToolTipStatus.Text = "Connecting";
            // 
            // SendBadLogs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(316, 97);
            this.Controls.Add(this.lToolTipStatus);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SendBadLogs";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Send bad logs";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lToolTipStatus;
    }
}
