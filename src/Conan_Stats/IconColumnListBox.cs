using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Conan_Stats
{
    /// <summary>
    /// How a typed key picks a row.
    /// </summary>
    public enum MatchEntryStyle
    {
        /// <summary>
        /// A letter selects the next row whose text starts with it, whatever its case.
        /// </summary>
        FirstLetterInsensitive
    }

    /// <summary>
    /// A ListBox that shows a DataTable set as its DataSource in columns. A column that holds an
    /// image is drawn as the image, any other as text.
    /// </summary>
    public class IconColumnListBox : ListBox
    {
        // ColumnWidths can be filled before the DataSource sets ColumnCount.
        private const int MaxColumns = 16;

        private bool gAutoResize;
        private int gColumnCount;
        private int[] gColumnWidths;
        private double gMatchBufferTimeOut;
        private MatchEntryStyle gMatchEntryStyle;
        private int gTextIndex;
        private string gTextMember;
        private int gValueIndex;

        public IconColumnListBox()
        {
            gColumnWidths = new int[MaxColumns];
            gTextIndex = -1;
            gValueIndex = -1;
            gMatchBufferTimeOut = 1000;
            DrawMode = DrawMode.OwnerDrawFixed;
            ItemHeight = 18;
        }

        /// <summary>
        /// Widens a column to its widest text when the DataSource is set.
        /// </summary>
        public bool AutoResize
        {
            get { return gAutoResize; }
            set { gAutoResize = value; }
        }

        /// <summary>
        /// Set from the DataSource's columns, at most MaxColumns.
        /// </summary>
        public int ColumnCount
        {
            get { return gColumnCount; }
            set { gColumnCount = Math.Min(value, MaxColumns); }
        }

        /// <summary>
        /// Width in pixels of each column.
        /// </summary>
        public int[] ColumnWidths
        {
            get { return gColumnWidths; }
        }

        /// <summary>
        /// Milliseconds that typed keys are kept together for matching; a first letter match uses
        /// one key only.
        /// </summary>
        public double MatchBufferTimeOut
        {
            get { return gMatchBufferTimeOut; }
            set { gMatchBufferTimeOut = value; }
        }

        public MatchEntryStyle MatchEntryStyle
        {
            get { return gMatchEntryStyle; }
            set { gMatchEntryStyle = value; }
        }

        /// <summary>
        /// The column that typed keys are matched against; -1 means the first text column.
        /// </summary>
        public int TextIndex
        {
            get { return gTextIndex; }
            set { gTextIndex = value; }
        }

        /// <summary>
        /// The name of the column that typed keys are matched against; it goes before TextIndex.
        /// </summary>
        public string TextMember
        {
            get { return gTextMember; }
            set { gTextMember = value; }
        }

        /// <summary>
        /// The column that SelectedValue gives; -1 leaves ValueMember as it is.
        /// </summary>
        public int ValueIndex
        {
            get { return gValueIndex; }
            set { gValueIndex = value; }
        }

        protected override void OnDataSourceChanged(EventArgs e)
        {
            DataTable Table = DataSource as DataTable;
            ColumnCount = (Table == null) ? 0 : Table.Columns.Count;

            if (Table != null && gValueIndex >= 0 && gValueIndex < ColumnCount)
                ValueMember = Table.Columns[gValueIndex].ColumnName;

            if (Table != null && gAutoResize)
            {
                using (Graphics g = CreateGraphics())
                {
                    for (int Col = 0; Col < ColumnCount; Col++)
                    {
                        foreach (DataRow Row in Table.Rows)
                        {
                            if (Row[Col] is Image)
                                continue;
                            int Width = (int)Math.Ceiling(g.MeasureString(Row[Col].ToString(), Font).Width);
                            gColumnWidths[Col] = Math.Max(gColumnWidths[Col], Width);
                        }
                    }
                }
            }

            base.OnDataSourceChanged(e);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            DataRowView Row = (e.Index >= 0 && e.Index < Items.Count) ? Items[e.Index] as DataRowView : null;
            if (Row != null)
            {
                int X = e.Bounds.X;
                for (int Col = 0; Col < ColumnCount; Col++)
                {
                    Image ColumnImage = Row[Col] as Image;
                    if (ColumnImage != null)
                    {
                        int Size = Math.Min(e.Bounds.Height, gColumnWidths[Col]);
                        e.Graphics.DrawImage(ColumnImage, X, e.Bounds.Y, Size, Size);
                    }
                    else
                    {
                        RectangleF Cell = new RectangleF(X, e.Bounds.Y, gColumnWidths[Col], e.Bounds.Height);
                        using (Brush TextBrush = new SolidBrush(e.ForeColor))
                        {
                            e.Graphics.DrawString(Row[Col].ToString(), e.Font, TextBrush, Cell);
                        }
                    }
                    X += gColumnWidths[Col];
                }
            }
            e.DrawFocusRectangle();
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (gMatchEntryStyle == MatchEntryStyle.FirstLetterInsensitive && !char.IsControl(e.KeyChar) && Items.Count > 0)
            {
                // Looks from the row after the selected one, going round to the top.
                for (int Step = 1; Step <= Items.Count; Step++)
                {
                    int Index = (SelectedIndex + Step) % Items.Count;
                    string Text = GetMatchText(Index);
                    if (Text.Length > 0 && char.ToUpperInvariant(Text[0]) == char.ToUpperInvariant(e.KeyChar))
                    {
                        SelectedIndex = Index;
                        break;
                    }
                }
                e.Handled = true;
                return;
            }
            base.OnKeyPress(e);
        }

        private string GetMatchText(int Index)
        {
            DataRowView Row = Items[Index] as DataRowView;
            if (Row == null)
                return GetItemText(Items[Index]);

            if (!string.IsNullOrEmpty(gTextMember))
                return Row[gTextMember].ToString();
            if (gTextIndex >= 0)
                return Row[gTextIndex].ToString();

            for (int Col = 0; Col < ColumnCount; Col++)
            {
                if (!(Row[Col] is Image))
                    return Row[Col].ToString();
            }
            return "";
        }
    }
}
