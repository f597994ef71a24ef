using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

// One Excel at a time: the stand-in, like Excel, is found by the newest running application.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExcelIO.Tests
{
    /// <summary>A temporary folder and an ExcelIO that is shut down after each test.</summary>
    public abstract class ExcelTestBase : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, so the saved files of one test never meet
        /// another's.
        /// </summary>
        protected readonly string m_sDir = Path.Combine(Path.GetTempPath(), "ExcelIOTests", Guid.NewGuid().ToString("N"));
        protected readonly ExcelIO m_excel = new ExcelIO();

        protected ExcelTestBase()
        {
            Directory.CreateDirectory(m_sDir);
        }

        protected string PathOf(string sName)
        {
            return Path.Combine(m_sDir, sName);
        }

        /// <summary>Excel started hidden with a new workbook whose first sheet is the active one.</summary>
        protected ExcelIO NewBook()
        {
            Assert.True(m_excel.StartUpExcel(false));
            Assert.True(m_excel.AddNewWorkBook());
            Assert.True(m_excel.SetActiveSheet(1));
            return m_excel;
        }

        /// <summary>Saves the workbook and reads the file back as the stand-in wrote it.</summary>
        protected XElement SaveAndRead()
        {
            // Every save overwrites the same file, so each read shows the workbook's latest state.
            string sFile = PathOf("saved.xlsx");
            Assert.True(m_excel.SaveWorkbook(sFile));
            return XDocument.Load(sFile).Root;
        }

        protected static XElement Sheet(XElement book, string sName)
        {
            return book.Elements("Worksheet").Single(s => (string)s.Attribute("Name") == sName);
        }

        protected static XElement CellOf(XElement sheet, int nCol, int nRow)
        {
            // Column first, then row. Returns null when the sheet has no element for that cell.
            return sheet.Elements("Cell").SingleOrDefault(c => (int)c.Attribute("Row") == nRow && (int)c.Attribute("Col") == nCol);
        }

        public void Dispose()
        {
            // This runs after every test, pass or fail, so no Excel started by a test outlives it.
            m_excel.ShutDownExcel(true);
            Directory.Delete(m_sDir, true);
        }
    }
}
