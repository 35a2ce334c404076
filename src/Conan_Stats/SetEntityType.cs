/*
 * Lets the user mark the entries of a list, one at a time, as Human or NPC. The caller hands over
 * its ArrayList through SetUnkownEntityList before showing the form. ShowItem displays the entry
 * at gCurrentIndex, and the Human and NPC buttons write the chosen type back into that same list
 * and move on, so the caller reads the results from its own list once the dialog closes. Moving
 * past the last entry closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Collections;
using static AoCLogParser.AoCConstants;

namespace Conan_Stats
{
    public class SetEntityType : Form
    {
        private System.ComponentModel.IContainer components;
        private ArrayList gEntityList;
        private int gCurrentIndex;
        /// <summary>
        /// Working copy of the entry on display; the buttons change this copy and then store it
        /// back at gCurrentIndex.
        /// </summary>
        private stEntityFullName gCurrentEntity;

        private TextBox tbEntityName;
        private Button bHuman;
        private Button bNPC;
        private Button bSkip;
        private Label lEntityLeft;
        private Button bPrev;
        private Button bNext;
        private Label lEntityLeftCount;

        public SetEntityType()
        {
            InitializeComponent();
            gCurrentIndex = 0;

            Shown += new EventHandler(SetEntityType_Shown);
        }

        void SetEntityType_Shown(object sender, EventArgs e)
        {
            ShowItem();
        }

        /// <summary>
        /// Must be called before the form is shown, because ShowItem reads the list as soon as
        /// Shown fires.
        /// </summary>
        public void SetUnkownEntityList(ArrayList EntityList)
        {
            gEntityList = EntityList;
        }

        private void ShowItem()
        {
            // Reaching the end closes the dialog; an empty list closes it as soon as it appears.
            if (gCurrentIndex >= gEntityList.Count)
            {
                Close();
                return;
            }

            gCurrentEntity = (stEntityFullName)gEntityList[gCurrentIndex];
            tbEntityName.Text = gCurrentEntity.Name;
            // Position counter; for example, index 2 in a list of 10 entries reads 3/10.
            lEntityLeftCount.Text = (gCurrentIndex + 1).ToString() + "/" + gEntityList.Count;
        }

        private void bHuman_Click(object sender, EventArgs e)
        {
            gCurrentEntity.EntityType = eEntityType.Human;
            // Storing the entry back is what puts the choice into the list, because the change was
            // made to gCurrentEntity.
            gEntityList[gCurrentIndex] = gCurrentEntity;
            gCurrentIndex++;
            ShowItem();
        }

        private void bNPC_Click(object sender, EventArgs e)
        {
            gCurrentEntity.EntityType = eEntityType.NPC;
            gEntityList[gCurrentIndex] = gCurrentEntity;
            gCurrentIndex++;
            ShowItem();
        }

        private void bPrev_Click(object sender, EventArgs e)
        {
            // Going back stops at the first entry.
            if (gCurrentIndex == 0)
                return;

            gCurrentIndex--;
            ShowItem();
        }

        private void bNext_Click(object sender, EventArgs e)
        {
            if (gCurrentIndex >= gEntityList.Count)
                return;

            // Moving on from the last entry raises the index to Count, so ShowItem closes the
            // dialog without setting a type.
            gCurrentIndex++;
            ShowItem();
        }

        private void bSkip_Click(object sender, EventArgs e)
        {
            if (gCurrentIndex >= gEntityList.Count)
                return;

            gCurrentIndex++;
            ShowItem();
        }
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
            this.tbEntityName = new System.Windows.Forms.TextBox();
            this.bHuman = new System.Windows.Forms.Button();
            this.bNPC = new System.Windows.Forms.Button();
            this.bSkip = new System.Windows.Forms.Button();
            this.lEntityLeft = new System.Windows.Forms.Label();
            this.bPrev = new System.Windows.Forms.Button();
            this.bNext = new System.Windows.Forms.Button();
            this.lEntityLeftCount = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // tbEntityName
            // 
            this.tbEntityName.Location = new System.Drawing.Point(12, 12);
            this.tbEntityName.Name = "tbEntityName";
            this.tbEntityName.ReadOnly = true;
            this.tbEntityName.Size = new System.Drawing.Size(169, 20);
            this.tbEntityName.TabIndex = 0;
            // 
            // bHuman
            // 
            this.bHuman.Location = new System.Drawing.Point(187, 9);
            this.bHuman.Name = "bHuman";
            this.bHuman.Size = new System.Drawing.Size(75, 23);
            this.bHuman.TabIndex = 1;
            this.bHuman.Text = "Human";
            this.bHuman.UseVisualStyleBackColor = true;
            this.bHuman.Click += new System.EventHandler(this.bHuman_Click);
            // 
            // bNPC
            // 
            this.bNPC.Location = new System.Drawing.Point(187, 38);
            this.bNPC.Name = "bNPC";
            this.bNPC.Size = new System.Drawing.Size(75, 23);
            this.bNPC.TabIndex = 2;
            this.bNPC.Text = "NPC";
            this.bNPC.UseVisualStyleBackColor = true;
            this.bNPC.Click += new System.EventHandler(this.bNPC_Click);
            // 
            // bSkip
            // 
            this.bSkip.Location = new System.Drawing.Point(187, 67);
            this.bSkip.Name = "bSkip";
            this.bSkip.Size = new System.Drawing.Size(75, 23);
            this.bSkip.TabIndex = 3;
            this.bSkip.Text = "Skip";
            this.bSkip.UseVisualStyleBackColor = true;
            this.bSkip.Click += new System.EventHandler(this.bSkip_Click);
            // 
            // lEntityLeft
            // 
            this.lEntityLeft.AutoSize = true;
            this.lEntityLeft.Location = new System.Drawing.Point(12, 43);
            this.lEntityLeft.Name = "lEntityLeft";
            this.lEntityLeft.Size = new System.Drawing.Size(104, 13);
            this.lEntityLeft.TabIndex = 4;
            this.lEntityLeft.Text = "Unkown Entitys left: ";
            // 
            // bPrev
            // 
            this.bPrev.Location = new System.Drawing.Point(12, 66);
            this.bPrev.Name = "bPrev";
            this.bPrev.Size = new System.Drawing.Size(36, 23);
            this.bPrev.TabIndex = 5;
            this.bPrev.Text = "<-";
            this.bPrev.UseVisualStyleBackColor = true;
            this.bPrev.Click += new System.EventHandler(this.bPrev_Click);
            // 
            // bNext
            // 
            this.bNext.Location = new System.Drawing.Point(54, 67);
            this.bNext.Name = "bNext";
            this.bNext.Size = new System.Drawing.Size(36, 23);
            this.bNext.TabIndex = 6;
            this.bNext.Text = "->";
            this.bNext.UseVisualStyleBackColor = true;
            this.bNext.Click += new System.EventHandler(this.bNext_Click);
            // 
            // lEntityLeftCount
            // 
            this.lEntityLeftCount.AutoSize = true;
            this.lEntityLeftCount.Location = new System.Drawing.Point(122, 43);
            this.lEntityLeftCount.Name = "lEntityLeftCount";
            this.lEntityLeftCount.Size = new System.Drawing.Size(24, 13);
            this.lEntityLeftCount.TabIndex = 7;
            this.lEntityLeftCount.Text = "0/0";
            // 
            // SetEntityType
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(274, 101);
            this.Controls.Add(this.lEntityLeftCount);
            this.Controls.Add(this.bNext);
            this.Controls.Add(this.bPrev);
            this.Controls.Add(this.lEntityLeft);
            this.Controls.Add(this.bSkip);
            this.Controls.Add(this.bNPC);
            this.Controls.Add(this.bHuman);
            this.Controls.Add(this.tbEntityName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetEntityType";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Set entity type";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
