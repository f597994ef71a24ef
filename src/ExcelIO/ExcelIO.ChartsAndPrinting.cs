/*
 * Wraps Excel chart, print-area, page-break and printing operations through COM interop, working
 * on the chart object, sheet, workbook and application held in the class's m_ fields. The chart
 * methods start from m_pChartObj, reach its SeriesCollection, Axes or Legend, change them, and
 * release each fetched COM object with Marshal.ReleaseComObject. Most return false or 0 instead of
 * throwing when m_pChartObj is null. The page-break and print-area methods always act on the
 * workbook's active sheet, while ChartMovePosition and PrintOutSheet use m_pSheet, so the right
 * sheet must be active before the break calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelIO
{
	public partial class ExcelIO
	{
        [Obsolete("SetChartAxisへ移管")]
        public double GetChartScale(int nAxisType, ref double pMinVal, ref double pMaxVal)
        {
            double dRetVal = 0;

            Excel.XlAxisType eType;

            if (nAxisType == 0)
                eType = Excel.XlAxisType.xlCategory;
            else
                eType = Excel.XlAxisType.xlValue;

			// Chart 取得
			Excel.Chart pChart = m_pChartObj.Chart;
            Excel.Axis pAxis = (Excel.Axis)pChart.Axes(eType, Excel.XlAxisGroup.xlPrimary);

            pMinVal = pAxis.MinimumScale;
            pMaxVal = pAxis.MaximumScale;

			Marshal.ReleaseComObject(pAxis);
			Marshal.ReleaseComObject(pChart);

			return dRetVal;
		}

		/// <summary>
		/// Shows one category tick label every (nNum / 10 + 1) categories, using integer division:
		/// nNum 9 gives 1, nNum 25 gives 3, nNum 100 gives 11.
		/// </summary>
		public void SetAxisMajorUnit(int nNum)
		{
			// Chart 取得
			Excel.Chart pChart = m_pChartObj.Chart;
			Excel.Axis pAxis = (Excel.Axis)pChart.Axes(Excel.XlAxisType.xlCategory, Excel.XlAxisGroup.xlPrimary);
			pAxis.TickLabelSpacing = (nNum / 10 + 1);

			Marshal.ReleaseComObject(pAxis);
			Marshal.ReleaseComObject(pChart);
		}

        /// <summary>
        /// Returns 0 when no chart object is set, so callers such as DeleteSeriesAll and
        /// SetLegendHeight see an empty chart instead of an exception.
        /// </summary>
        public int GetChartSeriesNum()
        {
			if (m_pChartObj != null)
			{
				// データ系列を取得
				Excel.SeriesCollection pSeries = (Excel.SeriesCollection)m_pChartObj.Chart.SeriesCollection(Type.Missing);

				int nCount = pSeries.Count;

				Marshal.ReleaseComObject(pSeries);

				return nCount;
			}

            return 0;
        }

		/// <summary>
		/// Replaces the X and Y data of one series (1-based index) with range strings. The series
		/// lookup is outside the try block, so an out-of-range index throws to the caller, while a
		/// rejected range only makes this return false.
		/// </summary>
		public bool ModifySeriesCollection(int nSeriesIndex, string sRangeXVal, string sRangeVal)
		{
			bool bRetVal = true;

			if (m_pChartObj == null)
				return false;

			// データ系列を取得
			Excel.Series pSeries = (Excel.Series)m_pChartObj.Chart.SeriesCollection(nSeriesIndex);

			try
			{
				pSeries.XValues = sRangeXVal;
				pSeries.Values = sRangeVal;
			}
			catch (Exception)
			{
				bRetVal = false;
			}
			finally
			{
				Marshal.ReleaseComObject(pSeries);
			}

			return bRetVal;
		}

		/// <summary>
		/// Renames one series; a failure while setting the name returns false, but an invalid index
		/// throws from the lookup before the try block.
		/// </summary>
		public bool SetSeriesName(int nSeriesIndex, string sName)
		{
			bool bRetVal = true;		

			if (m_pChartObj == null)
				return false;

			// データ系列を取得
			Excel.Series pSeries = (Excel.Series)m_pChartObj.Chart.SeriesCollection(nSeriesIndex);

			try
			{
				pSeries.Name = sName;
			}
			catch (Exception)
			{
				bRetVal = false;
			}
			finally
			{
				Marshal.ReleaseComObject(pSeries);
			}

			return bRetVal;
		}

		/// <summary>
		/// Tries to delete the series at the index first. If that throws, it falls back to deleting
		/// the legend entry at the same index, so true can mean only the legend entry was removed
		/// while the series stays in the chart.
		/// </summary>
		public bool DeleteSeries(int nSeriesIndex)
		{
			bool bRtn = false;

			if (m_pChartObj == null)
				return false;

			// データ系列を取得
			Excel.SeriesCollection pSeries = (Excel.SeriesCollection)m_pChartObj.Chart.SeriesCollection(Type.Missing);

			try
			{
				pSeries.Item(nSeriesIndex).Delete();
				bRtn = true;
			}
			catch (Exception)
			{
				bRtn = false;
			}
			finally
			{
				Marshal.ReleaseComObject(pSeries);
			}

			// Reached only when the series delete failed; the legend collection is fetched after
			// pSeries has already been released.
			if (!bRtn)
			{
				// 系列制御に失敗した場合、凡例を制御する。
				Excel.LegendEntries pLegends = (Excel.LegendEntries)m_pChartObj.Chart.Legend.LegendEntries(Type.Missing);
				try
				{
					pLegends.Item(nSeriesIndex).Delete();
					bRtn = true;
				}
				catch (Exception)
				{
					bRtn = false;
				}
				finally
				{
					Marshal.ReleaseComObject(pLegends);
				}
			}

			return bRtn;
		}

		/// <summary>
		/// Empties the chart by deleting series 1 once per series counted at the start, because
		/// each delete moves the remaining series down by one: with 3 series, three calls to
		/// DeleteSeries(1) remove them all. It stops and returns false on the first failed delete,
		/// leaving the rest in place.
		/// </summary>
		public bool DeleteSeriesAll()
		{
			// 系列数を取得
			int nSeriesCnt = GetChartSeriesNum();

			for (int i = 1; i <= nSeriesCnt; i++)
			{
				bool bRet = DeleteSeries(1);
				if (!bRet)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Redefines a series from a formula written in R1C1 notation, such as a SERIES formula,
		/// instead of separate X and Y ranges.
		/// </summary>
		public bool ModifySeriesCollection(int nSeriesIndex, string sFormula)
		{
			bool bRetVal = true;		

			if (m_pChartObj == null)
				return false;

			// データ系列を取得
			Excel.Series pSeries = (Excel.Series)m_pChartObj.Chart.SeriesCollection(nSeriesIndex);

			try
			{
				pSeries.FormulaR1C1 = sFormula;
			}
			catch(Exception)
			{
				bRetVal = false;
			}
			finally
			{
				Marshal.ReleaseComObject(pSeries);
			}

			return bRetVal;
		}

		/// <summary>
		/// Like the formula overload, but also colours the series line with an RGB value converted
		/// by ColorTranslator.ToOle, so any colour can be set directly instead of going through a
		/// palette index as SetChartLineColor does.
		/// </summary>
		public bool ModifySeriesCollection(int nSeriesIndex, Color cr, string sFormula)
		{
			bool bRetVal = true;		

			if (m_pChartObj == null)
				return false;

			// データ系列を取得
			Excel.Series pSeries = (Excel.Series)m_pChartObj.Chart.SeriesCollection(nSeriesIndex);

			try
			{
				pSeries.FormulaR1C1 = sFormula;
				pSeries.Border.Color = ColorTranslator.ToOle(cr);
			}
			catch (Exception)
			{
				bRetVal = false;
			}
			finally
			{
				Marshal.ReleaseComObject(pSeries);
			}

			return bRetVal;
		}

		/// <summary>
		/// Adds a series with the given ranges and border ColorIndex 0.
		/// </summary>
		public bool SetNewSeriesCollection(string sRangeX, string sRangeY)
		{
            return SetNewSeriesCollection(sRangeX, sRangeY, 0);
		}

        /// <summary>
        /// Builds absolute A1 references on the named sheet from column and row numbers and adds
        /// them as a new series. The series name cell takes its row from nXKeiretu and its column
        /// from nYKeiretu. For sheet "Data" with Y rows 2 to 10, the Y range has the form
        /// ='Data'!$&lt;col&gt;$2:$&lt;col&gt;$10. The sheet name is wrapped in single quotes so
        /// names with spaces are accepted.
        /// </summary>
        public bool SetNewSeriesCollection(string sheetName,
                                           int nXKeiretu, int nYKeiretu,
                                           int nXColS, int nXRowS,
                                           int nXColE, int nXRowE,
                                           int nYColS, int nYRowS,
                                           int nYColE, int nYRowE)
        {
            if (m_pChartObj == null)
                return false;

            string sKeiretuRow = nXKeiretu.ToString();
            string sKeiretuCol = getColumnName(nYKeiretu);

            string sXRowS = nXRowS.ToString();
            string sXColS = getColumnName(nXColS);
            string sXRowE = nXRowE.ToString();
            string sXColE = getColumnName(nXColE);

            string sYRowS = nYRowS.ToString();
            string sYColS = getColumnName(nYColS);
            string sYRowE = nYRowE.ToString();
            string sYColE = getColumnName(nYColE);

            // 系列名
            string sSeriesName = ("='" + sheetName + "'!$" + sKeiretuCol + "$" + sKeiretuRow);

            // Y値
            string sValRange = "='" + sheetName + "'!$" + sYColS + "$" + sYRowS + ":$" + sYColE + "$" + sYRowE;
            // X値
            string sXValRange = "='" + sheetName + "'!$" + sXColS + "$" + sXRowS + ":$" + sXColE + "$" + sXRowE;

            bool bRtn = true;

            // データ系列を追加
            Excel.SeriesCollection pSeries = (Excel.SeriesCollection)m_pChartObj.Chart.SeriesCollection(Type.Missing);
            // The series is added to the chart before its values are set, so a failure in the try
            // block leaves an added but partly defined series in the chart and returns false.
            Excel.Series pNewSeries = pSeries.NewSeries();
            try
            {
                pNewSeries.Values = sValRange;
                pNewSeries.XValues = sXValRange;
                pNewSeries.Name = sSeriesName;
            }
            catch (Exception)
            {
                bRtn = false;
            }
            Marshal.ReleaseComObject(pNewSeries);
            Marshal.ReleaseComObject(pSeries);

            return bRtn;
        }

        /// <summary>
        /// Adds a series from two range strings and sets its border to an Excel palette ColorIndex.
        /// Nothing here is wrapped in try, so a bad range throws to the caller.
        /// </summary>
        public bool SetNewSeriesCollection(string sRangeX, string sRangeY, int nColorIndex)
        {
            if (m_pChartObj == null)
                return false;

            // データ系列を追加
            Excel.SeriesCollection pSeries = (Excel.SeriesCollection)m_pChartObj.Chart.SeriesCollection(Type.Missing);
            Excel.Series pNewSeries = pSeries.NewSeries();
            pNewSeries.XValues = sRangeX;
            pNewSeries.Values = sRangeY;

            Excel.Border pBorder = pNewSeries.Border;
            pBorder.ColorIndex = nColorIndex;

            Marshal.ReleaseComObject(pBorder);
            Marshal.ReleaseComObject(pNewSeries);
            Marshal.ReleaseComObject(pSeries);

            return true;
        }

        /// <summary>
        /// Adds an empty series, then reaches it again as Item(Count), the last one in the
        /// collection, to apply the R1C1 formula, colour, line style and weight.
        /// </summary>
        public bool SetNewSeriesCollection(string sFormula, 
                                           Color sereiesCr,
                                           bool autoSetColor,
                                           int lineStyle, 
                                           int thinType)
        {
            if (m_pChartObj == null)
                return false;

            Excel.SeriesCollection pSeries = (Excel.SeriesCollection)m_pChartObj.Chart.SeriesCollection(Type.Missing);

            pSeries.NewSeries();
            pSeries.Item(pSeries.Count).FormulaR1C1 = sFormula;
            // When autoSetColor is true the border colour is left for Excel to assign; otherwise
            // the colour is mapped to a palette index.
            if (autoSetColor == false )
            {
                pSeries.Item(pSeries.Count).Border.ColorIndex = getExcelColorIndex( sereiesCr );
            }

            pSeries.Item(pSeries.Count).Border.LineStyle = getLineStyle(lineStyle);
            pSeries.Item(pSeries.Count).Border.Weight = getBorderWeight(thinType);

            // 折れ線グラフの場合はマーカーを非表示にする
            if (m_pChartObj.Chart.ChartType != Excel.XlChartType.xlColumnStacked)
            {
                pSeries.Item(pSeries.Count).MarkerStyle = Microsoft.Office.Interop.Excel.XlMarkerStyle.xlMarkerStyleNone;
            }
            
            Marshal.ReleaseComObject(pSeries);

            return true;
        }

        /// <summary>
        /// Adds a series drawn as stacked columns regardless of the chart's own type, so a line
        /// chart can carry bar series. The fill takes the palette colour unless autoSetColor is
        /// true, and the outline is a visible single line of width thin.
        /// </summary>
        public bool SetNewSeriesCollectionBar(string sFormula,
                                           Color sereiesCr,
                                           bool autoSetColor,
                                           int lineStyle,
                                           float thin)
        {
            if (m_pChartObj == null)
                return false;

            Excel.SeriesCollection pSeries = (Excel.SeriesCollection)m_pChartObj.Chart.SeriesCollection(Type.Missing);

            pSeries.NewSeries();
            pSeries.Item(pSeries.Count).FormulaR1C1 = sFormula;
            if (autoSetColor == false)
            {
                pSeries.Item(pSeries.Count).Interior.ColorIndex = getExcelColorIndex( sereiesCr );
            }

            pSeries.Item(pSeries.Count).ChartType = Excel.XlChartType.xlColumnStacked;
            pSeries.Item(pSeries.Count).Format.Line.Style = Microsoft.Office.Core.MsoLineStyle.msoLineSingle;
            pSeries.Item(pSeries.Count).Format.Line.Weight = thin;
            pSeries.Item(pSeries.Count).Format.Line.Visible = Microsoft.Office.Core.MsoTriState.msoTrue;
            Marshal.ReleaseComObject(pSeries);

            return true;
        }

        /// <summary>
        /// Adds a series drawn as a stacked area with a solid fill at 0.3 transparency, so the
        /// series behind it stay partly visible. The outline width is set, but the outline itself
        /// is hidden.
        /// </summary>
        public bool SetNewSeriesCollectionArea(string sFormula,
                                               Color sereiesCr,
                                               bool autoSetColor,
                                               int lineStyle,
                                               float thin)
        {
            if (m_pChartObj == null)
                return false;

            Excel.SeriesCollection pSeries = (Excel.SeriesCollection)m_pChartObj.Chart.SeriesCollection(Type.Missing);

            pSeries.NewSeries();
            pSeries.Item(pSeries.Count).FormulaR1C1 = sFormula;
            if (autoSetColor == false )
            {
                pSeries.Item(pSeries.Count).Interior.ColorIndex = getExcelColorIndex( sereiesCr );
            }
            pSeries.Item(pSeries.Count).Format.Line.Style = Microsoft.Office.Core.MsoLineStyle.msoLineSingle;
            pSeries.Item(pSeries.Count).Format.Line.Weight = thin;
            pSeries.Item(pSeries.Count).Format.Line.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;
            pSeries.Item(pSeries.Count).ChartType = Excel.XlChartType.xlAreaStacked;
            pSeries.Item(pSeries.Count).Format.Fill.Solid();
            pSeries.Item(pSeries.Count).Format.Fill.Transparency = 0.3f;
            Marshal.ReleaseComObject(pSeries);

            return true;
        }

        /// <summary>
        /// Adds one series for each row i of the arrays. In every array, column 0 holds a row
        /// number and column 1 holds a column number, the latter stored as an int. The loop count
        /// is nKeiretu.Length / 2, which matches the row count only when nKeiretu has exactly two
        /// columns. A column value that is not a boxed int makes the cast throw outside the try
        /// block, and the whole call throws.
        /// </summary>
        public bool SetNewMultiSeriesCollection(string sheetName,
                                                object[,] nKeiretu, 
                                                object[,] oSX, 
                                                object[,] oEX, 
                                                object[,] oSData, 
                                                object[,] oEData)
        {
            if (m_pChartObj == null)
                return false;

            bool bRtn = true;

            // データ系列を追加
            Excel.SeriesCollection pSeries = (Excel.SeriesCollection)m_pChartObj.Chart.SeriesCollection(Type.Missing);
            for (int i = 0; i < nKeiretu.Length / 2 ; i++)
            {
                string sKeiretuRow = nKeiretu[i, 0].ToString();
                string sKeiretuCol = getColumnName((int)nKeiretu[i, 1]);

                string sXRowS = oSX[i, 0].ToString();
                string sXColS = getColumnName((int)oSX[i, 1]);
                string sXRowE = oEX[i, 0].ToString();
                string sXColE = getColumnName((int)oEX[i, 1]);

                string sYRowS = oSData[i, 0].ToString();
                string sYColS = getColumnName((int)oSData[i, 1]);
                string sYRowE = oEData[i, 0].ToString();
                string sYColE = getColumnName((int)oEData[i, 1]);

                Excel.Series pNewSeries = pSeries.NewSeries();
                try
                {
                    // Y値
                    string sValRange = "'" + sheetName + "'!$" + sYColS + "$" + sYRowS + ":$" + sYColE + "$" + sYRowE;
                    // X
                    string sXValRange = "'" + sheetName + "'!$" + sXColS + "$" + sXRowS + ":$" + sXColE + "$" + sXRowE;
                    // 系列名
                    string sSerieName = "'" + sheetName + "'!$" + sKeiretuCol + "$" + sKeiretuRow;
                    // The SERIES arguments are name, X values, Y values and plot order 1. The
                    // sheet references have no leading "=" here because they sit inside the
                    // formula. A failed assignment marks the result false, and the loop still goes
                    // on to the next row.
                    pNewSeries.Formula = "=SERIES(" + sSerieName + "," + sXValRange + "," + sValRange + ",1)";

                }
                catch (Exception)
                {
                    bRtn = false;
                }
                Marshal.ReleaseComObject(pNewSeries);
            }
            Marshal.ReleaseComObject(pSeries);

            return bRtn;
        }

        /// <summary>
        /// Removes the whole legend. Any failure is swallowed and reported only as false.
        /// </summary>
        public bool DeleteLegend()
        {
            bool bRtn = false;

            if (m_pChartObj == null)
                return false;

            try
            {
                m_pChartObj.Chart.Legend.Delete();
                bRtn = true;
            }
            catch (Exception)
            {

            }

            return bRtn;
        }

        /// <summary>
        /// Deletes the legend entry at a 1-based position without touching the series it belongs
        /// to.
        /// </summary>
        public bool DeleteLegendEntory(int index)
        {
            bool bRtn = false;
            
            if (m_pChartObj == null)
                return false;

            Excel.LegendEntry pLegendEntry = null;
            try
            {
                pLegendEntry = (Excel.LegendEntry)m_pChartObj.Chart.Legend.LegendEntries(index);
                pLegendEntry.Delete();
                bRtn = true;
            }
            catch (Exception)
            {
                bRtn = false;
            }
            finally
            {
                if (pLegendEntry != null)
                {
                    Marshal.ReleaseComObject(pLegendEntry);
                }
            }

            return bRtn;
        }


		/// <summary>
		/// Finds the first series whose name equals sName and deletes the legend entry at the same
		/// index, treating legend order as equal to series order. Only the first match is removed.
		/// GetChartSeriesNum is re-evaluated on every pass of the loop.
		/// </summary>
		public bool DeleteLegendEntory(string sName)
		{
			bool bRtn = false;

			if (m_pChartObj == null)
				return false;

			Excel.LegendEntry pLegendEntry = null;
			try
			{
				// 系列名が一致する凡例を削除
				for (int i = 1; i <= GetChartSeriesNum(); i++)
				{
					Excel.Series pSeries = (Excel.Series)m_pChartObj.Chart.SeriesCollection(i);
					if (pSeries.Name == sName)
					{
						pLegendEntry = (Excel.LegendEntry)m_pChartObj.Chart.Legend.LegendEntries(i);
						pLegendEntry.Delete();
						bRtn = true;
					}
					Marshal.ReleaseComObject(pSeries);
					if (bRtn) break;
				}
			}
			catch (Exception)
			{
				bRtn = false;
			}
			finally
			{
				if (pLegendEntry != null)
				{
					Marshal.ReleaseComObject(pLegendEntry);
				}
			}

			return bRtn;
		}

        /// <summary>
        /// Sizes the legend to 15 points per series: 4 series give a height of 60. It returns false
        /// on failure, including when the legend has been deleted.
        /// </summary>
        public bool SetLegendHeight()
        {
            bool bRtn = false;

            if (m_pChartObj == null)
                return false;

            try
            {
                int iSCount = GetChartSeriesNum();
                m_pChartObj.Chart.Legend.Height = (iSCount * 15);
                bRtn = true;
            }
            catch (Exception )
            {

            }

            return bRtn;
        }

        /// <summary>
        /// Chooses where SetElevation looks for the chart: an embedded chart on the active
        /// worksheet, or the active chart sheet.
        /// </summary>
        public enum ESheetType
        {
            SHEET_SHEET,
            SHEET_CHART
        }

        /// <summary>
        /// Sets the 3-D viewing elevation after clamping it to the range 10 to 80: 95 becomes 80
        /// and 5 becomes 10. It returns true only if a chart was found and updated, and any
        /// exception makes it return false.
        /// </summary>
        public bool SetElevation(string chartName, int elev, ESheetType iSheetType)
        {
            bool bRtn = false;

            try
            {
                if (elev >= 80)
                {
                    elev = 80;
                }
                if (elev <= 10)
                {
                    elev = 10;
                }
                if (iSheetType == ESheetType.SHEET_SHEET)
                {
                    Excel.Worksheet activeSheet = (Excel.Worksheet)m_pBook.ActiveSheet;
                    Excel.ChartObjects cObjs = (Excel.ChartObjects)activeSheet.ChartObjects(Type.Missing);
                    if (cObjs == null)
                    {
                        return false;
                    }
                    bool ffind = false;
                    // Embedded charts are matched by their Chart.Name; each chart and chart object
                    // is released before the loop breaks on the first match.
                    foreach (Excel.ChartObject chartobj in cObjs)
                    {
                        Excel.Chart chart = chartobj.Chart;
                        if (chart.Name == chartName)
                        {
                            chart.Elevation = elev;
                            ffind = true;
                        }
                        Marshal.ReleaseComObject(chart);
                        Marshal.ReleaseComObject(chartobj);
                        if (ffind)
                        {
                            break;
                        }
                    }
                    bRtn = ffind;
                    Marshal.ReleaseComObject(cObjs);
                    Marshal.ReleaseComObject(activeSheet);
                }
                else
                {
                    // In chart-sheet mode chartName is ignored, and whichever chart is active is
                    // changed.
                    Excel.Chart achart = m_pBook.ActiveChart;
                    if (achart != null)
                    {
                        achart.Elevation = elev;
                        bRtn = true;
                    }
                    Marshal.ReleaseComObject(achart);
                }
            }
            catch (Exception)
            {

            }

            return bRtn;
        }



        /// <summary>
        /// Maps the colour to an Excel palette index and delegates, so the displayed colour is the
        /// palette entry the helper picks, not necessarily the exact RGB value.
        /// </summary>
        public bool SetChartLineColor(int iSeriesIdx, Color rColor)
        {
            int iColorIdx = getExcelColorIndex(rColor);
            return SetChartLineColor(iSeriesIdx, iColorIdx);
        }

        /// <summary>
        /// The lookups of the collection, series and border are outside the try block, so an
        /// invalid index throws instead of returning false.
        /// </summary>
        public bool SetChartLineColor(int iSeriesIdx, int iColorIdx)
        {
            bool bRtn = true;

            if (m_pChartObj == null)
                return false;

            Excel.SeriesCollection pSeries = (Excel.SeriesCollection)m_pChartObj.Chart.SeriesCollection(Type.Missing);
            Excel.Series pDataSeries = pSeries.Item(iSeriesIdx);
            Excel.Border pBorder = pDataSeries.Border;
            try
            {
                pBorder.ColorIndex = iColorIdx;
            }
            catch (Exception)
            {
                bRtn = false;
            }
            finally
            {
                Marshal.ReleaseComObject(pBorder);
                Marshal.ReleaseComObject(pDataSeries);
                Marshal.ReleaseComObject(pSeries);
            }
            return bRtn;
        }

        public bool ChartMovePosition(int nRow, int nCol)
        {
            return ChartMovePosition(nRow, nCol, false, false);
        }

        /// <summary>
        /// Places the chart's top-left corner at the top-left of cell (nRow, nCol), optionally
        /// moved by half the cell's height or width. The size of the cell is measured from the next
        /// row's top and the next column's left. For example, if row top is 30 and the next row's
        /// top is 45, bCenterH gives a top of 37.5.
        /// </summary>
        public bool ChartMovePosition(int nRow, int nCol, bool bCenterH, bool bCenterW)
        {
            if (m_pChartObj == null)
                return false;

            if (m_pSheet == null)
                return false;

            try
            {
                Excel.Range pLeftTop = (Excel.Range)m_pSheet.Cells[nRow, nCol];
                Excel.Range pRightTop = (Excel.Range)m_pSheet.Cells[nRow, nCol + 1];
                Excel.Range pLeftBottom = (Excel.Range)m_pSheet.Cells[nRow + 1, nCol];

                double dTop = (double)pLeftTop.Top;
                double dLeft = (double)pLeftTop.Left;

                if (bCenterH)
                {
                    dTop += ((double)pLeftBottom.Top - (double)pLeftTop.Top) / 2;
                }

                if (bCenterW)
                {
                    dLeft += ((double)pRightTop.Left - (double)pLeftTop.Left) / 2;
                }

                m_pChartObj.Top = dTop;
                m_pChartObj.Left = dLeft;

                Marshal.ReleaseComObject(pLeftTop);
                Marshal.ReleaseComObject(pRightTop);
                Marshal.ReleaseComObject(pLeftBottom);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets the print area of the active sheet from an A1-style range string.
        /// </summary>
        public void SetPrintArea(string sRange)
        {
            Excel.Worksheet hsheet = (Excel.Worksheet)m_pBook.ActiveSheet;

            Excel.PageSetup page = hsheet.PageSetup;
            page.PrintArea = sRange;

            Marshal.ReleaseComObject(page);
            Marshal.ReleaseComObject(hsheet);
        }

        /// <summary>
        /// Does nothing if any bound is below 1; otherwise it builds "from:to" from the two corner
        /// cell addresses and delegates.
        /// </summary>
        public void SetPrintArea(int nColFrom, int nColTo, int nRowFrom, int nRowTo)
        {
            if ((nColFrom < 1) || (nColTo < 1) || (nRowFrom < 1) || (nRowTo < 1))
            {
                return;
            }
            string sRange = String.Format("{0}:{1}", getCellAddressName(nColFrom, nRowFrom), getCellAddressName(nColTo, nRowTo));
            this.SetPrintArea(sRange);
        }

        /// <summary>
        /// Counts the horizontal page breaks on the active sheet.
        /// </summary>
        public int GetHBreakNum()
        {
            Excel.Worksheet hsheet = (Excel.Worksheet)m_pBook.ActiveSheet;
            Excel.HPageBreaks hbreak = hsheet.HPageBreaks;
            int cnt = hbreak.Count;

            Marshal.ReleaseComObject(hbreak);
            Marshal.ReleaseComObject(hsheet);

            return cnt;
        }

        /// <summary>
        /// Returns the last row of page nPage, which is the row of the nPage-th horizontal break
        /// minus one: a break at row 46 gives 45. If that break does not exist, it returns 0.
        /// </summary>
        public int GetPageRowCount(int nPage)
        {
            Excel.Worksheet hsheet = (Excel.Worksheet)m_pBook.ActiveSheet;
            Excel.HPageBreaks hbreak = hsheet.HPageBreaks;
            int rownum = 1;
            if (hbreak.Count >= nPage)
            {
                Excel.HPageBreak breakct = hbreak[nPage];
                rownum = breakct.Location.Row;
                Marshal.ReleaseComObject(breakct);
            }
            Marshal.ReleaseComObject(hbreak);
            Marshal.ReleaseComObject(hsheet);

            return (rownum - 1);
        }

        public int GetVBreakNum()
        {
            Excel.Worksheet hsheet = (Excel.Worksheet)m_pBook.ActiveSheet;
            Excel.VPageBreaks vbreak = hsheet.VPageBreaks;
            int cnt = vbreak.Count;

            Marshal.ReleaseComObject(vbreak);
            Marshal.ReleaseComObject(hsheet);

            return cnt;
        }

        /// <summary>
        /// Switches the active window to page break preview. Unlike ChangeNormalView, errors here
        /// reach the caller.
        /// </summary>
        public void ChangePageBreakPreview()
        {
            Excel.Window hwindow = m_pExcelApp.ActiveWindow;
            hwindow.View = Excel.XlWindowView.xlPageBreakPreview;
            Marshal.ReleaseComObject(hwindow);
        }

		public void ChangeNormalView()
		{
			try
			{
				Excel.Window hwindow = m_pExcelApp.ActiveWindow;
				hwindow.View = Excel.XlWindowView.xlNormalView;
				Marshal.ReleaseComObject(hwindow);
			}
			catch (Exception)
			{}
		}

        /// <summary>
        /// Adds a horizontal page break above the given cell on the active sheet, but only while
        /// fewer than MAX_PAGENUM breaks exist; otherwise nothing happens and no error is reported.
        /// All exceptions are swallowed.
        /// </summary>
        public void SetPrintHPageBreaks(string sBreak)
        {
			try
			{
				Excel.Worksheet hsheet = (Excel.Worksheet)m_pBook.ActiveSheet;
				Excel.Range range = hsheet.get_Range(sBreak);
				Excel.HPageBreaks hbreak = hsheet.HPageBreaks;
				if (hbreak.Count < MAX_PAGENUM)
				{
					Excel.HPageBreak breakct = hbreak.Add(range);
					Marshal.ReleaseComObject(breakct);
				}
				Marshal.ReleaseComObject(hbreak);
				Marshal.ReleaseComObject(range);
				Marshal.ReleaseComObject(hsheet);
			}
			catch (Exception)
			{}
        }

        /// <summary>
        /// The break is anchored on column 1 of row nRow.
        /// </summary>
        public void SetPrintHPageBreaks(int nRow)
        {
            this.SetPrintHPageBreaks(getCellAddressName(1, nRow));
        }

        /// <summary>
        /// Moves the nPage-th horizontal break to row nRow when that break exists, and otherwise
        /// adds a new break there. With 3 breaks, nPage 3 moves the third break while nPage 4 adds
        /// one. Both paths run only while the count is below MAX_PAGENUM.
        /// </summary>
        public void MovePrintHPageBreaks(int nPage, int nRow)
        {
            string sName = getCellAddressName(1, nRow);
			try
			{
				Excel.Worksheet hsheet = (Excel.Worksheet)m_pBook.ActiveSheet;
				Excel.Range range = hsheet.get_Range(sName);
				Excel.HPageBreaks hbreak = hsheet.HPageBreaks;
				if (hbreak.Count < MAX_PAGENUM)
				{
					if (hbreak.Count + 1 > nPage)
					{
						hbreak[nPage].Location = range;
					}
					else
					{
						SetPrintHPageBreaks(nRow);
					}
				}
				Marshal.ReleaseComObject(hbreak);
				Marshal.ReleaseComObject(range);
				Marshal.ReleaseComObject(hsheet);
			}
			catch (Exception)
			{}
        }

        /// <summary>
        /// Drags the last horizontal break off the page downward, which removes it. With no breaks
        /// the index is 0, and any resulting exception is swallowed, so the call simply has no
        /// effect.
        /// </summary>
        public void MovePrintHPageDragOff()
        {
			try
			{
				Excel.Worksheet hsheet = (Excel.Worksheet)m_pBook.ActiveSheet;
				Excel.HPageBreaks hbreak = hsheet.HPageBreaks;
				if (hbreak.Count < MAX_PAGENUM)
				{
					int nIdx = hbreak.Count;
					hbreak[nIdx].DragOff(Excel.XlDirection.xlDown, 1);
				}
				Marshal.ReleaseComObject(hbreak);
				Marshal.ReleaseComObject(hsheet);
			}
			catch (Exception)
			{}
        }

        /// <summary>
        /// Returns the row of the last horizontal page break, or 0 when there are none.
        /// </summary>
        public int GetPrintHPageButtomRow()
        {
            int nRow = 0;
            Excel.Worksheet hsheet = (Excel.Worksheet)m_pBook.ActiveSheet;
            Excel.HPageBreaks hbreak = hsheet.HPageBreaks;

            if (hbreak.Count > 0)
            {
                Excel.Range range = hbreak[hbreak.Count].Location;
                nRow = range.Cells.Row;
                Marshal.ReleaseComObject(range);
            }
            Marshal.ReleaseComObject(hbreak);
            Marshal.ReleaseComObject(hsheet);

            return nRow;
        }

        /// <summary>
        /// The value returned is the number of horizontal page breaks on the active sheet, not that
        /// number plus one.
        /// </summary>
        public int GetPrintPages()
        {
            int nPages = 0;
            Excel.Worksheet hsheet = (Excel.Worksheet)m_pBook.ActiveSheet;
            Excel.HPageBreaks hbreak = hsheet.HPageBreaks;

            nPages = hbreak.Count;

            Marshal.ReleaseComObject(hbreak);
            Marshal.ReleaseComObject(hsheet);

            return nPages;
        }

        /// <summary>
        /// The vertical counterpart of SetPrintHPageBreaks: it adds a break only below the
        /// MAX_PAGENUM limit, and on failure writes the stack trace to the console instead of
        /// throwing.
        /// </summary>
        public void SetPrintVPageBreaks(string sBreak)
        {
			try
			{
				Excel.Worksheet hsheet = (Excel.Worksheet)m_pBook.ActiveSheet;
				Excel.Range range = hsheet.get_Range(sBreak);
				Excel.VPageBreaks vbreak = hsheet.VPageBreaks;
				if (vbreak.Count < MAX_PAGENUM)
				{
					Excel.VPageBreak breakct = vbreak.Add(range);
					Marshal.ReleaseComObject(breakct);
				}
				Marshal.ReleaseComObject(vbreak);
				Marshal.ReleaseComObject(range);
				Marshal.ReleaseComObject(hsheet);
			}
			catch (Exception ex)
			{
				System.Console.Out.WriteLine(ex.StackTrace);
			}
        }
        public void SetPrintVPageBreaks(int nCol)
        {
            this.SetPrintVPageBreaks(getCellAddressName(nCol,nCol));
        }

        /// <summary>
        /// Prints one collated copy of m_pSheet to the named printer; the other PrintOut arguments
        /// keep their defaults.
        /// </summary>
        public void PrintOutSheet(string sPrinter)
        {
            m_pSheet.PrintOut(Type.Missing, Type.Missing, 1, Type.Missing, sPrinter, Type.Missing, true, Type.Missing);
        }

        /// <summary>
        /// Prints the whole workbook to the file sFileName through the named printer, since
        /// PrintToFile is true, with collateNum copies, collated and without preview. All failures
        /// are swallowed silently.
        /// </summary>
        public void PrintOutBook(string sPrinter, string sFileName, int collateNum)
        {
			try
			{
				m_pBook.PrintOut(
							Type.Missing,
							Type.Missing,
                            collateNum,
							false,
							sPrinter,
							true,
							true,
							sFileName
							);
			}
			catch
			{}
        }
	}

}
