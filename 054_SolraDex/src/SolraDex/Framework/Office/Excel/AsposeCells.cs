/*
 * Wraps an Aspose.Cells workbook in one object that holds a current workbook and an "active"
 * worksheet, so most calls can leave the sheet out or name it by index or by name. A workbook is
 * either loaded with Open, which goes through a WorkbookDesigner that the Progress template
 * methods need, or created empty with Create or CreateSave. Each of these first applies a license
 * file and falls back to a path under the application base directory when the stored path has no
 * file. Nearly every operation has three overloads that resolve the target sheet from
 * _activeSheet, a sheet index or a sheet name, then pass the call to the matching Aspose member on
 * that sheet's Cells, PageSetup, Pictures or Comments. A few helpers add logic of their own:
 * merging runs of equal adjacent values, placing and aligning pictures, and computing the
 * printable area from paper type, margins and orientation. Open or Create must run before anything
 * else, because the workbook and sheet fields start null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Drawing;


namespace SolraDex.Framework.Office.Excel
{
    /// <summary>
    /// An instance works on one workbook at a time. Calling Open, Create or CreateSave again
    /// replaces _workbook and makes sheet 0 active again. Only Open replaces _workbookDesigner.
    /// </summary>
    public class AsposeCells
    {
        /// <summary>
        /// Picks the output format for Save(fullName, FileType). Excel goes through the plain Save
        /// overload; Html and Pdf are passed as the matching Aspose SaveFormat.
        /// </summary>
        public enum FileType
        {
            /// <summary>
            /// Only Excel is compared explicitly in Save; it selects the plain Save path.
            /// </summary>
            Excel=0,
            /// <summary>
            /// Pdf is also the result for any value that is neither Excel nor Html, including
            /// integers cast to FileType outside 0–2.
            /// </summary>
            Pdf=1,
            Html=2,
        }

        #region 成员变量

        /// <summary>
        /// Holds the license path set by SetLicense. The one-argument Open, Create and CreateSave
        /// overwrite it with the base-directory fallback when no file exists at the stored path,
        /// and the fallback stays in place for later calls.
        /// </summary>
        private string _licensePath = String.Empty;

        /// <summary>
        /// This is the workbook that every unqualified call works on. It stays null until Open,
        /// Create or CreateSave assigns it, so calling any workbook member earlier throws
        /// NullReferenceException.
        /// </summary>
        private Aspose.Cells.Workbook _workbook = null;

        /// <summary>
        /// The overloads without a sheet index or name use this sheet. It is set to sheet 0 by Open
        /// and Create, and it changes only through SetActiveSheet and the Add...ActiveSheet
        /// methods. Deleting or moving sheets does not update it.
        /// </summary>
        private Aspose.Cells.Worksheet _activeSheet = null;

        /// <summary>
        /// Only Open assigns this field. Create and CreateSave leave it unchanged, so Progress and
        /// SaveByTemplate need a workbook that was loaded with Open.
        /// </summary>
        private Aspose.Cells.WorkbookDesigner _workbookDesigner = null;
	

        #endregion

        #region 构造函数

        /// <summary>
        /// The constructor does no work. The object holds no workbook until Open, Create or
        /// CreateSave runs.
        /// </summary>
        public AsposeCells() 
		{

		}

        #endregion

        #region 对象初始化
        /// <summary>
        /// This method only stores the path. No license is applied until a one-argument Open,
        /// Create or CreateSave reads it. The two-argument overloads ignore the stored path.
        /// </summary>
        public void SetLicense(string licensePath)
        {
            // Nothing checks the path here. The check happens at open or create time, where a
            // missing file is replaced by the fallback path.
            this._licensePath=licensePath;
        }

        /// <summary>
        /// Opens an existing file using the stored license path, or the fallback path when no file
        /// exists there. That includes the case where SetLicense was never called.
        /// </summary>
        public void Open(string fullName)
        {
            // This existence check runs on every call, so a license file deleted between calls
            // sends later calls to the fallback path.
            if (!System.IO.File.Exists(_licensePath))
            {
                // The fallback is written back into _licensePath, so later calls check this
                // fallback path rather than the value SetLicense stored.
                _licensePath = AppDomain.CurrentDomain.BaseDirectory + "bin\\Aspose.Total.Product.Family.lic";
            }
            // Control passes to the overload below, which applies the license and loads the file.
            Open(fullName, _licensePath);
        }

        /// <summary>
        /// Applies the license, then loads fullName through a WorkbookDesigner rather than a plain
        /// Workbook, so the Progress overloads can later fill template markers in the same
        /// workbook.
        /// </summary>
        public void Open(string fullName, string licenseFullPath)
        {
            // A new License object is created and applied on every open. The license is set before
            // the workbook is touched.
            Aspose.Cells.License license = new Aspose.Cells.License();
            license.SetLicense(licenseFullPath);
            _workbookDesigner = new Aspose.Cells.WorkbookDesigner();
            // Loading goes through the designer, so _workbook below is whatever Workbook the
            // designer exposes after loading.
            _workbookDesigner.Open(fullName);
            // After this line, Save writes _workbook and SaveByTemplate writes
            // _workbookDesigner.Workbook, the same property read here.
            _workbook = _workbookDesigner.Workbook;
            // The first sheet becomes _activeSheet, but the workbook's own ActiveSheetIndex is
            // left as the file had it, unlike SetActiveSheet.
            _activeSheet =_workbook.Worksheets[0];
        }

        /// <summary>
        /// Uses the same license fallback as Open, then makes a new empty workbook through the
        /// two-argument overload.
        /// </summary>
        public void Create(string fullName)
        {
            // The existence check is repeated here, so a license file deleted since the last call
            // sends this call to the fallback path.
            if (!System.IO.File.Exists(_licensePath))
            {
                // The fallback path is stored back in _licensePath, exactly as in Open.
                _licensePath = AppDomain.CurrentDomain.BaseDirectory + "bin\\Aspose.Total.Product.Family.lic";
            }
            Create(fullName, _licensePath);
        }

        /// <summary>
        /// Applies the license and makes a new in-memory workbook. Nothing is written to disk here,
        /// so a Save call has to follow.
        /// </summary>
        public void Create(string fullName,string licenseFullPath)
        {
            Aspose.Cells.License license = new Aspose.Cells.License();
            license.SetLicense(licenseFullPath);
            // _workbookDesigner is not touched, so after Create the Progress overloads still act
            // on whatever Open last loaded, or on null.
            _workbook = new Aspose.Cells.Workbook();
            // SetActiveSheet(0) sets both _activeSheet and the workbook's ActiveSheetIndex. It
            // relies on the new workbook having a sheet at index 0.
            SetActiveSheet(0);
        }

        /// <summary>
        /// Same as Create, except the new workbook is also saved to fullName at once. Uses the same
        /// license fallback.
        /// </summary>
        public void CreateSave(string fullName)
        {
            // The stored path is checked on every call, as in Open and Create.
            if (!System.IO.File.Exists(_licensePath))
            {
                _licensePath = AppDomain.CurrentDomain.BaseDirectory + "bin\\Aspose.Total.Product.Family.lic";
            }
            CreateSave(fullName, _licensePath);
        }

        /// <summary>
        /// Creates, activates the first sheet and writes the file in one step. The workbook stays
        /// loaded so later edits can be saved over it.
        /// </summary>
        public void CreateSave(string fullName, string licenseFullPath)
        {
            Aspose.Cells.License license = new Aspose.Cells.License();
            license.SetLicense(licenseFullPath);
            _workbook = new Aspose.Cells.Workbook();
            SetActiveSheet(0);
            // This save uses the library's default choice of format for the given name, the same
            // as Save(fullName).
            _workbook.Save(fullName);
        }

        #endregion

        #region worksheet
        
        /// <summary>
        /// Exposes the live sheet collection. Every index- or name-based helper below looks up its
        /// sheet through this property, so it throws on a null _workbook.
        /// </summary>
        public Aspose.Cells.WorksheetCollection Worksheets
        {
            get
            {
                return _workbook.Worksheets;
            }
        }

        /// <summary>
        /// Finds the sheet by name, then copies its Index into ActiveSheetIndex. This keeps the
        /// workbook's own selected tab and _activeSheet pointing at the same sheet.
        /// </summary>
        public void SetActiveSheet(string worksheetName)
        {
            // The result of the name lookup is used directly, so a name that matches no sheet
            // fails on the next line's Index access.
            _activeSheet = Worksheets[worksheetName];
            _workbook.Worksheets.ActiveSheetIndex = _activeSheet.Index;
        }

        /// <summary>
        /// The index version uses the same number both for the lookup and for ActiveSheetIndex.
        /// </summary>
        public void SetActiveSheet(int worksheetIndex)
        {
            _activeSheet = Worksheets[worksheetIndex];
            _workbook.Worksheets.ActiveSheetIndex = worksheetIndex;
        }

        /// <summary>
        /// Index-based lookup used by most of the sheetIndex overloads. Indices are the sheet's
        /// position in the collection, so they change when sheets are added before it, moved or
        /// deleted.
        /// </summary>
        public Aspose.Cells.Worksheet GetWorkSheetByIndex(int index)
        {
            return Worksheets[index];
        }

        /// <summary>
        /// Name-based lookup used by most of the sheetName overloads.
        /// </summary>
        public Aspose.Cells.Worksheet GetWorkSheetByName(string sheetName)
        {
            return Worksheets[sheetName];
        }

        /// <summary>
        /// Turns a sheet name into its current position. The result is valid only until sheets are
        /// moved, inserted or deleted.
        /// </summary>
        public int GetWorkSheetIndexBySheetName(string sheetName)
        {
            return Worksheets[sheetName].Index;
        }

        /// <summary>
        /// Turns a current position into a sheet name. Example: after Create, index 0 gives the
        /// name of the new workbook's first sheet.
        /// </summary>
        public string GetWorkSheetNameBySheetIndex(int sheetIndex)
        {
            return Worksheets[sheetIndex].Name;
        }

        /// <summary>
        /// Returns the same reference as GetWorkSheet(). It is null before Open or Create.
        /// </summary>
        public Aspose.Cells.Worksheet ActiveSheet
        {
            get
            {
                return _activeSheet;
            }
        }

        #endregion

        #region save let

        /// <summary>
        /// Writes _workbook to fullName. The library makes its default choice of format for that
        /// name.
        /// </summary>
        public void Save(string fullName)
        {
            _workbook.Save(fullName);
        }

        /// <summary>
        /// Excel is passed on to the plain Save. Otherwise Html maps to SaveFormat.Html and every
        /// other value maps to SaveFormat.Pdf. Example: (FileType)5 produces a PDF.
        /// </summary>
        public void Save(string fullName, FileType fileType)
        {
            if (FileType.Excel == fileType)
            {
                Save(fullName);
            }
            else
            {
                _workbook.Save(fullName, FileType.Html == fileType ? Aspose.Cells.SaveFormat.Html : Aspose.Cells.SaveFormat.Pdf);
            }
        }

        #endregion

        #region sheet operation

        /// <summary>
        /// Appends a sheet and returns its index. _activeSheet is unchanged, so unqualified calls
        /// still go to the previous sheet.
        /// </summary>
        public int AddSheet()
        {
            int index = _workbook.Worksheets.Add();
            return index;
        }

        /// <summary>
        /// Adds a sheet and makes it active, so later unqualified calls write into the new sheet.
        /// </summary>
        public int AddActiveSheet()
        {
            int index = AddSheet();
            SetActiveSheet(index);
            return index;
        }

        /// <summary>
        /// Copies the sheet at sheetIndex into a new sheet and returns the new sheet's index. The
        /// source sheet stays where it is.
        /// </summary>
        public int AddCopySheet(int sheetIndex)
        {
            int index = _workbook.Worksheets.AddCopy(sheetIndex);
            return index;
        }

        /// <summary>
        /// Copies a sheet and switches the active sheet to the copy. Useful for filling several
        /// pages from one template sheet.
        /// </summary>
        public int AddCopyAndActiveSheet(int sheetIndex)
        {
            int index = AddCopySheet(sheetIndex);
            SetActiveSheet(index);
            return index;
        }

        /// <summary>
        /// Removes a sheet by position. _activeSheet is not updated, and the indices of the sheets
        /// after it shift down by one.
        /// </summary>
        public void DeleteSheet(int sheetIndex)
        {
            _workbook.Worksheets.RemoveAt(sheetIndex);
        }

        /// <summary>
        /// Removes a sheet by name. _activeSheet is not updated.
        /// </summary>
        public void DeleteSheet(string sheetName)
        {
            _workbook.Worksheets.RemoveAt(sheetName);
        }

        /// <summary>
        /// Copies the contents of the source sheet into the destination sheet. The parameter order
        /// is source then destination, but the call is made on the destination.
        /// </summary>
        public void CopySheet(Aspose.Cells.Worksheet souceWorksheet, Aspose.Cells.Worksheet destinationWorksheet)
        {
            destinationWorksheet.Copy(souceWorksheet);
        }

        /// <summary>
        /// Moves the active sheet to a new position. The sheets between the old and new positions
        /// change index, so index-based overloads may then hit different sheets.
        /// </summary>
        public void MoveSheet(int destinationPositionIndex)
        {
            _activeSheet.Move(destinationPositionIndex);
        }

        /// <summary>
        /// Moves the sheet at one position to another. The index is resolved before the move, so it
        /// refers to the order before the move.
        /// </summary>
        public void MoveSheet(int toMovedSheetIndex, int destinationPositionIndex)
        {
            GetWorkSheetByIndex(toMovedSheetIndex).Move(destinationPositionIndex);
        }

        /// <summary>
        /// Moves a sheet by name. The name is not affected by the reordering, unlike indices.
        /// </summary>
        public void MoveSheet(string toMovedSheetName, int destinationPositionIndex)
        {
            GetWorkSheetByName(toMovedSheetName).Move(destinationPositionIndex);
        }

        #endregion

        #region get sheet and cells

        /// <summary>
        /// Returns the active sheet, the same reference as the ActiveSheet property.
        /// </summary>
        public Aspose.Cells.Worksheet GetWorkSheet()
        {
            return _activeSheet;
        }

        /// <summary>
        /// The Cells of the active sheet. The unqualified SetRowHeight, HideColumn and GetCell
        /// calls go through here.
        /// </summary>
        public Aspose.Cells.Cells GetCells()
        {
            return _activeSheet.Cells;
        }

        /// <summary>
        /// Cells of the named sheet. Used by the sheetName overloads of the row, column and cell
        /// helpers.
        /// </summary>
        public Aspose.Cells.Cells GetCells(string sheetName)
        {
            return GetWorkSheetByName(sheetName).Cells;
        }

        /// <summary>
        /// Cells of the sheet at the given position. Used by the sheetIndex overloads.
        /// </summary>
        public Aspose.Cells.Cells GetCells(int sheetIndex)
        {
            return GetWorkSheetByIndex(sheetIndex).Cells;
        }

        #endregion

        #region get cell

        /// <summary>
        /// Row and column are zero-based indices into the active sheet. Example: (0, 0) is cell A1.
        /// </summary>
        public Aspose.Cells.Cell GetCell(int row, int column)
        {

            return GetCells()[row, column];
        }

        /// <summary>
        /// Same as the active-sheet version, but on the named sheet.
        /// </summary>
        public Aspose.Cells.Cell GetCell(string sheetName, int row, int column)
        {
            return GetCells(sheetName)[row, column];

        }

        /// <summary>
        /// Same as the active-sheet version, but on the sheet at sheetIndex. The background and
        /// font color helpers resolve their cell through this overload.
        /// </summary>
        public Aspose.Cells.Cell GetCell(int sheetIndex, int row, int column)
        {
            return GetCells(sheetIndex)[row, column];

        }

        /// <summary>
        /// Takes an A1-style name such as "B3" instead of indices.
        /// </summary>
        public Aspose.Cells.Cell GetCell(string cellName)
        {
            return GetCells()[cellName];

        }

        /// <summary>
        /// A1-style lookup on the named sheet.
        /// </summary>
        public Aspose.Cells.Cell GetCell(string sheetName, string cellName)
        {
            return GetCells(sheetName)[cellName];

        }

        /// <summary>
        /// A1-style lookup on the sheet at sheetIndex.
        /// </summary>
        public Aspose.Cells.Cell GetCell(int sheetIndex, string cellName)
        {
            return GetCells(sheetIndex)[cellName];

        }

        #endregion

        #region GetRowAndColumn

        /// <summary>
        /// Converts an A1-style name to zero-based indices, with the row at [0] and the column at
        /// [1]. Example: "B3" gives [2, 1] and "C10" gives [9, 2]. The CopyRange and CopyStyle name
        /// overloads rely on this to compute sizes.
        /// </summary>
        public int[] GetRowAndColumnByCellName(string cellName)
        {
            int row ;
            int column ;
            int[] rowAndColumn = new int[2];
            // The conversion is done by CellsHelper, so this method only repacks the two out
            // values into an array.
            Aspose.Cells.CellsHelper.CellNameToIndex(cellName, out row, out column);
            rowAndColumn[0] = row;
            rowAndColumn[1] = column;
            return rowAndColumn;
        }

        /// <summary>
        /// The reverse of GetRowAndColumnByCellName. Example: (9, 2) gives "C10".
        /// </summary>
        public string GetCellNameByRowAndColumn(int row, int column)
        {
            return Aspose.Cells.CellsHelper.CellIndexToName(row, column);
        }


        #endregion

        #region GetRowAndColumnNameOrIndex

        /// <summary>
        /// Turns a zero-based row index into the row label shown in A1 names. Example: 0 gives "1".
        /// </summary>
        public string GetRowNameByRowIndex(int row)
        {
            return Aspose.Cells.CellsHelper.RowIndexToName(row);
        }

        /// <summary>
        /// The reverse of GetRowNameByRowIndex. Example: "1" gives 0.
        /// </summary>
        public int GetRowIndexByRowName(string rowName)
        {
            return Aspose.Cells.CellsHelper.RowNameToIndex(rowName);
        }

        /// <summary>
        /// The index is cast to byte before conversion. With the default unchecked context, values
        /// above 255 wrap; for example 256 becomes 0, giving "A". Index 27 gives "AB".
        /// </summary>
        public string GetColumnNameByColumnIndex(int column)
        {
            return Aspose.Cells.CellsHelper.ColumnIndexToName((byte)column);
        }

        /// <summary>
        /// Turns a column label into a zero-based index. Example: "C" gives 2 and "AB" gives 27.
        /// </summary>
        public int GetColumnIndexByColumnName(string columnName)
        {
            return Aspose.Cells.CellsHelper.ColumnNameToIndex(columnName);
        }

        #endregion

        #region set and get rows and columns

        /// <summary>
        /// Sets the height of one row on the active sheet. The units are those of
        /// Cells.SetRowHeight.
        /// </summary>
        public void SetRowHeight(int row, double height)
        {
            GetCells().SetRowHeight(row, height);
        }

        /// <summary>
        /// Sets a row height on the named sheet.
        /// </summary>
        public void SetRowHeight(string sheetName, int row, double height)
        {
            GetCells(sheetName).SetRowHeight(row, height);
        }

        /// <summary>
        /// Sets a row height on the sheet at sheetIndex.
        /// </summary>
        public void SetRowHeight(int sheetIndex, int row, double height)
        {
            GetCells(sheetIndex).SetRowHeight(row, height);
        }

        /// <summary>
        /// Sets the width of one column on the active sheet. ExcelWidthToPixel and
        /// PixelToExcelWidth convert between this kind of width and pixels.
        /// </summary>
        public void SetColumnWidth(int column, double width)
        {
            GetCells().SetColumnWidth(column, width);
        }

        /// <summary>
        /// Sets a column width on the named sheet.
        /// </summary>
        public void SetColumnWidth(string sheetName, int column, double width)
        {
            GetCells(sheetName).SetColumnWidth(column, width);
        }

        /// <summary>
        /// Sets a column width on the sheet at sheetIndex.
        /// </summary>
        public void SetColumnWidth(int sheetIndex, int column, double width)
        {
            GetCells(sheetIndex).SetColumnWidth(column, width);
        }

        /// <summary>
        /// Auto-fits one row of the active sheet. It behaves the same as SetRowAutoFit(int) further
        /// down.
        /// </summary>
        public void AutoFitRow(int row)
        {
            _activeSheet.AutoFitRow(row);
        }

        /// <summary>
        /// Auto-fits one row on the sheet at sheetIndex. The suffix in the name keeps this overload
        /// apart from AutoFitRow(row, firstColumn, lastColumn) and others with the same parameter
        /// types.
        /// </summary>
        public void AutoFitRowWithSheetIndex(int sheetIndex, int row)
        {
            GetWorkSheetByIndex(sheetIndex).AutoFitRow(row);

        }
        /// <summary>
        /// Auto-fits one row on the named sheet.
        /// </summary>
        public void AutoFitRowWithSheetName(string sheetName, int row)
        {
            GetWorkSheetByName(sheetName).AutoFitRow(row);

        }

        /// <summary>
        /// Auto-fits a row using only the columns from firstColumn to lastColumn. Both bounds are
        /// cast to byte, so indices above 255 wrap (256 becomes 0).
        /// </summary>
        public void AutoFitRow(int row, int firstColumn, int lastColumn)
        {
            _activeSheet.AutoFitRow(row, (byte)firstColumn, (byte)lastColumn);
        }

        /// <summary>
        /// Same as the column-limited row fit, on the sheet at sheetIndex, with the same byte
        /// casts.
        /// </summary>
        public void AutoFitRowWithSheetIndex(int sheetIndex, int row, int firstColumn, int lastColumn)
        {
            GetWorkSheetByIndex(sheetIndex).AutoFitRow(row, (byte)firstColumn, (byte)lastColumn);
        }
        /// <summary>
        /// Same as the column-limited row fit, on the named sheet, with the same byte casts.
        /// </summary>
        public void AutoFitRowWithSheetName(string sheetName, int row, int firstColumn, int lastColumn)
        {
            GetWorkSheetByName(sheetName).AutoFitRow(row, (byte)firstColumn, (byte)lastColumn);

        }

        /// <summary>
        /// Auto-fits the rows from startRow to endRow, limited to the given columns. The column
        /// bounds are cast to byte as above.
        /// </summary>
        public void AutoFitRow(int startRow, int endRow, int firstColumn, int lastColumn)
        {
            _activeSheet.AutoFitRow(startRow, endRow, (byte)firstColumn, (byte)lastColumn);
        }

        /// <summary>
        /// Auto-fits a range of rows on the sheet at sheetIndex.
        /// </summary>
        public void AutoFitRowWithSheetIndex(int sheetIndex, int startRow, int endRow, int firstColumn, int lastColumn)
        {
            GetWorkSheetByIndex(sheetIndex).AutoFitRow(startRow, endRow, (byte)firstColumn, (byte)lastColumn);
        }

        /// <summary>
        /// Auto-fits a range of rows on the named sheet.
        /// </summary>
        public void AutoFitRowWithSheetName(string sheetName, int startRow, int endRow, int firstColumn, int lastColumn)
        {
            GetWorkSheetByName(sheetName).AutoFitRow(startRow, endRow, (byte)firstColumn, (byte)lastColumn);
        }

        /// <summary>
        /// Auto-fits one column of the active sheet. It behaves the same as SetColumnAutoFit(int).
        /// </summary>
        public void AutoFitColumn(int column)
        {
            _activeSheet.AutoFitColumn(column);
        }

        /// <summary>
        /// Auto-fits one column on the sheet at sheetIndex.
        /// </summary>
        public void AutoFitColumnWithSheetIndex(int sheetIndex, int column)
        {
            GetWorkSheetByIndex(sheetIndex).AutoFitColumn(column);
        }

        /// <summary>
        /// Auto-fits one column on the named sheet.
        /// </summary>
        public void AutoFitColumnWithSheetName(string sheetName, int column)
        {
            GetWorkSheetByName(sheetName).AutoFitColumn(column);
        }

        /// <summary>
        /// Auto-fits a column using only the rows from firstRow to lastRow. There is no byte cast
        /// here, unlike the row versions.
        /// </summary>
        public void AutoFitColumn(int column, int firstRow, int lastRow)
        {
            _activeSheet.AutoFitColumn(column, firstRow, lastRow);
        }

        /// <summary>
        /// Auto-fits a column over a row range on the sheet at sheetIndex.
        /// </summary>
        public void AutoFitColumnWithSheetIndex(int sheetIndex, int column, int firstRow, int lastRow)
        {
            GetWorkSheetByIndex(sheetIndex).AutoFitColumn(column, firstRow, lastRow);
        }

        /// <summary>
        /// Auto-fits a column over a row range on the named sheet.
        /// </summary>
        public void AutoFitColumnWithSheetName(string sheetName, int column, int firstRow, int lastRow)
        {
            GetWorkSheetByName(sheetName).AutoFitColumn(column, firstRow, lastRow);
        }

        /// <summary>
        /// Reads the height of one row on the active sheet.
        /// </summary>
        public double GetRowHeight(int row)
        {
            return GetCells().GetRowHeight(row);
        }

        /// <summary>
        /// Reads a row height on the named sheet.
        /// </summary>
        public double GetRowHeight(string sheetName, int row)
        {
            return GetCells(sheetName).GetRowHeight(row);
        }

        /// <summary>
        /// Reads a row height on the sheet at sheetIndex.
        /// </summary>
        public double GetRowHeight(int sheetIndex, int row)
        {
            return GetCells(sheetIndex).GetRowHeight(row);
        }

        /// <summary>
        /// Reads a column width on the active sheet, in the same units SetColumnWidth takes.
        /// </summary>
        public double GetColumnWidth(int column)
        {
            return GetCells().GetColumnWidth(column);
        }

        /// <summary>
        /// Reads a column width on the named sheet.
        /// </summary>
        public double GetColumnWidth(string sheetName, int column)
        {
            return GetCells(sheetName).GetColumnWidth(column);
        }

        /// <summary>
        /// Reads a column width on the sheet at sheetIndex.
        /// </summary>
        public double GetColumnWidth(int sheetIndex, int column)
        {
            return GetCells(sheetIndex).GetColumnWidth(column);
        }


        #endregion

        #region set worksheet name

        /// <summary>
        /// Renames the sheet currently called oldSheetName. After this, name-based calls have to
        /// use newSheetName.
        /// </summary>
        public void SetSheetName(string oldSheetName, string newSheetName)
        {
            GetWorkSheetByName(oldSheetName).Name = newSheetName;
        }

        /// <summary>
        /// Renames the sheet at a position. Index-based calls are not affected.
        /// </summary>
        public void SetSheetName(int oldSheetIndex, string newSheetName)
        {
            GetWorkSheetByIndex(oldSheetIndex).Name = newSheetName;
        }

        /// <summary>
        /// Renames the active sheet.
        /// </summary>
        public void SetSheetName(string newSheetName)
        {
            _activeSheet.Name = newSheetName;
        }


        #endregion

        #region hide rows and columns

        /// <summary>
        /// Hides one column of the active sheet.
        /// </summary>
        public void HideColumn(int col)
        {
            GetCells().HideColumn(col);
        }

        /// <summary>
        /// Hides totalCols columns starting at startCol. Example: (2, 3) hides columns 2, 3 and 4
        /// (C to E).
        /// </summary>
        public void HideColumns(int startCol, int totalCols)
        {
            GetCells().HideColumns(startCol, totalCols);
        }

        /// <summary>
        /// Hides one column on the sheet at sheetIndex.
        /// </summary>
        public void HideColumn(int sheetIndex, int col)
        {
            GetCells(sheetIndex).HideColumn(col);
        }

        /// <summary>
        /// Hides a run of columns on the sheet at sheetIndex.
        /// </summary>
        public void HideColumns(int sheetIndex, int startCol, int totalCols)
        {
            GetCells(sheetIndex).HideColumns(startCol, totalCols);
        }

        /// <summary>
        /// Hides one column on the named sheet.
        /// </summary>
        public void HideColumn(string sheetName, int col)
        {
            GetCells(sheetName).HideColumn(col);
        }

        /// <summary>
        /// Hides a run of columns on the named sheet.
        /// </summary>
        public void HideColumns(string sheetName, int startCol, int totalCols)
        {
            GetCells(sheetName).HideColumns(startCol, totalCols);
        }

        #endregion

        #region deal row and column

        /// <summary>
        /// Takes row as a 1-based number, because it reads index row - 1. It looks at columns 0–49
        /// only. Example: RowHasValue(1) checks A1 to AX1, and data in column 50 or later is not
        /// seen.
        /// </summary>
        public bool RowHasValue(int row)
        {
            bool hasValue = false;
            for (int i = 0; i < 50; i++)
            {
                // A cell counts only when its value is non-null and its ToString() is non-empty,
                // so a cell holding an empty string counts as empty.
                if (_activeSheet.Cells[row - 1, i].Value != null
                    && _activeSheet.Cells[row - 1, i].Value.ToString() != "")
                {
                    hasValue = true;
                    break;
                }
            }
            return hasValue;
        }

        /// <summary>
        /// Only the row part of position is used, as a zero-based index, and columns 0–49 are
        /// scanned whatever column the name holds. Example: "A5" and "Z5" both check row index 4.
        /// </summary>
        public bool RowHasValue(string position)
        {
            bool hasValue = false;
            for (int i = 0; i < 50; i++)
            {
                // GetCellValue already turns null into an empty string, so one comparison with ""
                // covers both null and empty values.
                if (GetCellValue(GetRowAndColumnByCellName(position)[0], i) !="")
                {
                    hasValue = true;
                    break;
                }
            }
            return hasValue;
        }

        /// <summary>
        /// Row index of the end cell of the active sheet's Cells.
        /// </summary>
        public int GetLastRowIndex()
        {
            return _activeSheet.Cells.End.Row;
        }

        /// <summary>
        /// Last row index on the named sheet.
        /// </summary>
        public int GetLastRowIndex(string worksheetName)
        {
            return GetWorkSheetByName(worksheetName).Cells.End.Row;
        }

        /// <summary>
        /// Last row index on the sheet at sheetIndex.
        /// </summary>
        public int GetLastRowIndex(int worksheetIndex)
        {
            return GetWorkSheetByIndex(worksheetIndex).Cells.End.Row;
        }

        /// <summary>
        /// Uses Cells.MaxColumn rather than End, so the row and column helpers do not share one
        /// source.
        /// </summary>
        public int GetLastColumnIndex()
        {
            return _activeSheet.Cells.MaxColumn;
        }

        /// <summary>
        /// Last column index on the named sheet.
        /// </summary>
        public int GetLastColumnIndex(string worksheetName)
        {
            return GetWorkSheetByName(worksheetName).Cells.MaxColumn;
        }

        /// <summary>
        /// Last column index on the sheet at sheetIndex.
        /// </summary>
        public int GetLastColumnIndex(int worksheetIndex)
        {
            return GetWorkSheetByIndex(worksheetIndex).Cells.MaxColumn;
        }

        /// <summary>
        /// Row of the last cell in one column. The index is cast to short, so values above 32767
        /// wrap to negative numbers.
        /// </summary>
        public int GetLastRowIndexByColumn(int columnIndex)
        {
            return _activeSheet.Cells.EndCellInColumn((short)columnIndex).Row;
        }

        /// <summary>
        /// Last row of a column on the named sheet, with the same short cast.
        /// </summary>
        public int GetLastRowIndexByColumn(string worksheetName, int columnIndex)
        {
            return GetWorkSheetByName(worksheetName).Cells.EndCellInColumn((short)columnIndex).Row;
        }

        /// <summary>
        /// Last row of a column on the sheet at sheetIndex, with the same short cast.
        /// </summary>
        public int GetLastRowIndexByColumn(int worksheetIndex, int columnIndex)
        {
            return GetWorkSheetByIndex(worksheetIndex).Cells.EndCellInColumn((short)columnIndex).Row;
        }

        /// <summary>
        /// Converts a letter label to its index first. Example: "C" becomes 2, then control passes
        /// to the index overload.
        /// </summary>
        public int GetLastRowIndexByColumn(string columnName)
        {
            return GetLastRowIndexByColumn(GetColumnIndexByColumnName(columnName));
        }

        /// <summary>
        /// Name-based column lookup on the named sheet.
        /// </summary>
        public int GetLastRowIndexByColumn(string worksheetName, string columnName)
        {
            return GetLastRowIndexByColumn (worksheetName, GetColumnIndexByColumnName( columnName));          
        }

        /// <summary>
        /// Name-based column lookup on the sheet at sheetIndex.
        /// </summary>
        public int GetLastRowIndexByColumn(int worksheetIndex, string columnName)
        {
            return GetLastRowIndexByColumn(worksheetIndex, GetColumnIndexByColumnName(columnName)); 
        }



        #endregion

        #region get cell value

        /// <summary>
        /// Returns the cell's value as text, or "" when the value is null. The cell is looked up
        /// twice, once for the null test and once for ToString.
        /// </summary>
        public string GetCellValue(string worksheetName, string cellName)
        {
            return Worksheets[worksheetName].Cells[cellName].Value != null ? Worksheets[worksheetName].Cells[cellName].Value.ToString() : "";
        }

        /// <summary>
        /// Text value of a named cell on the sheet at sheetIndex. A null value gives "".
        /// </summary>
        public string GetCellValue(int worksheetIndex, string cellName)
        {
            return GetWorkSheetByIndex(worksheetIndex).Cells[cellName].Value != null ? GetWorkSheetByIndex(worksheetIndex).Cells[cellName].Value.ToString() : "";
        }

        /// <summary>
        /// Text value of a named cell on the active sheet. A null value gives "".
        /// </summary>
        public string GetCellValue(string cellName)
        {
            return _activeSheet.Cells[cellName].Value != null ? _activeSheet.Cells[cellName].Value.ToString() : "";
        }

        /// <summary>
        /// Text value by zero-based indices on the named sheet. GetSameDataCountInSameColumn and
        /// GetSameDataCountInSameRow rely on this overload.
        /// </summary>
        public string GetCellValue(string worksheetName, int rowIndex, int columnIndex)
        {
            return Worksheets[worksheetName].Cells[rowIndex, columnIndex].Value != null ? Worksheets[worksheetName].Cells[rowIndex, columnIndex].Value.ToString() : "";
        }

        /// <summary>
        /// Text value by indices on the sheet at sheetIndex.
        /// </summary>
        public string GetCellValue(int worksheetIndex, int rowIndex, int columnIndex)
        {
            return GetWorkSheetByIndex(worksheetIndex).Cells[rowIndex, columnIndex].Value != null ? GetWorkSheetByIndex(worksheetIndex).Cells[rowIndex, columnIndex].Value.ToString() : "";
        }

        /// <summary>
        /// Text value by indices on the active sheet. The merge-run helpers and GetMergedCellValue
        /// compare cells through this method, so different types with the same text, such as the
        /// number 1 and the string "1", compare as equal.
        /// </summary>
        public string GetCellValue(int row, int column)
        {
            return _activeSheet.Cells[row, column].Value != null ? _activeSheet.Cells[row, column].Value.ToString() : "";
        }

        #endregion

        #region get value with a range

        /// <summary>
        /// Exports a block of totalRows by totalColumns cells, starting at (firstRow, firstColumn)
        /// on the active sheet, into a new DataTable.
        /// </summary>
        public DataTable GetDataTableValues(int firstRow, int firstColumn, int totalRows, int totalColumns)
        {
            return _activeSheet.Cells.ExportDataTable(firstRow, firstColumn, totalRows, totalColumns);
        }

        /// <summary>
        /// Fills the caller's table instead of creating one, and returns the same instance so the
        /// call can be chained.
        /// </summary>
        public DataTable GetDataTableValues(DataTable dataTable, int firstRow, int firstColumn, int totalRows, bool exportColumnName)
        {
            _activeSheet.Cells.ExportDataTable(dataTable, firstRow, firstColumn, totalRows, exportColumnName);
            return dataTable;
        }

        /// <summary>
        /// Exports a block into a new DataTable from the sheet at sheetIndex.
        /// </summary>
        public DataTable GetDataTableValues(int sheetIndex, int firstRow, int firstColumn, int totalRows, int totalColumns)
        {
            return GetWorkSheetByIndex(sheetIndex).Cells.ExportDataTable(firstRow, firstColumn, totalRows, totalColumns);
        }

        /// <summary>
        /// Fills the caller's table from the named sheet and returns that same table.
        /// </summary>
        public DataTable GetDataTableValues(string sheetName, DataTable dataTable, int firstRow, int firstColumn, int totalRows, bool exportColumnName)
        {
            GetWorkSheetByName(sheetName).Cells.ExportDataTable(dataTable, firstRow, firstColumn, totalRows, exportColumnName);
            return dataTable;
        }

        /// <summary>
        /// Exports the raw values of a block on the active sheet as a two-dimensional object array.
        /// </summary>
        public Object[,] GetArrayValues(int firstRow, int firstColumn, int totalRows, int totalColumns)
        {
            return _activeSheet.Cells.ExportArray(firstRow, firstColumn, totalRows, totalColumns);
        }

        /// <summary>
        /// Exports a block as an array from the sheet at sheetIndex.
        /// </summary>
        public Object[,] GetArrayValues(int sheetIndex, int firstRow, int firstColumn, int totalRows, int totalColumns)
        {
            return GetWorkSheetByIndex(sheetIndex).Cells.ExportArray(firstRow, firstColumn, totalRows, totalColumns);
        }

        /// <summary>
        /// Exports a block as an array from the named sheet.
        /// </summary>
        public Object[,] GetArrayValues(string sheetName, int firstRow, int firstColumn, int totalRows, int totalColumns)
        {
            return GetWorkSheetByName(sheetName).Cells.ExportArray(firstRow, firstColumn, totalRows, totalColumns);
        }


        #endregion

        #region is merged

        /// <summary>
        /// Reports whether the active-sheet cell at zero-based (row, column) is part of a merged
        /// area.
        /// </summary>
        public bool IsMerged(int row, int column)
        {

            return _activeSheet.Cells[row, column].IsMerged;
        }

        /// <summary>
        /// Returns the text of a merged cell. If the cell is not merged, it returns "". If the
        /// cell's own text is non-empty, that text is returned. Otherwise it searches upward in the
        /// same column for the first non-empty cell, which is where a vertically merged block keeps
        /// its value.
        /// </summary>
        public string GetMergedCellValue(int row, int column)
        {
            string mergedCellValue = "";
            // The upward search starts one row above the requested cell.
            int startRow = row - 1;
            if (IsMerged(row, column))
            {
                if (GetCellValue(row, column) != "")
                {
                    mergedCellValue = GetCellValue(row, column);
                }
                else
                {
                    // The search stops at row 0 or after 49 rows above. Example: for row 10 it
                    // checks rows 9 down to 0; for row 100 it checks rows 99 down to 51 and
                    // returns "" if all are empty.
                    while (startRow >= 0 && row - startRow < 50)
                    {

                        if (GetCellValue(startRow, column) != "")
                        {
                            mergedCellValue = GetCellValue(startRow, column);
                            break;
                        }
                        startRow--;
                    }
                }

            }
            return mergedCellValue;
        }

        #endregion

        #region get range

        /// <summary>
        /// Linear search of the workbook's named ranges for an exact, case-sensitive name match.
        /// Returns the first match, or null when none matches.
        /// </summary>
        public Aspose.Cells.Range GetRange(string rangeName)
        {
            Aspose.Cells.Range range = null;
            Aspose.Cells.Range[] ranges = _workbook.Worksheets.GetNamedRanges();
            for (int i = 0; i < ranges.Length; i++)
            {
                Aspose.Cells.Range perRange = ranges[i];
                if (perRange.Name == rangeName)
                {
                    range = perRange;
                    break;
                }
            }
            return range;

        }
        /// <summary>
        /// Builds a range on the active sheet from a start cell and counts. Example: (2, 1, 3, 2)
        /// covers rows 2–4 and columns 1–2.
        /// </summary>
        public Aspose.Cells.Range GetRange(int sourceRowIndex, int sourceColumnIndex, int rowNumber, int columnNumber)
        {
            Aspose.Cells.Range range = _activeSheet.Cells.CreateRange(sourceRowIndex, sourceColumnIndex, rowNumber, columnNumber);
            return range;
        }
        /// <summary>
        /// Builds a range from a start cell and counts on the sheet at sheetIndex.
        /// </summary>
        public Aspose.Cells.Range GetRange(int sheetIndex, int sourceRowIndex, int sourceColumnIndex, int rowNumber, int columnNumber)
        {
            Aspose.Cells.Range range = GetWorkSheetByIndex(sheetIndex).Cells.CreateRange(sourceRowIndex, sourceColumnIndex, rowNumber, columnNumber);
            return range;
        }
        /// <summary>
        /// Builds a range from a start cell and counts on the named sheet.
        /// </summary>
        public Aspose.Cells.Range GetRange(string sheetName, int sourceRowIndex, int sourceColumnIndex, int rowNumber, int columnNumber)
        {
            Aspose.Cells.Range range = GetWorkSheetByName(sheetName).Cells.CreateRange(sourceRowIndex, sourceColumnIndex, rowNumber, columnNumber);
            return range;
        }

        #endregion

        #region get rangeNames

        /// <summary>
        /// Lists every named range in the workbook, whatever sheet it is on. Returns null only when
        /// GetNamedRanges returns null; otherwise a possibly empty list.
        /// </summary>
        public List<string> GetRangeNames()
        {
            Aspose.Cells.Range[] ranges = _workbook.Worksheets.GetNamedRanges();
            if (ranges == null)
            {
                return null;
            }
            else
            {
                List<string> rangeNames = new List<string>();
                foreach (Aspose.Cells.Range range in ranges)
                {
                    rangeNames.Add(range.Name);
                }
                return rangeNames;
            }
        }

        /// <summary>
        /// Returns the names of ranges whose first row equals rowIndex and whose sheet is the
        /// active sheet. Unlike the overload above, this one returns an empty list rather than null
        /// when nothing matches.
        /// </summary>
        public List<string> GetRangeNames(int rowIndex)
        {
            List<string> rangeNames = new List<string>();
            if (_workbook.Worksheets.GetNamedRanges() != null)
            {

                foreach (Aspose.Cells.Range range in _workbook.Worksheets.GetNamedRanges())
                {
                    // The sheet is compared with _activeSheet using ==, and FirstRow must equal
                    // rowIndex exactly. A range that spans rowIndex but starts above it is left
                    // out.
                    if (range.FirstRow == rowIndex && range.Worksheet == _activeSheet)
                    {
                        rangeNames.Add(range.Name);
                    }
                }
             }
            return rangeNames;

        }

        #endregion

        #region get RowAndColumnByRangeName

        /// <summary>
        /// Returns the first row of a named range. A name with no range throws a plain Exception
        /// instead of returning a marker value.
        /// </summary>
        public int GetRowIndexByRangeName(string rangeName)
        {
            if (_workbook.Worksheets.GetRangeByName(rangeName) != null)
            {
                return _workbook.Worksheets.GetRangeByName(rangeName).FirstRow;
            }
            else
            {
                throw new Exception("未有找到指定名称的单元格！");
            }

        }

        /// <summary>
        /// Returns the first column of a named range. A name with no range throws a plain
        /// Exception.
        /// </summary>
        public int GetColumnIndexByRangeName(string rangeName)
        {
            if (_workbook.Worksheets.GetRangeByName(rangeName) != null)
            {
                return _workbook.Worksheets.GetRangeByName(rangeName).FirstColumn;
            }
            else
            {
                throw new Exception("未有找到指定名称的单元格！");
            }

        }

        /// <summary>
        /// Returns [firstRow, firstColumn] of a named range in the same layout as
        /// GetRowAndColumnByCellName. The range is looked up again for each use.
        /// </summary>
        public int[] GetRowAndColumnIndexByRangeName(string rangeName)
        {
            int[] rowAndColumnIndex = new int[2];
            if (_workbook.Worksheets.GetRangeByName(rangeName) != null)
            {
                rowAndColumnIndex[0] = _workbook.Worksheets.GetRangeByName(rangeName).FirstRow;
                rowAndColumnIndex[1] = _workbook.Worksheets.GetRangeByName(rangeName).FirstColumn;
                return rowAndColumnIndex;
            }
            else
            {
                throw new Exception("未有找到指定名称的单元格！");
            }

        }

        #endregion

        #region merge and copy cells

        /// <summary>
        /// Merges totalRows by totalColumns cells starting at (firstRow, firstColumn) on the active
        /// sheet. Example: (0, 0, 2, 3) merges A1:C2.
        /// </summary>
        public void MergeCells(int firstRow, int firstColumn, int totalRows, int totalColumns)
        {
            _activeSheet.Cells.Merge(firstRow, firstColumn, totalRows, totalColumns);
        }

        /// <summary>
        /// Merges a block on the named sheet.
        /// </summary>
        public void MergeCells(string sheetName, int firstRow, int firstColumn, int totalRows, int totalColumns)
        {
            GetWorkSheetByName(sheetName).Cells.Merge(firstRow, firstColumn, totalRows, totalColumns);
        }

        /// <summary>
        /// Merges a block on the sheet at sheetIndex.
        /// </summary>
        public void MergeCells(int sheetIndex, int firstRow, int firstColumn, int totalRows, int totalColumns)
        {
            GetWorkSheetByIndex(sheetIndex).Cells.Merge(firstRow, firstColumn, totalRows, totalColumns);
        }

        /// <summary>
        /// Merges totalRows cells of one column. A count of 0 or 1 is skipped, so no one-cell merge
        /// is ever requested. This matters because GetSameDataCountInSameColumn returns 1 for a
        /// value that is not repeated.
        /// </summary>
        public void MergeSameColumn(int firstRow, int columnIndex, int totalRows)
        {
            if (totalRows > 1)
            {
                MergeCells(firstRow, columnIndex, totalRows, 1);
            }
        }

        /// <summary>
        /// Column merge on the named sheet, with the same skip for counts of 1 or less.
        /// </summary>
        public void MergeSameColumn(string sheetName, int firstRow, int columnIndex, int totalRows)
        {
            if (totalRows > 1)
            {
                MergeCells(sheetName, firstRow, columnIndex, totalRows, 1);
            }
        }

        /// <summary>
        /// Column merge on the sheet at sheetIndex, with the same skip.
        /// </summary>
        public void MergeSameColumn(int sheetIndex, int firstRow, int columnIndex, int totalRows)
        {
            if (totalRows > 1)
            {
                MergeCells(sheetIndex, firstRow, columnIndex, totalRows, 1);
            }
        }

        /// <summary>
        /// Merges totalColumn cells of one row. Counts of 1 or less are skipped.
        /// </summary>
        public void MergeSameRow(int rowIndex, int firstColumn, int totalColumn)
        {
            if (totalColumn > 1)
            {
                MergeCells(rowIndex, firstColumn, 1, totalColumn);
            }
        }
        /// <summary>
        /// Row merge on the named sheet, with the same skip.
        /// </summary>
        public void MergeSameRow(string sheetName, int rowIndex, int firstColumn, int totalColumn)
        {
            if (totalColumn > 1)
            {
                MergeCells(sheetName, rowIndex, firstColumn, 1, totalColumn);
            }
        }

        /// <summary>
        /// Row merge on the sheet at sheetIndex, with the same skip.
        /// </summary>
        public void MergeSameRow(int sheetIndex, int rowIndex, int firstColumn, int totalColumn)
        {
            if (totalColumn > 1)
            {
                MergeCells(sheetIndex, rowIndex, firstColumn, 1, totalColumn);
            }
        }

        /// <summary>
        /// Counts how many cells, starting at firstRow, hold the same text as firstRow in this
        /// column. Example: rows 3–5 hold "A" and row 6 holds "B", so i stops at 6 and the method
        /// returns 3. An empty first cell returns 1.
        /// </summary>
        public int GetSameDataCountInSameColumn(int firstRow, int columnIndex)
        {
            int i = firstRow + 1;
            // The text of the first cell is read again on every pass. The loop ends at the first
            // row whose text differs, so a column that keeps repeating goes on until a different
            // or empty cell is reached.
            while (GetCellValue(firstRow, columnIndex) != string.Empty && GetCellValue(firstRow, columnIndex) == GetCellValue(i, columnIndex))
            {
                i++;
            }
            // i is the first row that does not match, so i - firstRow is the length of the run and
            // is never below 1.
            return i- firstRow;
        }

        /// <summary>
        /// Run length on the named sheet. Same rules as the active-sheet version.
        /// </summary>
        public int GetSameDataCountInSameColumn(string sheetName, int firstRow, int columnIndex)
        {
            int i = firstRow + 1;
            while (GetCellValue(sheetName, firstRow, columnIndex) != string.Empty && GetCellValue(sheetName, firstRow, columnIndex) == GetCellValue(sheetName, i, columnIndex))
            {
                i++;
            }
            return i- firstRow;
        }

        /// <summary>
        /// Run length on the sheet at sheetIndex. Same rules as the active-sheet version.
        /// </summary>
        public int GetSameDataCountInSameColumn(int sheetIndex, int firstRow, int columnIndex)
        {
            int i = firstRow + 1;
            while (GetCellValue(sheetIndex, firstRow, columnIndex) != string.Empty && GetCellValue(sheetIndex, firstRow, columnIndex) == GetCellValue(sheetIndex, i, columnIndex))
            {
                i++;
            }
            return i- firstRow;
        }

        /// <summary>
        /// Merges the run of equal values that starts at firstRow. A single or empty cell gives a
        /// count of 1, so nothing is merged.
        /// </summary>
        public void MergeSameDataInSameColumn(int firstRow, int columnIndex)
        {
            MergeSameColumn(firstRow, columnIndex, GetSameDataCountInSameColumn(firstRow, columnIndex));
        }
        /// <summary>
        /// Merges the run of equal values on the named sheet.
        /// </summary>
        public void MergeSameDataInSameColumn(string sheetName, int firstRow, int columnIndex)
        {
            MergeSameColumn(sheetName, firstRow, columnIndex, GetSameDataCountInSameColumn(sheetName, firstRow, columnIndex));
        }

        /// <summary>
        /// Merges the run of equal values on the sheet at sheetIndex.
        /// </summary>
        public void MergeSameDataInSameColumn(int sheetIndex, int firstRow, int columnIndex)
        {
            MergeSameColumn(sheetIndex, firstRow, columnIndex, GetSameDataCountInSameColumn(sheetIndex, firstRow, columnIndex));
        }

        /// <summary>
        /// Walks down the column one run at a time and merges each run until firstRow reaches
        /// endRowIndex. Example: rows 0–2 hold "A", rows 3–4 hold "B", row 5 holds "C", and
        /// endRowIndex is 5. It merges 0–2, then 3–4, then stops at 5.
        /// </summary>
        public void MergeSameDataInSameColumnWithEndRow(int firstRow, int columnIndex,int endRowIndex)
        {
            int count = GetSameDataCountInSameColumn(firstRow, columnIndex);
            // Each count is at least 1, so firstRow always moves forward and the loop ends. A run
            // that starts before endRowIndex is merged in full, even if it reaches past
            // endRowIndex.
            while (firstRow < endRowIndex)
            {                
                MergeSameColumn(firstRow, columnIndex, count);
                firstRow += count;
                count = GetSameDataCountInSameColumn(firstRow, columnIndex);
            }
        }

        /// <summary>
        /// Run-by-run column merge on the named sheet, with the same stopping rule.
        /// </summary>
        public void MergeSameDataInSameColumnWithEndRow(string sheetName, int firstRow, int columnIndex, int endRowIndex)
        {
            int count = GetSameDataCountInSameColumn(sheetName, firstRow, columnIndex);
            while (firstRow < endRowIndex)
            {
                MergeSameColumn(sheetName, firstRow, columnIndex, count);
                firstRow += count;
                count = GetSameDataCountInSameColumn(sheetName, firstRow, columnIndex);
            }
        }

        /// <summary>
        /// Run-by-run column merge on the sheet at sheetIndex, with the same stopping rule.
        /// </summary>
        public void MergeSameDataInSameColumnWithEndRow(int sheetIndex, int firstRow, int columnIndex, int endRowIndex)
        {
            int count = GetSameDataCountInSameColumn(sheetIndex, firstRow, columnIndex);
            while (firstRow < endRowIndex)
            {
                MergeSameColumn(sheetIndex, firstRow, columnIndex, count);
                firstRow += count;
                count = GetSameDataCountInSameColumn(sheetIndex, firstRow, columnIndex);
            }
        }

        /// <summary>
        /// Counts equal text to the right of firstColumn in one row, the same way as the column
        /// version. Example: columns 1–4 hold "X" and column 5 is empty, so the result is 4.
        /// </summary>
        public int GetSameDataCountInSameRow(int rowIndex, int firstColumn)
        {
            int i = firstColumn + 1;
            while (GetCellValue(rowIndex, firstColumn) != string.Empty && GetCellValue(rowIndex, firstColumn) == GetCellValue(rowIndex, i))
            {
                i++;
            }
            return i-firstColumn;
        }
        /// <summary>
        /// Horizontal run length on the named sheet.
        /// </summary>
        public int GetSameDataCountInSameRow(string sheetName, int rowIndex, int firstColumn)
        {
            int i = firstColumn + 1;
            while (GetCellValue(sheetName, rowIndex, firstColumn) != string.Empty && GetCellValue(sheetName, rowIndex, firstColumn) == GetCellValue(sheetName, rowIndex, i))
            {
                i++;
            }
            return i- firstColumn;
        }

        /// <summary>
        /// Horizontal run length on the sheet at sheetIndex.
        /// </summary>
        public int GetSameDataCountInSameRow(int sheetIndex, int rowIndex, int firstColumn)
        {
            int i = firstColumn + 1;
            while (GetCellValue(sheetIndex, rowIndex, firstColumn) != string.Empty && GetCellValue(sheetIndex, rowIndex, firstColumn) == GetCellValue(sheetIndex, rowIndex, i))
            {
                i++;
            }
            return i- firstColumn;
        }


        /// <summary>
        /// Merges the horizontal run of equal values that starts at firstColumn. A count of 1
        /// leaves the row unmerged.
        /// </summary>
        public void MergeSameDataInSameRow(int rowIndex, int firstColumn)
        {
            MergeSameRow(rowIndex, firstColumn, GetSameDataCountInSameRow(rowIndex, firstColumn));
        }
        /// <summary>
        /// Merges a horizontal run on the named sheet.
        /// </summary>
        public void MergeSameDataInSameRow(string sheetName, int rowIndex, int firstColumn)
        {
            MergeSameRow(sheetName, rowIndex, firstColumn, GetSameDataCountInSameRow(sheetName, rowIndex, firstColumn));
        }

        /// <summary>
        /// Merges a horizontal run on the sheet at sheetIndex.
        /// </summary>
        public void MergeSameDataInSameRow(int sheetIndex, int rowIndex, int firstColumn)
        {
            MergeSameRow(sheetIndex, rowIndex, firstColumn, GetSameDataCountInSameRow(sheetIndex, rowIndex, firstColumn));
        }

        #endregion

        #region set value in cells

        #region set value with cellName
        /// <summary>
        /// Writes into an A1-named cell of the active sheet. The typed overloads below let C#
        /// choose the matching PutValue overload at compile time, while this one passes the value
        /// on as object.
        /// </summary>
        public void SetCellValue(string cellName, object cellValue)
        {
            _activeSheet.Cells[cellName].PutValue(cellValue);
        }
        public void SetCellValue(string cellName, string cellValue)
        {
            _activeSheet.Cells[cellName].PutValue(cellValue);
        }
        public void SetCellValue(string cellName, DateTime cellValue)
        {
            _activeSheet.Cells[cellName].PutValue(cellValue);
        }
        public void SetCellValue(string cellName, bool cellValue)
        {
            _activeSheet.Cells[cellName].PutValue(cellValue);
        }
        public void SetCellValue(string cellName, double cellValue)
        {
            _activeSheet.Cells[cellName].PutValue(cellValue);
        }
        public void SetCellValue(string cellName, int cellValue)
        {
            _activeSheet.Cells[cellName].PutValue(cellValue);
        }
        #endregion

        #region set value with row and column
        /// <summary>
        /// Writes by zero-based (row, column) on the active sheet. The overload set is the same as
        /// for cell names.
        /// </summary>
        public void SetCellValue(int row, int column, object cellValue)
        {
            _activeSheet.Cells[row, column].PutValue(cellValue);
        }
        public void SetCellValue(int row, int column, string cellValue)
        {
            _activeSheet.Cells[row, column].PutValue(cellValue);
        }
        public void SetCellValue(int row, int column, DateTime cellValue)
        {
            _activeSheet.Cells[row, column].PutValue(cellValue);
        }
        public void SetCellValue(int row, int column, bool cellValue)
        {
            _activeSheet.Cells[row, column].PutValue(cellValue);
        }
        public void SetCellValue(int row, int column, double cellValue)
        {
            _activeSheet.Cells[row, column].PutValue(cellValue);
        }
        public void SetCellValue(int row, int column, int cellValue)
        {
            _activeSheet.Cells[row, column].PutValue(cellValue);
        }
        #endregion

        #region set value with sheetIndex and cellName
        /// <summary>
        /// Writes into an A1-named cell on the sheet at sheetIndex, without changing the active
        /// sheet.
        /// </summary>
        public void SetCellValue(int sheetIndex, string cellName, object cellValue)
        {
            GetWorkSheetByIndex(sheetIndex).Cells[cellName].PutValue(cellValue);
        }
        public void SetCellValue(int sheetIndex, string cellName, string cellValue)
        {
            GetWorkSheetByIndex(sheetIndex).Cells[cellName].PutValue(cellValue);
        }
        public void SetCellValue(int sheetIndex, string cellName, DateTime cellValue)
        {
            GetWorkSheetByIndex(sheetIndex).Cells[cellName].PutValue(cellValue);
        }
        public void SetCellValue(int sheetIndex, string cellName, bool cellValue)
        {
            GetWorkSheetByIndex(sheetIndex).Cells[cellName].PutValue(cellValue);
        }
        public void SetCellValue(int sheetIndex, string cellName, double cellValue)
        {
            GetWorkSheetByIndex(sheetIndex).Cells[cellName].PutValue(cellValue);
        }
        public void SetCellValue(int sheetIndex, string cellName, int cellValue)
        {
            GetWorkSheetByIndex(sheetIndex).Cells[cellName].PutValue(cellValue);
        }
        #endregion

        #region set value with sheetIndex and row and column
        /// <summary>
        /// Writes by (row, column) on the sheet at sheetIndex, without changing the active sheet.
        /// </summary>
        public void SetCellValue(int sheetIndex, int row, int column, object cellValue)
        {
            GetWorkSheetByIndex(sheetIndex).Cells[row, column].PutValue(cellValue);
        }
        public void SetCellValue(int sheetIndex, int row, int column, string cellValue)
        {
            GetWorkSheetByIndex(sheetIndex).Cells[row, column].PutValue(cellValue);
        }
        public void SetCellValue(int sheetIndex, int row, int column, DateTime cellValue)
        {
            GetWorkSheetByIndex(sheetIndex).Cells[row, column].PutValue(cellValue);
        }
        public void SetCellValue(int sheetIndex, int row, int column, bool cellValue)
        {
            GetWorkSheetByIndex(sheetIndex).Cells[row, column].PutValue(cellValue);
        }
        public void SetCellValue(int sheetIndex, int row, int column, double cellValue)
        {
            GetWorkSheetByIndex(sheetIndex).Cells[row, column].PutValue(cellValue);
        }
        public void SetCellValue(int sheetIndex, int row, int column, int cellValue)
        {
            GetWorkSheetByIndex(sheetIndex).Cells[row, column].PutValue(cellValue);
        }
        #endregion

        #region set value with sheetName and cellName
        /// <summary>
        /// Writes into an A1-named cell on the named sheet. Because both the sheet and the cell are
        /// strings, the meaning comes from the parameter order alone.
        /// </summary>
        public void SetCellValue(string sheetName, string cellName, object cellValue)
        {
            GetWorkSheetByName(sheetName).Cells[cellName].PutValue(cellValue);
        }
        public void SetCellValue(string sheetName, string cellName, string cellValue)
        {
            GetWorkSheetByName(sheetName).Cells[cellName].PutValue(cellValue);
        }
        public void SetCellValue(string sheetName, string cellName, DateTime cellValue)
        {
            GetWorkSheetByName(sheetName).Cells[cellName].PutValue(cellValue);
        }
        public void SetCellValue(string sheetName, string cellName, bool cellValue)
        {
            GetWorkSheetByName(sheetName).Cells[cellName].PutValue(cellValue);
        }
        public void SetCellValue(string sheetName, string cellName, double cellValue)
        {
            GetWorkSheetByName(sheetName).Cells[cellName].PutValue(cellValue);
        }
        public void SetCellValue(string sheetName, string cellName, int cellValue)
        {
            GetWorkSheetByName(sheetName).Cells[cellName].PutValue(cellValue);
        }
        #endregion

        #region set value with sheetName and row and column
        /// <summary>
        /// Writes by (row, column) on the named sheet.
        /// </summary>
        public void SetCellValue(string sheetName, int row, int column, object cellValue)
        {
            GetWorkSheetByName(sheetName).Cells[row, column].PutValue(cellValue);
        }
        public void SetCellValue(string sheetName, int row, int column, string cellValue)
        {
            GetWorkSheetByName(sheetName).Cells[row, column].PutValue(cellValue);
        }
        public void SetCellValue(string sheetName, int row, int column, DateTime cellValue)
        {
            GetWorkSheetByName(sheetName).Cells[row, column].PutValue(cellValue);
        }
        public void SetCellValue(string sheetName, int row, int column, bool cellValue)
        {
            GetWorkSheetByName(sheetName).Cells[row, column].PutValue(cellValue);
        }
        public void SetCellValue(string sheetName, int row, int column, double cellValue)
        {
            GetWorkSheetByName(sheetName).Cells[row, column].PutValue(cellValue);
        }
        public void SetCellValue(string sheetName, int row, int column, int cellValue)
        {
            GetWorkSheetByName(sheetName).Cells[row, column].PutValue(cellValue);
        }
        #endregion

        #region set dataRow or dataTbale in CellS

        /// <summary>
        /// Copies the fields of one DataRow across a single row of the active sheet, starting at
        /// firstColumn.
        /// </summary>
        public void  SetCellsValue(int row, int firstColumn, DataRow dr)
        {
            _activeSheet.Cells.ImportDataRow (dr,row ,firstColumn);
        }

        /// <summary>
        /// Writes a whole DataTable to the active sheet by passing on its current Index to the
        /// sheetIndex overload.
        /// </summary>
        public void setCellsValue(int firstRow, int firstColumn, DataTable dataTable, bool isFieldNameShown)
        {
            setCellsValue(_activeSheet.Index, firstRow, firstColumn, dataTable, isFieldNameShown);
        }

        /// <summary>
        /// Writes the DataTable starting at (firstRow, firstColumn). isFieldNameShown is passed as
        /// Aspose's flag for whether column names are written too.
        /// </summary>
        public void setCellsValue(int sheetIndex, int firstRow, int firstColumn, DataTable dataTable, bool isFieldNameShown)
        {
            GetWorkSheetByIndex(sheetIndex).Cells.ImportDataTable(dataTable, isFieldNameShown, firstRow, firstColumn);
        }

        /// <summary>
        /// Writes a DataTable to the named sheet.
        /// </summary>
        public void setCellsValue(string sheetName, int firstRow, int firstColumn, DataTable dataTable, bool isFieldNameShown)
        {
            GetWorkSheetByName(sheetName).Cells.ImportDataTable(dataTable, isFieldNameShown, firstRow, firstColumn);
        }
        #endregion
        #endregion
        /// <summary>
        /// Divides the Excel width by 10 to get inches, then converts to pixels through UnitsUtil.
        /// Example: width 10 is passed on as 1 inch.
        /// </summary>
        public static double ExcelWidthToPixel(double excelWith)
        {
            return UnitsUtil.InchToPixel(excelWith/10);
        }

        /// <summary>
        /// The inverse of ExcelWidthToPixel: pixels become inches through UnitsUtil and are then
        /// multiplied by 10. A width sent through both methods comes back to its starting value
        /// only if UnitsUtil's two conversions are exact inverses.
        /// </summary>
        public static double  PixelToExcelWidth(double pixel)
        {
           double inch=UnitsUtil.PixelToInch(pixel);
           return   inch*10;
        }


        #region insert picture

        /// <summary>
        /// Anchors a picture from a file with its upper-left corner at the given zero-based cell of
        /// the active sheet.
        /// </summary>
        public void InsertPicture(int uperLeftRow, int uperLeftColumn, string fileFullName)
        {
            _activeSheet.Pictures.Add(uperLeftRow, uperLeftColumn, fileFullName);
        }

        /// <summary>
        /// Stretches the picture between an upper-left cell and a lower-right cell on the active
        /// sheet.
        /// </summary>
        public void InsertPicture(int uperLeftRow, int uperLeftColumn, int lowerRightRow, int lowerRightColumn, string fileFullName)
        {
            _activeSheet.Pictures.Add(uperLeftRow, uperLeftColumn, lowerRightRow, lowerRightColumn, fileFullName);

        }

        /// <summary>
        /// Anchors a picture at a cell and then sets its size in centimeters.
        /// </summary>
        public void InsertPicture(int uperLeftRow, int uperLeftColumn, double widthInCentimers, double heightInCentimers, string fileFullName)
        {
            int pictureIndex = _activeSheet.Pictures.Add(uperLeftRow, uperLeftColumn, fileFullName);
            Aspose.Cells.Drawing.Picture currentPicture = _activeSheet.Pictures[pictureIndex];
            // The aspect ratio is locked and the placement is set to Move before the size changes.
            // The width is set before the height, so a maintainer reordering these lines should
            // check the final size.
            currentPicture.IsLockAspectRatio = true;
            currentPicture.Placement = Aspose.Cells.Drawing.PlacementType.Move;
            currentPicture.WidthCM = widthInCentimers;
            currentPicture.HeightCM = heightInCentimers;

        }

        /// <summary>
        /// Anchors a picture at a cell on the named sheet.
        /// </summary>
        public void InsertPicture(string sheetName, int uperLeftRow, int uperLeftColumn, string fileFullName)
        {
            GetWorkSheetByName(sheetName).Pictures.Add(uperLeftRow, uperLeftColumn, fileFullName);
        }

        /// <summary>
        /// Stretches a picture between two cells on the named sheet.
        /// </summary>
        public void InsertPicture(string sheetName, int uperLeftRow, int uperLeftColumn, int lowerRightRow, int lowerRightColumn, string fileFullName)
        {
            GetWorkSheetByName(sheetName).Pictures.Add(uperLeftRow, uperLeftColumn, lowerRightRow, lowerRightColumn, fileFullName);

        }

        /// <summary>
        /// Anchors a picture on the named sheet and sizes it in centimeters with the aspect ratio
        /// locked. The sheet is looked up again to fetch the picture by the returned index.
        /// </summary>
        public void InsertPicture(string sheetName, int uperLeftRow, int uperLeftColumn, double widthInCentimers, double heightInCentimers, string fileFullName)
        {
            int pictureIndex = GetWorkSheetByName(sheetName).Pictures.Add(uperLeftRow, uperLeftColumn, fileFullName);
            Aspose.Cells.Drawing.Picture currentPicture = GetWorkSheetByName(sheetName).Pictures[pictureIndex];
            currentPicture.IsLockAspectRatio = true;
            currentPicture.Placement = Aspose.Cells.Drawing.PlacementType.Move;
            currentPicture.WidthCM = widthInCentimers;
            currentPicture.HeightCM = heightInCentimers;

        }

        /// <summary>
        /// Anchors a picture at a cell on the sheet at sheetIndex.
        /// </summary>
        public void InsertPicture(int sheetIndex, int uperLeftRow, int uperLeftColumn, string fileFullName)
        {
            GetWorkSheetByIndex(sheetIndex).Pictures.Add(uperLeftRow, uperLeftColumn, fileFullName);
        }

        /// <summary>
        /// Stretches a picture between two cells on the sheet at sheetIndex.
        /// </summary>
        public void InsertPicture(int sheetIndex, int uperLeftRow, int uperLeftColumn, int lowerRightRow, int lowerRightColumn, string fileFullName)
        {
            GetWorkSheetByIndex(sheetIndex).Pictures.Add(uperLeftRow, uperLeftColumn, lowerRightRow, lowerRightColumn, fileFullName);

        }

        /// <summary>
        /// Anchors a picture on the sheet at sheetIndex and sizes it in centimeters, with the same
        /// property order as the active-sheet version.
        /// </summary>
        public void InsertPicture(int sheetIndex, int uperLeftRow, int uperLeftColumn, double widthInCentimers, double heightInCentimers, string fileFullName)
        {
            int pictureIndex = GetWorkSheetByIndex(sheetIndex).Pictures.Add(uperLeftRow, uperLeftColumn, fileFullName);
            Aspose.Cells.Drawing.Picture currentPicture = GetWorkSheetByIndex(sheetIndex).Pictures[pictureIndex];
            currentPicture.IsLockAspectRatio = true;
            currentPicture.Placement = Aspose.Cells.Drawing.PlacementType.Move;
            currentPicture.WidthCM = widthInCentimers;
            currentPicture.HeightCM = heightInCentimers;

        }


        #region insert pic with aspectRatio

        #region insert pic from curren sheet
        /// <summary>
        /// Adds a picture and offsets it. When absolutePosition is true, the offsets become the
        /// picture's Left and Top. Otherwise they become UpperDeltaX and UpperDeltaY, which are
        /// measured from the anchor cell. Note that top spacing comes before left spacing in the
        /// parameter list.
        /// </summary>
        public void InsertPicture(int uperLeftRow, int uperLeftColumn, string fileFullName, int cellTopSpacing, int cellLeftSpacing, bool absolutePosition)
        {
           int pictureIndex= _activeSheet.Pictures.Add(uperLeftRow, uperLeftColumn, fileFullName);
           Aspose.Cells.Drawing.Picture picture = _activeSheet.Pictures[pictureIndex];

           // The flag chooses which pair of properties gets the spacing; the other pair keeps the
           // value the library gave it.
           if (absolutePosition)
           {
               picture.Left = cellLeftSpacing;
               picture.Top = cellTopSpacing;
           }
           else
           {
               picture.UpperDeltaX = cellLeftSpacing;
               picture.UpperDeltaY = cellTopSpacing;
           }
           
        }

        /// <summary>
        /// Stretches a picture between two cells and then offsets it, using the same
        /// absolute-or-delta choice.
        /// </summary>
        public void InsertPicture(int uperLeftRow, int uperLeftColumn, int lowerRightRow, int lowerRightColumn, string fileFullName, int cellTopSpacing, int cellLeftSpacing, bool absolutePosition)
        {
            int pictureIndex = _activeSheet.Pictures.Add(uperLeftRow, uperLeftColumn, lowerRightRow, lowerRightColumn, fileFullName);
            Aspose.Cells.Drawing.Picture picture = _activeSheet.Pictures[pictureIndex];


            if (absolutePosition)
            {
                picture.Left = cellLeftSpacing;
                picture.Top = cellTopSpacing;
            }
            else
            {
                picture.UpperDeltaX = cellLeftSpacing;
                picture.UpperDeltaY = cellTopSpacing;
            }

        }

        /// <summary>
        /// Anchors, sizes in centimeters with a locked aspect ratio, then offsets. The offset is
        /// applied after the size.
        /// </summary>
        public void InsertPicture(int uperLeftRow, int uperLeftColumn, double widthInCentimers, double heightInCentimers, string fileFullName, int cellTopSpacing, int cellLeftSpacing, bool absolutePosition)
        {
            int pictureIndex = _activeSheet.Pictures.Add(uperLeftRow, uperLeftColumn, fileFullName);
            Aspose.Cells.Drawing.Picture picture = _activeSheet.Pictures[pictureIndex];
            picture.IsLockAspectRatio = true;
            picture.Placement=Aspose.Cells.Drawing.PlacementType.Move;
            picture.WidthCM=widthInCentimers;
            picture.HeightCM=heightInCentimers;
            if (absolutePosition)
            {
                picture.Left = cellLeftSpacing;
                picture.Top = cellTopSpacing;
            }
            else
            {
                picture.UpperDeltaX = cellLeftSpacing;
                picture.UpperDeltaY = cellTopSpacing;
            }
            

        }
        #endregion

        #region insert pic from specifed sheet

        /// <summary>
        /// The named-sheet version of anchor plus offset.
        /// </summary>
        public void InsertPicture(string sheetName, int uperLeftRow, int uperLeftColumn, string fileFullName, int cellTopSpacing, int cellLeftSpacing, bool absolutePosition)
        {
            int pictureIndex = GetWorkSheetByName(sheetName).Pictures.Add(uperLeftRow, uperLeftColumn, fileFullName);
            Aspose.Cells.Drawing.Picture picture = GetWorkSheetByName(sheetName).Pictures[pictureIndex];


            if (absolutePosition)
            {
                picture.Left = cellLeftSpacing;
                picture.Top = cellTopSpacing;
            }
            else
            {
                picture.UpperDeltaX = cellLeftSpacing;
                picture.UpperDeltaY = cellTopSpacing;
            }

        }

        /// <summary>
        /// The named-sheet version of a two-cell picture plus offset.
        /// </summary>
        public void InsertPicture(string sheetName, int uperLeftRow, int uperLeftColumn, int lowerRightRow, int lowerRightColumn, string fileFullName, int cellTopSpacing, int cellLeftSpacing, bool absolutePosition)
        {
            int pictureIndex = GetWorkSheetByName(sheetName).Pictures.Add(uperLeftRow, uperLeftColumn, lowerRightRow, lowerRightColumn, fileFullName);
            Aspose.Cells.Drawing.Picture picture = GetWorkSheetByName(sheetName).Pictures[pictureIndex];


            if (absolutePosition)
            {
                picture.Left = cellLeftSpacing;
                picture.Top = cellTopSpacing;
            }
            else
            {
                picture.UpperDeltaX = cellLeftSpacing;
                picture.UpperDeltaY = cellTopSpacing;
            }

        }

        /// <summary>
        /// The named-sheet version of size plus offset, with the same property order as the
        /// active-sheet version.
        /// </summary>
        public void InsertPicture(string sheetName, int uperLeftRow, int uperLeftColumn, double widthInCentimers, double heightInCentimers, string fileFullName, int cellTopSpacing, int cellLeftSpacing, bool absolutePosition)
        {
            int pictureIndex = GetWorkSheetByName(sheetName).Pictures.Add(uperLeftRow, uperLeftColumn, fileFullName);
            Aspose.Cells.Drawing.Picture picture =GetWorkSheetByName(sheetName).Pictures[pictureIndex];
            picture.IsLockAspectRatio = true;
            picture.Placement = Aspose.Cells.Drawing.PlacementType.Move;
            picture.WidthCM = widthInCentimers;
            picture.HeightCM = heightInCentimers;
            if (absolutePosition)
            {
                picture.Left = cellLeftSpacing;
                picture.Top = cellTopSpacing;
            }
            else
            {
                picture.UpperDeltaX = cellLeftSpacing;
                picture.UpperDeltaY = cellTopSpacing;
            }
        }
        #endregion

        #region insert pic with a specified sheet
        /// <summary>
        /// The sheetIndex version of anchor plus offset.
        /// </summary>
        public void InsertPicture(int sheetIndex, int uperLeftRow, int uperLeftColumn, string fileFullName, int cellTopSpacing, int cellLeftSpacing, bool absolutePosition)
        {

            int pictureIndex = GetWorkSheetByIndex(sheetIndex).Pictures.Add(uperLeftRow, uperLeftColumn, fileFullName);
            Aspose.Cells.Drawing.Picture picture = GetWorkSheetByIndex(sheetIndex).Pictures[pictureIndex];


            if (absolutePosition)
            {
                picture.Left = cellLeftSpacing;
                picture.Top = cellTopSpacing;
            }
            else
            {
                picture.UpperDeltaX = cellLeftSpacing;
                picture.UpperDeltaY = cellTopSpacing;
            }

        }

        /// <summary>
        /// The sheetIndex version of a two-cell picture plus offset.
        /// </summary>
        public void InsertPicture(int sheetIndex, int uperLeftRow, int uperLeftColumn, int lowerRightRow, int lowerRightColumn, string fileFullName, int cellTopSpacing, int cellLeftSpacing, bool absolutePosition)
        {

            int pictureIndex = GetWorkSheetByIndex(sheetIndex).Pictures.Add(uperLeftRow, uperLeftColumn, lowerRightRow, lowerRightColumn, fileFullName);
            Aspose.Cells.Drawing.Picture picture = GetWorkSheetByIndex(sheetIndex).Pictures[pictureIndex];


            if (absolutePosition)
            {
                picture.Left = cellLeftSpacing;
                picture.Top = cellTopSpacing;
            }
            else
            {
                picture.UpperDeltaX = cellLeftSpacing;
                picture.UpperDeltaY = cellTopSpacing;
            }

        }

        /// <summary>
        /// The sheetIndex version of size plus offset.
        /// </summary>
        public void InsertPicture(int sheetIndex, int uperLeftRow, int uperLeftColumn, double widthInCentimers, double heightInCentimers, string fileFullName, int cellTopSpacing, int cellLeftSpacing, bool absolutePosition)
        {

            int pictureIndex = GetWorkSheetByIndex(sheetIndex).Pictures.Add(uperLeftRow, uperLeftColumn, fileFullName);
            Aspose.Cells.Drawing.Picture picture =GetWorkSheetByIndex(sheetIndex).Pictures[pictureIndex];
            picture.IsLockAspectRatio = true;
            picture.Placement = Aspose.Cells.Drawing.PlacementType.Move;
            picture.WidthCM = widthInCentimers;
            picture.HeightCM = heightInCentimers;
            if (absolutePosition)
            {
                picture.Left = cellLeftSpacing;
                picture.Top = cellTopSpacing;
            }
            else
            {
                picture.UpperDeltaX = cellLeftSpacing;
                picture.UpperDeltaY = cellTopSpacing;
            }
        }
        #endregion
        #endregion

        #region set pictures Alignment
        /// <summary>
        /// Aligns every picture on the sheet inside its upper-left cell. The alignment names are
        /// parsed as TextAlignmentType. Top and left alignment leave a picture where it is. Center
        /// and bottom/right compute TopCM or LeftCM from the cell size in centimeters minus the
        /// picture size.
        /// </summary>
        public void SetPicturesAlignment(Aspose.Cells.Worksheet workSheet,string horizontalAlignment, string verticalAlignment)
        {
            Aspose.Cells.Drawing.PictureCollection pictures = workSheet.Pictures;
            double heightInCM = 0;
            double widthInCM = 0;
            Aspose.Cells.Cells cells = workSheet.Cells;
            // Enum.Parse ignores case here. An unknown name throws ArgumentException before any
            // picture is changed.
            Aspose.Cells.TextAlignmentType textHorizontalAlignment = (Aspose.Cells.TextAlignmentType)Enum.Parse(typeof(Aspose.Cells.TextAlignmentType), horizontalAlignment, true);
            Aspose.Cells.TextAlignmentType textVerticalAlignment = (Aspose.Cells.TextAlignmentType)Enum.Parse(typeof(Aspose.Cells.TextAlignmentType), verticalAlignment, true);
            foreach (Aspose.Cells.Drawing.Picture pic in pictures)
            {
                // "TOP" in any case is skipped entirely. Other vertical values that are neither
                // Center nor Bottom still read the row height but change nothing.
                if (verticalAlignment.ToUpper() != "TOP")
                {
                    // Only the height of the picture's upper-left row is used, so a picture
                    // spanning several rows is aligned against that first row alone.
                    heightInCM = UnitsUtil.InchToCM(cells.GetRowHeightInch(pic.UpperLeftRow));
                    if (textVerticalAlignment == Aspose.Cells.TextAlignmentType.Center)
                    {
                        // Example: a 1.0 cm row with a 0.6 cm picture gives TopCM = 0.2. A picture
                        // taller than the row gives a negative offset.
                        pic.TopCM = (heightInCM - pic.HeightCM) / 2;
                    }
                    else if (textVerticalAlignment == Aspose.Cells.TextAlignmentType.Bottom)
                    {
                        // Bottom alignment puts the picture's lower edge on the row's lower edge.
                        // Example: 1.0 − 0.6 = 0.4 cm.
                        pic.TopCM = heightInCM - pic.HeightCM;
                    }
                }
                // "LEFT" in any case is skipped. Other values apart from Center and Right read the
                // column width but change nothing.
                if (horizontalAlignment.ToUpper() != "LEFT")
                {
                    // Only the width of the upper-left column is used.
                    widthInCM = UnitsUtil.InchToCM(cells.GetColumnWidthInch(pic.UpperLeftColumn));
                    if (textHorizontalAlignment == Aspose.Cells.TextAlignmentType.Center)
                    {
                        // Example: a 3.0 cm column with a 2.0 cm picture gives LeftCM = 0.5.
                        pic.LeftCM = (widthInCM - pic.WidthCM) / 2;
                    }
                    else if (textHorizontalAlignment == Aspose.Cells.TextAlignmentType.Right)
                    {
                        // Right alignment puts the picture's right edge on the column's right
                        // edge. Example: 3.0 − 2.0 = 1.0 cm.
                        pic.LeftCM = widthInCM - pic.WidthCM;
                    }
                }
            }
        
        }


        /// <summary>
        /// Resolves the sheet by index and aligns its pictures.
        /// </summary>
        public void SetPicturesAlignment(int sheetIndex, string horizontalAlignment, string verticalAlignment)
        {
            SetPicturesAlignment(GetWorkSheetByIndex(sheetIndex), horizontalAlignment, verticalAlignment);       
        
        }

        /// <summary>
        /// Resolves the sheet by name and aligns its pictures.
        /// </summary>
        public void SetPicturesAlignment(string sheetName, string horizontalAlignment, string verticalAlignment)
        {
          SetPicturesAlignment(GetWorkSheetByName(sheetName), horizontalAlignment, verticalAlignment);        
        }


        /// <summary>
        /// Aligns pictures on the active sheet by going through the index overload with
        /// _activeSheet.Index.
        /// </summary>
        public void SetPicturesAlignment( string horizontalAlignment, string verticalAlignment)
        {
            SetPicturesAlignment(_activeSheet.Index, horizontalAlignment, verticalAlignment);          
        }

        #endregion
 
        #endregion

        #region PageBreaks

        /// <summary>
        /// Adds a horizontal page break at an A1-named cell of the active sheet.
        /// </summary>
        public void AddHorizontalPageBreaks(string cellName)
        {
            _activeSheet.HPageBreaks.Add(cellName);
        }

        /// <summary>
        /// Adds a horizontal page break at a named cell on the sheet at sheetIndex. The suffix
        /// keeps this overload apart from the (row, column) one.
        /// </summary>
        public void AddHorizontalPageBreaksWithSheetIndex(int sheetIndex, string cellName)
        {
            GetWorkSheetByIndex(sheetIndex).HPageBreaks.Add(cellName);
        }

        /// <summary>
        /// Adds a horizontal page break at a named cell on the named sheet.
        /// </summary>
        public void AddHorizontalPageBreaksWithSheetName(string sheetName, string cellName)
        {
            GetWorkSheetByName(sheetName).HPageBreaks.Add(cellName);
        }

        /// <summary>
        /// Adds a horizontal page break at a zero-based (row, column) on the active sheet.
        /// </summary>
        public void AddHorizontalPageBreaks(int row, int column)
        {
            _activeSheet.HPageBreaks.Add(row, column);
        }

        /// <summary>
        /// Adds a horizontal break by indices on the sheet at sheetIndex.
        /// </summary>
        public void AddHorizontalPageBreaksWithSheetIndex(int sheetIndex, int row, int column)
        {
            GetWorkSheetByIndex(sheetIndex).HPageBreaks.Add(row, column);
        }

        /// <summary>
        /// Adds a horizontal break by indices on the named sheet.
        /// </summary>
        public void AddHorizontalPageBreaksWithSheetName(string sheetName, int row, int column)
        {
            GetWorkSheetByName(sheetName).HPageBreaks.Add(row, column);
        }

        /// <summary>
        /// Adds a horizontal break at row that covers only startColumn to endColumn.
        /// </summary>
        public void AddHorizontalPageBreaks(int row, int startColumn, int endColumn)
        {
            _activeSheet.HPageBreaks.Add(row, startColumn, endColumn);
        }
        /// <summary>
        /// Adds a column-limited horizontal break on the sheet at sheetIndex.
        /// </summary>
        public void AddHorizontalPageBreaksWithSheetIndex(int sheetIndex, int row, int startColumn, int endColumn)
        {
            GetWorkSheetByIndex(sheetIndex).HPageBreaks.Add(row, startColumn, endColumn);
        }

        /// <summary>
        /// Adds a column-limited horizontal break on the named sheet.
        /// </summary>
        public void AddHorizontalPageBreaksWithSheetName(string sheetName, int row, int startColumn, int endColumn)
        {
            GetWorkSheetByName(sheetName).HPageBreaks.Add(row, startColumn, endColumn);
        }

        /// <summary>
        /// Adds a vertical page break at an A1-named cell of the active sheet.
        /// </summary>
        public void AddVerticalPageBreaks(string cellName)
        {
            _activeSheet.VPageBreaks.Add(cellName);
        }

        /// <summary>
        /// Adds a vertical break at a named cell on the sheet at sheetIndex.
        /// </summary>
        public void AddVerticalPageBreaksWithSheetIndex(int sheetIndex, string cellName)
        {
            GetWorkSheetByIndex(sheetIndex).VPageBreaks.Add(cellName);
        }

        /// <summary>
        /// Adds a vertical break at a named cell on the named sheet.
        /// </summary>
        public void AddVerticalPageBreaksWithSheetName(string sheetName, string cellName)
        {
            GetWorkSheetByName(sheetName).VPageBreaks.Add(cellName);
        }


        /// <summary>
        /// Adds a vertical break by (row, column) on the active sheet.
        /// </summary>
        public void AddVerticalPageBreaks(int row, int column)
        {
            _activeSheet.VPageBreaks.Add(row, column);
        }

        /// <summary>
        /// Adds a vertical break by indices on the sheet at sheetIndex.
        /// </summary>
        public void AddVerticalPageBreaksWithSheetIndex(int sheetIndex, int row, int column)
        {
            GetWorkSheetByIndex(sheetIndex).VPageBreaks.Add(row, column);
        }

        /// <summary>
        /// Adds a vertical break by indices on the named sheet.
        /// </summary>
        public void AddVerticalPageBreaksWithSheetName(string sheetName, int row, int column)
        {
            GetWorkSheetByName(sheetName).VPageBreaks.Add(row, column);
        }
        /// <summary>
        /// Adds a vertical break at column that covers only startRow to endRow.
        /// </summary>
        public void AddVerticalPageBreaks(int startRow, int endRow, int column)
        {
            _activeSheet.VPageBreaks.Add(startRow, endRow, column);
        }

        /// <summary>
        /// Adds a row-limited vertical break on the sheet at sheetIndex.
        /// </summary>
        public void AddVerticalPageBreaksWithSheetIndex(int sheetIndex, int startRow, int endRow, int column)
        {
            GetWorkSheetByIndex(sheetIndex).VPageBreaks.Add(startRow, endRow, column);
        }

        /// <summary>
        /// Adds a row-limited vertical break on the named sheet.
        /// </summary>
        public void AddVerticalPageBreaksWithSheetName(string sheetName, int startRow, int endRow, int column)
        {
            GetWorkSheetByName(sheetName).VPageBreaks.Add(startRow, endRow, column);
        }
        #endregion

        #region SetPrintTitleRows

        /// <summary>
        /// Builds an absolute row reference from the two numbers as given, so they are the 1-based
        /// row numbers shown in A1 notation. Example: (1, 3) sets "$1:$3", which repeats the first
        /// three rows on every printed page.
        /// </summary>
        public void SetPrintTitleRow(int startRow, int endRow)
        {
            _activeSheet.PageSetup.PrintTitleRows = "$" + startRow.ToString() + ":" + "$" + endRow.ToString();
        }

        /// <summary>
        /// Sets the print title rows on the sheet at sheetIndex, built the same way.
        /// </summary>
        public void SetPrintTitleRow(int sheetIndex, int startRow, int endRow)
        {
            GetWorkSheetByIndex(sheetIndex).PageSetup.PrintTitleRows = "$" + startRow.ToString() + ":" + "$" + endRow.ToString();
        }

        /// <summary>
        /// Sets the print title rows on the named sheet.
        /// </summary>
        public void SetPrintTitleRow(string sheetName, int startRow, int endRow)
        {
            GetWorkSheetByName(sheetName).PageSetup.PrintTitleRows = "$" + startRow.ToString() + ":" + "$" + endRow.ToString();
        }

        #endregion

        #region set header and footer

        /// <summary>
        /// Passes section and script straight to PageSetup.SetHeader for the active sheet. section
        /// selects the header part as Aspose numbers them.
        /// </summary>
        public void SetHead(int section, string headerScript)
        {
            _activeSheet.PageSetup.SetHeader(section, headerScript);
        }


        /// <summary>
        /// Sets a header section on the sheet at sheetIndex.
        /// </summary>
        public void SetHead(int sheetIndex, int section, string headerScript)
        {
            GetWorkSheetByIndex(sheetIndex).PageSetup.SetHeader(section, headerScript);
        }

        /// <summary>
        /// Sets a header section on the named sheet.
        /// </summary>
        public void SetHead(string sheetName, int section, string headerScript)
        {
            GetWorkSheetByName(sheetName).PageSetup.SetHeader(section, headerScript);
        }
        #endregion
        #region page magin

        /// <summary>
        /// Reads PageSetup.LeftMargin unchanged. The available-area methods below subtract margins
        /// like this one directly from paper sizes in centimeters.
        /// </summary>
        public double GetLeftMarginInCentimeter()
        {
            return _activeSheet.PageSetup.LeftMargin;
        }

        /// <summary>
        /// Left margin of the sheet at sheetIndex.
        /// </summary>
        public double GetLeftMarginInCentimeter(int sheetIndex)
        {
            return GetWorkSheetByIndex(sheetIndex).PageSetup.LeftMargin;
        }

        /// <summary>
        /// Left margin of the named sheet.
        /// </summary>
        public double GetLeftMarginInCentimeter(string sheetName)
        {
            return GetWorkSheetByName(sheetName).PageSetup.LeftMargin;
        }


        /// <summary>
        /// Top margin of the active sheet. It is subtracted from the paper height in the
        /// available-area methods.
        /// </summary>
        public double GetTopMarginInCentimeter()
        {
            return _activeSheet.PageSetup.TopMargin;
        }

        /// <summary>
        /// Top margin of the sheet at sheetIndex.
        /// </summary>
        public double GetTopMarginInCentimeter(int sheetIndex)
        {
            return GetWorkSheetByIndex(sheetIndex).PageSetup.TopMargin;
        }


        /// <summary>
        /// Top margin of the named sheet.
        /// </summary>
        public double GetTopMarginInCentimeter(string sheetName)
        {
            return GetWorkSheetByName(sheetName).PageSetup.TopMargin;
        }


        /// <summary>
        /// Right margin of the active sheet.
        /// </summary>
        public double GetRightMarginInCentimeter()
        {
            return _activeSheet.PageSetup.RightMargin;
        }

        /// <summary>
        /// Right margin of the sheet at sheetIndex.
        /// </summary>
        public double GetRightMarginInCentimeter(int sheetIndex)
        {
            return GetWorkSheetByIndex(sheetIndex).PageSetup.RightMargin;
        }


        /// <summary>
        /// Right margin of the named sheet.
        /// </summary>
        public double GetRightMarginInCentimeter(string sheetName)
        {
            return GetWorkSheetByName(sheetName).PageSetup.RightMargin;
        }

        /// <summary>
        /// Bottom margin of the active sheet.
        /// </summary>
        public double GetBottomMarginInCentimeter()
        {
            return _activeSheet.PageSetup.BottomMargin;
        }

        /// <summary>
        /// Bottom margin of the sheet at sheetIndex.
        /// </summary>
        public double GetBottomMarginInCentimeter(int sheetIndex)
        {
            return GetWorkSheetByIndex(sheetIndex).PageSetup.BottomMargin;
        }


        /// <summary>
        /// Bottom margin of the named sheet.
        /// </summary>
        public double GetBottomMarginInCentimeter(string sheetName)
        {
            return GetWorkSheetByName(sheetName).PageSetup.BottomMargin;
        }

        /// <summary>
        /// Writes the value into PageSetup.LeftMargin as given. No conversion is done.
        /// </summary>
        public void SetLeftMargin(double leftMarginInCentimerter)
        {

            _activeSheet.PageSetup.LeftMargin = leftMarginInCentimerter;
        }

        /// <summary>
        /// Sets the left margin on the sheet at sheetIndex.
        /// </summary>
        public void SetLeftMargin(int sheetIndex, double leftMarginInCentimerter)
        {
            GetWorkSheetByIndex(sheetIndex).PageSetup.LeftMargin = leftMarginInCentimerter;
        }

        /// <summary>
        /// Sets the left margin on the named sheet.
        /// </summary>
        public void SetLeftMargin(string sheetName, double leftMarginInCentimerter)
        {
            GetWorkSheetByName(sheetName).PageSetup.LeftMargin = leftMarginInCentimerter;
        }

        /// <summary>
        /// Sets the top margin on the active sheet.
        /// </summary>
        public void SetTopMargin(double topMarginInCentimerter)
        {

            _activeSheet.PageSetup.TopMargin = topMarginInCentimerter;
        }

        /// <summary>
        /// Sets the top margin on the sheet at sheetIndex.
        /// </summary>
        public void SetTopMargin(int sheetIndex, double topMarginInCentimerter)
        {
            GetWorkSheetByIndex(sheetIndex).PageSetup.TopMargin = topMarginInCentimerter;
        }

        /// <summary>
        /// Sets the top margin on the named sheet.
        /// </summary>
        public void SetTopMargin(string sheetName, double topMarginInCentimerter)
        {
            GetWorkSheetByName(sheetName).PageSetup.TopMargin = topMarginInCentimerter;
        }

        /// <summary>
        /// Sets the right margin on the active sheet.
        /// </summary>
        public void SetRightMargin(double rightMarginInCentimerter)
        {
            _activeSheet.PageSetup.RightMargin = rightMarginInCentimerter;
        }

        /// <summary>
        /// Sets the right margin on the sheet at sheetIndex.
        /// </summary>
        public void SetRightMargin(int sheetIndex, double rightMarginInCentimerter)
        {
            GetWorkSheetByIndex(sheetIndex).PageSetup.RightMargin = rightMarginInCentimerter;
        }

        /// <summary>
        /// Sets the right margin on the named sheet.
        /// </summary>
        public void SetRightMargin(string sheetName, double rightMarginInCentimerter)
        {
            GetWorkSheetByName(sheetName).PageSetup.RightMargin = rightMarginInCentimerter;
        }

        /// <summary>
        /// Sets the bottom margin on the active sheet.
        /// </summary>
        public void SetBottomeMargin(double bottomMarginInCentimerter)
        {
            _activeSheet.PageSetup.BottomMargin = bottomMarginInCentimerter;
        }

        /// <summary>
        /// Sets the bottom margin on the sheet at sheetIndex.
        /// </summary>
        public void SetBottomeMargin(int sheetIndex, double bottomMarginInCentimerter)
        {
            GetWorkSheetByIndex(sheetIndex).PageSetup.BottomMargin = bottomMarginInCentimerter;
        }

        /// <summary>
        /// Sets the bottom margin on the named sheet.
        /// </summary>
        public void SetBottomeMargin(string sheetName, double bottomMarginInCentimerter)
        {
            GetWorkSheetByName(sheetName).PageSetup.BottomMargin = bottomMarginInCentimerter;
        }

        #endregion

        #region  set page type

        /// <summary>
        /// Reduces the sheet's paper size to one of two labels. Value 9 gives "A4", value 13 gives
        /// "B5", and any other size also gives "A4". The available-area methods therefore treat
        /// every other paper size as A4.
        /// </summary>
        public string GetPaperType()
        {
            int paperType = (int)_activeSheet.PageSetup.PaperSize;
            string pageType = "A4";
            switch (paperType)
            {
                case 9:
                    pageType = "A4";
                    break;
                case 13:
                    pageType = "B5";
                    break;
                // The fallback to "A4" means this method never returns anything other than "A4" or
                // "B5".
                default:
                    pageType = "A4";
                    break;

            }
            return pageType;
        }

        /// <summary>
        /// The same mapping for the sheet at sheetIndex.
        /// </summary>
        public string GetPaperType(int sheetIndex)
        {
            int paperType = (int)GetWorkSheetByIndex(sheetIndex).PageSetup.PaperSize;
            string pageType = "A4";
            switch (paperType)
            {
                case 9:
                    pageType = "A4";
                    break;
                case 13:
                    pageType = "B5";
                    break;
                default:
                    pageType = "A4";
                    break;

            }
            return pageType;
        }

        /// <summary>
        /// The same mapping for the named sheet.
        /// </summary>
        public string GetPaperType(string sheetName)
        {
            int paperType = (int)GetWorkSheetByName(sheetName).PageSetup.PaperSize;
            string pageType = "A4";
            switch (paperType)
            {
                case 9:
                    pageType = "A4";
                    break;
                case 13:
                    pageType = "B5";
                    break;
                default:
                    pageType = "A4";
                    break;

            }
            return pageType;
        }

        /// <summary>
        /// Sets the paper size of the active sheet. Any size other than the two mapped above is
        /// reported as "A4" by GetPaperType.
        /// </summary>
        public void SetPaperSize(Aspose.Cells.PaperSizeType paperSize)
        {
            _activeSheet.PageSetup.PaperSize = paperSize;
        }

        /// <summary>
        /// Sets the paper size on the sheet at sheetIndex.
        /// </summary>
        public void SetPaperSize(int sheetIndex, Aspose.Cells.PaperSizeType paperSize)
        {
            GetWorkSheetByIndex(sheetIndex).PageSetup.PaperSize = paperSize;
        }

        /// <summary>
        /// Sets the paper size on the named sheet.
        /// </summary>
        public void SetPaperSize(string sheetName, Aspose.Cells.PaperSizeType paperSize)
        {
            GetWorkSheetByName(sheetName).PageSetup.PaperSize = paperSize;
        }
        #endregion

        #region get paper size

        /// <summary>
        /// Returns the raw PaperSizeType, unlike GetPaperType, which reduces it to two labels.
        /// </summary>
        public Aspose.Cells.PaperSizeType GetPaperSize()
        {
            return _activeSheet.PageSetup.PaperSize;
        }

        /// <summary>
        /// Raw paper size of the sheet at sheetIndex.
        /// </summary>
        public Aspose.Cells.PaperSizeType  GetPaperSize(int sheetIndex)
        {
            return GetWorkSheetByIndex(sheetIndex).PageSetup.PaperSize;
        }

        /// <summary>
        /// Raw paper size of the named sheet.
        /// </summary>
        public Aspose.Cells.PaperSizeType GetPaperSize(string sheetName)
        {
            return GetWorkSheetByName(sheetName).PageSetup.PaperSize;
        }

        #endregion

        #region vertical or horizontal

        /// <summary>
        /// true selects portrait and false selects landscape for the active sheet.
        /// </summary>
        public void SetPrintDirection(bool isPortrait)
        {
            if (isPortrait)
            {
                _activeSheet.PageSetup.Orientation = Aspose.Cells.PageOrientationType.Portrait;
            }
            else
            {
                _activeSheet.PageSetup.Orientation = Aspose.Cells.PageOrientationType.Landscape;
            }
        }

        /// <summary>
        /// Sets the orientation on the sheet at sheetIndex. The sheet is looked up again in each
        /// branch.
        /// </summary>
        public void SetPrintDirection(int sheetIndex, bool isPortrait)
        {
            if (isPortrait)
            {
                GetWorkSheetByIndex(sheetIndex).PageSetup.Orientation = Aspose.Cells.PageOrientationType.Portrait;
            }
            else
            {
                GetWorkSheetByIndex(sheetIndex).PageSetup.Orientation = Aspose.Cells.PageOrientationType.Landscape;
            }
        }


        /// <summary>
        /// The same orientation switch for a named sheet, under a different method name than the
        /// other two overloads.
        /// </summary>
        public void SetOrientation(string sheetName, bool isPortrait)
        {
            if (isPortrait)
            {
                GetWorkSheetByName(sheetName).PageSetup.Orientation = Aspose.Cells.PageOrientationType.Portrait;
            }
            else
            {
                GetWorkSheetByName(sheetName).PageSetup.Orientation = Aspose.Cells.PageOrientationType.Landscape;
            }
        }

        /// <summary>
        /// True only for portrait, so any other orientation value counts as landscape in the
        /// available-area methods.
        /// </summary>
        public bool IsVerticalPrint()
        {
            return _activeSheet.PageSetup.Orientation == Aspose.Cells.PageOrientationType.Portrait;
        }

        /// <summary>
        /// Portrait check for the sheet at sheetIndex.
        /// </summary>
        public bool IsVerticalPrint(int sheetIndex)
        {
            return GetWorkSheetByIndex(sheetIndex).PageSetup.Orientation == Aspose.Cells.PageOrientationType.Portrait;
        }


        /// <summary>
        /// Portrait check for the named sheet.
        /// </summary>
        public bool IsVerticalPrint(string sheetName)
        {
            return GetWorkSheetByName(sheetName).PageSetup.Orientation == Aspose.Cells.PageOrientationType.Portrait;
        }

        #endregion

        #region set pageCenter and get pageCenter
        /// <summary>
        /// Copies each flag to CenterHorizontally and CenterVertically on the active sheet's
        /// PageSetup. The if/else pairs amount to assigning the bools directly.
        /// </summary>
        public void SetPageCenterAlignment(bool isHorizontalCenter, bool isVerticalCenter)
        {
            if (isHorizontalCenter)
            {
                _activeSheet.PageSetup.CenterHorizontally = true;
            }
            else
            {
                _activeSheet.PageSetup.CenterHorizontally = false;
            }
            if (isVerticalCenter)
            {
                _activeSheet.PageSetup.CenterVertically = true;
            }
            else
            {
                _activeSheet.PageSetup.CenterVertically = false;
            }
        }

        /// <summary>
        /// Page centering for the sheet at sheetIndex.
        /// </summary>
        public void SetPageCenterAlignment(int sheetIndex, bool isHorizontalCenter, bool isVerticalCenter)
        {
            if (isHorizontalCenter)
            {
                GetWorkSheetByIndex(sheetIndex).PageSetup.CenterHorizontally = true;
            }
            else
            {
                GetWorkSheetByIndex(sheetIndex).PageSetup.CenterHorizontally = false;
            }
            if (isVerticalCenter)
            {
                GetWorkSheetByIndex(sheetIndex).PageSetup.CenterVertically = true;
            }
            else
            {
                GetWorkSheetByIndex(sheetIndex).PageSetup.CenterVertically = false;
            }
        }

        /// <summary>
        /// Page centering for the named sheet.
        /// </summary>
        public void SetPageCenterAlignment(string sheetName, bool isHorizontalCenter, bool isVerticalCenter)
        {
            if (isHorizontalCenter)
            {
                GetWorkSheetByName(sheetName).PageSetup.CenterHorizontally = true;
            }
            else
            {
                GetWorkSheetByName(sheetName).PageSetup.CenterHorizontally = false;
            }
            if (isVerticalCenter)
            {
                GetWorkSheetByName(sheetName).PageSetup.CenterVertically = true;
            }
            else
            {
                GetWorkSheetByName(sheetName).PageSetup.CenterVertically = false;
            }

        }
      
        /// <summary>
        /// Reads the vertical centering flag of the active sheet.
        /// </summary>
        public bool IsPageVerticalCenter()
        {
            return _activeSheet.PageSetup.CenterVertically;
        }

        /// <summary>
        /// Vertical centering flag of the sheet at sheetIndex.
        /// </summary>
        public bool IsPageVerticalCenter(int sheetIndex)
        {
            return GetWorkSheetByIndex(sheetIndex).PageSetup.CenterVertically;
        }

        /// <summary>
        /// Vertical centering flag of the named sheet.
        /// </summary>
        public bool IsPageVerticalCenter(string sheetName)
        {
            return GetWorkSheetByName(sheetName).PageSetup.CenterVertically;
        }

        /// <summary>
        /// Reads the horizontal centering flag of the active sheet.
        /// </summary>
        public bool IsPageHorizontalCenter()
        {
            return _activeSheet.PageSetup.CenterHorizontally;
        }

        /// <summary>
        /// Horizontal centering flag of the sheet at sheetIndex.
        /// </summary>
        public bool IsPageHorizontalCenter(int sheetIndex)
        {
            return GetWorkSheetByIndex(sheetIndex).PageSetup.CenterHorizontally;
        }

        /// <summary>
        /// Horizontal centering flag of the named sheet.
        /// </summary>
        public bool IsPageHorizontalCenter(string sheetName)
        {
            return GetWorkSheetByName(sheetName).PageSetup.CenterHorizontally;
        }


        #endregion

        #region  Get Available HeightOrWidth

        /// <summary>
        /// Computes the printable height in centimeters. It takes the paper's portrait width and
        /// height (21 × 29.7 for A4, 18.2 × 25.7 for B5), subtracts the margins, and picks the
        /// vertical figure in portrait or the horizontal figure in landscape. Example: A4 portrait
        /// with top and bottom margins of 2.5 gives 29.7 − 5 = 24.7.
        /// </summary>
        public double GetAvailableHeightInCentimeter()
        {
            double height = 0;
            double heigthOnVertical = 0;
            double widthOnHorizontal = 0;
            // GetPaperType only ever returns "A4" or "B5", so one of the two branches always runs.
            // Unmapped paper sizes are measured as A4.
            if (GetPaperType() == "A4")
            {
                widthOnHorizontal = 21 - GetLeftMarginInCentimeter() - GetRightMarginInCentimeter();
                heigthOnVertical = 29.7 - GetTopMarginInCentimeter() - GetBottomMarginInCentimeter();
            }
            else if (GetPaperType() == "B5")
            {
                widthOnHorizontal = 18.2 - GetLeftMarginInCentimeter() - GetRightMarginInCentimeter();
                heigthOnVertical = 25.7 - GetTopMarginInCentimeter() - GetBottomMarginInCentimeter();
            }
            // In landscape the page's height runs along the paper's short side, so the
            // width-minus-side-margins figure is returned. Example: A4 landscape with side margins
            // of 1.8 gives 21 − 3.6 = 17.4.
            if (IsVerticalPrint())
            {
                height = heigthOnVertical;
            }
            else
            {
                height = widthOnHorizontal;
            }
            return height;
        }

        /// <summary>
        /// The same calculation for the sheet at sheetIndex, reading that sheet's paper type,
        /// margins and orientation.
        /// </summary>
        public double GetAvailableHeightInCentimeter(int sheetIndex)
        {
            double height = 0;
            double heigthOnVertical = 0;
            double widthOnHorizontal = 0;
            if (GetPaperType(sheetIndex) == "A4")
            {
                widthOnHorizontal = 21 - GetLeftMarginInCentimeter(sheetIndex) - GetRightMarginInCentimeter(sheetIndex);
                heigthOnVertical = 29.7 - GetTopMarginInCentimeter(sheetIndex) - GetBottomMarginInCentimeter(sheetIndex);
            }
            else if (GetPaperType(sheetIndex) == "B5")
            {
                widthOnHorizontal = 18.2 - GetLeftMarginInCentimeter(sheetIndex) - GetRightMarginInCentimeter(sheetIndex);
                heigthOnVertical = 25.7 - GetTopMarginInCentimeter(sheetIndex) - GetBottomMarginInCentimeter(sheetIndex);
            }
            if (IsVerticalPrint(sheetIndex))
            {
                height = heigthOnVertical;
            }
            else
            {
                height = widthOnHorizontal;
            }
            return height;
        }

        /// <summary>
        /// The same calculation for the named sheet.
        /// </summary>
        public double GetAvailableHeightInCentimeter(string sheetName)
        {
            double height = 0;
            double heigthOnVertical = 0;
            double widthOnHorizontal = 0;
            if (GetPaperType(sheetName) == "A4")
            {
                widthOnHorizontal = 21 - GetLeftMarginInCentimeter(sheetName) - GetRightMarginInCentimeter(sheetName);
                heigthOnVertical = 29.7 - GetTopMarginInCentimeter(sheetName) - GetBottomMarginInCentimeter(sheetName);
            }
            else if (GetPaperType(sheetName) == "B5")
            {
                widthOnHorizontal = 18.2 - GetLeftMarginInCentimeter(sheetName) - GetRightMarginInCentimeter(sheetName);
                heigthOnVertical = 25.7 - GetTopMarginInCentimeter(sheetName) - GetBottomMarginInCentimeter(sheetName);
            }
            if (IsVerticalPrint(sheetName))
            {
                height = heigthOnVertical;
            }
            else
            {
                height = widthOnHorizontal;
            }

            return height;
        }

        /// <summary>
        /// The counterpart of the height method. In portrait it returns the paper width minus the
        /// side margins, and in landscape the paper height minus the top and bottom margins.
        /// Example: B5 portrait with side margins of 2 gives 18.2 − 4 = 14.2.
        /// </summary>
        public double GetAvailableWidthInCentimeter()
        {


            double width = 0;
            double heigthOnVertical = 0;
            double widthOnHorizontal = 0;
            if (GetPaperType() == "A4")
            {
                widthOnHorizontal = 21 - GetLeftMarginInCentimeter() - GetRightMarginInCentimeter();
                heigthOnVertical = 29.7 - GetTopMarginInCentimeter() - GetBottomMarginInCentimeter();
            }
            else if (GetPaperType() == "B5")
            {
                widthOnHorizontal = 18.2 - GetLeftMarginInCentimeter() - GetRightMarginInCentimeter();
                heigthOnVertical = 25.7 - GetTopMarginInCentimeter() - GetBottomMarginInCentimeter();
            }
            // The orientation test is reversed compared with the height method, so in either
            // orientation the height and width results are the two figures computed above.
            if (IsVerticalPrint())
            {
                width = widthOnHorizontal;
            }
            else
            {
                width = heigthOnVertical;
            }
            return width;
        }



        /// <summary>
        /// Printable width for the sheet at sheetIndex.
        /// </summary>
        public double GetAvailableWidthInCentimeter(int sheetIndex)
        {
            double width = 0;
            double heigthOnVertical = 0;
            double widthOnHorizontal = 0;
            if (GetPaperType(sheetIndex) == "A4")
            {
                widthOnHorizontal = 21 - GetLeftMarginInCentimeter(sheetIndex) - GetRightMarginInCentimeter(sheetIndex);
                heigthOnVertical = 29.7 - GetTopMarginInCentimeter(sheetIndex) - GetBottomMarginInCentimeter(sheetIndex);
            }
            else if (GetPaperType(sheetIndex) == "B5")
            {
                widthOnHorizontal = 18.2 - GetLeftMarginInCentimeter(sheetIndex) - GetRightMarginInCentimeter(sheetIndex);
                heigthOnVertical = 25.7 - GetTopMarginInCentimeter(sheetIndex) - GetBottomMarginInCentimeter(sheetIndex);
            }
            if (IsVerticalPrint(sheetIndex))
            {
                width = widthOnHorizontal;
            }
            else
            {
                width = heigthOnVertical;
            }
            return width;
        }

        /// <summary>
        /// Printable width for the named sheet.
        /// </summary>
        public double GetAvailableWidthInCentimeter(string sheetName)
        {
            double width = 0;
            double heigthOnVertical = 0;
            double widthOnHorizontal = 0;
            if (GetPaperType(sheetName) == "A4")
            {
                widthOnHorizontal = 21 - GetLeftMarginInCentimeter(sheetName) - GetRightMarginInCentimeter(sheetName);
                heigthOnVertical = 29.7 - GetTopMarginInCentimeter(sheetName) - GetBottomMarginInCentimeter(sheetName);
            }
            else if (GetPaperType(sheetName) == "B5")
            {
                widthOnHorizontal = 18.2 - GetLeftMarginInCentimeter(sheetName) - GetRightMarginInCentimeter(sheetName);
                heigthOnVertical = 25.7 - GetTopMarginInCentimeter(sheetName) - GetBottomMarginInCentimeter(sheetName);
            }
            if (IsVerticalPrint(sheetName))
            {
                width = widthOnHorizontal;
            }
            else
            {
                width = heigthOnVertical;
            }
            return width;
        }
        #endregion

        #region add and copy rows and columns
        /// <summary>
        /// Inserts a blank row at rowIndex on the active sheet. Rows below move down one, so stored
        /// row indices, and named ranges whose FirstRow was read earlier, shift too.
        /// </summary>
        public void InsertRow(int rowIndex)
        {
            _activeSheet.Cells.InsertRow(rowIndex);
        }

        /// <summary>
        /// Inserts a row on the named sheet.
        /// </summary>
        public void InsertRow(string sheetName, int rowIndex)
        {
            GetWorkSheetByName(sheetName).Cells.InsertRow(rowIndex);
        }

        /// <summary>
        /// Inserts a row on the sheet at sheetIndex.
        /// </summary>
        public void InsertRow(int sheetIndex, int rowIndex)
        {
            GetWorkSheetByIndex(sheetIndex).Cells.InsertRow(rowIndex);
        }

        /// <summary>
        /// Takes a byte, so only columns 0–255 can be given. Columns to the right move over one.
        /// </summary>
        public void InsertColumn(byte columnIndex)
        {
             _activeSheet.Cells.InsertColumn(columnIndex);
        }

        /// <summary>
        /// Inserts a column on the named sheet, with the same byte limit.
        /// </summary>
        public void InsertColumn(string sheetName, byte columnIndex)
        {
            GetWorkSheetByName(sheetName).Cells.InsertColumn(columnIndex);
        }

        /// <summary>
        /// Inserts a column on the sheet at sheetIndex, with the same byte limit.
        /// </summary>
        public void InsertColumn(int sheetIndex, byte columnIndex)
        {
            GetWorkSheetByIndex(sheetIndex).Cells.InsertColumn(columnIndex);
        }


        /// <summary>
        /// Copies row sourceRowIndex to destinationRowIndex within the active sheet. The first
        /// argument gives the Cells to read from.
        /// </summary>
        public void CopyRow(int sourceRowIndex, int destinationRowIndex)
        {
             _activeSheet.Cells.CopyRow(_activeSheet.Cells, sourceRowIndex, destinationRowIndex);
        }

        public void CopyRow(string sheetName,int sourceRowIndex, int destinationRowIndex)
        {
             // The source Cells argument is the active sheet's, while the call is made on the
             // named sheet's Cells.
             GetWorkSheetByName(sheetName).Cells.CopyRow(_activeSheet.Cells, sourceRowIndex, destinationRowIndex);
        }

        public void CopyRow(int sheetIndex,int sourceRowIndex, int destinationRowIndex)
        {
            // Here too the source Cells are the active sheet's, and the call is made on the Cells
            // of the sheet at sheetIndex.
            GetWorkSheetByIndex(sheetIndex).Cells.CopyRow(_activeSheet.Cells, sourceRowIndex, destinationRowIndex);
        }

        public void CopyColumn(int sourceColumnIndex, int destinationColumnIndex)
        {
            // Copies one column to another within the active sheet.
            _activeSheet.Cells.CopyColumn(_activeSheet.Cells, sourceColumnIndex, destinationColumnIndex);
        }

        public void CopyColumn(string sheetName, int sourceColumnIndex, int destinationColumnIndex)
        {
            // Uses the active sheet's Cells as the source, with the call made on the named sheet.
            GetWorkSheetByName(sheetName).Cells.CopyColumn(_activeSheet.Cells, sourceColumnIndex, destinationColumnIndex);
        }

        public void CopyColumn(int sheetIndex, int sourceColumnIndex, int destinationColumnIndex)
        {
            // Uses the active sheet's Cells as the source, with the call made on the sheet at
            // sheetIndex.
            GetWorkSheetByIndex(sheetIndex).Cells.CopyColumn(_activeSheet.Cells, sourceColumnIndex, destinationColumnIndex);
        }


        /// <summary>
        /// Copies one cell by making single-cell ranges (the same name used as both corners) and
        /// copying range to range.
        /// </summary>
        public void CopyCell(string sourceCellName, string destinationCellName)
        {
            Aspose.Cells.Range sourceRange = _activeSheet.Cells.CreateRange(sourceCellName, sourceCellName);
            Aspose.Cells.Range destinationRange = _activeSheet.Cells.CreateRange(destinationCellName, destinationCellName);
            destinationRange.Copy(sourceRange);
        }

        /// <summary>
        /// Single-cell copy by name on the named sheet. Both ranges are on that sheet.
        /// </summary>
        public void CopyCell(string sheetName, string sourceCellName, string destinationCellName)
        {
            Aspose.Cells.Range sourceRange = GetWorkSheetByName(sheetName).Cells.CreateRange(sourceCellName, sourceCellName);
            Aspose.Cells.Range destinationRange =  GetWorkSheetByName(sheetName).Cells.CreateRange(destinationCellName, destinationCellName);
            destinationRange.Copy(sourceRange);
        }

        /// <summary>
        /// Single-cell copy by name on the sheet at sheetIndex.
        /// </summary>
        public void CopyCell(int sheetIndex, string sourceCellName, string destinationCellName)
        {
            Aspose.Cells.Range sourceRange = GetWorkSheetByIndex(sheetIndex).Cells.CreateRange(sourceCellName, sourceCellName);
            Aspose.Cells.Range destinationRange = GetWorkSheetByIndex(sheetIndex).Cells.CreateRange(destinationCellName, destinationCellName);
            destinationRange.Copy(sourceRange);
        }

        /// <summary>
        /// Single-cell copy by zero-based indices. Each range is 1 row by 1 column.
        /// </summary>
        public void CopyCell(int sourceRowIndex, int sourceColumnIndex, int destinationRowIndex, int destinationColumnIndex)
        {
            Aspose.Cells.Range sourceRange = _activeSheet.Cells.CreateRange(sourceRowIndex, sourceColumnIndex, 1,1);
            Aspose.Cells.Range destinationRange = _activeSheet.Cells.CreateRange(destinationRowIndex, destinationColumnIndex,1,1);
            destinationRange.Copy(sourceRange);
        }

        /// <summary>
        /// Single-cell copy by indices on the named sheet.
        /// </summary>
        public void CopyCell(string sheetName, int sourceRowIndex, int sourceColumnIndex, int destinationRowIndex, int destinationColumnIndex)
        {
            Aspose.Cells.Range sourceRange = GetWorkSheetByName(sheetName).Cells.CreateRange(sourceRowIndex, sourceColumnIndex, 1, 1);
            Aspose.Cells.Range destinationRange = GetWorkSheetByName(sheetName).Cells.CreateRange(destinationRowIndex, destinationColumnIndex, 1, 1);
            destinationRange.Copy(sourceRange);
        }

        /// <summary>
        /// Single-cell copy by indices on the sheet at sheetIndex.
        /// </summary>
        public void CopyCell(int sheetIndex, int sourceRowIndex, int sourceColumnIndex, int destinationRowIndex, int destinationColumnIndex)
        {

            Aspose.Cells.Range sourceRange = GetWorkSheetByIndex(sheetIndex).Cells.CreateRange(sourceRowIndex, sourceColumnIndex, 1, 1);
            Aspose.Cells.Range destinationRange = GetWorkSheetByIndex(sheetIndex).Cells.CreateRange(destinationRowIndex, destinationColumnIndex, 1, 1);
            destinationRange.Copy(sourceRange);
        }

        /// <summary>
        /// Copies an A1-named block to a new upper-left cell. The destination's lower-right corner
        /// is found by adding the source block's row and column spans to the destination corner, so
        /// both ranges have the same size.
        /// </summary>
        public void CopyRange(string sourceUperLeftCellName, string sourceLowerRightCellName, string destinationUperLeftCellName)
        {
            Aspose.Cells.Range sourceRange = _activeSheet.Cells.CreateRange(sourceUperLeftCellName, sourceLowerRightCellName);
            int[] sourceUperLeftRowAndColumn = GetRowAndColumnByCellName(sourceUperLeftCellName);
            int[] sourceLowerRightRowAndColumn = GetRowAndColumnByCellName(sourceLowerRightCellName);
            int[] destinationUperLeftRowAndColumn = GetRowAndColumnByCellName(destinationUperLeftCellName);
            // Example: source A1:C4 spans 3 rows and 2 columns past its corner. Destination E10 is
            // (9, 4), so the lower-right corner is (12, 6), which is "G13".
            int destinationLowerRightCellRowIndex = destinationUperLeftRowAndColumn[0] + (sourceLowerRightRowAndColumn[0] - sourceUperLeftRowAndColumn[0]);
            int destinationLowerRightCellColumnIndex = destinationUperLeftRowAndColumn[1] + (sourceLowerRightRowAndColumn[1] - sourceUperLeftRowAndColumn[1]);
            string destinationLowerRightCellName = GetCellNameByRowAndColumn(destinationLowerRightCellRowIndex, destinationLowerRightCellColumnIndex);
            Aspose.Cells.Range destinationRange = _activeSheet.Cells.CreateRange(destinationUperLeftCellName, destinationLowerRightCellName);
            destinationRange.Copy(sourceRange);
        }

        /// <summary>
        /// Block copy by name on the named sheet. The size arithmetic is the same.
        /// </summary>
        public void CopyRange(string sheetName, string sourceUperLeftCellName, string sourceLowerRightCellName, string destinationUperLeftCellName)
        {
            Aspose.Cells.Range sourceRange = GetWorkSheetByName(sheetName).Cells.CreateRange(sourceUperLeftCellName, sourceLowerRightCellName);
            int[] sourceUperLeftRowAndColumn = GetRowAndColumnByCellName(sourceUperLeftCellName);
            int[] sourceLowerRightRowAndColumn = GetRowAndColumnByCellName(sourceLowerRightCellName);
            int[] destinationUperLeftRowAndColumn = GetRowAndColumnByCellName(destinationUperLeftCellName);
            int destinationLowerRightCellRowIndex = destinationUperLeftRowAndColumn[0] + (sourceLowerRightRowAndColumn[0] - sourceUperLeftRowAndColumn[0]);
            int destinationLowerRightCellColumnIndex = destinationUperLeftRowAndColumn[1] + (sourceLowerRightRowAndColumn[1] - sourceUperLeftRowAndColumn[1]);
            string destinationLowerRightCellName = GetCellNameByRowAndColumn(destinationLowerRightCellRowIndex, destinationLowerRightCellColumnIndex);
            Aspose.Cells.Range destinationRange = GetWorkSheetByName(sheetName).Cells.CreateRange(destinationUperLeftCellName, destinationLowerRightCellName);
            destinationRange.Copy(sourceRange);
        }

        /// <summary>
        /// Block copy by name on the sheet at sheetIndex.
        /// </summary>
        public void CopyRange(int sheetIndex,string sourceUperLeftCellName, string sourceLowerRightCellName, string destinationUperLeftCellName)
        {
            Aspose.Cells.Range sourceRange = GetWorkSheetByIndex(sheetIndex).Cells.CreateRange(sourceUperLeftCellName, sourceLowerRightCellName);
            int[] sourceUperLeftRowAndColumn = GetRowAndColumnByCellName(sourceUperLeftCellName);
            int[] sourceLowerRightRowAndColumn = GetRowAndColumnByCellName(sourceLowerRightCellName);
            int[] destinationUperLeftRowAndColumn = GetRowAndColumnByCellName(destinationUperLeftCellName);
            int destinationLowerRightCellRowIndex = destinationUperLeftRowAndColumn[0] + (sourceLowerRightRowAndColumn[0] - sourceUperLeftRowAndColumn[0]);
            int destinationLowerRightCellColumnIndex = destinationUperLeftRowAndColumn[1] + (sourceLowerRightRowAndColumn[1] - sourceUperLeftRowAndColumn[1]);
            string destinationLowerRightCellName = GetCellNameByRowAndColumn(destinationLowerRightCellRowIndex, destinationLowerRightCellColumnIndex);
            Aspose.Cells.Range destinationRange = GetWorkSheetByIndex(sheetIndex).Cells.CreateRange(destinationUperLeftCellName, destinationLowerRightCellName);
            destinationRange.Copy(sourceRange);
        }



        /// <summary>
        /// Block copy by indices. The same row and column counts are used for both ranges, so no
        /// size arithmetic is needed.
        /// </summary>
        public void CopyRange(int sourceRowIndex, int sourceColumnIndex, int rowNumber, int columnNumber, int destinationRowIndex, int destinationColumnIndex)
        {
            Aspose.Cells.Range sourceRange = _activeSheet.Cells.CreateRange(sourceRowIndex, sourceColumnIndex, rowNumber, columnNumber);
            Aspose.Cells.Range destinationRange = _activeSheet.Cells.CreateRange(destinationRowIndex, destinationColumnIndex, rowNumber, columnNumber);
            destinationRange.Copy(sourceRange);
        }

        /// <summary>
        /// Block copy by indices on the named sheet.
        /// </summary>
        public void CopyRange(string sheetName, int sourceRowIndex, int sourceColumnIndex, int rowNumber, int columnNumber, int destinationRowIndex, int destinationColumnIndex)
        {
            Aspose.Cells.Range sourceRange = GetWorkSheetByName(sheetName).Cells.CreateRange(sourceRowIndex, sourceColumnIndex, rowNumber, columnNumber);
            Aspose.Cells.Range destinationRange = GetWorkSheetByName(sheetName).Cells.CreateRange(destinationRowIndex, destinationColumnIndex, rowNumber, columnNumber);
            destinationRange.Copy(sourceRange);
        }

        /// <summary>
        /// Block copy by indices on the sheet at sheetIndex.
        /// </summary>
        public void CopyRange(int sheetIndex, int sourceRowIndex, int sourceColumnIndex, int rowNumber, int columnNumber, int destinationRowIndex, int destinationColumnIndex)
        {
            Aspose.Cells.Range sourceRange = GetWorkSheetByIndex(sheetIndex).Cells.CreateRange(sourceRowIndex, sourceColumnIndex, rowNumber, columnNumber);
            Aspose.Cells.Range destinationRange = GetWorkSheetByIndex(sheetIndex).Cells.CreateRange(destinationRowIndex, destinationColumnIndex, rowNumber, columnNumber);
            destinationRange.Copy(sourceRange);
        }

        /// <summary>
        /// Copies between ranges the caller built. They may sit on different sheets.
        /// </summary>
        public void CopyRange(Aspose.Cells.Range sourceRange, Aspose.Cells.Range destinationRange)
        {
            destinationRange.Copy(sourceRange);
        }

        /// <summary>
        /// Same corner arithmetic as CopyRange, but only formatting is copied, through
        /// Range.CopyStyle. Values are not copied.
        /// </summary>
        public void CopyStyle(string sourceUperLeftCellName, string sourceLowerRightCellName, string destinationUperLeftCellName)
        {
            Aspose.Cells.Range sourceRange = _activeSheet.Cells.CreateRange(sourceUperLeftCellName, sourceLowerRightCellName);
            int[] sourceUperLeftRowAndColumn = GetRowAndColumnByCellName(sourceUperLeftCellName);
            int[] sourceLowerRightRowAndColumn = GetRowAndColumnByCellName(sourceLowerRightCellName);
            int[] destinationUperLeftRowAndColumn = GetRowAndColumnByCellName(destinationUperLeftCellName);
            // Example: source B2:D2 and destination F5 give lower-right corner "H5".
            int destinationLowerRightCellRowIndex = destinationUperLeftRowAndColumn[0] + (sourceLowerRightRowAndColumn[0] - sourceUperLeftRowAndColumn[0]);
            int destinationLowerRightCellColumnIndex = destinationUperLeftRowAndColumn[1] + (sourceLowerRightRowAndColumn[1] - sourceUperLeftRowAndColumn[1]);
            string destinationLowerRightCellName = GetCellNameByRowAndColumn(destinationLowerRightCellRowIndex, destinationLowerRightCellColumnIndex);
            Aspose.Cells.Range destinationRange = _activeSheet.Cells.CreateRange(destinationUperLeftCellName, destinationLowerRightCellName);
            destinationRange.CopyStyle(sourceRange);
        }

        /// <summary>
        /// Style copy by name on the named sheet.
        /// </summary>
        public void CopyStyle(string sheetName, string sourceUperLeftCellName, string sourceLowerRightCellName, string destinationUperLeftCellName)
        {
            Aspose.Cells.Range sourceRange = GetWorkSheetByName(sheetName).Cells.CreateRange(sourceUperLeftCellName, sourceLowerRightCellName);
            int[] sourceUperLeftRowAndColumn = GetRowAndColumnByCellName(sourceUperLeftCellName);
            int[] sourceLowerRightRowAndColumn = GetRowAndColumnByCellName(sourceLowerRightCellName);
            int[] destinationUperLeftRowAndColumn = GetRowAndColumnByCellName(destinationUperLeftCellName);
            int destinationLowerRightCellRowIndex = destinationUperLeftRowAndColumn[0] + (sourceLowerRightRowAndColumn[0] - sourceUperLeftRowAndColumn[0]);
            int destinationLowerRightCellColumnIndex = destinationUperLeftRowAndColumn[1] + (sourceLowerRightRowAndColumn[1] - sourceUperLeftRowAndColumn[1]);
            string destinationLowerRightCellName = GetCellNameByRowAndColumn(destinationLowerRightCellRowIndex, destinationLowerRightCellColumnIndex);
            Aspose.Cells.Range destinationRange = GetWorkSheetByName(sheetName).Cells.CreateRange(destinationUperLeftCellName, destinationLowerRightCellName);
            destinationRange.CopyStyle(sourceRange);
        }

        /// <summary>
        /// Style copy by name on the sheet at sheetIndex.
        /// </summary>
        public void CopyStyle(int sheetIndex, string sourceUperLeftCellName, string sourceLowerRightCellName, string destinationUperLeftCellName)
        {
            Aspose.Cells.Range sourceRange = GetWorkSheetByIndex(sheetIndex).Cells.CreateRange(sourceUperLeftCellName, sourceLowerRightCellName);
            int[] sourceUperLeftRowAndColumn = GetRowAndColumnByCellName(sourceUperLeftCellName);
            int[] sourceLowerRightRowAndColumn = GetRowAndColumnByCellName(sourceLowerRightCellName);
            int[] destinationUperLeftRowAndColumn = GetRowAndColumnByCellName(destinationUperLeftCellName);
            int destinationLowerRightCellRowIndex = destinationUperLeftRowAndColumn[0] + (sourceLowerRightRowAndColumn[0] - sourceUperLeftRowAndColumn[0]);
            int destinationLowerRightCellColumnIndex = destinationUperLeftRowAndColumn[1] + (sourceLowerRightRowAndColumn[1] - sourceUperLeftRowAndColumn[1]);
            string destinationLowerRightCellName = GetCellNameByRowAndColumn(destinationLowerRightCellRowIndex, destinationLowerRightCellColumnIndex);
            Aspose.Cells.Range destinationRange = GetWorkSheetByIndex(sheetIndex).Cells.CreateRange(destinationUperLeftCellName, destinationLowerRightCellName);
            destinationRange.CopyStyle(sourceRange);
        }

        /// <summary>
        /// Style copy by indices with the same size for both ranges.
        /// </summary>
        public void CopyStyle(int sourceRowIndex, int sourceColumnIndex, int rowNumber, int columnNumber, int destinationRowIndex, int destinationColumnIndex)
        {
            Aspose.Cells.Range sourceRange = _activeSheet.Cells.CreateRange(sourceRowIndex, sourceColumnIndex, rowNumber, columnNumber);
            Aspose.Cells.Range destinationRange = _activeSheet.Cells.CreateRange(destinationRowIndex, destinationColumnIndex, rowNumber, columnNumber);
            destinationRange.CopyStyle(sourceRange);
        }

        /// <summary>
        /// Style copy by indices on the named sheet.
        /// </summary>
        public void CopyStyle(string sheetName, int sourceRowIndex, int sourceColumnIndex, int rowNumber, int columnNumber, int destinationRowIndex, int destinationColumnIndex)
        {
            Aspose.Cells.Range sourceRange = GetWorkSheetByName(sheetName).Cells.CreateRange(sourceRowIndex, sourceColumnIndex, rowNumber, columnNumber);
            Aspose.Cells.Range destinationRange = GetWorkSheetByName(sheetName).Cells.CreateRange(destinationRowIndex, destinationColumnIndex, rowNumber, columnNumber);
            destinationRange.CopyStyle(sourceRange);
        }

        /// <summary>
        /// Style copy by indices on the sheet at sheetIndex.
        /// </summary>
        public void CopyStyle(int sheetIndex, int sourceRowIndex, int sourceColumnIndex, int rowNumber, int columnNumber, int destinationRowIndex, int destinationColumnIndex)
        {
            Aspose.Cells.Range sourceRange = GetWorkSheetByIndex(sheetIndex).Cells.CreateRange(sourceRowIndex, sourceColumnIndex, rowNumber, columnNumber);
            Aspose.Cells.Range destinationRange = GetWorkSheetByIndex(sheetIndex).Cells.CreateRange(destinationRowIndex, destinationColumnIndex, rowNumber, columnNumber);
            destinationRange.CopyStyle(sourceRange);
        }

        /// <summary>
        /// Style copy between ranges the caller built.
        /// </summary>
        public void CopyStyle(Aspose.Cells.Range sourceRange, Aspose.Cells.Range destinationRange)
        {
            destinationRange.CopyStyle(sourceRange);
        }

        #endregion

        #region find

        /// <summary>
        /// Passing null as the previous cell starts the search from the beginning of the sheet, so
        /// repeated calls return the same first match.
        /// </summary>
        public Aspose.Cells.Cell FindFormula(string formulaString)
        {
            return _activeSheet.Cells.FindFormula(formulaString, null);
        }

        /// <summary>
        /// Formula search on the named sheet.
        /// </summary>
        public Aspose.Cells.Cell FindFormula(string sheetName, string formulaString)
        {
            return GetWorkSheetByName(sheetName).Cells.FindFormula(formulaString,null);
        }

        /// <summary>
        /// Formula search on the sheet at sheetIndex.
        /// </summary>
        public Aspose.Cells.Cell FindFormula(int sheetIndex, string formulaString)
        {
            return GetWorkSheetByIndex(sheetIndex).Cells.FindFormula(formulaString,null);
        }

        /// <summary>
        /// Finds the first cell whose formula contains the given text.
        /// </summary>
        public Aspose.Cells.Cell FindFormulaContains(string containFormulaString)
        {
            return _activeSheet.Cells.FindFormulaContains(containFormulaString,null);
        }

        /// <summary>
        /// Contains-formula search on the named sheet.
        /// </summary>
        public Aspose.Cells.Cell FindFormulaContains(string sheetName, string containFormulaString)
        {
            return GetWorkSheetByName(sheetName).Cells.FindFormulaContains(containFormulaString,null);
        }

        /// <summary>
        /// Contains-formula search on the sheet at sheetIndex.
        /// </summary>
        public Aspose.Cells.Cell FindFormulaContains(int sheetIndex, string containFormulaString)
        {
            return GetWorkSheetByIndex(sheetIndex).Cells.FindFormulaContains(containFormulaString,null);
        }

        /// <summary>
        /// Despite its name, the parameter is an int, which is passed on to FindNumber.
        /// </summary>
        public Aspose.Cells.Cell FindNumber(int numString)
        {
            return _activeSheet.Cells.FindNumber(numString, null);
        }

        /// <summary>
        /// Number search on the named sheet.
        /// </summary>
        public Aspose.Cells.Cell FindNumber(string sheetName, int numString)
        {
            return GetWorkSheetByName(sheetName).Cells.FindNumber(numString,null);
        }

        /// <summary>
        /// Number search on the sheet at sheetIndex.
        /// </summary>
        public Aspose.Cells.Cell FindNumber(int sheetIndex, int numString)
        {
            return GetWorkSheetByIndex(sheetIndex).Cells.FindNumber(numString,null);
        }

        /// <summary>
        /// Finds the first cell whose string matches str, searching from the start.
        /// </summary>
        public Aspose.Cells.Cell FindString(string str)
        {
            return _activeSheet.Cells.FindString(str, null);
        }

        /// <summary>
        /// String search on the named sheet.
        /// </summary>
        public Aspose.Cells.Cell FindString(string sheetName, string str)
        {
            return GetWorkSheetByName(sheetName).Cells.FindString(str, null);
        }

        /// <summary>
        /// String search on the sheet at sheetIndex.
        /// </summary>
        public Aspose.Cells.Cell FindString(int sheetIndex, string str)
        {
            return GetWorkSheetByIndex(sheetIndex).Cells.FindString(str,null);
        }

        /// <summary>
        /// Finds the first cell whose string contains str.
        /// </summary>
        public Aspose.Cells.Cell FindStringContains(string str)
        {
            return _activeSheet.Cells.FindStringContains(str, null);
        }

        /// <summary>
        /// Contains search on the named sheet.
        /// </summary>
        public Aspose.Cells.Cell FindStringContains(string sheetName, string str)
        {
            return GetWorkSheetByName(sheetName).Cells.FindStringContains(str, null);
        }


        /// <summary>
        /// Contains search on the sheet at sheetIndex.
        /// </summary>
        public Aspose.Cells.Cell FindStringContains(int sheetIndex, string str)
        {
            return GetWorkSheetByIndex(sheetIndex).Cells.FindStringContains(str,null);
        }

        /// <summary>
        /// Finds the first cell whose string ends with str.
        /// </summary>
        public Aspose.Cells.Cell FindStringEndsWith(string str)
        {
            return _activeSheet.Cells.FindStringEndsWith(str, null);
        }

        /// <summary>
        /// Ends-with search on the named sheet.
        /// </summary>
        public Aspose.Cells.Cell FindStringEndsWith(string sheetName, string str)
        {
            return GetWorkSheetByName(sheetName).Cells.FindStringEndsWith(str, null);
        }


        /// <summary>
        /// Ends-with search on the sheet at sheetIndex.
        /// </summary>
        public Aspose.Cells.Cell FindStringEndsWith(int sheetIndex, string str)
        {
            return GetWorkSheetByIndex(sheetIndex).Cells.FindStringEndsWith(str,null);
        }

        /// <summary>
        /// Finds the first cell whose string starts with str.
        /// </summary>
        public Aspose.Cells.Cell FindStringStartsWith(string str)
        {
            return _activeSheet.Cells.FindStringStartsWith(str, null);
        }

        /// <summary>
        /// Starts-with search on the named sheet.
        /// </summary>
        public Aspose.Cells.Cell FindStringStartsWith(string sheetName, string str)
        {
            return GetWorkSheetByName(sheetName).Cells.FindStringStartsWith(str, null);
        }


        /// <summary>
        /// Starts-with search on the sheet at sheetIndex.
        /// </summary>
        public Aspose.Cells.Cell FindStringStartsWith(int sheetIndex, string str)
        {
            return GetWorkSheetByIndex(sheetIndex).Cells.FindStringStartsWith(str,null);
        }
        #endregion

        #region Replace
        /// <summary>
        /// Replaces text across the whole active sheet through Worksheet.Replace.
        /// </summary>
        public void Replace(string oldString, string newString)
        {
            _activeSheet.Replace(oldString, newString);
        }

        /// <summary>
        /// Replaces text on the named sheet.
        /// </summary>
        public void Replace(string sheetName, string oldString, string newString)
        {
            GetWorkSheetByName(sheetName).Replace(oldString, newString);
        }

        /// <summary>
        /// Replaces text on the sheet at sheetIndex.
        /// </summary>
        public void Replace(int sheetIndex, string oldString, string newString)
        {
            GetWorkSheetByIndex(sheetIndex).Replace(oldString, newString);
        }
        #endregion

        #region Rows and columns AutoFit

        /// <summary>
        /// Auto-fits one row on the named sheet. This does the same as
        /// AutoFitRowWithSheetName(string, int).
        /// </summary>
        public void SetRowAutoFit(string worksheetName, int rowIndex)
        {
            GetWorkSheetByName(worksheetName).AutoFitRow(rowIndex);
        }

        /// <summary>
        /// Auto-fits one row on the sheet at sheetIndex.
        /// </summary>
        public void SetRowAutoFit(int worksheetIndex, int rowIndex)
        {
            GetWorkSheetByIndex(worksheetIndex).AutoFitRow(rowIndex);
        }

        /// <summary>
        /// Auto-fits one row on the active sheet.
        /// </summary>
        public void SetRowAutoFit(int rowIndex)
        {
            _activeSheet.AutoFitRow(rowIndex);
        }

        /// <summary>
        /// Auto-fits every row from startRowIndex to endRowIndex on the named sheet.
        /// </summary>
        public void SetRowsAutoFit(string worksheetName, int startRowIndex, int endRowIndex)
        {
            GetWorkSheetByName(worksheetName).AutoFitRows(startRowIndex, endRowIndex);
        }

        /// <summary>
        /// Auto-fits a row range on the sheet at sheetIndex.
        /// </summary>
        public void SetRowsAutoFit(int worksheetIndex, int startRowIndex, int endRowIndex)
        {
            GetWorkSheetByIndex(worksheetIndex).AutoFitRows(startRowIndex, endRowIndex);
        }

        /// <summary>
        /// Auto-fits a row range on the active sheet.
        /// </summary>
        public void SetRowsAutoFit(int startRowIndex, int endRowIndex)
        {
                   _activeSheet.AutoFitRows(startRowIndex, endRowIndex);
        }

        /// <summary>
        /// Auto-fits one column on the named sheet.
        /// </summary>
        public void SetColumnAutoFit(string worksheetName, int columnIndex)
        {
            GetWorkSheetByName(worksheetName).AutoFitColumn(columnIndex);
        }

        /// <summary>
        /// Auto-fits one column on the sheet at sheetIndex.
        /// </summary>
        public void SetColumnAutoFit(int worksheetIndex, int columnIndex)
        {
            GetWorkSheetByIndex(worksheetIndex).AutoFitColumn(columnIndex);
        }

        /// <summary>
        /// Auto-fits one column on the active sheet.
        /// </summary>
        public void SetColumnAutoFit(int columnIndex)
        {
           _activeSheet.AutoFitColumn(columnIndex);
        }

        /// <summary>
        /// Auto-fits every column from startColumnIndex to endColumnIndex on the named sheet.
        /// </summary>
        public void SetColumnsAutoFit(string worksheetName, int startColumnIndex, int endColumnIndex)
        {
            GetWorkSheetByName(worksheetName).AutoFitColumns(startColumnIndex, endColumnIndex);
        }

        /// <summary>
        /// Auto-fits a column range on the sheet at sheetIndex.
        /// </summary>
        public void SetColumnsAutoFit(int worksheetIndex, int startColumnIndex, int endColumnIndex)
        {
            GetWorkSheetByIndex(worksheetIndex).AutoFitColumns(startColumnIndex, endColumnIndex);
        }

        /// <summary>
        /// Auto-fits a column range on the active sheet.
        /// </summary>
        public void SetColumnsAutoFit(int startColumnIndex, int endColumnIndex)
        {
            _activeSheet.AutoFitColumns(startColumnIndex, endColumnIndex);
        }
        #endregion

        #region wrap text
        /// <summary>
        /// Turns on wrapping for a whole column of the active sheet. The style of the column's
        /// first cell is the base, and the StyleFlag names only WrapText, so the column's other
        /// style attributes are not overwritten.
        /// </summary>
        public void WrapText(int col)
        {
            Aspose.Cells.Cells cells = GetCells();
            // Row 0 supplies the base style. Any other attribute of that cell is ignored, because
            // the flag limits what is applied.
            Aspose.Cells.Style style = cells.GetCellStyle(0, col);
            style.IsTextWrapped = true;
            // ApplyColumnStyle applies the style to the column as a whole, not just to cells that
            // already hold values.
            cells.ApplyColumnStyle(col, style,new Aspose.Cells.StyleFlag (){WrapText=true});
        }
        /// <summary>
        /// Column wrap on the sheet at sheetIndex, built the same way.
        /// </summary>
        public void WrapText(int sheetIndex, int col)
        {
            Aspose.Cells.Cells cells = GetCells(sheetIndex);
            Aspose.Cells.Style style = cells.GetCellStyle(0, col);
            style.IsTextWrapped = true;
            cells.ApplyColumnStyle(col, style,new Aspose.Cells.StyleFlag (){WrapText=true});
        }
        /// <summary>
        /// Column wrap on the named sheet.
        /// </summary>
        public void WrapText(string sheetName, int col)
        {
            Aspose.Cells.Cells cells = GetCells(sheetName);
            Aspose.Cells.Style style = cells.GetCellStyle(0, col);
            style.IsTextWrapped = true;
            cells.ApplyColumnStyle(col, style,new Aspose.Cells.StyleFlag (){WrapText=true});
        }
        #endregion

        #region set background and font  color

        /// <summary>
        /// Colors the cell's background on the active sheet by passing on its Index.
        /// </summary>
        public void SetBackgroundColor(int row, int column, Color color)
        {
            SetBackgroundColor(_activeSheet.Index, row, column, color);
        }

        /// <summary>
        /// Reads the cell's style, sets a solid fill in the given color and writes the style back.
        /// Without the SetStyle call, the edited style would not reach the cell.
        /// </summary>
        public void SetBackgroundColor(int sheetIndex, int row, int column, Color color)
        {
          
            Aspose.Cells.Cell cell=GetCell(sheetIndex, row, column);
            Aspose.Cells.Style  style = cell.GetStyle();

            // The fill color goes in ForegroundColor, and the pattern is set to Solid so the fill
            // is drawn.
            style.ForegroundColor = color;
            style.Pattern = Aspose.Cells.BackgroundType.Solid;
            cell.SetStyle(style);
        }

        /// <summary>
        /// Background color on the named sheet, resolved to its index first.
        /// </summary>
        public void SetBackgroundColor(string sheetName, int row, int column, Color color)
        {
            SetBackgroundColor(GetWorkSheetByName(sheetName).Index, row, column, color);
        }

        /// <summary>
        /// Font color on the active sheet by its Index.
        /// </summary>
        public void SetFontColor(int row, int column, Color color)
        {
            SetFontColor(_activeSheet.Index, row, column, color);
        }

        /// <summary>
        /// The same read, change and write-back sequence as the background color, applied to
        /// Font.Color only.
        /// </summary>
        public void SetFontColor(int sheetIndex, int row, int column, Color color)
        {                                    	
            Aspose.Cells.Cell cell= GetCell(sheetIndex, row, column);
            Aspose.Cells.Style style=cell.GetStyle ();

            style.Font.Color= color;
            cell.SetStyle(style);


        }

        /// <summary>
        /// Font color on the named sheet, resolved to its index first.
        /// </summary>
        public void SetFontColor(string sheetName, int row, int column, Color color)
        {
            SetFontColor(GetWorkSheetByName(sheetName).Index, row, column, color);
        }
        #endregion

        #region  represent mail merge

        /// <summary>
        /// Binds a DataSet to the designer and processes the template markers at once. This needs a
        /// workbook loaded with Open, because only Open creates _workbookDesigner.
        /// </summary>
        public void Progress(DataSet dataset)
        {
            _workbookDesigner.SetDataSource(dataset);
            _workbookDesigner.Process(true);
        }

        /// <summary>
        /// Binds a DataTable and processes the template.
        /// </summary>
        public void Progress(DataTable dataTable)
        {
            _workbookDesigner.SetDataSource(dataTable);
            _workbookDesigner.Process(true);
        }


        /// <summary>
        /// Binds a DataView and processes the template.
        /// </summary>
        public void Progress(DataView dataView)
        {
            _workbookDesigner.SetDataSource(dataView);
            _workbookDesigner.Process(true);
        }



        /// <summary>
        /// Binds a DataView under an explicit source name before processing.
        /// </summary>
        public void Progress(string datasourceName, DataView dataView)
        {
            _workbookDesigner.SetDataSource(datasourceName, dataView);
            _workbookDesigner.Process(true);
        }

        /// <summary>
        /// Binds one object under a variable name and processes at once. A second call processes
        /// again, with whatever markers the first pass left.
        /// </summary>
        public void Progress(string varable, object data)
        {
            _workbookDesigner.SetDataSource(varable, data);
            _workbookDesigner.Process(true);
        }

        /// <summary>
        /// Binds an array under a variable name and processes.
        /// </summary>
        public void Progress(string varable, object[] dataArray)
        {
            _workbookDesigner.SetDataSource(varable, dataArray);
            _workbookDesigner.Process(true);
        }

        /// <summary>
        /// Registers every entry as a named data source, then processes only once, so markers for
        /// all names are filled in a single pass. An empty dictionary still triggers processing.
        /// </summary>
        public void Progress(Dictionary<string, object> param)
        {
            foreach (string datasourceName in param.Keys)
            {
                _workbookDesigner.SetDataSource(datasourceName, param[datasourceName]);
            }
            _workbookDesigner.Process(true);
        }


        /// <summary>
        /// Saves the designer's workbook, the one read into _workbook by Open, so edits made
        /// through the other methods after Open are included.
        /// </summary>
        public void SaveByTemplate(string fullPath)
        {
            _workbookDesigner.Workbook.Save(fullPath);
        }


        #endregion

        #region comments
        /// <summary>
        /// Adds a note to a cell of the active sheet by passing on its Index.
        /// </summary>
        public void AddComment(int row, int column, string comment)
        {
            AddComment(_activeSheet.Index, row, column, comment);
        }

        /// <summary>
        /// Adds a comment at zero-based (row, column), then gets it back by the returned index to
        /// set its note text.
        /// </summary>
        public void AddComment(int sheetIndex, int row, int column, string comment)
        {
            int index = GetWorkSheetByIndex(sheetIndex).Comments.Add(row, column);
            Aspose.Cells.Comment myComment = GetWorkSheetByIndex(sheetIndex).Comments[index];
            myComment.Note = comment;
        }

        /// <summary>
        /// Adds a comment on the named sheet, resolved to its index first.
        /// </summary>
        public void AddComment(string sheetName, int row, int column, string comment)
        {
            AddComment(GetWorkSheetByName(sheetName).Index, row, column, comment);
        }

        #endregion
    }


}
