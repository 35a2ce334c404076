/*
 * Tab page that shows read-only lines of text, with a small X button that removes the page by
 * disposing it. The owner adds lines through AddLine and, once the page has a parent, calls
 * MakeCloseButton to pin the button to the top-right corner above the text box that fills the
 * page.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Conan_Stats
{
    class TabTextExt : TabPage
    {
        private TextBox gTextBox;
        private Button gButton;

        public TabTextExt(string Name)
        {
            Text = Name;
            this.Name = Name;
            gTextBox = new TextBox();
            gButton = CreateTabCloseButton();

            gTextBox.Multiline = true;
            gTextBox.Dock = DockStyle.Fill;
            gTextBox.ReadOnly = true;

            Controls.Add(gButton);
            Controls.Add(gTextBox);
            gButton.Select();
        }

        public void MakeCloseButton()
        {
            // Parent must already be set; for example, a parent 300 wide, a 20-wide button and a
            // right margin of 3 place the button at x = 300 - (20 + 12) = 268.
            gButton.Location = new System.Drawing.Point((Parent.Width - ( gButton.Width + Margin.Right * 4 )), Margin.Top);
            // BringToFront keeps the button above the text box, which fills the whole page.
            gButton.BringToFront();
        }

        private Button CreateTabCloseButton()
        {
            Button temp = new Button();
            temp.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            temp.Width = 20;
            temp.Height = 20;
            temp.Text = "X";
            temp.Click += new EventHandler(TempCloseButton_Click);

            return temp;

        }

        void TempCloseButton_Click(object sender, EventArgs e)
        {
            Dispose();
        }

        public void AddLine(string NewLine)
        {
            // The first line goes in without a newline, so the text never starts with an empty
            // line.
            if (gTextBox.Text.Length == 0)
                gTextBox.Text = NewLine;
            else
                gTextBox.Text += System.Environment.NewLine + NewLine;
        }

    }
}
