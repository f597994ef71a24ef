/*
 * Checks ExcelIO's lifecycle and workbook calls against files in the test's own folder, with each
 * test working through the shared m_excel instance and the PathOf helper. Most tests follow one
 * order: StartUpExcel, then open or add a book, then act. ShutDownExcel ends the session before
 * the file is reopened to read back what reached disk. SavedBook prepares input files with a
 * separate ExcelIO, so m_excel's own state is untouched by that setup. Results are checked through
 * ExcelIO's getters and also directly, on disk or in the process list.
 */
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace ExcelIO.Tests
{
    /// <summary>Starting and stopping Excel, and opening, adding, saving and closing workbooks.</summary>
    public class ApplicationTests : ExcelTestBase
    {
        /// <summary>A workbook file whose first sheet has the value in A1, written by another ExcelIO.</summary>
        string SavedBook(string sName, string sValue)
        {
            // A second instance writes the file and is shut down before the path is returned, so
            // the file is no longer held open when a test opens it.
            ExcelIO excel = new ExcelIO();
            excel.StartUpExcel(false);
            excel.AddNewWorkBook();
            excel.SetCellValue("A1", sValue);
            // The assert stops the test here on a failed save rather than later at OpenFile.
            Assert.True(excel.SaveWorkbook(PathOf(sName)));
            excel.ShutDownExcel(true);
            return PathOf(sName);
        }

        [Fact]
        public void StartUpReportsTheVersionAndShutDownStopsExcel()
        {
            Assert.False(m_excel.IsStartUp());
            Assert.True(m_excel.StartUpExcel(false));
            Assert.True(m_excel.IsStartUp());
            // The same version is expected from the started instance and from the static
            // GetOfficeVersion, which is marked obsolete, so warning 618 is silenced just around
            // that call.
            Assert.Equal(16, m_excel.GetVersion());
#pragma warning disable 618
            Assert.Equal(16, ExcelIO.GetOfficeVersion());
#pragma warning restore 618
            m_excel.ShutDownExcel(true);
            Assert.False(m_excel.IsStartUp());
            // After a forced shutdown no Excel.Application is registered as active, so fetching it
            // throws COMException.
            Assert.Throws<COMException>(() => Marshal.GetActiveObject("Excel.Application"));
        }

        [Fact]
        public void ShutDownSavesTheOpenedBookUnlessForced()
        {
            // Three sessions run on one file. A non-forced shutdown keeps the "saved" edit, a
            // forced one discards the "dropped" edit, and the third session reads back which edit
            // reached disk.
            string sFile = SavedBook("book.xlsx", "first");
            m_excel.StartUpExcel(false);
            m_excel.OpenFile(sFile);
            m_excel.SetCellValue("A1", "saved");
            m_excel.ShutDownExcel(false);
            m_excel.StartUpExcel(false);
            m_excel.OpenFile(sFile);
            m_excel.SetCellValue("A1", "dropped");
            m_excel.ShutDownExcel(true);
            m_excel.StartUpExcel(false);
            m_excel.OpenFile(sFile);
            Assert.Equal("saved", m_excel.GetCellValue("A1"));
        }

        [Fact]
        public void ShutDownLeavesAVisibleExcelToTheUser()
        {
            // Started visible, a non-forced shutdown leaves Excel running with its one added book.
            // The test takes that instance over by its ProgID and must Quit it in finally, or it
            // would outlive the test.
            m_excel.StartUpExcel(true);
            m_excel.AddNewWorkBook();
            m_excel.ShutDownExcel(false);
            Application app = (Application)Marshal.GetActiveObject("Excel.Application");
            try
            {
                Assert.Equal(1, app.Workbooks.Count);
            }
            finally
            {
                app.Quit();
            }
        }

        [Fact]
        public void IsProcExcelOnlyWhileAProcessNamedExcelRuns()
        {
            Assert.False(m_excel.IsProcExcel());
            // A copy of sleep renamed EXCEL is enough to make IsProcExcel true. The argument 30
            // keeps it alive for the check, and Kill plus WaitForExit make sure it is gone before
            // the last assert.
            File.Copy("/bin/sleep", PathOf("EXCEL"));
            using (Process proc = Process.Start(PathOf("EXCEL"), "30"))
            {
                try
                {
                    Assert.True(m_excel.IsProcExcel());
                }
                finally
                {
                    proc.Kill();
                    proc.WaitForExit();
                }
            }
            Assert.False(m_excel.IsProcExcel());
        }

        [Fact]
        public void CheckExcelBookStartFindsAnOpenBookByItsPath()
        {
            string sFile = SavedBook("book.xlsx", "x");
            // The result is 0 with no Excel running and 0 with Excel running but the book not
            // open. It becomes 1 only once that path is opened, and any other path still gives 0.
            Assert.Equal(0, m_excel.CheckExcelBookStart(sFile));
            m_excel.StartUpExcel(false);
            Assert.Equal(0, m_excel.CheckExcelBookStart(sFile));
            m_excel.OpenFile(sFile);
            Assert.Equal(1, m_excel.CheckExcelBookStart(sFile));
            Assert.Equal(0, m_excel.CheckExcelBookStart(PathOf("other.xlsx")));
        }

        [Fact]
        public void AddNewWorkBookOnlyWithoutABookAndAddWorkbookFromATemplate()
        {
            string sTemplate = SavedBook("template.xlsx", "from template");
            m_excel.StartUpExcel(false);
            // AddNewWorkBook succeeds only while no book is open. AddWorkbook fails for a missing
            // template and otherwise builds a book holding the template's A1, which does not count
            // as the template path being open.
            Assert.True(m_excel.AddNewWorkBook());
            Assert.False(m_excel.AddNewWorkBook());
            Assert.False(m_excel.AddWorkbook(PathOf("missing.xlsx")));
            Assert.True(m_excel.AddWorkbook(sTemplate));
            Assert.Equal("from template", m_excel.GetCellValue("A1"));
            Assert.Equal(0, m_excel.CheckExcelBookStart(sTemplate));
        }

        [Fact]
        public void OpenFilesAndCloseThem()
        {
            File.WriteAllLines(PathOf("data.csv"), new[] { "name,count", "pears,3" });
            string sFile = SavedBook("book.xlsx", "x");
            m_excel.StartUpExcel(false);
            // Missing files make both open calls return false instead of throwing.
            Assert.False(m_excel.OpenFile(PathOf("missing.xlsx")));
            Assert.False(m_excel.OpenCsvFile(PathOf("missing.csv")));
            Assert.True(m_excel.OpenCsvFile(PathOf("data.csv")));
            // The csv's second row is parsed, so B2 comes back as the double 3.0 rather than the
            // text "3".
            Assert.Equal(3.0, m_excel.GetCellValue("B2"));
            Assert.True(m_excel.CloseWorkbook());
            Assert.Equal(0, m_excel.CheckExcelBookStart(PathOf("data.csv")));
            Assert.True(m_excel.OpenFile(sFile));
            // CloseWorkbook closes the current book and CloseFile closes by path. With both
            // closed, AddNewWorkBook succeeds again under its no-open-book rule.
            Assert.True(m_excel.CloseFile(sFile));
            Assert.Equal(0, m_excel.CheckExcelBookStart(sFile));
            Assert.True(m_excel.AddNewWorkBook());
        }

        [Fact]
        public void SaveWorkbookWritesTheCellsInTheFormatAskedFor()
        {
            // One book is saved four ways and the files are compared by the FileFormat attribute
            // on their XML root, which is absent for the default save.
            NewBook();
            m_excel.SetCellValue("A1", "kept");
            m_excel.SetCellValue("B2", 2.5);
            Assert.True(m_excel.SaveWorkbook(PathOf("new.xlsx")));
            Assert.True(m_excel.SaveAs2003Xls(PathOf("excel8.xls")));
            Assert.True(m_excel.SaveCSVtoWorkbook(PathOf("normal.xls")));
            m_excel.SetSaveOfficeNo(ExcelIO.OFFICE_2003_NO);
            Assert.True(m_excel.SaveWorkbook(PathOf("old.xls")));
            // Shutting down first lets every file be read back without the session holding it.
            m_excel.ShutDownExcel(true);

            Assert.Null(XDocument.Load(PathOf("new.xlsx")).Root.Attribute("FileFormat"));
            Assert.Equal("56", (string)XDocument.Load(PathOf("excel8.xls")).Root.Attribute("FileFormat"));
            Assert.Equal("-4143", (string)XDocument.Load(PathOf("normal.xls")).Root.Attribute("FileFormat"));
            Assert.Equal("-4143", (string)XDocument.Load(PathOf("old.xls")).Root.Attribute("FileFormat"));
            // Each saved format must reopen with both the text and the number intact.
            foreach (string sName in new[] { "new.xlsx", "excel8.xls", "normal.xls", "old.xls" })
            {
                m_excel.StartUpExcel(false);
                Assert.True(m_excel.OpenFile(PathOf(sName)));
                Assert.Equal("kept", m_excel.GetCellValue("A1"));
                Assert.Equal(2.5, m_excel.GetCellValue("B2"));
                m_excel.ShutDownExcel(true);
            }
        }

        [Fact]
        public void SaveWorkbookWithoutANameSavesTheOpenedFile()
        {
            string sFile = SavedBook("book.xlsx", "before");
            NewBook();
            // A new book has no path, so a save without a name fails. For a book opened from a
            // file, the same call writes back to that file.
            Assert.False(m_excel.SaveWorkbook());
            m_excel.ShutDownExcel(true);
            m_excel.StartUpExcel(false);
            m_excel.OpenFile(sFile);
            m_excel.SetCellValue("A1", "after");
            Assert.True(m_excel.SaveWorkbook());
            m_excel.ShutDownExcel(true);
            m_excel.StartUpExcel(false);
            m_excel.OpenFile(sFile);
            Assert.Equal("after", m_excel.GetCellValue("A1"));
        }

        [Fact]
        public void SaveAsPdfWritesAPdfBesideTheFileListingTheCells()
        {
            NewBook();
            m_excel.SetCellValue("B3", "total");
            // The PDF is written beside the named file with its extension changed, so report.xlsx
            // gives report.pdf, and its text lists the cell as (address: value).
            Assert.True(m_excel.SaveAsPdf(PathOf("report.xlsx")));
            string sPdf = File.ReadAllText(PathOf("report.pdf"));
            Assert.StartsWith("%PDF-", sPdf);
            Assert.Contains("(B3: total)", sPdf);
        }

        [Fact]
        public void ReCalculationModeIsSetAndRead()
        {
            m_excel.StartUpExcel(false);
            // A fresh session reports automatic calculation, and the mode is set and read as the
            // raw int of the enumeration.
            Assert.Equal((int)XlCalculation.xlCalculationAutomatic, m_excel.GetReCalculationMode());
            m_excel.SetReCalculationMode(-4135); // xlCalculationManual
            Assert.Equal(-4135, m_excel.GetReCalculationMode());
        }
    }
}
