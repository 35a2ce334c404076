namespace Conan_Stats
{
    partial class MiniWindow : System.Windows.Forms.Form
    {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MiniWindow));
            this.msTop = new System.Windows.Forms.MenuStrip();
            this.sortMethodToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.damageDoneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.damageTakenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.healingDoneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.healingTakenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deathToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ssBottom = new System.Windows.Forms.StatusStrip();
            this.lbEntities = new Conan_Stats.IconColumnListBox();
            this.msTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // msTop
            // 
            this.msTop.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sortMethodToolStripMenuItem});
            this.msTop.Location = new System.Drawing.Point(0, 0);
            this.msTop.Name = "msTop";
            this.msTop.Size = new System.Drawing.Size(191, 24);
            this.msTop.TabIndex = 0;
            this.msTop.Text = "menuStrip1";
            // 
            // sortMethodToolStripMenuItem
            // 
            this.sortMethodToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.damageDoneToolStripMenuItem,
            this.damageTakenToolStripMenuItem,
            this.healingDoneToolStripMenuItem,
            this.healingTakenToolStripMenuItem,
            this.deathToolStripMenuItem});
            this.sortMethodToolStripMenuItem.Name = "sortMethodToolStripMenuItem";
            this.sortMethodToolStripMenuItem.Size = new System.Drawing.Size(85, 20);
            this.sortMethodToolStripMenuItem.Text = "Sort method";
            // 
            // damageDoneToolStripMenuItem
            // 
            this.damageDoneToolStripMenuItem.Name = "damageDoneToolStripMenuItem";
            this.damageDoneToolStripMenuItem.Size = new System.Drawing.Size(150, 22);
            this.damageDoneToolStripMenuItem.Text = "Damage done";
            this.damageDoneToolStripMenuItem.Click += new System.EventHandler(this.damageDoneToolStripMenuItem_Click);
            // 
            // damageTakenToolStripMenuItem
            // 
            this.damageTakenToolStripMenuItem.Name = "damageTakenToolStripMenuItem";
            this.damageTakenToolStripMenuItem.Size = new System.Drawing.Size(150, 22);
            this.damageTakenToolStripMenuItem.Text = "Damage taken";
            this.damageTakenToolStripMenuItem.Click += new System.EventHandler(this.damageTakenToolStripMenuItem_Click);
            // 
            // healingDoneToolStripMenuItem
            // 
            this.healingDoneToolStripMenuItem.Name = "healingDoneToolStripMenuItem";
            this.healingDoneToolStripMenuItem.Size = new System.Drawing.Size(150, 22);
            this.healingDoneToolStripMenuItem.Text = "Healing done";
            this.healingDoneToolStripMenuItem.Click += new System.EventHandler(this.healingDoneToolStripMenuItem_Click);
            // 
            // healingTakenToolStripMenuItem
            // 
            this.healingTakenToolStripMenuItem.Name = "healingTakenToolStripMenuItem";
            this.healingTakenToolStripMenuItem.Size = new System.Drawing.Size(150, 22);
            this.healingTakenToolStripMenuItem.Text = "Healing taken";
            this.healingTakenToolStripMenuItem.Click += new System.EventHandler(this.healingTakenToolStripMenuItem_Click);
            // 
            // deathToolStripMenuItem
            // 
            this.deathToolStripMenuItem.Name = "deathToolStripMenuItem";
            this.deathToolStripMenuItem.Size = new System.Drawing.Size(150, 22);
            this.deathToolStripMenuItem.Text = "Death";
            this.deathToolStripMenuItem.Click += new System.EventHandler(this.deathToolStripMenuItem_Click);
            // 
            // ssBottom
            // 
            this.ssBottom.Location = new System.Drawing.Point(0, 351);
            this.ssBottom.Name = "ssBottom";
            this.ssBottom.Size = new System.Drawing.Size(191, 22);
            this.ssBottom.TabIndex = 12;
            this.ssBottom.Text = "ssBottom";
            // 
            // lbEntities
            // 
            this.lbEntities.AutoResize = false;
            this.lbEntities.ColumnCount = 0;
            this.lbEntities.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbEntities.FormattingEnabled = true;
            this.lbEntities.Location = new System.Drawing.Point(0, 24);
            this.lbEntities.MatchBufferTimeOut = 1000D;
            this.lbEntities.MatchEntryStyle = Conan_Stats.MatchEntryStyle.FirstLetterInsensitive;
            this.lbEntities.Name = "lbEntities";
            this.lbEntities.Size = new System.Drawing.Size(191, 342);
            this.lbEntities.TabIndex = 11;
            this.lbEntities.TextIndex = -1;
            this.lbEntities.TextMember = null;
            this.lbEntities.ValueIndex = -1;
            // 
            // MiniWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(191, 373);
            this.Controls.Add(this.ssBottom);
            this.Controls.Add(this.lbEntities);
            this.Controls.Add(this.msTop);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.msTop;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MiniWindow";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Conan Stats";
            this.msTop.ResumeLayout(false);
            this.msTop.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
