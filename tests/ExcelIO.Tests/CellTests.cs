/*
 * Runs the ExcelIO wrapper on a fresh workbook in each test. Values go in through one overload and
 * come back through another, or the saved workbook is read as XML through the base-class helpers.
 * Some calls take (column, row) and others, such as GetRange, SetRangeValue and SelectionPaste,
 * take (row, column), so the cell names in the assertions show each argument order. Rows and
 * columns count from 1.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ExcelIO.Tests
{
    /// <summary>Writing, reading, copying and merging cells, and the sizes and visibility of rows and columns.</summary>
    public class CellTests : ExcelTestBase
    {
        [Fact]
        public void SetCellValueWritesEveryKindOfValue()
        {
            NewBook();
            m_excel.SetCellValue("A1", "text");
            m_excel.SetCellValue("A2", 5);
            m_excel.SetCellValue("A3", 2.5);
            m_excel.SetCellValue("A4", 3.14159, "0.00");
            m_excel.SetCellValue(2, 1, "b1");
            m_excel.SetCellValue(2, 2, (int?)7);
            m_excel.SetCellValue(2, 3, (double?)1.5);
            m_excel.SetCellValue(2, 4, 2.345, "0.0");
            m_excel.SetCellValue(2, 5, "old");
            // Writing a null int? or double? over "old" empties the cell, so B5 and B6 read back
            // as "" rather than null.
            m_excel.SetCellValue(2, 5, (int?)null);
            m_excel.SetCellValue(2, 6, "old");
            m_excel.SetCellValue(2, 6, (double?)null);
            // Integers come back as doubles (5 gives 5.0), and a value written with a format reads
            // back formatted: 3.14159 with "0.00" gives 3.14, and 2.345 with "0.0" gives 2.3.
            Assert.Equal(new object[] { "text", 5.0, 2.5, 3.14 }, Enumerable.Range(1, 4).Select(r => m_excel.GetCellValue(1, r)));
            Assert.Equal(new object[] { "b1", 7.0, 1.5, 2.3, "", "" }, Enumerable.Range(1, 6).Select(r => m_excel.GetCellValue(2, r)));
        }

        [Fact]
        public void RowColumnAndRangeValuesFillTheirCells()
        {
            NewBook();
            // SetRowValue(1, 2, ...) fills row 1 from column 2 (B1, C1), while SetColValue(1, 2,
            // ...) fills column 1 from row 2 (A2, A3).
            Assert.True(m_excel.SetRowValue(1, 2, new List<string> { "b1", "c1" }));
            Assert.True(m_excel.SetColValue(1, 2, new List<string> { "a2", "a3" }));
            // (2, 2, 3, 3) spans B2:C3, and the 2-D array goes in row by row: B2=1, C2="x",
            // B3=2.5, C3="y".
            Assert.True(m_excel.SetRangeValue(2, 2, 3, 3, new object[,] { { 1, "x" }, { 2.5, "y" } }));
            object[,] a = m_excel.GetValueToArray(1, 1, 3, 3);
            // A 2-D array enumerates row-major, so the nine values run A1..C1, A2..C2, A3..C3, and
            // the unwritten A1 comes back as null.
            Assert.Equal(new object[] { null, "b1", "c1", "a2", 1.0, "x", "a3", 2.5, "y" }, a.Cast<object>());
            // The arguments are first column, last column and row: columns 1 to 3 of row 2 give
            // A2:C2.
            Assert.Equal(new object[] { "a2", 1.0, "x" }, m_excel.GetValueToRow(1, 3, 2));
            Assert.Equal(new object[] { "b1" }, m_excel.GetValueToRow(2, 2, 1));
            // Row 2 column 1 to row 5 column 3 is "A2:C5"; on the next line column 26 is Z and
            // column 28 is AB.
            Assert.Equal("A2:C5", m_excel.GetRange(2, 1, 5, 3));
            Assert.Equal("Z1:AB2", m_excel.GetRange(1, 26, 2, 28));
        }

        [Fact]
        public void SetRangeValueFromAListFillsRowByRowAndStopsAtItsEnd()
        {
            NewBook();
            // Each string is wrapped in a RangeStringArray so that the list overload of
            // SetRangeValue is chosen.
            List<ExcelIO.RangeStringArray> items = new[] { "1st", "2nd", "3rd", "4th" }.Select(s => new ExcelIO.RangeStringArray(s)).ToList();
            Assert.True(m_excel.SetRangeValue(3, 2, 4, 3, items));
            Assert.Equal(new object[] { "1st", "2nd", "3rd", "4th" }, new[] { "B3", "C3", "B4", "C4" }.Select(m_excel.GetCellValue));
            // Three items for four cells leave B2 empty.
            Assert.True(m_excel.SetRangeValue(1, 1, 2, 2, items.Take(3).ToList()));
            Assert.Equal(new object[] { "1st", "2nd", "3rd", "" }, new[] { "A1", "B1", "A2", "B2" }.Select(m_excel.GetCellValue));
            // A null item ends its row: over A6:C7, A6 gets 1st, B6 stays empty and 2nd starts row
            // 7 at A7, followed by 3rd in B7 and 4th in C7.
            items.Insert(1, null);
            Assert.True(m_excel.SetRangeValue(6, 1, 7, 3, items));
            Assert.Equal(new object[] { "1st", "", "2nd", "3rd", "4th" }, new[] { "A6", "B6", "A7", "B7", "C7" }.Select(m_excel.GetCellValue));
        }

        [Fact]
        public void ReadCellValueConvertsAndRefusesEmptyErrorAndNonNumbers()
        {
            NewBook();
            m_excel.SetCellValue("A1", "42");
            m_excel.SetCellValue("A2", "2.5");
            m_excel.SetCellValue("A3", "#N/A");
            m_excel.SetCellValue("A4", "abc");
            string s = null;
            int n = 0;
            double d = 0;
            Assert.True(m_excel.ReadCellValue("A1", ref s));
            Assert.Equal("42", s);
            Assert.True(m_excel.ReadCellValue(1, 1, ref n));
            Assert.Equal(42, n);
            Assert.True(m_excel.ReadCellValue(1, 2, ref d));
            Assert.Equal(2.5, d);
            Assert.True(m_excel.ReadCellValue(1, 4, ref s));
            Assert.Equal("abc", s);
            // A2 holds 2.5 and is refused as an int, "abc" is refused as a double, and the "#N/A"
            // error is refused even as a string.
            Assert.False(m_excel.ReadCellValue("A2", ref n));
            Assert.False(m_excel.ReadCellValue("A4", ref d));
            Assert.False(m_excel.ReadCellValue("A3", ref s));
            // The empty A5 fails for every target type.
            Assert.False(m_excel.ReadCellValue("A5", ref s));
            Assert.False(m_excel.ReadCellValue(1, 5, ref n));
            Assert.False(m_excel.ReadCellValue(1, 5, ref d));
        }

        [Fact]
        public void ReadMergeCellValueReadsFromAnyCellOfTheBlock()
        {
            NewBook();
            m_excel.SetCellValue("B2", "merged");
            m_excel.MergeCells(2, 2, 3, 3);
            string s = null;
            // ReadMergeCellValue finds the block's value through any of its cells, while plain
            // ReadCellValue on C3 finds it empty and returns false.
            Assert.True(m_excel.ReadMergeCellValue("C3", ref s));
            Assert.Equal("merged", s);
            Assert.False(m_excel.ReadCellValue("C3", ref s));
            // D4 lies in no merged block and is empty, so the merged read fails too.
            Assert.False(m_excel.ReadMergeCellValue(4, 4, ref s));
        }

        [Fact]
        public void SetCellValueWithDecimalsSetsTheNumberFormat()
        {
            NewBook();
            // The last argument is the number of decimals: 2 writes the format "0.00_ " and 0
            // writes "0_ ", while the stored value stays 1.5.
            Assert.True(m_excel.SetCellValue(1, 1, 1.5, 2));
            Assert.True(m_excel.SetCellValue(1, 2, 7.0, 0));
            XElement sheet = Sheet(SaveAndRead(), "Sheet1");
            Assert.Equal("0.00_ ", (string)CellOf(sheet, 1, 1).Attribute("NumberFormat"));
            Assert.Equal("0_ ", (string)CellOf(sheet, 1, 2).Attribute("NumberFormat"));
            Assert.Equal(1.5, m_excel.GetCellValue("A1"));
        }

        [Fact]
        public void FormulasAreWrittenAndReadBack()
        {
            NewBook();
            m_excel.SetFormula(3, 2, "=SUM(A1:A2)");
            Assert.Equal("=SUM(A1:A2)", m_excel.GetFormula(3, 2));
            // A cell with no formula returns "" rather than null.
            Assert.Equal("", m_excel.GetFormula(1, 1));
        }

        [Fact]
        public void SetReplaceChangesOnlyTheCellsOfTheRange()
        {
            NewBook();
            m_excel.SetCellValue("A1", "cat food");
            m_excel.SetCellValue("B2", "Cat");
            m_excel.SetCellValue("C1", "cat");
            // The four numbers span A1:B2. Matching ignores case and works inside longer text
            // ("cat food" becomes "dog food", "Cat" becomes "dog"), while C1 lies outside the
            // range and keeps "cat".
            m_excel.SetReplace(1, 2, 1, 2, "cat", "dog");
            Assert.Equal(new object[] { "dog food", "dog", "cat" }, new[] { "A1", "B2", "C1" }.Select(m_excel.GetCellValue));
        }

        [Fact]
        public void CopiedCellsArePastedAtACellOverARangeAndToARange()
        {
            NewBook();
            m_excel.SetCellValue("A1", "x");
            m_excel.SetCellValue("B1", "y");
            Assert.True(m_excel.SelectionCopy(1, 2, 1, 1));
            // The paste's top-left is row 3, column 2, so x and y land in B3 and C3.
            Assert.True(m_excel.SelectionPaste(3, 2));
            // Pasting the 1×2 copy over A5:D6 tiles it, so each of the two rows reads x, y, x, y.
            Assert.True(m_excel.SelectionRangePaste(5, 1, 6, 4));
            Assert.True(m_excel.SelectionCopyPasteRange("A1:B1", "A8"));
            Assert.Equal(new object[] { "x", "y" }, new[] { "B3", "C3" }.Select(m_excel.GetCellValue));
            Assert.Equal(new object[] { "x", "y", "x", "y", "x", "y", "x", "y" }, m_excel.GetValueToArray(5, 1, 6, 4).Cast<object>());
            Assert.Equal(new object[] { "x", "y" }, new[] { "A8", "B8" }.Select(m_excel.GetCellValue));
        }

        [Fact]
        public void CellsAreMergedAndUnmerged()
        {
            NewBook();
            m_excel.MergeCells(1, 1, 2, 2);
            // This call takes a start column and row, then a width of 2 columns and a height of 3
            // rows, giving D1:E3.
            m_excel.MergeCellsBound(4, 1, 2, 3);
            // Naming B2, a cell inside A1:B2, unmerges that whole block, so only D1:E3 remains.
            m_excel.ClearMergeCells(2, 2);
            Assert.Equal(new[] { "D1:E3" }, Sheet(SaveAndRead(), "Sheet1").Elements("Merge").Select(m => (string)m.Attribute("Ref")));
        }

        [Fact]
        public void ColumnWidthsAndRowHeightsAreSetAndFitted()
        {
            NewBook();
            m_excel.SetColWidth(12, 2);
            // Column B is set to 12 and columns C through D to 5.
            m_excel.SetColWidth(5, 3, 4);
            m_excel.SetCellValue("E1", "twenty characters...");
            // Column E is fitted to its 20-character text, which the saved file records as 20.71.
            m_excel.SetColAutoFit(5, 5);
            m_excel.SetCellValue("A2", "two\nlines");
            // Row 2 holds two lines, and with a last argument of 3 the expected height is 30 + 2 *
            // 3 = 36.
            m_excel.SetRowAutoFit(2, 2, 3);
            XElement sheet = Sheet(SaveAndRead(), "Sheet1");
            Dictionary<int, double> widths = sheet.Elements("Column").ToDictionary(c => (int)c.Attribute("Index"), c => (double)c.Attribute("Width"));
            Assert.Equal(new Dictionary<int, double> { { 2, 12 }, { 3, 5 }, { 4, 5 }, { 5, 20.71 } }, widths);
            Assert.Equal(30 + 2 * 3, (double)sheet.Elements("Row").Single(r => (int)r.Attribute("Index") == 2).Attribute("Height"));
        }

        [Fact]
        public void RowsAndColumnsAreHiddenAndShown()
        {
            NewBook();
            // Passing true hides. Rows 2, 4 and 5 and columns 2, 4, 5 and 6 are hidden, then row 5
            // and columns 5 and 6 are shown again, which leaves 2 and 4 hidden in each.
            m_excel.SetRowVisible(true, 2);
            m_excel.SetRowVisible(true, 4, 5);
            m_excel.SetColVisible(true, 2);
            m_excel.SetColVisible(true, 4, 6);
            m_excel.SetRowVisible(false, 5);
            m_excel.SetColVisible(false, 5, 6);
            XElement sheet = Sheet(SaveAndRead(), "Sheet1");
            System.Func<string, int[]> hidden = s => sheet.Elements(s).Where(e => (bool?)e.Attribute("Hidden") == true).Select(e => (int)e.Attribute("Index")).ToArray();
            Assert.Equal(new[] { 2, 4 }, hidden("Row"));
            Assert.Equal(new[] { 2, 4 }, hidden("Column"));
        }

        [Fact]
        public void SetPhoneticWritesTheValueAndItsReading()
        {
            NewBook();
            // Column 2, row 1 is B1, and the reading is saved as a Phonetic child next to the
            // cell's value.
            m_excel.SetPhonetic(2, 1, "漢字", "かんじ");
            XElement cell = CellOf(Sheet(SaveAndRead(), "Sheet1"), 2, 1);
            Assert.Equal("漢字", (string)cell.Attribute("Value"));
            Assert.Equal("かんじ", (string)cell.Element("Phonetic").Attribute("Text"));
        }
    }
}
