/*
 * Holds the state and lifecycle of one automated Excel instance. StartUpExcel creates the
 * application with prompts and events switched off. A workbook is then opened, created or based on
 * a template into m_pBook. ShutDownExcel releases the stored COM wrappers and quits Excel when it
 * was started hidden. Sheet methods find sheets by name through _getSheetIndex, whose 1-based
 * positions match Worksheets.get_Item, and keep the last activated sheet in m_pSheet. Save methods
 * choose a file format from the running version and saveOfficeKind, and private helpers turn
 * colours, border codes and column numbers into Excel values.
 */
using System;
using System.IO;
using System.Diagnostics;
using Microsoft.Office.Interop.Excel;

namespace ExcelIO
{
    public partial class ExcelIO
    {
        /// <summary>
        /// Major version numbers as produced by _getVersionNo. SaveWorkbook compares against
        /// OFFICE_2003_NO and OFFICE_2007_NO.
        /// </summary>
        public const int OFFICE_UNDEFINE = -9;
        public const int OFFICE_97_NO = 8;
        public const int OFFICE_2000_NO = 9;
        public const int OFFICE_2002_NO = 10;
        public const int OFFICE_2003_NO = 11;
        public const int OFFICE_2007_NO = 12;
        public const int OFFICE_2010_NO = 14;
        private const int MAX_PAGENUM = 1026; // Excel の手動改ページの上限
        /// <summary>
        /// Created by StartUpExcel. IsStartUp reports whether it is set, and ShutDownExcel nulls
        /// it.
        /// </summary>
        private Application m_pExcelApp;
        /// <summary>
        /// The current workbook. It is replaced by OpenFile, AddNewWorkBook and AddWorkbook, and
        /// nulled by CloseWorkbook, CloseFile and ShutDownExcel.
        /// </summary>
        private Workbook m_pBook;
        /// <summary>
        /// The sheet from the last successful SetActiveSheet, which GetSheetName() reads.
        /// </summary>
        private Worksheet m_pSheet;
        private Microsoft.Office.Interop.Excel.ChartObject m_pChartObj;
        private Range m_pSelectRange;
        /// <summary>
        /// Only when this is false does ShutDownExcel close the workbook and quit Excel, so a
        /// visible instance is left running.
        /// </summary>
        private bool m_bVisible;

        /// <summary>
        /// Path from the last successful OpenFile. SaveWorkbook() saves back to it, and
        /// ShutDownExcel looks up its file name among open books.
        /// </summary>
        private string m_sOpenFile = "";
        /// <summary>
        /// This is -1 until StartUpExcel stores the running version, and SetSaveOfficeNo can
        /// override it. SaveWorkbook reads it to choose between the default format and
        /// xlWorkbookNormal.
        /// </summary>
        private int saveOfficeKind = -1;

        public ExcelIO()
        {
        }

        ~ExcelIO()
        {
        }

        /// <summary>
        /// Any exception while creating or configuring Excel returns false, and the caller should
        /// check IsStartUp before other calls.
        /// </summary>
        public bool StartUpExcel(bool bVisible)
        {
            try {
                m_pExcelApp = new ApplicationClass();
                if (m_pExcelApp != null) {
                    m_bVisible = bVisible;
                    m_pExcelApp.Visible = bVisible;
                    // With alerts, events and link-update prompts off, operations such as SaveAs
                    // over an existing file run without dialogs. Screen updating is on only for a
                    // visible instance.
                    m_pExcelApp.DisplayAlerts = false;
                    m_pExcelApp.ScreenUpdating = bVisible;
                    m_pExcelApp.EnableEvents = false;
                    m_pExcelApp.AskToUpdateLinks = false;
                    // Takes whatever workbook is active in the new instance, which may be none.
                    // AddNewWorkBook only creates a workbook while m_pBook is null.
                    m_pBook = m_pExcelApp.ActiveWorkbook;
                    saveOfficeKind = GetVersion();
                    return true;
                }
            }
            catch(Exception) {
                return false;
            }
            return false;
        }

        /// <summary> Excel 起動成否の取得 </summary>
        /// <returns> true:成功 false:失敗 </returns>
        public bool IsStartUp() { return (m_pExcelApp != null); }

        /// <summary>
        /// Overrides the version used by SaveWorkbook to pick a format. For example, OFFICE_2003_NO
        /// on a newer Excel makes it save as xlWorkbookNormal.
        /// </summary>
        public void SetSaveOfficeNo(int no)
        {
            saveOfficeKind = no;
        }

