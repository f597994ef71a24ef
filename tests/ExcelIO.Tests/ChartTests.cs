/*
 * Opens a template workbook whose Data sheet holds one chart object and which also has a separate
 * chart sheet, then works on chart choice, position, axes, series and legends. Each chart call
 * acts on the chart made active by SetActiveChart or SetActiveChartSheet; the last test shows that
 * with none active, each call refuses or changes nothing. Results are checked by saving and
 * reading the Data sheet's ChartObject back as XML, or through the count getters.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ExcelIO.Tests
{
    /// <summary>Charts of a workbook made from a template that holds a chart of two series and a chart sheet.</summary>
    public class ChartTests : ExcelTestBase
    {
        /// <summary>
        /// Starts the application hidden, loads the template from the Data folder beside the test
        /// binaries, and activates the sheet that holds the chart object.
        /// </summary>
        void OpenTemplate()
        {
            Assert.True(m_excel.StartUpExcel(false));
            Assert.True(m_excel.AddWorkbook(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "ChartTemplate.xml")));
            Assert.True(m_excel.SetActiveSheet("Data"));
        }

        /// <summary>
        /// Saves the workbook before each read, so the returned element shows the chart as it
        /// currently stands.
        /// </summary>
        XElement SavedChart()
        {
            return Sheet(SaveAndRead(), "Data").Element("ChartObject");
        }

        /// <summary>
        /// Gives one array per series of Name, XValues and Values, in series order; a missing
        /// attribute becomes null.
        /// </summary>
        static string[][] SeriesOf(XElement chart)
        {
            return chart.Element("Chart").Elements("Series").Select(s => new[] { "Name", "XValues", "Values" }.Select(a => (string)s.Attribute(a)).ToArray()).ToArray();
        }

        [Fact]
        public void ChartsAreChosenMovedRetitledAndDeleted()
        {
            OpenTemplate();
            // The Data sheet holds one chart, so index 2 is refused.
            Assert.Equal(1, m_excel.GetChartNum());
            Assert.False(m_excel.SetActiveChart(2));
            Assert.False(m_excel.SetActiveChartSheet("Missing"));
            Assert.True(m_excel.SetActiveChartSheet("Chart Sheet"));
            // With the chart sheet active, the empty name targets it, and the elevation lands on
            // the workbook-level Chart element, not on the Data sheet's chart object.
            Assert.True(m_excel.SetElevation("", 30, ExcelIO.ESheetType.SHEET_CHART));
            Assert.Equal("30", (string)SaveAndRead().Element("Chart").Attribute("Elevation"));
            Assert.True(m_excel.SetActiveSheet("Data"));
#pragma warning disable 618
            Assert.True(m_excel.SetActiveChartSheet(1));
#pragma warning restore 618
            Assert.True(m_excel.SetActiveChart(1));
            m_excel.ChangeChartTitle("Quarter");
            // Row 3, column 2 without the flags puts the chart at Left 48, Top 30.
            Assert.True(m_excel.ChartMovePosition(3, 2));
            XElement chart = SavedChart();
            Assert.Equal(new[] { 48.0, 30 }, new[] { "Left", "Top" }.Select(s => (double)chart.Attribute(s)));
            Assert.Equal("Quarter", (string)chart.Element("Chart").Element("ChartTitle").Attribute("Text"));
            // With both flags set, Left grows by 24 and Top by 7.5 over the plain move.
            Assert.True(m_excel.ChartMovePosition(3, 2, true, true));
            Assert.Equal(new[] { 72.0, 37.5 }, new[] { "Left", "Top" }.Select(s => (double)SavedChart().Attribute(s)));
            // Only one chart exists, so index 2 fails and the count stays 1 until index 1 is
            // deleted.
            Assert.False(m_excel.DeleteChart(2));
            Assert.True(m_excel.DeleteChart(1));
            Assert.Equal(0, m_excel.GetChartNum());
        }

        [Fact]
        public void AxesAreScaledAndTheElevationClamped()
        {
            OpenTemplate();
            m_excel.SetActiveChart(1);
            // The last argument picks the axis: axis 0 gets 1 to 5 and axis 1 gets 2.5 to 30.5, as
            // the obsolete GetChartScale reads back.
            Assert.True(m_excel.SetChartAxis(1, 5, 0));
            Assert.True(m_excel.SetChartAxis(2.5, 30.5, 1));
            double dMin = 0, dMax = 0;
#pragma warning disable 618
            m_excel.GetChartScale(0, ref dMin, ref dMax);
            Assert.Equal(new[] { 1.0, 5 }, new[] { dMin, dMax });
            m_excel.GetChartScale(1, ref dMin, ref dMax);
            Assert.Equal(new[] { 2.5, 30.5 }, new[] { dMin, dMax });
#pragma warning restore 618
            m_excel.SetAxisMajorUnit(25);
            // A major unit of 25 is saved on the first Axis as a TickLabelSpacing of 3.
            Assert.Equal("3", (string)SavedChart().Descendants("Axis").First().Attribute("TickLabelSpacing"));
            // Elevation is clamped to 10..80, so 90 becomes 80 here and 5 becomes 10 below; a name
            // that matches no chart returns false.
            Assert.True(m_excel.SetElevation("Sales Chart", 90, ExcelIO.ESheetType.SHEET_SHEET));
            Assert.Equal("80", (string)SavedChart().Element("Chart").Attribute("Elevation"));
            Assert.False(m_excel.SetElevation("Missing", 50, ExcelIO.ESheetType.SHEET_SHEET));
            // The empty name with SHEET_CHART acts on the active chart, here the one on the Data
            // sheet.
            Assert.True(m_excel.SetElevation("", 5, ExcelIO.ESheetType.SHEET_CHART));
            Assert.Equal("10", (string)SavedChart().Element("Chart").Attribute("Elevation"));
        }

        [Fact]
        public void SeriesAreAddedModifiedAndDeleted()
        {
            OpenTemplate();
            m_excel.SetActiveChart(1);
            // The template chart starts with two series, and the next six calls append series 3 to
            // 8.
            Assert.Equal(2, m_excel.GetChartSeriesNum());
            Assert.True(m_excel.SetNewSeriesCollection("=Data!$A$2:$A$3", "=Data!$C$2:$C$3"));
            // The eight trailing numbers, read as column,row pairs, give x values A2:A3 and values
            // B2:B3, the ranges series 4 shows below.
            Assert.True(m_excel.SetNewSeriesCollection("Data", 1, 2, 1, 2, 1, 3, 2, 2, 2, 3));
            // The R1C1 formula is saved in A1 form: name C1, x values A2:A3, values C2:C3, as
            // series 5 shows.
            Assert.True(m_excel.SetNewSeriesCollection("=SERIES('Data'!R1C3,'Data'!R2C1:R3C1,'Data'!R2C3:R3C3,6)", Color.Lime, false, 2, 3));
            Assert.True(m_excel.SetNewSeriesCollectionBar("=SERIES(\"Bar\",,'Data'!R2C2:R3C2,7)", Color.Lime, false, 1, 1.5f));
            Assert.True(m_excel.SetNewSeriesCollectionArea("=SERIES(\"Area\",,'Data'!R2C3:R3C3,8)", Color.Blue, false, 1, 2f));
            // Each 1×2 array is a row,column pair: the name is at row 1, column 3 (C1), the x
            // values run from A2 to A3 and the values from C2 to C3, which matches series 8.
            Assert.True(m_excel.SetNewMultiSeriesCollection("Data", new object[,] { { 1, 3 } }, new object[,] { { 2, 1 } }, new object[,] { { 3, 1 } }, new object[,] { { 2, 3 } }, new object[,] { { 3, 3 } }));
            // Series 1 keeps its template name, and the new range strings are stored without their
            // leading "=".
            Assert.True(m_excel.ModifySeriesCollection(1, "=Data!$A$2:$A$3", "=Data!$B$3:$B$3"));
            Assert.True(m_excel.ModifySeriesCollection(2, "=SERIES(\"Two\",'Data'!R2C1:R3C1,'Data'!R2C2:R2C2,2)"));
            // The formula's empty x-value slot leaves XValues as "".
            Assert.True(m_excel.ModifySeriesCollection(3, Color.Blue, "=SERIES(\"Three\",,'Data'!R3C3:R3C3,3)"));
            Assert.True(m_excel.SetSeriesName(4, "Four"));
            // Color.Red becomes palette index 3 on the border of series 4, and the integer
            // overload sets index 7 on series 6.
            Assert.True(m_excel.SetChartLineColor(4, Color.Red));
            Assert.True(m_excel.SetChartLineColor(6, 7));
            Assert.Equal(8, m_excel.GetChartSeriesNum());

            XElement chart = SavedChart();
            Assert.Equal(new[]
            {
                new[] { "='Data'!$B$1", "Data!$A$2:$A$3", "Data!$B$3:$B$3" },
                new[] { "Two", "'Data'!$A$2:$A$3", "'Data'!$B$2:$B$2" },
                new[] { "Three", "", "'Data'!$C$3:$C$3" },
                new[] { "Four", "'Data'!$A$2:$A$3", "'Data'!$B$2:$B$3" },
                new[] { "'Data'!$C$1", "'Data'!$A$2:$A$3", "'Data'!$C$2:$C$3" },
                new[] { "Bar", "", "'Data'!$B$2:$B$3" },
                new[] { "Area", "", "'Data'!$C$2:$C$3" },
                new[] { "'Data'!$C$1", "'Data'!$A$2:$A$3", "'Data'!$C$2:$C$3" },
            }, SeriesOf(chart));
            XElement[] series = chart.Element("Chart").Elements("Series").ToArray();
            Func<int, string, string> border = (i, a) => (string)series[i].Element("Border").Attribute(a);
            // The border of series 3 stores Color.Blue as 16711680, that is 255 × 65536, with the
            // blue byte highest; the Lime passed for series 5 becomes index 4.
            Assert.Equal(new[] { "16711680", "3", "4", "-4142", "-4115", "-4138" }, new[] { border(2, "Color"), border(3, "ColorIndex"), border(4, "ColorIndex"), (string)series[4].Attribute("MarkerStyle"), border(4, "LineStyle"), border(4, "Weight") });
            // The bar series keeps the index 7 set after it was added, while its interior takes
            // Lime as 4 and its line the 1.5 weight that was passed.
            Assert.Equal(new[] { "7", "52", "4", "1.5" }, new[] { border(5, "ColorIndex"), (string)series[5].Attribute("ChartType"), (string)series[5].Element("Interior").Attribute("ColorIndex"), (string)series[5].Descendants("LineFormat").Single().Attribute("Weight") });
            Assert.Equal(new[] { "76", "5", "0.3", "0" }, new[] { (string)series[6].Attribute("ChartType"), (string)series[6].Element("Interior").Attribute("ColorIndex"), (string)series[6].Descendants("FillFormat").Single().Attribute("Transparency"), (string)series[6].Descendants("LineFormat").Single().Attribute("Visible") });

            // Deleting series 1 leaves seven, so index 8 is refused and "Two" moves to the front.
            Assert.True(m_excel.DeleteSeries(1));
            Assert.False(m_excel.DeleteSeries(8));
            Assert.Equal("Two", SeriesOf(SavedChart())[0][0]);
            Assert.True(m_excel.DeleteSeriesAll());
            Assert.Equal(0, m_excel.GetChartSeriesNum());
        }

        [Fact]
        public void LegendEntriesAreDeletedAndTheLegendSizedOrDeleted()
        {
            OpenTemplate();
            m_excel.SetActiveChart(1);
            // Deleting an entry by series name only sets InLegend to False on that series, and an
            // unknown name returns false.
            Assert.True(m_excel.DeleteLegendEntory("Costs"));
            Assert.False(m_excel.DeleteLegendEntory("Missing"));
            Assert.True(m_excel.SetLegendHeight());
            XElement chart = SavedChart().Element("Chart");
            Assert.Equal(new[] { null, "False" }, chart.Elements("Series").Select(s => (string)s.Attribute("InLegend")));
            Assert.Equal("30", (string)chart.Element("Legend").Attribute("Height"));
            // Index 1 is the remaining entry, so after this both series are out of the legend.
            Assert.True(m_excel.DeleteLegendEntory(1));
            Assert.Equal(new[] { "False", "False" }, SavedChart().Element("Chart").Elements("Series").Select(s => (string)s.Attribute("InLegend")));
            Assert.True(m_excel.DeleteLegend());
            Assert.Null(SavedChart().Element("Chart").Element("Legend"));
            // Once the legend is deleted, setting its height fails.
            Assert.False(m_excel.SetLegendHeight());
        }

        [Fact]
        public void WithoutAnActiveChartTheChartMethodsRefuse()
        {
            OpenTemplate();
            // No SetActiveChart call comes first, so no chart is active; comparing this snapshot
            // with the later one shows that the refused calls and the void ChangeChartTitle change
            // nothing.
            string sBefore = SavedChart().ToString();
            // The count is 0 rather than the template's 2 while no chart is active.
            Assert.Equal(0, m_excel.GetChartSeriesNum());
            Assert.False(m_excel.ModifySeriesCollection(1, "=Data!$A$2", "=Data!$B$2"));
            Assert.False(m_excel.ModifySeriesCollection(1, "=SERIES(,,Data!R2C2,1)"));
            Assert.False(m_excel.ModifySeriesCollection(1, Color.Red, "=SERIES(,,Data!R2C2,1)"));
            Assert.False(m_excel.SetSeriesName(1, "x"));
            Assert.False(m_excel.DeleteSeries(1));
            Assert.False(m_excel.SetNewSeriesCollection("=Data!$A$2", "=Data!$B$2"));
            Assert.False(m_excel.SetNewSeriesCollectionBar("=SERIES(,,Data!R2C2,1)", Color.Red, true, 1, 1));
            Assert.False(m_excel.SetNewMultiSeriesCollection("Data", null, null, null, null, null));
            Assert.False(m_excel.DeleteLegend());
            Assert.False(m_excel.DeleteLegendEntory(1));
            Assert.False(m_excel.DeleteLegendEntory("Sales"));
            Assert.False(m_excel.SetLegendHeight());
            Assert.False(m_excel.SetChartLineColor(1, 3));
            Assert.False(m_excel.ChartMovePosition(1, 1));
            m_excel.ChangeChartTitle("Changed");
            Assert.Equal(sBefore, SavedChart().ToString());
        }
    }
}
