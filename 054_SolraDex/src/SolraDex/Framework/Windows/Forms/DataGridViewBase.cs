/*
 * Adds a thin outline to the grid and a way to write its contents to a spreadsheet file through
 * AsposeCells. The outline is drawn on every repaint in the colour held in BorderColor. The export
 * copies the bound DataTable when there is one, and otherwise copies the header texts and cell
 * values.
 */
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using SolraDex.Framework.Office.Excel;

namespace SolraDex.Framework.Windows.Forms
{
    public class DataGridViewBase : System.Windows.Forms.DataGridView
    {
        private Color _borderColor = Color.Gray;

        public DataGridViewBase()
        {
            this.Paint += new PaintEventHandler(DataGridViewBase_Paint);
        }

        private void DataGridViewBase_Paint(object sender, PaintEventArgs e)
        {
            // Width-1 and Height-1 keep the right and bottom edges inside the control, so a 100x50
            // grid gets a rectangle from (0,0) to (99,49).
            e.Graphics.DrawRectangle(new Pen(_borderColor), new Rectangle(0, 0, this.Width-1, this.Height-1));
        }

        public System.Drawing.Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor = value; }
        }

        public void ExportToExcel(string fileName)
        {
            AsposeCells excel = new AsposeCells();
            excel.Create(fileName);
            excel.Open(fileName);
            int rows = this.Rows.Count;
            int cols = this.ColumnCount;
            DataGridViewColumnCollection datagridViewColumns = this.Columns;
            // If there are no rows or no columns, nothing is written, but the file is still saved.
            if (rows > 0 && cols > 0)
            {
                if (this.DataSource is DataTable) //绑定源是DataTable，则直接导入
                {
                    excel.GetCells().ImportDataTable((DataTable)this.DataSource, true, 0, 0);
                }
                else
                {
                    for (int i = 0; i < cols; i++)//输出header
                    {
                        excel.SetCellValue(0, i, datagridViewColumns[i].HeaderText);
                    }
                    // Sheet row 0 holds the headers, so sheet row j takes grid row j-1. With 3
                    // rows, sheet rows 1 to 3 receive grid rows 0 to 2. The grid indexer takes the
                    // column first and the row second.
                    for (int j = 1; j < rows + 1; j++)
                    {
                        for (int i = 0; i < cols; i++)
                        {
                            excel.SetCellValue(j, i, this[i, j - 1].Value);
                        }
                    }
                }
            }
            excel.Save(fileName);
        }

    }
}
