// Stand-in for Microsoft Excel and its interop assembly (Microsoft.Office.Interop.Excel), which can't be had here:
// a plain in-memory Excel, written from ExcelIO's calls. This file holds what the stand-in's objects share:
// their properties and children, the XML file format, the PDF that stands in for the renderer and the printer,
// and the patches that let Marshal.ReleaseComObject and Marshal.GetActiveObject work on these plain objects under Mono.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>An object of the stand-in: named properties and child objects, kept in the workbook file as they are.
    /// A view (Targets set) stands for the same object on several cells: a set goes to all, a get reads the first.</summary>
    public abstract class StandIn
    {
        internal readonly Dictionary<string, object> P = new Dictionary<string, object>();
        internal readonly List<StandIn> Kids = new List<StandIn>();
        internal StandIn Parent;
        internal List<StandIn> Targets;

        internal object Get([CallerMemberName] string sName = null)
        {
            // A view reads its first target only; Excel gives null when the cells' formats differ.
            if (Targets != null)
                return Targets.Count > 0 ? Targets[0].Get(sName) : null;
            object v;
            return P.TryGetValue(sName, out v) ? v : null;
        }

        internal T Get<T>(T dflt, [CallerMemberName] string sName = null)
        {
            object v = Get(sName);
            if (v == null)
                return dflt;
            if (v is T)
                return (T)v;
            if (typeof(T).IsEnum)
                return (T)Enum.ToObject(typeof(T), Convert.ToInt32(v, CultureInfo.InvariantCulture));
            return (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
        }

        internal void Set(object v, [CallerMemberName] string sName = null)
        {
            Each(n => { if (v == null || v is Missing) n.P.Remove(sName); else n.P[sName] = v; });
        }

        internal void Each(Action<StandIn> act)
        {
            foreach (StandIn n in Targets ?? new List<StandIn> { this })
                act(n);
        }

        internal static T View<T>(IEnumerable<StandIn> targets) where T : StandIn, new()
        {
            return new T { Targets = targets.ToList() };
        }

        internal T Add<T>(T kid, int nAt = -1) where T : StandIn
        {
            kid.Parent = this;
            Kids.Insert(nAt < 0 ? Kids.Count : nAt, kid);
            return kid;
        }

        internal T Kid<T>(Func<T, bool> match = null) where T : StandIn, new()
        {
            return Kids.OfType<T>().FirstOrDefault(k => match == null || match(k)) ?? Add(new T());
        }

        internal T Up<T>() where T : StandIn
        {
            for (StandIn p = Parent; p != null; p = p.Parent)
                if (p is T)
                    return (T)p;
            return null;
        }

        internal Application App { get { return (this as Workbook ?? Up<Workbook>()).Owner; } }

        internal void Remove()
        {
            Parent.Kids.Remove(this);
        }

        internal virtual bool Empty { get { return P.Count == 0 && Kids.All(k => k.Empty); } }

        internal static bool Missed(object v) { return v == null || v is Missing; }

        internal static COMException Error(string sText, int nCode = unchecked((int)0x800A03EC))
        {
            return new COMException(sText, nCode);
        }

        #region File format: one element an object, its properties as attributes

        internal XElement ToXml()
        {
            XElement e = new XElement(GetType().Name);
            foreach (KeyValuePair<string, object> kv in P)
                e.SetAttributeValue(kv.Key, kv.Value is Enum ? Convert.ToInt64(kv.Value).ToString()
                    : kv.Value is double ? ((double)kv.Value).ToString("R", CultureInfo.InvariantCulture)
                    : Convert.ToString(kv.Value, CultureInfo.InvariantCulture));
            foreach (StandIn k in Kids.Where(k => !k.Empty))
                e.Add(k.ToXml());
            return e;
        }

        internal static StandIn FromXml(XElement e)
        {
            Type t = typeof(StandIn).Assembly.GetType(typeof(StandIn).Namespace + "." + e.Name.LocalName, true);
            StandIn n = (StandIn)Activator.CreateInstance(t, true);
            foreach (XAttribute a in e.Attributes())
            {
                double d;
                bool b;
                n.P[a.Name.LocalName] = double.TryParse(a.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d
                    : bool.TryParse(a.Value, out b) ? b : (object)a.Value;
            }
            foreach (XElement k in e.Elements())
                n.Add(FromXml(k));
            return n;
        }

        internal static T Clone<T>(T n) where T : StandIn
        {
            return (T)FromXml(n.ToXml());
        }

        #endregion

        #region The renderer and the printer: a small PDF that lists each sheet's used cells

        /// <summary>
        /// Lists each sheet's non-empty cells as "A1: text", fifty lines a page, with no layout,
        /// formats, print area or page breaks; Excel renders the sheets as they look.
        /// </summary>
        internal static void WritePdf(string sFile, IEnumerable<_Worksheet> sheets, int nCopies)
        {
            List<List<string>> pages = new List<List<string>>();
            for (int i = 0; i < Math.Max(1, nCopies); i++)
            {
                foreach (_Worksheet sheet in sheets)
                {
                    List<string> lines = new List<string> { sheet.Name };
                    foreach (Cell c in sheet.Kids.OfType<Cell>().Where(c => c.Raw != null).OrderBy(c => c.Row).ThenBy(c => c.Col))
                        lines.Add(Range.Address(c.Row, c.Col) + ": " + Cell.Text(c.Value));
                    for (int n = 0; n < lines.Count; n += 50)
                        pages.Add(lines.Skip(n).Take(50).ToList());
                }
            }
            List<string> objs = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", null, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>" };
            List<string> kids = new List<string>();
            foreach (List<string> page in pages)
            {
                StringBuilder sb = new StringBuilder("BT /F1 10 Tf 50 800 Td 14 TL\n");
                foreach (string s in page)
                    sb.Append("(" + s.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)").Replace("\r", " ").Replace("\n", " ") + ") Tj T*\n");
                sb.Append("ET");
                objs.Add("<< /Length " + Encoding.UTF8.GetByteCount(sb.ToString()) + " >>\nstream\n" + sb + "\nendstream");
                objs.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (objs.Count) + " 0 R >>");
                kids.Add(objs.Count + " 0 R");
            }
            objs[1] = "<< /Type /Pages /Kids [" + string.Join(" ", kids) + "] /Count " + kids.Count + " >>";
            using (MemoryStream ms = new MemoryStream())
            {
                List<long> offsets = new List<long>();
                Action<string> write = s => { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); };
                write("%PDF-1.4\n");
                for (int i = 0; i < objs.Count; i++)
                {
                    offsets.Add(ms.Position);
                    write((i + 1) + " 0 obj\n" + objs[i] + "\nendobj\n");
                }
                long xref = ms.Position;
                write("xref\n0 " + (objs.Count + 1) + "\n0000000000 65535 f \n");
                foreach (long o in offsets)
                    write(o.ToString("D10") + " 00000 n \n");
                write("trailer\n<< /Size " + (objs.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
                File.WriteAllBytes(sFile, ms.ToArray());
            }
        }

        #endregion

        #region COM release and the running Excel under Mono

        static bool s_bPatched;

        internal static void Patch()
        {
            if (s_bPatched)
                return;
            s_bPatched = true;
            HarmonyLib.Harmony harmony = new HarmonyLib.Harmony("ExcelStandIn");
            harmony.Patch(typeof(Marshal).GetMethod("ReleaseComObject"), new HarmonyLib.HarmonyMethod(typeof(StandIn).GetMethod("ReleasePrefix", BindingFlags.NonPublic | BindingFlags.Static)));
            harmony.Patch(typeof(Marshal).GetMethod("GetActiveObject"), new HarmonyLib.HarmonyMethod(typeof(StandIn).GetMethod("ActivePrefix", BindingFlags.NonPublic | BindingFlags.Static)));
        }

        /// <summary>
        /// Stub objects give 0 and skip the real call, which would throw ArgumentException for an
        /// object that is not a COM object; other objects go through.
        /// </summary>
        static bool ReleasePrefix(object o, ref int __result)
        {
            if (o == null || o.GetType().Assembly != typeof(StandIn).Assembly)
                return true;
            __result = 0;
            return false;
        }

        /// <summary>
        /// Hands back the latest ApplicationClass made in this process and not yet quit, instead of
        /// asking the system's running object table as the real call does; with none running it
        /// throws a COMException.
        /// </summary>
        static bool ActivePrefix(string progID, ref object __result)
        {
            if (progID != "Excel.Application")
                return true;
            if (Application.Running.Count == 0)
                throw new COMException("Operation unavailable", -2147221021);
            __result = Application.Running[Application.Running.Count - 1];
            return false;
        }

        #endregion
    }

    /// <summary>Stand-in for an indexed property of the interop (sheet.Range[a, b], range.Borders[i] ...).</summary>
    public sealed class Indexer<T>
    {
        readonly Func<object, object, T> m_get;

        internal Indexer(Func<object, object, T> get) { m_get = get; }

        public T this[object Index1, object Index2 = null] { get { return m_get(Index1, Index2); } }
    }
}
