/*
 * Checks cell formatting by saving the workbook and reading the attributes of each cell's Font,
 * Interior, Border, Characters and Validation children. Attr returns null for a missing cell or
 * child, and Edges lists the drawn border edges of a rectangle as sortable strings. A colour given
 * as Color is stored as the nearest palette index, while the integer overloads store the index as
 * given. The last test formats through the current selection instead of named cells.
 */
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ExcelIO.Tests
{
    /// <summary>Fonts, background colours, alignment and borders, on cells and on the selected range.</summary>
    public class FormatTests : ExcelTestBase
    {
        /// <summary>
        /// With a null element name, the attribute is read from the cell itself.
        /// </summary>
        static string Attr(XElement cell, string sElement, string sName)
        {
            XElement e = cell == null ? null : sElement == null ? cell : cell.Element(sElement);
            return e == null ? null : (string)e.Attribute(sName);
        }

        /// <summary>The drawn edges of the cells of a range, as "column,row:edge index".</summary>
        static string[] Edges(XElement sheet, int nCol1, int nRow1, int nCol2, int nRow2)
        {
            // Only Border elements that carry a LineStyle count as drawn. The string sort compares
            // character by character, so "3,2:10" comes before "3,2:8", which is why the expected
            // lists put index 10 before 8.
            return sheet.Elements("Cell").Where(c => (int)c.Attribute("Col") >= nCol1 && (int)c.Attribute("Col") <= nCol2 && (int)c.Attribute("Row") >= nRow1 && (int)c.Attribute("Row") <= nRow2)
                .SelectMany(c => c.Elements("Border").Where(b => b.Attribute("LineStyle") != null).Select(b => (int)c.Attribute("Col") + "," + (int)c.Attribute("Row") + ":" + (int)b.Attribute("Index")))
                .OrderBy(s => s).ToArray();
        }

        [Fact]
        public void FontsAreSetOnTheCellsAndPartFontsOnlyOnTheirCharacters()
        {
            NewBook();
            // The (column, row) overload with (1, 2) targets A2.
            m_excel.SetCellFontSize("A1", 14);
            m_excel.SetCellFontSize(1, 2, 9);
            m_excel.SetCellFontColor("A3", Color.Blue);
            // The near-red (250, 10, 10) maps to index 3 and Color.Blue above to 5, while the
            // integer 10 is kept as 10.
            m_excel.SetCellFontColor(1, 4, Color.FromArgb(250, 10, 10));
            m_excel.SetCellFontColor(1, 5, 10);
            // The number after the strikethrough flag picks the script: 1 gives Superscript and 2
            // (in B2 below) gives Subscript. The next number becomes Underline 2, and Lime becomes
            // ColorIndex 4.
            m_excel.SetCellFont("B1", "Arial", "Bold", 12, true, 1, 2, Color.Lime);
            m_excel.SetCellFont(2, 2, "Courier", "Italic", 8, false, 2, 0, Color.Black);
            m_excel.SetCellValue("C1", "H2O m2");
            // Only characters 2 to 4 (start 2, length 3) get Arial in index 3, and the cell gets
            // no Font element of its own.
            m_excel.SetCellPartFont("C1", 2, 3, "Arial", "Regular", 10, false, 0, 1, Color.Red);
            m_excel.SetCellPartSuperScript("C2", 1, 2);
            // (3, 3, 3, 1) is C3 with start 3 and length 1.
            m_excel.SetCellPartSubScript(3, 3, 3, 1);
            // The flags are italic, bold and underline, in that order.
            m_excel.SetCellFontStyle("D1", true, false, true);
            m_excel.SetCellFontStyle(4, 2, false, true, false);
            XElement sheet = Sheet(SaveAndRead(), "Sheet1");

            Assert.Equal(new[] { "14", "9" }, new[] { 1, 2 }.Select(r => Attr(CellOf(sheet, 1, r), "Font", "Size")));
            Assert.Equal(new[] { "5", "3", "10" }, new[] { 3, 4, 5 }.Select(r => Attr(CellOf(sheet, 1, r), "Font", "ColorIndex")));
            // The attributes are joined and compared whole, so both their set and their order are
            // fixed.
            Assert.Equal("Name=Arial FontStyle=Bold Size=12 Strikethrough=True Superscript=True Subscript=False Underline=2 ColorIndex=4",
                string.Join(" ", CellOf(sheet, 2, 1).Element("Font").Attributes().Select(a => a.Name + "=" + a.Value)));
            Assert.Equal(new[] { "Courier", "True" }, new[] { "Name", "Subscript" }.Select(s => Attr(CellOf(sheet, 2, 2), "Font", s)));

            XElement part = CellOf(sheet, 3, 1).Element("Characters");
            Assert.Equal(new[] { "2", "3", "Arial", "3" }, new[] { (string)part.Attribute("Start"), (string)part.Attribute("Length"), Attr(part, "Font", "Name"), Attr(part, "Font", "ColorIndex") });
            Assert.Null(CellOf(sheet, 3, 1).Element("Font"));
            Assert.Equal("True", Attr(CellOf(sheet, 3, 2).Element("Characters"), "Font", "Superscript"));
            Assert.Null(CellOf(sheet, 3, 2).Element("Font"));
            Assert.Equal(new[] { "3", "1", "True" }, new[] { "Start", "Length" }.Select(s => Attr(CellOf(sheet, 3, 3), "Characters", s)).Concat(new[] { Attr(CellOf(sheet, 3, 3).Element("Characters"), "Font", "Subscript") }));
            Assert.Equal(new[] { "True", "False", "True" }, new[] { "Italic", "Bold", "Underline" }.Select(s => Attr(CellOf(sheet, 4, 1), "Font", s)));
            Assert.Equal("True", Attr(CellOf(sheet, 4, 2), "Font", "Bold"));
        }

        [Fact]
        public void BackColorsTakeTheNearestPaletteColourOnTheirCellsOnly()
        {
            NewBook();
            // (250, 250, 5) maps to index 6 and Color.Red to 3, while the integers 7 and 8 are
            // stored unchanged.
            m_excel.SetCellBackColor("A1", Color.FromArgb(250, 250, 5));
            m_excel.SetCellBackColor("A2", 7);
            m_excel.SetCellBackColor(1, 3, Color.Red);
            m_excel.SetCellBackColor(1, 4, 8);
            // Columns 2 to 3 and rows 1 to 2 cover B1:C2, and navy (0, 0, 120) maps to 11; D1,
            // just outside, gets no cell at all.
            m_excel.SetCellBackColor(2, 3, 1, 2, Color.FromArgb(0, 0, 120));
            XElement sheet = Sheet(SaveAndRead(), "Sheet1");
            Assert.Equal(new[] { "6", "7", "3", "8" }, new[] { 1, 2, 3, 4 }.Select(r => Attr(CellOf(sheet, 1, r), "Interior", "ColorIndex")));
            Assert.Equal(new[] { "11", "11", "11", "11", null }, new[] { CellOf(sheet, 2, 1), CellOf(sheet, 3, 1), CellOf(sheet, 2, 2), CellOf(sheet, 3, 2), CellOf(sheet, 4, 1) }.Select(c => Attr(c, "Interior", "ColorIndex")));
        }

        [Fact]
        public void AlignmentsMapEachValueToExcels()
        {
            NewBook();
            // Column n + 1 gets code n, horizontal in row 1 and vertical in row 2, so the saved
            // values list the mapping of 0 to 3 in order.
            for (int n = 0; n < 4; n++)
            {
                m_excel.SetCellHorizontalAlignment(n + 1, 1, n);
                m_excel.SetCellVerticalAlignment(n + 1, 2, n);
            }
            XElement sheet = Sheet(SaveAndRead(), "Sheet1");
            Assert.Equal(new[] { "1", "-4131", "-4108", "-4152" }, Enumerable.Range(1, 4).Select(c => Attr(CellOf(sheet, c, 1), null, "HorizontalAlignment")));
            Assert.Equal(new[] { "-4130", "-4160", "-4108", "-4107" }, Enumerable.Range(1, 4).Select(c => Attr(CellOf(sheet, c, 2), null, "VerticalAlignment")));
        }

        [Fact]
        public void EachBorderCodeDrawsItsEdgesAndDeleteBorderLineRemovesTheSame()
        {
            NewBook();
            // One entry per border code 1 to 9 on B2:C3, in the order Edges sorts them; code 9
            // draws the outline of the block.
            string[][] expected =
            {
                new[] { "2,2:8", "3,2:8" }, new[] { "2,3:9", "3,3:9" }, new[] { "2,2:7", "2,3:7" }, new[] { "3,2:10", "3,3:10" },
                new[] { "2,2:6", "2,3:6", "3,2:6", "3,3:6" }, new[] { "2,2:5", "2,3:5", "3,2:5", "3,3:5" },
                new[] { "2,2:10", "2,3:10" }, new[] { "2,2:9", "3,2:9" },
                new[] { "2,2:7", "2,2:8", "2,3:7", "2,3:9", "3,2:10", "3,2:8", "3,3:10", "3,3:9" },
            };
            for (int nCode = 1; nCode <= 9; nCode++)
            {
                // The arguments 2 and 3 come back as LineStyle -4115 and Weight -4138, and Red as
                // index 3.
                m_excel.DrawBorderLine(2, 2, 3, 3, 2, 3, Color.Red, nCode);
                XElement sheet = Sheet(SaveAndRead(), "Sheet1");
                Assert.Equal(expected[nCode - 1], Edges(sheet, 2, 2, 3, 3));
                Assert.Equal(new[] { "-4115", "-4138", "3" }, new[] { "LineStyle", "Weight", "ColorIndex" }.Select(s => (string)sheet.Descendants("Border").First().Attribute(s)));
                // Each code is removed with the same code, except the code 9 outline, which code
                // 10 removes; the range is empty before the next code draws.
                m_excel.DeleteBorderLine(2, 2, 3, 3, nCode == 9 ? 10 : nCode);
                Assert.Empty(Edges(Sheet(SaveAndRead(), "Sheet1"), 2, 2, 3, 3));
            }
            m_excel.DrawBorderLine(2, 2, 3, 3, 1, 2, Color.Black, 9);
            m_excel.DrawBorderLine(2, 2, 3, 3, 1, 2, Color.Black, 7);
            m_excel.DrawBorderLine(2, 2, 3, 3, 1, 2, Color.Black, 5);
            // Code 0 removes the outline and the code 7 edges but keeps the index-6 edges of code
            // 5.
            m_excel.DeleteBorderLine(2, 2, 3, 3, 0);
            Assert.Equal(expected[4], Edges(Sheet(SaveAndRead(), "Sheet1"), 2, 2, 3, 3));
        }

        [Fact]
        public void TheSelectedRangeIsFormatted()
        {
            NewBook();
            // Called before any SelectRange, this leaves no A1 cell in the saved sheet.
            m_excel.SetCellFontColor(Color.Red);
            m_excel.SelectRange(2, 2, 3, 3);
            // The selection overloads act on B2:C3, and code 9 draws the same outline as in the
            // border test.
            m_excel.DrawBorderLine(1, 2, Color.Black, 9);
            m_excel.SetCellFontColor(Color.Red);
            m_excel.SetCellBackColor(6);
            m_excel.SetCellFontStyle(true, true, false);
            // The list source is saved with a leading "=", the message as ErrorMessage, and the
            // validation Type as 3.
            m_excel.SetListValidation(true, 1, "Title", "Pick one", "$A$1:$A$3");
            m_excel.SelectRange(5, 5, 5, 5);
            // Selecting E5 moves the later calls there, so Lime (index 4) reaches only E5.
            m_excel.SetCellBackColor(Color.Lime);
            XElement sheet = Sheet(SaveAndRead(), "Sheet1");

            Assert.Equal(new[] { "2,2:7", "2,2:8", "2,3:7", "2,3:9", "3,2:10", "3,2:8", "3,3:10", "3,3:9" }, Edges(sheet, 2, 2, 3, 3));
            foreach (XElement cell in new[] { CellOf(sheet, 2, 2), CellOf(sheet, 3, 2), CellOf(sheet, 2, 3), CellOf(sheet, 3, 3) })
            {
                Assert.Equal(new[] { "3", "True", "True", "False" }, new[] { "ColorIndex", "Italic", "Bold", "Underline" }.Select(s => Attr(cell, "Font", s)));
                Assert.Equal("6", Attr(cell, "Interior", "ColorIndex"));
                Assert.Equal(new[] { "3", "=$A$1:$A$3", "Pick one" }, new[] { "Type", "Formula1", "ErrorMessage" }.Select(s => Attr(cell, "Validation", s)));
            }
            Assert.Null(CellOf(sheet, 1, 1));
            Assert.Equal("4", Attr(CellOf(sheet, 5, 5), "Interior", "ColorIndex"));
        }
    }
}
