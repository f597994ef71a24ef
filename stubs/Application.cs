// Stand-in for Microsoft Excel's interop assembly: the application, its workbooks and their sheets, in memory.
// Workbooks are saved to and opened from the stand-in's own XML format; see StandIn.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        internal static readonly List<Application> Running = new List<Application>();
        internal object Clipboard;
        internal int m_nBooks;

        internal Application()
        {
            Workbooks = new Workbooks { App = this };
            SheetsInNewWorkbook = 1;
            Calculation = XlCalculation.xlCalculationAutomatic;
        }

        public bool Visible { get; set; }
        public bool DisplayAlerts { get; set; }
        public bool ScreenUpdating { get; set; }
        public bool EnableEvents { get; set; }
        public bool AskToUpdateLinks { get; set; }
        public int SheetsInNewWorkbook { get; set; }
        public XlCalculation Calculation { get; set; }
        /// <summary>
        /// Always "16.0" in this stub, whatever is installed; Excel reports the version that is
        /// actually installed.
        /// </summary>
        public string Version { get { return "16.0"; } }
        public Workbooks Workbooks { get; private set; }
        public Workbook ActiveWorkbook { get; internal set; }
        public Window ActiveWindow { get { return ActiveWorkbook == null ? null : ActiveWorkbook.Kid<Window>(); } }

        /// <summary>
        /// Closes every book without saving and without asking; Excel, with DisplayAlerts on, asks
        /// about unsaved changes first.
        /// </summary>
        public void Quit()
        {
            foreach (Workbook book in Workbooks.List.ToList())
                book.Close(false, null, null);
            Running.Remove(this);
        }
    }

    public class ApplicationClass : Application
    {
        public ApplicationClass()
        {
            StandIn.Patch();
            Running.Add(this);
        }
    }

    public class Window : StandIn
    {
        public XlWindowView View { get { return Get(XlWindowView.xlNormalView); } set { Set(value); } }
    }

    public class Workbooks
    {
        internal Application App;
        internal readonly List<Workbook> List = new List<Workbook>();

        public int Count { get { return List.Count; } }

        /// <summary>
        /// Takes only a 1-based number; Excel also takes a workbook's name, which fails here in
        /// Convert.ToInt32.
        /// </summary>
        public Workbook get_Item(object Index)
        {
            return List[Convert.ToInt32(Index) - 1];
        }

        public Workbook Add(object Template)
        {
            Workbook book;
            if (StandIn.Missed(Template))
            {
                book = new Workbook();
                for (int i = 1; i <= App.SheetsInNewWorkbook; i++)
                    book.Add(new Worksheet()).Name = "Sheet" + i;
                book.Name = "Book" + (++App.m_nBooks);
            }
            else
            {
                book = Load((string)Template);
                book.Name = Path.GetFileNameWithoutExtension((string)Template) + (++App.m_nBooks);
            }
            return Opened(book);
        }

        /// <summary>
        /// Only Filename is used, where Excel honours ReadOnly, Password and the rest; files are
        /// read as this stub's XML or as CSV, not in Excel's file formats.
        /// </summary>
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword,
            object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter,
            object AddToMru, object Local, object CorruptLoad)
        {
            Workbook book = Load(Filename);
            book.Name = Path.GetFileName(Filename);
            book.FullName = Path.GetFullPath(Filename);
            return Opened(book);
        }

        static Workbook Load(string sFile)
        {
            if (!File.Exists(sFile))
                throw StandIn.Error("'" + sFile + "' could not be found.");
            if (!string.Equals(Path.GetExtension(sFile), ".csv", StringComparison.OrdinalIgnoreCase))
                return (Workbook)StandIn.FromXml(XDocument.Load(sFile).Root);
            Workbook book = new Workbook();
            Worksheet sheet = book.Add(new Worksheet());
            sheet.Name = Path.GetFileNameWithoutExtension(sFile);
            string[] lines = File.ReadAllLines(sFile);
            for (int r = 0; r < lines.Length; r++)
            {
                string[] values = lines[r].Split(',');
                for (int c = 0; c < values.Length; c++)
                    sheet.CellAt(r + 1, c + 1, true).Value = values[c];
            }
            return book;
        }

        Workbook Opened(Workbook book)
        {
            book.Owner = App;
            book.Active = book.Kids.FirstOrDefault(k => k is _Worksheet || k is Chart);
            List.Add(book);
            App.ActiveWorkbook = book;
            return book;
        }
    }

    public class Workbook : StandIn
    {
        internal Application Owner;
        internal StandIn Active;
        internal Chart m_pActiveChart;

        public string Name { get; internal set; }
        internal string FullName;

        public Sheets Worksheets { get { return new Sheets { Book = this, Kind = typeof(_Worksheet) }; } }
        public Sheets Charts { get { return new Sheets { Book = this, Kind = typeof(Chart) }; } }
        public object ActiveSheet { get { return Active; } }
        public Chart ActiveChart { get { return Active as Chart ?? m_pActiveChart; } }

        /// <summary>
        /// Always writes this stub's XML; FileFormat is only recorded and Password, AccessMode and
        /// the rest are ignored, where Excel writes the chosen format.
        /// </summary>
        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended,
            object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage,
            object TextVisualLayout, object Local)
        {
            if (App.Workbooks.List.Any(b => b != this && string.Equals(b.Name, Path.GetFileName((string)Filename), StringComparison.OrdinalIgnoreCase)))
                throw Error("A workbook of the same name is open.");
            Set(FileFormat, "FileFormat");
            FullName = Path.GetFullPath((string)Filename);
            Name = Path.GetFileName(FullName);
            new XDocument(ToXml()).Save(FullName);
        }

        /// <summary>
        /// With SaveChanges missing the book closes unsaved and unasked, where Excel asks about
        /// changes; RouteWorkbook is ignored.
        /// </summary>
        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            if (!StandIn.Missed(SaveChanges) && Convert.ToBoolean(SaveChanges))
            {
                string sFile = StandIn.Missed(Filename) ? FullName : (string)Filename;
                if (sFile != null)
                    SaveAs(sFile, Get("FileFormat"), null, null, null, null, XlSaveAsAccessMode.xlExclusive, null, null, null, null, null);
            }
            App.Workbooks.List.Remove(this);
            if (App.ActiveWorkbook == this)
                App.ActiveWorkbook = App.Workbooks.List.LastOrDefault();
        }

        public void PrintOut(object From, object To, object Copies, object Preview, object ActivePrinter, object PrintToFile,
            object Collate, object PrToFileName)
        {
            WritePdf(PrintFile(ActivePrinter, PrintToFile, PrToFileName), Kids.OfType<_Worksheet>(), StandIn.Missed(Copies) ? 1 : Convert.ToInt32(Copies));
        }

        internal static string PrintFile(object ActivePrinter, object PrintToFile, object PrToFileName)
        {
            if (!StandIn.Missed(PrintToFile) && Convert.ToBoolean(PrintToFile) && !StandIn.Missed(PrToFileName))
                return (string)PrToFileName;
            return Path.Combine(Path.GetTempPath(), (StandIn.Missed(ActivePrinter) ? "Printer" : (string)ActivePrinter) + ".pdf");
        }

        public void ExportAsFixedFormat(XlFixedFormatType Type, object Filename, object Quality, object IncludeDocProperties,
            object IgnorePrintAreas, object From, object To, object OpenAfterPublish, object FixedFormatExtClassPtr)
        {
            WritePdf((string)Filename, Kids.OfType<_Worksheet>(), 1);
        }
    }

    /// <summary>The worksheets or the chart sheets of a workbook, in tab order.</summary>
    public class Sheets : IEnumerable
    {
        internal Workbook Book;
        internal Type Kind;

        List<StandIn> List { get { return Book.Kids.Where(k => Kind.IsInstanceOfType(k)).ToList(); } }

        public int Count { get { return List.Count; } }

        public object get_Item(object Index)
        {
            return List[Convert.ToInt32(Index) - 1];
        }

        public IEnumerator GetEnumerator() { return List.GetEnumerator(); }

        /// <summary>
        /// Count and Type are ignored: one worksheet is added, even through Charts, where Excel
        /// adds Count sheets of the given type.
        /// </summary>
        public object Add(object Before, object After, object Count, object Type)
        {
            Worksheet sheet = new Worksheet();
            int n = Book.Kids.OfType<_Worksheet>().Count() + 1;
            while (Book.Kids.Any(k => SheetName(k) == "Sheet" + n))
                n++;
            sheet.P["Name"] = "Sheet" + n;
            Place(Book, sheet, StandIn.Missed(Before) && StandIn.Missed(After) ? Book.Active : Before, After);
            return sheet;
        }

        internal static string SheetName(StandIn sheet)
        {
            return sheet is Chart ? ((Chart)sheet).Name : ((_Worksheet)sheet).Name;
        }

        /// <summary>Puts a sheet into a book before or after another sheet and makes it the active one.</summary>
        internal static void Place(Workbook book, StandIn sheet, object Before, object After)
        {
            StandIn pos = (StandIn)(StandIn.Missed(Before) ? After : Before);
            book = pos == null ? book : (Workbook)pos.Parent;
            int nAt = pos == null ? book.Kids.Count : book.Kids.IndexOf(pos) + (StandIn.Missed(Before) ? 1 : 0);
            book.Add(sheet, nAt);
            book.Active = sheet;
            if (book.Owner != null)
                book.Owner.ActiveWorkbook = book;
        }
    }
}
