// Stand-in for Microsoft Excel's interop assembly: worksheets, their cells and ranges, in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Excel = Microsoft.Office.Interop.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public partial class _Worksheet : StandIn
    {
        internal Range Selection;

        public string Name
        {
            get { return Get<string>(null); }
            // Only duplicates are refused, case-sensitively; Excel ignores case and also refuses
            // names over 31 characters or with : \ / ? * [ ].
            set
            {
                if (Parent != null && Parent.Kids.Any(k => k != this && (k is _Worksheet || k is Chart) && Sheets.SheetName(k) == value))
                    throw Error("That name is already taken.");
                Set(value);
            }
        }

        internal Workbook Book { get { return (Workbook)Parent; } }

        public void Activate() { Book.Active = this; }

        public Indexer<Range> Range { get { return new Indexer<Range>(get_Range); } }

        /// <summary>
        /// Takes A1 addresses and Range objects only; Excel also takes defined names and
        /// sheet-qualified or comma-separated addresses.
        /// </summary>
        public Range get_Range(object Cell1, object Cell2 = null)
        {
            Range r1 = Cell1 as Range ?? new Range(this, (string)Cell1);
            Range r2 = StandIn.Missed(Cell2) ? r1 : Cell2 as Range ?? new Range(this, (string)Cell2);
            return new Range(this, Math.Min(r1.R1, r2.R1), Math.Min(r1.C1, r2.C1), Math.Max(r1.R2, r2.R2), Math.Max(r1.C2, r2.C2));
        }

        public Range Cells { get { return new Range(this, 1, 1, Excel.Range.MaxRow, Excel.Range.MaxCol); } }

        public Comments Comments { get { return new Comments { List = Kids.OfType<Cell>().Select(c => c.Kids.OfType<Comment>().FirstOrDefault()).Where(c => c != null).ToList() }; } }

        public Hyperlinks Hyperlinks { get { return new Hyperlinks { Sheet = this }; } }

        public PageSetup PageSetup { get { return Kid<PageSetup>(); } }

        public HPageBreaks HPageBreaks { get { return new HPageBreaks { Sheet = this }; } }

        public VPageBreaks VPageBreaks { get { return new VPageBreaks { Sheet = this }; } }

        /// <summary>
        /// Link is ignored, and only a range put on the clipboard by Range.Copy without a
        /// destination is pasted; other clipboard contents paste nothing.
        /// </summary>
        public void Paste(object Destination, object Link)
        {
            Range dest = StandIn.Missed(Destination) ? Selection : (Range)Destination;
            Application app = App;
            if (app.Clipboard is Range)
                ((Range)app.Clipboard).CopyTo(dest);
        }

        /// <summary>
        /// With both Before and After missing Excel copies the sheet into a new workbook; here one
        /// of them must be given.
        /// </summary>
        public void Copy(object Before, object After)
        {
            _Worksheet copy = Clone(this);
            Workbook book = (Workbook)((StandIn)(StandIn.Missed(Before) ? After : Before)).Parent;
            string sName = Name;
            for (int n = 2; book.Kids.Any(k => (k is _Worksheet || k is Chart) && Sheets.SheetName(k) == sName); n++)
                sName = Name + " (" + n + ")";
            copy.P["Name"] = sName;
            Sheets.Place(book, copy, Before, After);
        }

        /// <summary>
        /// With both Before and After missing the sheet goes to the end of its own book, where
        /// Excel moves it into a new workbook.
        /// </summary>
        public void Move(object Before, object After)
        {
            if (Before == this || After == this)
                return;
            Remove();
            Sheets.Place(Book, this, Before, After);
        }

        public void PrintOut(object From, object To, object Copies, object Preview, object ActivePrinter, object PrintToFile,
            object Collate, object PrToFileName)
        {
            WritePdf(Workbook.PrintFile(ActivePrinter, PrintToFile, PrToFileName), new[] { this }, StandIn.Missed(Copies) ? 1 : Convert.ToInt32(Copies));
        }

        internal Cell CellAt(int nRow, int nCol, bool bCreate)
        {
            Cell cell = Kids.OfType<Cell>().FirstOrDefault(c => c.Row == nRow && c.Col == nCol);
            if (cell == null && bCreate)
            {
                cell = Add(new Cell());
                cell.P["Row"] = (double)nRow;
                cell.P["Col"] = (double)nCol;
            }
            return cell;
        }

        internal T LineAt<T>(int nIndex) where T : StandIn, new()
        {
            T line = Kids.OfType<T>().FirstOrDefault(l => Convert.ToInt32(l.P["Index"]) == nIndex);
            if (line == null)
                Add(line = new T()).P["Index"] = (double)nIndex;
            return line;
        }

        internal Range MergeAreaOf(int nRow, int nCol)
        {
            return Kids.OfType<Merge>().Select(m => new Range(this, (string)m.P["Ref"]))
                .FirstOrDefault(r => r.R1 <= nRow && nRow <= r.R2 && r.C1 <= nCol && nCol <= r.C2);
        }
    }

    public class Worksheet : _Worksheet
    {
    }

    /// <summary>A column's width or a row's height, and whether it is hidden.</summary>
    public class Column : StandIn
    {
        internal override bool Empty { get { return P.Count <= 1; } }
    }

    public class Row : StandIn
    {
        internal override bool Empty { get { return P.Count <= 1; } }
    }

    /// <summary>A merged area.</summary>
    public class Merge : StandIn
    {
    }

    public class Cell : StandIn
    {
        internal int Row { get { return Convert.ToInt32(P["Row"]); } }
        internal int Col { get { return Convert.ToInt32(P["Col"]); } }
        internal object Raw { get { return Get("Value"); } }

        /// <summary>The value as Excel keeps it: numbers as double, error literals as Int32 codes (kept as their literal), "=..." as a formula.</summary>
        internal object Value
        {
            get { return Raw is string ? Typed(Raw) : Raw; }
            set { Set(Typed(value) is int ? Text(Typed(value)) : Typed(value), "Value"); }
        }

        internal override bool Empty { get { return P.Count <= 2 && Kids.All(k => k.Empty); } }

        static readonly string[] s_aErrors = { "#NULL!", "#DIV/0!", "#VALUE!", "#REF!", "#NAME?", "#NUM!", "#N/A" };
        static readonly int[] s_aCodes = { 2000, 2007, 2015, 2023, 2029, 2036, 2042 };

        internal static object Typed(object v)
        {
            if (StandIn.Missed(v))
                return null;
            if (v is bool || v is double)
                return v;
            if (v is IConvertible && !(v is string) && !(v is char))
                return v is DateTime ? ((DateTime)v).ToOADate() : Convert.ToDouble(v);
            string s = v.ToString();
            double d;
            int nErr = Array.IndexOf(s_aErrors, s.Trim().ToUpperInvariant());
            if (s.Length == 0)
                return null;
            if (s.StartsWith("="))
                return s;
            // Text is turned into a number by the current culture only; date and time text stays
            // text, where Excel converts it as when typed.
            if (s.Any(char.IsDigit) && double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out d))
                return d;
            if (nErr >= 0)
                return unchecked((int)0x800A0000) + s_aCodes[nErr];
            if (s.Equals("TRUE", StringComparison.OrdinalIgnoreCase) || s.Equals("FALSE", StringComparison.OrdinalIgnoreCase))
                return s.Length == 4;
            return s;
        }

        internal static string Text(object v)
        {
            if (v is int)
                return s_aErrors[Array.IndexOf(s_aCodes, (int)v - unchecked((int)0x800A0000))];
            if (v is bool)
                return (bool)v ? "TRUE" : "FALSE";
            return Convert.ToString(v) ?? "";
        }
    }

    public class Range : IEnumerable
    {
        internal const int MaxRow = 1048576;
        internal const int MaxCol = 16384;
        internal _Worksheet Sheet;
        internal int R1, C1, R2, C2;

        internal Range(_Worksheet sheet, int r1, int c1, int r2, int c2)
        {
            Sheet = sheet; R1 = r1; C1 = c1; R2 = r2; C2 = c2;
        }

        /// <summary>"B3", "$B$3", "B3:D5", "3:5" (rows), "C:D" (columns).</summary>
        internal Range(_Worksheet sheet, string sAddress)
        {
            Sheet = sheet;
            string[] parts = sAddress.Replace("$", "").Split(':');
            int[] a = Parse(parts[0], false), b = Parse(parts[parts.Length - 1], true);
            R1 = a[0]; C1 = a[1]; R2 = b[0]; C2 = b[1];
        }

        static int[] Parse(string sPart, bool bEnd)
        {
            Match m = Regex.Match(sPart.Trim().ToUpperInvariant(), "^([A-Z]*)([0-9]*)$");
            if (!m.Success || sPart.Trim().Length == 0)
                throw StandIn.Error("'" + sPart + "' is no address.");
            int nCol = 0;
            foreach (char ch in m.Groups[1].Value)
                nCol = nCol * 26 + ch - 'A' + 1;
            int nRow = m.Groups[2].Value.Length > 0 ? int.Parse(m.Groups[2].Value) : (bEnd ? Range.MaxRow : 1);
            return new[] { nRow, nCol > 0 ? nCol : (bEnd ? Range.MaxCol : 1) };
        }

        internal static string Address(int nRow, int nCol)
        {
            string s = "";
            for (int n = nCol; n > 0; n = (n - 1) / 26)
                s = (char)('A' + (n - 1) % 26) + s;
            return s + nRow;
        }

        internal string Address() { return Address(R1, C1) + (R2 > R1 || C2 > C1 ? ":" + Address(R2, C2) : ""); }

        bool WholeRows { get { return C1 == 1 && C2 == Range.MaxCol; } }
        bool WholeColumns { get { return R1 == 1 && R2 == Range.MaxRow; } }

        internal IEnumerable<Cell> AllCells()
        {
            for (int r = R1; r <= R2; r++)
                for (int c = C1; c <= C2; c++)
                    yield return Sheet.CellAt(r, c, true);
        }

        internal IEnumerable<Cell> UsedCells()
        {
            return Sheet.Kids.OfType<Cell>().Where(c => R1 <= c.Row && c.Row <= R2 && C1 <= c.Col && c.Col <= C2).ToList();
        }

        Cell First { get { return Sheet.CellAt(R1, C1, false) ?? new Cell(); } }

        public IEnumerator GetEnumerator()
        {
            for (int r = R1; r <= R2; r++)
                for (int c = C1; c <= C2; c++)
                    yield return new Range(Sheet, r, c, r, c);
        }

        public object this[object RowIndex, object ColumnIndex]
        {
            get { return new Range(Sheet, R1 + Convert.ToInt32(RowIndex) - 1, C1 + Convert.ToInt32(ColumnIndex) - 1, R1 + Convert.ToInt32(RowIndex) - 1, C1 + Convert.ToInt32(ColumnIndex) - 1); }
            set { ((Range)this[RowIndex, ColumnIndex]).Value2 = value; }
        }

        public Range Cells { get { return this; } }
        public int Row { get { return R1; } }
        public Range EntireRow { get { return new Range(Sheet, R1, 1, R2, Range.MaxCol); } }
        public Range EntireColumn { get { return new Range(Sheet, 1, C1, Range.MaxRow, C2); } }

        #region Values

        /// <summary>
        /// RangeValueDataType is ignored and Value2 is returned, so dates come back as doubles
        /// rather than as the DateTime that Excel's Value gives.
        /// </summary>
        public object get_Value(object RangeValueDataType) { return Value2; }

        public void set_Value(object RangeValueDataType, object value) { Value2 = value; }

        public object Value2
        {
            get
            {
                if (R1 == R2 && C1 == C2)
                    return First.Value;
                object[,] a = (object[,])Array.CreateInstance(typeof(object), new[] { R2 - R1 + 1, C2 - C1 + 1 }, new[] { 1, 1 });
                foreach (Cell c in UsedCells())
                    a[c.Row - R1 + 1, c.Col - C1 + 1] = c.Value;
                return a;
            }
            set
            {
                Array a = value as Array;
                foreach (Cell c in AllCells())
                {
                    int i = c.Row - R1, j = c.Col - C1;
                    // A one-dimensional array is not spread over the cells here, so every cell
                    // gets #N/A; Excel treats it as one row.
                    if (a == null)
                        c.Value = value;
                    else if (a.Rank == 2 && i <= a.GetUpperBound(0) - a.GetLowerBound(0) && j <= a.GetUpperBound(1) - a.GetLowerBound(1))
                        c.Value = a.GetValue(a.GetLowerBound(0) + i, a.GetLowerBound(1) + j);
                    else
                        c.Value = "#N/A";
                }
            }
        }

        /// <summary>
        /// No number format is applied, and a multi-cell range gives its first cell's text; Excel
        /// shows the formatted text and gives null when the cells differ.
        /// </summary>
        public object Text { get { return Cell.Text(First.Value); } }

        public object Formula
        {
            // A multi-cell range gives only its first cell's formula; Excel returns an array.
            get { return First.Raw is double ? ((double)First.Raw).ToString(CultureInfo.InvariantCulture) : Cell.Text(First.Value); }
            set { Value2 = value; }
        }

        public object NumberFormat { get { return First.Get("NumberFormat") ?? "General"; } set { StandIn.View<Cell>(AllCells()).Set(value); } }

        /// <summary>
        /// Parts of a cell's text are always replaced, even for LookAt whole; SearchOrder,
        /// MatchByte and the formats are ignored.
        /// </summary>
        public object Replace(object What, object Replacement, object LookAt, object SearchOrder, object MatchCase, object MatchByte,
            object SearchFormat, object ReplaceFormat)
        {
            bool bCase = !StandIn.Missed(MatchCase) && Convert.ToBoolean(MatchCase);
            Regex re = new Regex(Regex.Escape(What.ToString()), bCase ? RegexOptions.None : RegexOptions.IgnoreCase);
            foreach (Cell c in UsedCells())
            {
                string s = c.Raw is double ? ((double)c.Raw).ToString(CultureInfo.CurrentCulture) : Cell.Text(c.Value);
                if (re.IsMatch(s))
                    c.Value = re.Replace(s, Replacement.ToString().Replace("$", "$$"));
            }
            return true;
        }

        #endregion

        #region Copy and paste

        public void Select() { Sheet.Selection = this; }

        public object Copy(object Destination)
        {
            if (StandIn.Missed(Destination))
                Sheet.App.Clipboard = this;
            else
                CopyTo((Range)Destination);
            return true;
        }

        /// <summary>Pastes this range's cells at the destination's top-left cell; a destination that is a multiple of it in size is filled.</summary>
        internal void CopyTo(Range dest)
        {
            int nRows = R2 - R1 + 1, nCols = C2 - C1 + 1;
            int nRepR = (dest.R2 - dest.R1 + 1) % nRows == 0 ? (dest.R2 - dest.R1 + 1) / nRows : 1;
            int nRepC = (dest.C2 - dest.C1 + 1) % nCols == 0 ? (dest.C2 - dest.C1 + 1) / nCols : 1;
            List<Cell> src = UsedCells().Select(StandIn.Clone).ToList();
            for (int i = 0; i < nRepR; i++)
            {
                for (int j = 0; j < nRepC; j++)
                {
                    Range to = new Range(dest.Sheet, dest.R1 + i * nRows, dest.C1 + j * nCols, dest.R1 + (i + 1) * nRows - 1, dest.C1 + (j + 1) * nCols - 1);
                    foreach (Cell c in to.UsedCells())
                        c.Remove();
                    foreach (Cell c in src)
                    {
                        Cell copy = dest.Sheet.Add(StandIn.Clone(c));
                        copy.P["Row"] = (double)(c.Row - R1 + to.R1);
                        copy.P["Col"] = (double)(c.Col - C1 + to.C1);
                    }
                }
            }
        }

        #endregion

        #region Sizes and places, in points

        static double ColumnPoints(double dWidth) { return (Math.Truncate(dWidth * 7 + 0.5) + 5) * 0.75; }

        double ColumnWidthOf(int nCol)
        {
            return Sheet.Kids.OfType<Column>().Where(l => Convert.ToInt32(l.P["Index"]) == nCol).Select(l => l.Get<double>(8.43, "Width")).DefaultIfEmpty(8.43).First();
        }

        double RowHeightOf(int nRow)
        {
            return Sheet.Kids.OfType<Row>().Where(l => Convert.ToInt32(l.P["Index"]) == nRow).Select(l => l.Get<double>(15, "Height")).DefaultIfEmpty(15).First();
        }

        bool Hid<T>(int nIndex) where T : StandIn
        {
            return Sheet.Kids.OfType<T>().Any(l => Convert.ToInt32(l.P["Index"]) == nIndex && l.Get<bool>(false, "Hidden"));
        }

        double Widths(int nFrom, int nTo)
        {
            double d = 0;
            for (int c = nFrom; c <= nTo; c++)
                d += Hid<Column>(c) ? 0 : ColumnPoints(ColumnWidthOf(c));
            return d;
        }

        double Heights(int nFrom, int nTo)
        {
            double d = 0;
            for (int r = nFrom; r <= nTo; r++)
                d += Hid<Row>(r) ? 0 : RowHeightOf(r);
            return d;
        }

        public object Left { get { return Widths(1, C1 - 1); } }
        public object Top { get { return Heights(1, R1 - 1); } }
        public object Width { get { return Widths(C1, C2); } }
        public object Height { get { return Heights(R1, R2); } }

        public object ColumnWidth
        {
            get { return ColumnWidthOf(C1); }
            set { for (int c = C1; c <= C2; c++) Sheet.LineAt<Column>(c).P["Width"] = Convert.ToDouble(value); }
        }

        public object RowHeight
        {
            get { return RowHeightOf(R1); }
            set { for (int r = R1; r <= R2; r++) Sheet.LineAt<Row>(r).P["Height"] = Convert.ToDouble(value); }
        }

        public object Hidden
        {
            // Any range that is not whole columns acts on its rows; Excel raises an error unless
            // the range is entire rows or columns.
            get { return WholeColumns ? Hid<Column>(C1) : Hid<Row>(R1); }
            set
            {
                for (int n = WholeColumns ? C1 : R1; n <= (WholeColumns ? C2 : R2); n++)
                    (WholeColumns ? (StandIn)Sheet.LineAt<Column>(n) : Sheet.LineAt<Row>(n)).P["Hidden"] = Convert.ToBoolean(value);
            }
        }

        /// <summary>Rows fit the lines and font size of their cells' text, columns the length of it.</summary>
        public object AutoFit()
        {
            foreach (IGrouping<int, Cell> line in UsedCells().Where(c => c.Raw != null).GroupBy(c => WholeRows ? c.Row : c.Col))
            {
                if (WholeRows)
                    Sheet.LineAt<Row>(line.Key).P["Height"] = line.Max(c => Cell.Text(c.Value).Split('\n').Length * FontSize(c) * 15 / 11);
                else
                    Sheet.LineAt<Column>(line.Key).P["Width"] = line.Max(c => Math.Round(Cell.Text(c.Value).Split('\n').Max(s => s.Length) * FontSize(c) / 11 + 0.71, 2));
            }
            return true;
        }

        static double FontSize(Cell c) { return c.Kid<Font>().Get<double>(11, "Size"); }

        #endregion

        #region Merged cells

        public Range MergeArea { get { return Sheet.MergeAreaOf(R1, C1) ?? this; } }

        /// <summary>
        /// Across is ignored: one merged area is made, where Excel with Across true merges each row
        /// on its own; no prompt is shown about dropped values.
        /// </summary>
        public object Merge(object Across)
        {
            MergeCells = false;
            foreach (Cell c in UsedCells().Where(c => c.Row != R1 || c.Col != C1))
                c.P.Remove("Value");
            Sheet.Add(new Merge()).P["Ref"] = Address();
            return true;
        }

        public object MergeCells
        {
            get { return Sheet.MergeAreaOf(R1, C1) != null; }
            set
            {
                if (Convert.ToBoolean(value))
                {
                    Merge(false);
                    return;
                }
                foreach (Merge m in Sheet.Kids.OfType<Merge>().ToList())
                {
                    Range r = new Range(Sheet, (string)m.P["Ref"]);
                    if (r.R1 <= R2 && R1 <= r.R2 && r.C1 <= C2 && C1 <= r.C2)
                        m.Remove();
                }
            }
        }

        #endregion

        #region Formats, set on every cell and read from the first

        public Font Font { get { return StandIn.View<Font>(AllCells().Select(c => c.Kid<Font>())); } }

        public Interior Interior { get { return StandIn.View<Interior>(AllCells().Select(c => c.Kid<Interior>())); } }

        /// <summary>
        /// Any value is taken here; Excel refuses a value that is not a horizontal alignment.
        /// </summary>
        public object HorizontalAlignment { get { return First.Get(); } set { StandIn.View<Cell>(AllCells()).Set(value); } }

        /// <summary>Only the vertical alignments (top, center, bottom, justify, distributed); Excel refuses any other value.</summary>
        public object VerticalAlignment
        {
            get { return First.Get(); }
            set
            {
                if (Array.IndexOf(new[] { -4160, -4108, -4107, -4130, -4117 }, Convert.ToInt32(value)) < 0)
                    throw StandIn.Error("Unable to set the VerticalAlignment property of the Range class.");
                StandIn.View<Cell>(AllCells()).Set(value);
            }
        }

        /// <summary>An edge of the range: the top edge is that of its top row's cells, inside lines those between its cells.</summary>
        public Indexer<Border> Borders
        {
            get
            {
                // Each cell keeps its own edges, so a cell's left edge and its neighbour's right
                // edge are separate here; in Excel they are one line.
                return new Indexer<Border>((i, unused) =>
                {
                    XlBordersIndex index = (XlBordersIndex)i;
                    XlBordersIndex edge = index == XlBordersIndex.xlInsideVertical ? XlBordersIndex.xlEdgeRight
                        : index == XlBordersIndex.xlInsideHorizontal ? XlBordersIndex.xlEdgeBottom : index;
                    IEnumerable<Cell> cells = AllCells().Where(c =>
                        index == XlBordersIndex.xlEdgeTop ? c.Row == R1 : index == XlBordersIndex.xlEdgeBottom ? c.Row == R2
                        : index == XlBordersIndex.xlEdgeLeft ? c.Col == C1 : index == XlBordersIndex.xlEdgeRight ? c.Col == C2
                        : index == XlBordersIndex.xlInsideVertical ? c.Col < C2 : index == XlBordersIndex.xlInsideHorizontal ? c.Row < R2 : true);
                    return StandIn.View<Border>(cells.Select(c => c.Kid<Border>(b => Convert.ToInt32(b.Get("Index")) == (int)edge)).Select(b =>
                    {
                        b.P["Index"] = (double)(int)edge;
                        return b;
                    }));
                });
            }
        }

        public Indexer<Characters> Characters
        {
            get
            {
                // A run keeps only what is set on it; its Text is not the slice of the cell's text
                // that Start and Length mark, as in Excel.
                return new Indexer<Characters>((s, n) => StandIn.View<Characters>(AllCells().Select(c =>
                {
                    Characters run = c.Kid<Characters>(k => Equals(k.Get("Start"), (double)Convert.ToInt32(s)) && Equals(k.Get("Length"), (double)Convert.ToInt32(n)));
                    run.P["Start"] = (double)Convert.ToInt32(s);
                    run.P["Length"] = (double)Convert.ToInt32(n);
                    return run;
                })));
            }
        }

        public Phonetics Phonetics { get { return new Phonetics { Cells = AllCells().ToList() }; } }

        public Phonetic Phonetic { get { return StandIn.View<Phonetic>(AllCells().Select(c => c.Kid<Phonetic>())); } }

        public Validation Validation { get { return StandIn.View<Validation>(AllCells().Select(c => c.Kid<Validation>())); } }

        #endregion

        #region Comments

        public Comment Comment { get { return Sheet.CellAt(R1, C1, false) == null ? null : First.Kids.OfType<Comment>().FirstOrDefault(); } }

        public Comment AddComment(object Text)
        {
            if (Comment != null)
                throw StandIn.Error("The cell has a comment already.");
            Comment comment = Sheet.CellAt(R1, C1, true).Add(new Comment());
            comment.Text(Text, null, null);
            comment.Visible = false;
            Shape sh = comment.Add(new Shape());
            sh.Width = 108;
            sh.Height = 59.25f;
            return comment;
        }

        #endregion
    }

    public class Font : StandIn
    {
        public object Name { get { return Get(); } set { Set(value); } }
        public object FontStyle { get { return Get(); } set { Set(value); } }
        public object Size { get { return Get(); } set { Set(value); } }
        public object Strikethrough { get { return Get(); } set { Set(value); } }
        public object Superscript { get { return Get(); } set { Set(value); } }
        public object Subscript { get { return Get(); } set { Set(value); } }
        public object Underline { get { return Get(); } set { Set(value); } }
        public object ColorIndex { get { return Get(); } set { Set(value); } }
        public object Italic { get { return Get(); } set { Set(value); } }
        public object Bold { get { return Get(); } set { Set(value); } }
    }

    public class Interior : StandIn
    {
        public object ColorIndex { get { return Get(); } set { Set(value); } }
    }

    /// <summary>One edge of a cell; a line style of none removes it.</summary>
    public class Border : StandIn
    {
        internal override bool Empty { get { return P.Keys.All(k => k == "Index"); } }

        public object LineStyle
        {
            get { return Get(); }
            set
            {
                if (Convert.ToInt32(value) != (int)XlLineStyle.xlLineStyleNone)
                    Set(value);
                else
                    Each(b =>
                    {
                        foreach (string s in b.P.Keys.Where(k => k != "Index").ToList())
                            b.P.Remove(s);
                    });
            }
        }

        public object Weight { get { return Get(); } set { Set(value); } }
        public object ColorIndex { get { return Get(); } set { Set(value); } }

        /// <summary>Excel's colour number, blue * 65536 + green * 256 + red; anything but a number is a type mismatch.</summary>
        public object Color
        {
            get { return Get(); }
            set
            {
                if (!(value is IConvertible))
                    throw Error("Type mismatch.", unchecked((int)0x80020005));
                Set(value);
            }
        }
    }

    /// <summary>A run of characters of a cell's text, with a font of its own; or a shape's whole text.</summary>
    public class Characters : StandIn
    {
        public string Text { get { return Get<string>(""); } set { Set(value); } }
        public Font Font { get { return StandIn.View<Font>(Targets.Select(t => t.Kid<Font>())); } }
    }

    public class Phonetic : StandIn
    {
        internal override bool Empty { get { return !P.ContainsKey("Text"); } }

        public bool Visible { get { return Get(false); } set { Set(value); } }
        public int CharacterType { get { return Get(0); } set { Set(value); } }
        public int Alignment { get { return Get(0); } set { Set(value); } }
    }

    public class Phonetics
    {
        internal List<Cell> Cells;

        /// <summary>
        /// Each cell keeps a single phonetic run, so a second Add replaces the first, where Excel
        /// keeps several.
        /// </summary>
        public void Add(int Start, int Length, string Text)
        {
            foreach (Cell c in Cells)
            {
                Phonetic ph = c.Kid<Phonetic>();
                ph.P["Start"] = (double)Start;
                ph.P["Length"] = (double)Length;
                ph.P["Text"] = Text;
            }
        }
    }

    public class Validation : StandIn
    {
        public bool ShowError { get { return Get(false); } set { Set(value); } }
        public string ErrorMessage { get { return Get<string>(null); } set { Set(value); } }
        public string ErrorTitle { get { return Get<string>(null); } set { Set(value); } }
        public bool IgnoreBlank { get { return Get(false); } set { Set(value); } }
        public bool InCellDropdown { get { return Get(false); } set { Set(value); } }
        public int IMEMode { get { return Get(0); } set { Set(value); } }
        public bool ShowInput { get { return Get(false); } set { Set(value); } }

        /// <summary>
        /// Add replaces any validation already there; Excel raises an error unless the old one is
        /// deleted first.
        /// </summary>
        public void Add(object Type, object AlertStyle, object Operator, object Formula1, object Formula2)
        {
            Modify(Type, AlertStyle, Operator, Formula1, Formula2);
        }

        public void Modify(object Type, object AlertStyle, object Operator, object Formula1, object Formula2)
        {
            Delete();
            Set(Type, "Type");
            Set(AlertStyle, "AlertStyle");
            Set(Operator, "Operator");
            Set(Formula1, "Formula1");
            Set(Formula2, "Formula2");
        }

        public void Delete()
        {
            Each(v => v.P.Clear());
        }
    }

    public class Comment : StandIn
    {
        public bool Visible { get { return Get(false); } set { Set(value); } }
        public Shape Shape { get { return Kid<Shape>(); } }

        /// <summary>
        /// Start and Overwrite are ignored: any given text replaces the whole comment text.
        /// </summary>
        public string Text(object Text, object Start, object Overwrite)
        {
            if (!StandIn.Missed(Text))
                Set(Text.ToString(), "Text");
            return Get<string>("", "Text");
        }
    }

    public class Comments
    {
        internal List<Comment> List;

        public int Count { get { return List.Count; } }
        public Comment this[int Index] { get { return List[Index - 1]; } }
    }

    public class Hyperlink : StandIn
    {
    }

    public class Hyperlinks
    {
        internal _Worksheet Sheet;

        /// <summary>A link from the anchor cell; its text to display, where given, becomes the cell's value.</summary>
        public object Add(object Anchor, string Address, object SubAddress, object ScreenTip, object TextToDisplay)
        {
            Range anchor = (Range)Anchor;
            Hyperlink link = Sheet.Add(new Hyperlink());
            link.P["Range"] = anchor.Address();
            link.Set(Address, "Address");
            link.Set(SubAddress, "SubAddress");
            link.Set(ScreenTip, "ScreenTip");
            link.Set(TextToDisplay, "TextToDisplay");
            if (!StandIn.Missed(TextToDisplay))
                anchor.Value2 = TextToDisplay;
            else if (anchor.Value2 == null)
                anchor.Value2 = string.IsNullOrEmpty(Address) ? SubAddress : Address;
            return link;
        }
    }

    public class PageSetup : StandIn
    {
        public string PrintArea { get { return Get<string>(""); } set { Set(value); } }
    }

    /// <summary>A manual page break before a row (horizontal) or a column (vertical).</summary>
    public abstract class PageBreak : StandIn
    {
        internal int At { get { return Convert.ToInt32(P["At"]); } set { P["At"] = (double)value; } }

        internal abstract Range Cell(int nAt);
        internal abstract int AtOf(Range range);

        public Range Location { get { return Cell(At); } set { At = AtOf(value); } }

        public void DragOff(XlDirection Direction, int RegionIndex) { Remove(); }
    }

    public class HPageBreak : PageBreak
    {
        internal override Range Cell(int nAt) { return new Range((_Worksheet)Parent, nAt, 1, nAt, 1); }
        internal override int AtOf(Range range) { return range.R1; }
    }

    public class VPageBreak : PageBreak
    {
        internal override Range Cell(int nAt) { return new Range((_Worksheet)Parent, 1, nAt, 1, nAt); }
        internal override int AtOf(Range range) { return range.C1; }
    }

    public abstract class PageBreaks<T> where T : PageBreak, new()
    {
        internal _Worksheet Sheet;

        List<T> List { get { return Sheet.Kids.OfType<T>().OrderBy(b => b.At).ToList(); } }

        public int Count { get { return List.Count; } }
        public T this[int Index] { get { return List[Index - 1]; } }

        public T Add(object Before)
        {
            T pb = new T();
            int nAt = pb.AtOf((Range)Before);
            if (nAt <= 1)
                throw StandIn.Error("No page break can stand before the first row or column.");
            pb = List.FirstOrDefault(b => b.At == nAt) ?? Sheet.Add(pb);
            pb.At = nAt;
            return pb;
        }
    }

    public class HPageBreaks : PageBreaks<HPageBreak>
    {
    }

    public class VPageBreaks : PageBreaks<VPageBreak>
    {
    }
}