        /// <summary>
        /// Releases the stored range, chart and sheet first, then the workbook, then the
        /// application, nulling each field. Any exception is swallowed, so shutdown never throws.
        /// </summary>
        public void ShutDownExcel(bool bForce)
        {
            try {
                if (m_pSelectRange != null) {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(m_pSelectRange)) {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(m_pSelectRange);
                    }
                    m_pSelectRange = null;
                }
                if (m_pChartObj != null) {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(m_pChartObj)) {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(m_pChartObj);
                    }
                    m_pChartObj = null;
                }
                if (m_pSheet != null) {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(m_pSheet)) {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(m_pSheet);
                    }
                    m_pSheet = null;
                }
                if (m_pBook != null) {
                    // This branch runs for a hidden instance only. The book is closed when
                    // CheckExcelBookStart finds a book with the opened file's name. bForce true
                    // closes without saving, false saves, and COM errors from closing are ignored.
                    if (!m_bVisible) {
                        try {
                            if (CheckExcelBookStart(m_sOpenFile) > 0) {
                                m_pBook.Close(bForce ? Microsoft.Office.Core.MsoTriState.msoFalse : Microsoft.Office.Core.MsoTriState.msoTrue, System.Type.Missing, System.Type.Missing);
                            }
                        }
                        catch (System.Runtime.InteropServices.COMException) {
                        }
                    }
                    if (System.Runtime.InteropServices.Marshal.IsComObject(m_pBook)) {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(m_pBook);
                    }
                    m_pBook = null;
                }
                if (m_pExcelApp != null) {
                    // Quit is called only for a hidden instance. The settings are restored in both
                    // cases because a visible Excel stays running for the user.
                    if (!m_bVisible) {
                        m_pExcelApp.Quit();
                    }
                    m_pExcelApp.ScreenUpdating = true;
                    m_pExcelApp.DisplayAlerts = true;
                    m_pExcelApp.AskToUpdateLinks = true;
                    m_pExcelApp.EnableEvents = true;
                    if (System.Runtime.InteropServices.Marshal.IsComObject(m_pExcelApp)) {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(m_pExcelApp);
                    }
                    m_pExcelApp = null;
                }
                // Collecting here lets the runtime finalise any COM wrappers that were not
                // released explicitly.
                GC.Collect();
            }
            catch (Exception exc) {
                exc.ToString();
            }
        }

        /// <summary>
        /// Returns true when any process named EXCEL exists, including ones this class did not
        /// start.
        /// </summary>
        public bool IsProcExcel()
        {
            System.Diagnostics.Process[] excelProcs = System.Diagnostics.Process.GetProcessesByName("EXCEL");
            foreach (Process proc in excelProcs) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns 1 when a running Excel has a book with this file name open. It returns 0 when
        /// none does or no Excel is running, and -1 when the call is rejected or fails with a
        /// non-COM error.
        /// </summary>
        public int CheckExcelBookStart(string sFileName)
        {
            int iStart = 0;
            string sBookName = sFileName;
            // Keeps the part after the last backslash or slash, e.g. "dir\\a.xlsx" becomes
            // "a.xlsx". A separator at position 0 is left in place because iSep must be above 0.
            int iSep = sBookName.LastIndexOfAny(new[] { '\\', '/' });
            if (iSep > 0) {
                sBookName = sBookName.Remove(0, iSep + 1);
            }
            Application excelApp = null;
            try {
                // GetActiveObject attaches to the Excel instance registered as running, which need
                // not be m_pExcelApp.
                excelApp = (Application)System.Runtime.InteropServices.Marshal.GetActiveObject("Excel.Application");
                if (excelApp != null) {
                    long iBookCount = excelApp.Workbooks.Count;
                    bool bExistBook = false;
                    // Workbooks is 1-based. Book names are compared exactly, and each workbook
                    // wrapper is released before the comparison result is used.
                    for (int i = 1; i <= iBookCount; i++) {
                        Workbook wk = excelApp.Workbooks.get_Item(i);
                        string sname = wk.Name;
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(wk);
                        if (sname == sBookName) {
                            bExistBook = true;
                            break;
                        }
                    }
                    if (!bExistBook) {
                        iStart = 0;
                    }
                    else {
                        iStart = 1;
                    }
                }
                else {
                    iStart = 0;
                }
            }
            catch (System.Runtime.InteropServices.COMException e) {
                int iErr = e.ErrorCode;
                // The two codes marked as call rejections give -1, the code marked for
                // GetActiveObject gives 0, and any other COM error keeps the initial 0.
                switch (iErr) {
                    case -2147418111: // 繰返された呼出しが呼出し側から拒否されました。
                    case -2147417846: // スレッドが拒否されました。
                        iStart = -1;
                        break;

                    case -2147221021: // GetActiveObject で呼び出されたオブジェクトを識別する CLSID がもぬけの殻である。
                        iStart = 0;
                        break;

                    default:
                        break;
                }
            }
            catch (Exception) {
                iStart = -1;
            }
            finally {
                if (excelApp != null) {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(excelApp)) {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(excelApp);
                    }
                    excelApp = null;
                }
            }
            return iStart;
        }

        /// <summary> Excel バージョン番号の取得 </summary>
        public int GetVersion()
        {
            // Returns -1 before StartUpExcel has run; otherwise it parses the application's
            // Version string.
            int iVersion = -1;
            if (m_pExcelApp != null) {
                iVersion = _getVersionNo(m_pExcelApp.Version);
            }
            return iVersion;
        }

        /// <summary>
        /// Takes the text before the first dot and parses it. "16.0" gives 16, a string without a
        /// dot is parsed whole, and unparsable text gives -1.
        /// </summary>
        private static int _getVersionNo(string version)
        {
            int iVersion = -1;
            string svers = version;
            int isp = version.IndexOf('.');
            if (isp >= 0) {
                svers = version.Substring(0, isp);
            }
            if (!Int32.TryParse(svers, out iVersion)) {
                return -1;
            }

            return iVersion;
        }

        [Obsolete("※GetVersion()へ移管")]
        public static int GetOfficeVersion()
        {
            // Starts its own temporary Excel, reads the version and quits it. Errors print a stack
            // trace to the console and leave -1.
            int iVersion = -1;

            try {
                Application excelApp = new ApplicationClass();
                if (excelApp != null) {
                    iVersion = _getVersionNo(excelApp.Version);

                    excelApp.Quit();
                }
                if (System.Runtime.InteropServices.Marshal.IsComObject(excelApp)) {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(excelApp);
                }
                excelApp = null;
            }
            catch (Exception e) {
                System.Console.Out.WriteLine(e.StackTrace);
            }

            return iVersion;
        }

        public bool OpenFile(string sFileName)
        {
            try {
                // Every optional Open argument is left to Excel's default. The path is recorded in
                // m_sOpenFile only when opening succeeds.
                m_pBook = m_pExcelApp.Workbooks.Open(sFileName, Type.Missing, Type.Missing,
                                                             Type.Missing, Type.Missing, Type.Missing,
                                                             Type.Missing, Type.Missing, Type.Missing,
                                                             Type.Missing, Type.Missing, Type.Missing,
                                                             Type.Missing, Type.Missing, Type.Missing);
                m_sOpenFile = sFileName;
            }
            catch (Exception) {
                return false;
            }
            return true;
        }

        public bool OpenCsvFile(string sFileName)
        {
            // CSV files take the same Open path; SaveCSVtoWorkbook can later save them in workbook
            // format.
            return OpenFile(sFileName);
        }

        public bool AddNewWorkBook()
        {
            // Refuses while a workbook is already held, including one picked up at start-up.
            if (m_pBook != null) {
                return false;
            }
            try {
                // SheetsInNewWorkbook is an application setting, so it also applies to later new
                // workbooks in this instance.
                m_pExcelApp.SheetsInNewWorkbook = 1;
                m_pBook = m_pExcelApp.Workbooks.Add(Type.Missing);
            }
            catch (Exception) {
                return false;
            }
            return true;
        }

        public bool SaveWorkbook()
        {
            try {
                // Works only with a path recorded by OpenFile. Books from AddNewWorkBook or
                // AddWorkbook need SaveWorkbook(string).
                if(m_sOpenFile.Length > 0) {
                    return SaveWorkbook(m_sOpenFile);
                }
            }
            catch (Exception) {
                return false;
            }
            return false;
        }

        public bool SaveWorkbook(string sFileName)
        {
            try {
                // On a running version at or below OFFICE_2003_NO, SaveAs uses the default format.
                // On newer Excel it uses the default format when saveOfficeKind is at least
                // OFFICE_2007_NO, and xlWorkbookNormal otherwise. Any exception returns false.
                if (GetVersion() <= OFFICE_2003_NO) {
                    m_pBook.SaveAs(sFileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlExclusive, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                }
                else {
                    bool bOffice2007 = saveOfficeKind >= OFFICE_2007_NO;
                    m_pBook.SaveAs(sFileName, bOffice2007 ? Type.Missing : XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlExclusive, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                }
            }
            catch (Exception) {
                return false;
            }
            return true;
        }

        public bool SaveAs2003Xls(string sFileName)
        {
            try {
                // Always writes xlExcel8 format, whatever the running version or saveOfficeKind.
                m_pBook.SaveAs(sFileName, XlFileFormat.xlExcel8, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlExclusive, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            catch (Exception) {
                return false;
            }
            return true;
        }

        public bool SaveCSVtoWorkbook(string sFileName)
        {
            try {
                // Always writes xlWorkbookNormal, e.g. to turn a file opened with OpenCsvFile into
                // a workbook.
                m_pBook.SaveAs(sFileName, XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlExclusive, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            catch (Exception) {
                return false;
            }
            return true;
        }

        public bool SaveAsPdf(string sFileName)
        {
            // The PDF goes beside the given path with its extension replaced, so "out/report.xlsx"
            // becomes "out/report.pdf".
            string basepdf = Path.GetFileNameWithoutExtension(sFileName) + ".pdf";
            string pdfdoc = Path.Combine(Path.GetDirectoryName(sFileName), basepdf);

            bool bOK = true;
            try {
                // Exports the whole workbook at standard quality with document properties
                // included. Print areas are respected, and the PDF is not opened afterwards.
                m_pBook.ExportAsFixedFormat(XlFixedFormatType.xlTypePDF,
                                            pdfdoc,
                                            XlFixedFormatQuality.xlQualityStandard,
                                            true, false, Type.Missing, Type.Missing, false, Type.Missing);
            }
            catch (Exception) {
                bOK = false;
            }
            return bOK;
        }

        public bool CloseWorkbook()
        {
            bool bok = true;
            try {
                // Closes without saving. The finally block clears m_pBook even when Close fails.
                m_pBook.Close(false, Type.Missing, Type.Missing);
            }
            catch (Exception) {
                bok = false;
            }
            finally {
                if (m_pBook != null && System.Runtime.InteropServices.Marshal.IsComObject(m_pBook)) {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_pBook);
                }
                m_pBook = null;
            }
            return bok;
        }

        public bool CloseFile(string sFileName)
        {
            try {
                // Closes without saving. If Close throws, m_pBook is kept and false is returned.
                m_pBook.Close(false, sFileName, false);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_pBook);
                m_pBook = null;
            }
            catch (Exception) {
                return false;
            }
            return true;
        }

        public bool AddWorkbook(string sTemplateFileName)
        {
            if (!File.Exists(sTemplateFileName)) {
                return false;
            }

            // Workbooks.Add with a file creates a new workbook based on that template rather than
            // opening the file, and replaces m_pBook.
            m_pBook = m_pExcelApp.Workbooks.Add(sTemplateFileName);
            if (m_pBook != null) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Calculation modes pass through as the raw numeric values of XlCalculation.
        /// </summary>
        public int GetReCalculationMode() { return (int)m_pExcelApp.Calculation; }
        public void SetReCalculationMode(int nCalculation)
        {
            m_pExcelApp.Calculation = (Microsoft.Office.Interop.Excel.XlCalculation)nCalculation;
        }

        /// <summary>
        /// Maps a colour to the nearest entry of the 56-colour palette by Euclidean distance in RGB
        /// and returns its 1-based ColorIndex.
        /// </summary>
        private int getExcelColorIndex(System.Drawing.Color cr)
        {
            int iIdx = 1;
            double dDis = 0.0;
            System.Collections.Generic.List<System.Drawing.Color> aExcelColor = new System.Collections.Generic.List<System.Drawing.Color>();
            System.Collections.Generic.List<int> iIdxs = new System.Collections.Generic.List<int>();
            _getExcelColor(ref iIdxs, ref aExcelColor);

            bool bFind = false;
            // The tolerance starts at 0 and grows by 1 each pass until some entry is strictly
            // closer than it. Black, for example, fails at 0 and matches index 1 at tolerance 1.
            // Within a pass the first entry in list order wins, so of two identical palette
            // colours the lower index is returned.
            while (!bFind) {
                for (int i = 0; i < aExcelColor.Count; i++) {
                    double dUTemp = Math.Pow((cr.R - aExcelColor[i].R), 2.0) + Math.Pow((cr.G - aExcelColor[i].G), 2.0) + Math.Pow((cr.B - aExcelColor[i].B), 2.0);
                    if (Math.Sqrt(dUTemp) < dDis) {
                        iIdx = iIdxs[i];
                        bFind = true;
                        break;
                    }
                }
                dDis += 1.0;
            }
            return iIdx;
        }

        /// <summary>
        /// Fills two parallel lists: the indices 1 to 56, and 56 colours in the same order. Some
        /// colours appear at two indices.
        /// </summary>
        private void _getExcelColor(ref System.Collections.Generic.List<int> iIdx, ref System.Collections.Generic.List<System.Drawing.Color> aExcelColor)
        {
            for (int i = 0; i < 56; i++) {
                iIdx.Add(i + 1);
            }

            aExcelColor.Add(System.Drawing.Color.FromArgb(0, 0, 0));   //1
            aExcelColor.Add(System.Drawing.Color.FromArgb(255, 255, 255));   //2
            aExcelColor.Add(System.Drawing.Color.FromArgb(255, 0, 0));   //3
            aExcelColor.Add(System.Drawing.Color.FromArgb(0, 255, 0));   //4
            aExcelColor.Add(System.Drawing.Color.FromArgb(0, 0, 255));   //5
            aExcelColor.Add(System.Drawing.Color.FromArgb(255, 255, 0));   //6
            aExcelColor.Add(System.Drawing.Color.FromArgb(255, 0, 255));   //7
            aExcelColor.Add(System.Drawing.Color.FromArgb(0, 255, 255));   //8
            aExcelColor.Add(System.Drawing.Color.FromArgb(128, 0, 0));   //9
            aExcelColor.Add(System.Drawing.Color.FromArgb(0, 128, 0));   //10
            aExcelColor.Add(System.Drawing.Color.FromArgb(0, 0, 128));   //11
            aExcelColor.Add(System.Drawing.Color.FromArgb(128, 128, 0));   //12
            aExcelColor.Add(System.Drawing.Color.FromArgb(128, 0, 128));   //13
            aExcelColor.Add(System.Drawing.Color.FromArgb(0, 128, 128));   //14
            aExcelColor.Add(System.Drawing.Color.FromArgb(192, 192, 192));   //15
            aExcelColor.Add(System.Drawing.Color.FromArgb(128, 128, 128));   //16
            aExcelColor.Add(System.Drawing.Color.FromArgb(153, 153, 255));   //17
            aExcelColor.Add(System.Drawing.Color.FromArgb(153, 51, 102));   //18
            aExcelColor.Add(System.Drawing.Color.FromArgb(255, 255, 204));   //19
            aExcelColor.Add(System.Drawing.Color.FromArgb(204, 255, 255));   //20
            aExcelColor.Add(System.Drawing.Color.FromArgb(102, 0, 102));   //21
            aExcelColor.Add(System.Drawing.Color.FromArgb(255, 128, 128));   //22
            aExcelColor.Add(System.Drawing.Color.FromArgb(0, 102, 204));   //23
            aExcelColor.Add(System.Drawing.Color.FromArgb(204, 204, 255));   //24
            aExcelColor.Add(System.Drawing.Color.FromArgb(0, 0, 128));   //25
            aExcelColor.Add(System.Drawing.Color.FromArgb(255, 0, 255));   //26
            aExcelColor.Add(System.Drawing.Color.FromArgb(255, 255, 0));   //27
            aExcelColor.Add(System.Drawing.Color.FromArgb(0, 255, 255));   //28
            aExcelColor.Add(System.Drawing.Color.FromArgb(128, 0, 128));   //29
            aExcelColor.Add(System.Drawing.Color.FromArgb(128, 0, 0));   //30
            aExcelColor.Add(System.Drawing.Color.FromArgb(0, 128, 128));   //31
            aExcelColor.Add(System.Drawing.Color.FromArgb(0, 0, 255));   //32
            aExcelColor.Add(System.Drawing.Color.FromArgb(0, 204, 255));   //33
            aExcelColor.Add(System.Drawing.Color.FromArgb(204, 255, 255));   //34
            aExcelColor.Add(System.Drawing.Color.FromArgb(204, 255, 204));   //35
            aExcelColor.Add(System.Drawing.Color.FromArgb(255, 255, 153));   //36
            aExcelColor.Add(System.Drawing.Color.FromArgb(153, 204, 255));   //37
            aExcelColor.Add(System.Drawing.Color.FromArgb(255, 153, 204));   //38
            aExcelColor.Add(System.Drawing.Color.FromArgb(204, 153, 255));   //39
            aExcelColor.Add(System.Drawing.Color.FromArgb(255, 204, 153));   //40
            aExcelColor.Add(System.Drawing.Color.FromArgb(51, 102, 255));   //41
            aExcelColor.Add(System.Drawing.Color.FromArgb(51, 204, 204));   //42
            aExcelColor.Add(System.Drawing.Color.FromArgb(153, 204, 0));   //43
            aExcelColor.Add(System.Drawing.Color.FromArgb(255, 204, 0));   //44
            aExcelColor.Add(System.Drawing.Color.FromArgb(255, 153, 0));   //45
            aExcelColor.Add(System.Drawing.Color.FromArgb(255, 102, 0));   //46
            aExcelColor.Add(System.Drawing.Color.FromArgb(102, 102, 153));   //47
            aExcelColor.Add(System.Drawing.Color.FromArgb(150, 150, 150));   //48
            aExcelColor.Add(System.Drawing.Color.FromArgb(0, 51, 102));   //49
            aExcelColor.Add(System.Drawing.Color.FromArgb(51, 153, 102));   //50
            aExcelColor.Add(System.Drawing.Color.FromArgb(0, 51, 0));   //51
            aExcelColor.Add(System.Drawing.Color.FromArgb(51, 51, 0));   //52
            aExcelColor.Add(System.Drawing.Color.FromArgb(153, 51, 0));   //53
            aExcelColor.Add(System.Drawing.Color.FromArgb(153, 51, 102));   //54
            aExcelColor.Add(System.Drawing.Color.FromArgb(51, 51, 153));   //55
            aExcelColor.Add(System.Drawing.Color.FromArgb(51, 51, 51));   //56
        }

        /// <summary>
        /// Codes 1 to 4 map to hairline, thin, medium and thick; any other code gives thin.
        /// </summary>
        private XlBorderWeight getBorderWeight(int borderWeight)
        {
            XlBorderWeight weight = XlBorderWeight.xlThin;
            switch (borderWeight) {
                case 1:
                    weight = XlBorderWeight.xlHairline;
                    break;
                case 2:
                    weight = XlBorderWeight.xlThin;
                    break;
                case 3:
                    weight = XlBorderWeight.xlMedium;
                    break;
                case 4:
                    weight = XlBorderWeight.xlThick;
                    break;
                default:
                    break;
            }
            return weight;
        }

        /// <summary>
        /// Codes 1 to 8 map to line styles, with 7 meaning no line, which lets DrawBorderLine
        /// erase. Other codes give continuous.
        /// </summary>
        private XlLineStyle getLineStyle(int lineStyle)
        {
            XlLineStyle style = XlLineStyle.xlContinuous;
            switch (lineStyle) {
                case 1:
                    style = XlLineStyle.xlContinuous;
                    break;
                case 2:
                    style = XlLineStyle.xlDash;
                    break;
                case 3:
                    style = XlLineStyle.xlDashDot;
                    break;
                case 4:
                    style = XlLineStyle.xlDashDotDot;
                    break;
                case 5:
                    style = XlLineStyle.xlDot;
                    break;
                case 6:
                    style = XlLineStyle.xlDouble;
                    break;
                case 7:
                    style = XlLineStyle.xlLineStyleNone;
                    break;
                case 8:
                    style = XlLineStyle.xlSlantDashDot;
                    break;
                default:
                    break;
            }
            return style;
        }

        /// <summary>
        /// Uses the same numbering as DeleteBorderLine: 1 to 4 are top, bottom, left and right
        /// edges, 5 and 6 the diagonals, 7 and 8 the inside lines. Unknown codes give the bottom
        /// edge.
        /// </summary>
        private XlBordersIndex getBorderIndex(int borderIndex)
        {
            XlBordersIndex index = XlBordersIndex.xlEdgeBottom;
            switch (borderIndex) {
                case 1:
                    index = XlBordersIndex.xlEdgeTop;
                    break;
                case 2:
                    index = XlBordersIndex.xlEdgeBottom;
                    break;
                case 3:
                    index = XlBordersIndex.xlEdgeLeft;
                    break;
                case 4:
                    index = XlBordersIndex.xlEdgeRight;
                    break;
                case 5:
                    index = XlBordersIndex.xlDiagonalUp;
                    break;
                case 6:
                    index = XlBordersIndex.xlDiagonalDown;
                    break;
                case 7:
                    index = XlBordersIndex.xlInsideVertical;
                    break;
                case 8:
                    index = XlBordersIndex.xlInsideHorizontal;
                    break;
                default:
                    break;
            }
            return index;
        }

        /// <summary>
        /// Converts a column number to letters in base 26 with no zero digit. For 28: (27 % 26)
        /// gives 'B', then 27 / 26 = 1 gives 'A', making "AB". Values of 0 or below give "".
        /// </summary>
        private string getColumnName(int nCol)
        {
            string sName = "";
            while (nCol > 0) {
                sName = (char)('A' + (nCol - 1) % 26) + sName;
                nCol = (nCol - 1) / 26;
            }
            return sName;
        }

        /// <summary>
        /// Joins the column letters and row number, e.g. (28,5) gives "AB5".
        /// </summary>
        private string getCellAddressName(int nCol, int nRow)
        {
            return getColumnName(nCol) + nRow.ToString();
        }

        /// <summary>
        /// Arguments come columns first, then rows. (1,3,2,4) gives "A2:C4".
        /// </summary>
        private string GetRangeAddress(int nColFrom, int nColTo, int nRowFrom, int nRowTo)
        {
            return getCellAddressName(nColFrom, nRowFrom) + ":" + getCellAddressName(nColTo, nRowTo);
        }

        /// <summary>
        /// Looks the name up with _getSheetIndex, stores the sheet in m_pSheet and activates it. It
        /// returns false and leaves everything unchanged when the name is absent.
        /// </summary>
        public bool SetActiveSheet(string sSheetName)
        {
            int idx = _getSheetIndex(sSheetName);
            if (idx > 0) {
                m_pSheet = (Worksheet)m_pBook.Worksheets.get_Item(idx);
                // The cast to _Worksheet is needed because Worksheet exposes both an Activate
                // method and an Activate event.
                Microsoft.Office.Interop.Excel._Worksheet sh = (Microsoft.Office.Interop.Excel._Worksheet)m_pSheet;
                sh.Activate();
                return true;
            }
            return false;
        }

        public bool SetActiveSheet(int iSheet)
        {
            // Only the lower bound is checked; the index is 1-based.
            if (iSheet > 0) {
                m_pSheet = (Worksheet)m_pBook.Worksheets.get_Item(iSheet);
                Microsoft.Office.Interop.Excel._Worksheet sh = (Microsoft.Office.Interop.Excel._Worksheet)m_pSheet;
                sh.Activate();
                return true;
            }
            return false;
        }

        public string GetSheetName(int iSheet) {
            var retName = string.Empty;
            // Returns "" when no workbook is open or the 1-based index is beyond the sheet count.
            if (m_pBook==null || m_pBook.Worksheets.Count < iSheet) { return retName; }
            Worksheet sh = (Worksheet)m_pBook.Worksheets.get_Item(iSheet);
            retName = sh.Name;
            System.Runtime.InteropServices.Marshal.ReleaseComObject(sh);
            return retName;
        }
        /// <summary>
        /// Reports the sheet stored by the last SetActiveSheet, not necessarily the one active in
        /// Excel now.
        /// </summary>
        public string GetSheetName() {
            var retName = string.Empty;
            if (m_pSheet == null) { return retName; }
            retName = m_pSheet.Name;
            return retName;
        }
        /// <summary>
        /// Appends "_(n)" from 2 upward until the name is free. If "Data" and "Data_(2)" exist, the
        /// result is "Data_(3)".
        /// </summary>
        private string _GetUniqSheetName(Workbook book, string sName) {
            string suniqname = sName;
            var cnt = 1;
            while (_getSheetIndex(suniqname, book.Worksheets) > 0 ) {
                cnt++;
                suniqname = sName + "_(" + cnt.ToString() + ")";
            }
            return suniqname;
        }


        /// <summary>
        /// Counts worksheets only; an open workbook is required.
        /// </summary>
        public int GetSheetNum() { return m_pBook.Worksheets.Count; }

        public bool IsExistSheet(string sSheetName)
        {
            // Names are compared exactly, so "sheet1" and "Sheet1" are different sheets.
            return _getSheetIndex(sSheetName) > 0;
        }

        /// <returns> 1 Base </returns>
        private int _getSheetIndex(string sheetName)
        {
            if (m_pBook != null) {
                return _getSheetIndex(sheetName, m_pBook.Worksheets);
            }
            return 0;
        }

        /// <returns> 1 Base </returns>
        private int _getSheetIndex(string sheetName, Sheets shs)
        {
            // Returns the 1-based position in enumeration order, or 0 when no name matches. Each
            // wrapper is released as the loop passes it.
            int iCnt = 0;
            int iFind = 0;
            foreach (Worksheet worksheet in shs) {
                if (sheetName == worksheet.Name) {
                    iFind = iCnt + 1;
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(worksheet);
                    break;
                }
                iCnt++;
                System.Runtime.InteropServices.Marshal.ReleaseComObject(worksheet);
            }
            return iFind;
        }

        public void GetSheetNames(System.Collections.Generic.List<string> sheetNames)
        {
            // Appends to the caller's list without clearing it, in workbook order.
            foreach (Worksheet worksheet in m_pBook.Worksheets) {
                sheetNames.Add(worksheet.Name);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(worksheet);
            }
        }

        public bool AddWorksheet(string sSheetName, bool bPosition)
        {
            // The new sheet is placed relative to the currently active sheet: before it when
            // bPosition is true, after it otherwise. A duplicate name makes the rename throw.
            Worksheet csh = (Worksheet)m_pBook.ActiveSheet;

            if (bPosition) {
                //左にシートを追加
                Worksheet sh = (Worksheet)m_pBook.Worksheets.Add(csh, Type.Missing, 1, Type.Missing);
                sh.Name = sSheetName;
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sh);
            }
            else {
                //右にシートを追加
                Worksheet sh = (Worksheet)m_pBook.Worksheets.Add(Type.Missing, csh, 1, Type.Missing);
                sh.Name = sSheetName;
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sh);
            }
            System.Runtime.InteropServices.Marshal.ReleaseComObject(csh);

            return true;
        }

        public bool AddWorksheetAfter(string sSheetName, string sPositionName)
        {
            // Adds the sheet directly after the named one, and returns false when that name is
            // absent.
            int idx = _getSheetIndex(sPositionName);
            if (idx > 0) {
                Worksheet posSh = (Worksheet)m_pBook.Worksheets.get_Item(idx);
                //指定シートの右にシートを追加
                Worksheet sh = (Worksheet)m_pBook.Worksheets.Add(Type.Missing, posSh, 1, Type.Missing);
                sh.Name = sSheetName;
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sh);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(posSh);
                return true;
            }
            return false;
        }

        public bool CopyWorksheet(string sOrgSheetName, string sCopySheetName, int nPosition)
        {
            // With nPosition 1 the copy goes after the original and ends up at idx + 1. Otherwise
            // it goes before, taking position idx while the original moves to idx + 1. Any
            // exception returns false.
            int idx = _getSheetIndex(sOrgSheetName);
            if (idx > 0) {
                try {
                    Worksheet sh = (Worksheet)m_pBook.Worksheets.get_Item(idx);
                    //右側にコピー
                    if (nPosition == 1) {
                        sh.Copy(Type.Missing, sh);
                        Worksheet copySh = (Worksheet)m_pBook.Worksheets.get_Item(idx + 1);
                        copySh.Name = sCopySheetName;
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(copySh);
                    }
                    else {
                        sh.Copy(sh, Type.Missing);
                        Worksheet copySh = (Worksheet)m_pBook.Worksheets.get_Item(idx);
                        copySh.Name = sCopySheetName;
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(copySh);
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(sh);
                }
                catch (Exception) {
                    return false;
                }
                return true;
            }
            return false;
        }

        public bool CopyWorksheet(string sOrgSheetName, string sCopySheetName, string sPositionName)
        {
            int idx = _getSheetIndex(sOrgSheetName);
            // Both the source and the position sheet must already exist. The copy is made to the
            // right of the source and then moved to follow sPositionName.
            int pos = _getSheetIndex(sPositionName);
            if (idx > 0 && pos > 0) {
                bool result = CopyWorksheet(sOrgSheetName, sCopySheetName, 1);
                if (result) {
                    return MoveSheet(sCopySheetName, sPositionName);
                }
            }
            return false;
        }

        public bool MoveSheet(string sSheetName, string sPositionName)
        {
            // Moves the sheet to directly after the position sheet; both names must exist.
            int idx = _getSheetIndex(sSheetName);
            int pos = _getSheetIndex(sPositionName);
            if (idx > 0 && pos > 0) {
                Worksheet sh = (Worksheet)m_pBook.Worksheets.get_Item(idx);
                Worksheet posSh = (Worksheet)m_pBook.Worksheets.get_Item(pos);
                //指定シートの右に移動
                sh.Move(Type.Missing, posSh);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(posSh);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sh);
                return true;
            }
            return false;
        }

        public bool CopySheetOtherBook(int nIdx, int nPosition, string sBookName, string sTemplateFile)
        {
            // nIdx is 1-based in the current workbook. The target book is created from sBookName
            // when that file exists, and from the template otherwise.
            if (nIdx > 0) {
                Workbooks xlBooks = m_pExcelApp.Workbooks;
                //コピー先ブックを開く
                Workbook xlNewBook;
                if (!File.Exists(sBookName)) {
                    xlNewBook = xlBooks.Add(sTemplateFile);
                }
                else {
                    xlNewBook = xlBooks.Add(sBookName);
                }
                int iCntBook = xlNewBook.Worksheets.Count;
                Worksheet sh = (Worksheet)m_pBook.Worksheets.get_Item(nIdx);
                string oldName = sh.Name;
                //右側にコピー
                if (nPosition == 1) {
                    try {
                        // Copies after, or before, the target's last sheet and gives the copy the
                        // source sheet's name. COM errors here are swallowed, and the sheet count
                        // check below decides the result.
                        sh.Copy(Type.Missing, xlNewBook.Worksheets.get_Item(iCntBook));
                        Worksheet copySh = (Worksheet)xlNewBook.Worksheets.get_Item(iCntBook + 1);
                        copySh.Name = oldName;
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(copySh);
                    }
                    catch (System.Runtime.InteropServices.COMException) {
                    }
                }
                else {
                    try {
                        sh.Copy(xlNewBook.Worksheets.get_Item(iCntBook), Type.Missing);
                        Worksheet copySh = (Worksheet)xlNewBook.Worksheets.get_Item(iCntBook);
                        copySh.Name = oldName;
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(copySh);
                    }
                    catch (System.Runtime.InteropServices.COMException) {
                    }
                }
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sh);
                //コピーできたときだけ保存する
                bool bCopied = xlNewBook.Worksheets.Count > iCntBook;
                try {
                    if (bCopied) {
                        xlNewBook.SaveAs(sBookName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlExclusive, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    }
                }
                catch (Exception) {
                    bCopied = false;
                }
                finally {
                    // The target book is always closed without further saving and its wrappers
                    // released, whether or not the copy and save succeeded.
                    xlNewBook.Close(false, Type.Missing, Type.Missing);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(xlNewBook);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(xlBooks);
                }
                return bCopied;
            }
            return false;
        }
    }
}
