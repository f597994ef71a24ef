// Stand-in for Microsoft Excel's interop assembly: charts on a sheet (chart objects) and chart sheets.
// Charts come only from a workbook file, as in Excel from a template; see StandIn.cs for the format.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    public partial class _Worksheet
    {
        public object ChartObjects(object Index = null)
        {
            ChartObjects all = new ChartObjects { Sheet = this };
            return StandIn.Missed(Index) ? all : all.Item(Index);
        }
    }

    public class ChartObjects : IEnumerable
    {
        internal _Worksheet Sheet;

        List<ChartObject> List { get { return Sheet.Kids.OfType<ChartObject>().ToList(); } }

        public int Count { get { return List.Count; } }

        public object Item(object Index)
        {
            return List[Convert.ToInt32(Index) - 1];
        }

        public IEnumerator GetEnumerator() { return List.GetEnumerator(); }
    }

    public class ChartObject : StandIn
    {
        public double Left { get { return Get(0.0); } set { Set(value); } }
        public double Top { get { return Get(0.0); } set { Set(value); } }
        public Chart Chart { get { return Kid<Chart>(); } }

        public object Activate()
        {
            Up<Workbook>().m_pActiveChart = Chart;
            return true;
        }

        public object Delete()
        {
            Workbook book = Up<Workbook>();
            if (book.m_pActiveChart == Chart)
                book.m_pActiveChart = null;
            Remove();
            return true;
        }
    }

    public class Chart : StandIn
    {
        /// <summary>
        /// Read-only in this stub, as loaded from the file; Excel lets a chart sheet be renamed.
        /// </summary>
        public string Name { get { return Get<string>(null); } }
        public XlChartType ChartType { get { return Get((XlChartType)4); } set { Set(value); } }
        public object Elevation { get { return Get() ?? 15.0; } set { Set(value); } }
        public ChartTitle ChartTitle { get { return Kid<ChartTitle>(); } }

        /// <summary>Makes a chart sheet the active sheet.</summary>
        public void Activate() { ((Workbook)Parent).Active = this; }

        public Legend Legend
        {
            get
            {
                if (!Get(true, "HasLegend"))
                    throw Error("The chart has no legend.");
                return Kid<Legend>();
            }
        }

        /// <summary>
        /// AxisGroup is ignored, and an axis the chart lacks is made on demand, where Excel raises
        /// an error.
        /// </summary>
        public object Axes(object Type, XlAxisGroup AxisGroup)
        {
            Axis axis = Kid<Axis>(a => Convert.ToInt32(a.Get("Type")) == Convert.ToInt32(Type));
            axis.P["Type"] = (double)Convert.ToInt32(Type);
            return axis;
        }

        public object SeriesCollection(object Index)
        {
            SeriesCollection all = new SeriesCollection { Chart = this };
            return StandIn.Missed(Index) ? all : (object)all.Item(Index);
        }
    }

    public class ChartTitle : StandIn
    {
        public string Text { get { return Get<string>(""); } set { Set(value); } }
    }

    public class Axis : StandIn
    {
        public double MinimumScale { get { return Get(0.0); } set { Set(value); } }
        public double MaximumScale { get { return Get(0.0); } set { Set(value); } }
        public int TickLabelSpacing { get { return Get(1); } set { Set(value); } }
    }

    public class SeriesCollection
    {
        internal Chart Chart;

        List<Series> List { get { return Chart.Kids.OfType<Series>().ToList(); } }

        public int Count { get { return List.Count; } }

        public Series Item(object Index)
        {
            return List[Convert.ToInt32(Index) - 1];
        }

        public Series NewSeries()
        {
            Series series = Chart.Add(new Series());
            series.P["Name"] = "Series" + Count;
            return series;
        }
    }

    /// <summary>A data series: its name, X values and values as references or text, as in =SERIES(name,x,values,order).</summary>
    public class Series : StandIn
    {
        public string Name
        {
            get
            {
                string s = Get<string>("");
                Match m = Regex.Match(s, @"^=?'?(.*?)'?!\$?([A-Z]+)\$?([0-9]+)$");
                Workbook book = Up<Workbook>();
                _Worksheet sheet = m.Success && book != null ? book.Kids.OfType<_Worksheet>().FirstOrDefault(w => w.Name == m.Groups[1].Value) : null;
                return sheet == null ? s : (string)sheet.get_Range(m.Groups[2].Value + m.Groups[3].Value).Text;
            }
            set { Set(value); }
        }

        /// <summary>
        /// Values and XValues hold the reference text given, without its leading '='; Excel returns
        /// the series' values as an array.
        /// </summary>
        public object Values { get { return Get(); } set { Set(Convert.ToString(value).TrimStart('=')); } }
        public object XValues { get { return Get(); } set { Set(Convert.ToString(value).TrimStart('=')); } }

        /// <summary>
        /// Set-only here; in Excel Formula can also be read back.
        /// </summary>
        public string Formula
        {
            set
            {
                Match m = Regex.Match(value, @"^=SERIES\((.*)\)$", RegexOptions.IgnoreCase);
                if (!m.Success)
                    throw Error("'" + value + "' is no series formula.");
                List<string> args = new List<string> { "" };
                bool bQuoted = false;
                foreach (char ch in m.Groups[1].Value)
                {
                    if (ch == '\'' || ch == '"')
                        bQuoted = !bQuoted;
                    if (ch == ',' && !bQuoted)
                        args.Add("");
                    else
                        args[args.Count - 1] += ch;
                }
                Name = args[0].Trim('"');
                XValues = args.Count > 1 ? args[1] : "";
                Values = args.Count > 2 ? args[2] : "";
            }
        }

        /// <summary>Absolute R1C1 references (R2C1) are taken as their A1 form ($A$2).</summary>
        public string FormulaR1C1
        {
            set { Formula = Regex.Replace(value, @"R([0-9]+)C([0-9]+)", m => "$" + Range.Address(1, int.Parse(m.Groups[2].Value)).TrimEnd('1') + "$" + m.Groups[1].Value); }
        }

        public XlChartType ChartType { get { return Get(((Chart)Parent).ChartType); } set { Set(value); } }
        public XlMarkerStyle MarkerStyle { get { return Get((XlMarkerStyle)(-4105)); } set { Set(value); } }
        public Border Border { get { return Kid<Border>(); } }
        public Interior Interior { get { return Kid<Interior>(); } }
        public ChartFormat Format { get { return Kid<ChartFormat>(); } }

        public object Delete()
        {
            Remove();
            return true;
        }
    }

    public class ChartFormat : StandIn
    {
        public LineFormat Line { get { return Kid<LineFormat>(); } }
        public FillFormat Fill { get { return Kid<FillFormat>(); } }
    }

    public class FillFormat : StandIn
    {
        public float Transparency { get { return Get(0f); } set { Set(value); } }

        public void Solid() { P["Solid"] = true; }
    }

    public class Legend : StandIn
    {
        public double Height { get { return Get(0.0); } set { Set(value); } }

        public object LegendEntries(object Index)
        {
            LegendEntries all = new LegendEntries { Chart = (Chart)Parent };
            return StandIn.Missed(Index) ? all : (object)all.Item(Index);
        }

        public object Delete()
        {
            Parent.P["HasLegend"] = false;
            Remove();
            return true;
        }
    }

    /// <summary>A legend has one entry a series, until the entry is deleted.</summary>
    public class LegendEntries
    {
        internal Chart Chart;

        public LegendEntry Item(object Index)
        {
            return new LegendEntry { Series = Chart.Kids.OfType<Series>().Where(s => s.Get(true, "InLegend")).ElementAt(Convert.ToInt32(Index) - 1) };
        }
    }

    public class LegendEntry
    {
        internal Series Series;

        public object Delete()
        {
            Series.P["InLegend"] = false;
            return true;
        }
    }
}
