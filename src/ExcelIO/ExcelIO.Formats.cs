/*
 * Formats cells of the workbook in m_pBook through Excel COM interop: font and fill colours, font
 * attributes, alignment, formulas, hyperlinks, data validation and cell comments. Most methods
 * come in pairs. The (column, row) overload turns its coordinates into an address string with
 * getCellAddressName and forwards it to the string-address overload. Color overloads convert
 * through getExcelColorIndex to a palette index first. Methods without a cell argument act on
 * m_pSelectRange, which an earlier call must have set, and do nothing while it is null.
 * Formatting, validation and comment methods work on the active sheet, while the hyperlink methods
 * use m_pSheet.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

using Microsoft.Office.Interop.Excel;
using System.Reflection;

namespace ExcelIO
{
    public partial class ExcelIO
    {
        #region Cell Color, Font

        /// <summary>
        /// Looks up sCell on the active sheet and sets its font ColorIndex, which is a position in
        /// the workbook's colour palette rather than an RGB value. The Font, Range and Worksheet
        /// wrappers are then released, child first, so the code does not keep Excel references
        /// alive.
        /// </summary>
        public void SetCellFontColor(string sCell, int iColor)
        {
            Worksheet pXsheet = (Worksheet)m_pBook.ActiveSheet;
            Range pXrange = pXsheet.get_Range(sCell,Missing.Value);
            Microsoft.Office.Interop.Excel.Font fFont = pXrange.Font;
            fFont.ColorIndex = iColor;

            Marshal.ReleaseComObject(fFont);
            Marshal.ReleaseComObject(pXrange);
            Marshal.ReleaseComObject(pXsheet);
        }
        /// <summary>
        /// The colour is reduced to a palette index by getExcelColorIndex before the int overload
        /// runs, so the cell gets whichever palette entry that helper returns.
        /// </summary>
        public void SetCellFontColor(int nCol, int nRow, System.Drawing.Color cr)
        {
            SetCellFontColor(nCol, nRow, getExcelColorIndex(cr));
        }
        public void SetCellFontColor(int nCol, int nRow, int iColor)
        {
            string cellAddress = getCellAddressName(nCol, nRow);
            SetCellFontColor(cellAddress, iColor);
        }

        /// <summary>
        /// Acts on m_pSelectRange, the range chosen by an earlier call, instead of on an address,
        /// and returns at once when no range has been selected. The range itself is not released
        /// because the field keeps using it for later calls.
        /// </summary>
        public void SetCellFontColor( System.Drawing.Color cr )
        {
            if ( m_pSelectRange == null ) return;
            Worksheet pXsheet = (Worksheet)m_pBook.ActiveSheet;
            Microsoft.Office.Interop.Excel.Font fFont = m_pSelectRange.Font;
            fFont.ColorIndex = getExcelColorIndex( cr );

            Marshal.ReleaseComObject ( fFont );
            Marshal.ReleaseComObject ( pXsheet );
        }
        public void SetCellBackColor(string sCell, System.Drawing.Color cr)
        {
            SetCellBackColor(sCell, getExcelColorIndex(cr));
        }
        /// <summary>
        /// Fill colour lives on the range's Interior object rather than its Font, so this follows
        /// the font-colour pattern but writes Interior.ColorIndex.
        /// </summary>
        public void SetCellBackColor(string sCell, int iColor)
        {
            Worksheet pXsheet = (Worksheet)m_pBook.ActiveSheet;
            Range pXrange = pXsheet.get_Range(sCell, Missing.Value);
            Interior fInterior = pXrange.Interior;
            fInterior.ColorIndex = iColor;
            
            Marshal.ReleaseComObject(fInterior);
            Marshal.ReleaseComObject(pXrange);
            Marshal.ReleaseComObject(pXsheet);
        }

        public void SetCellBackColor(int nCol, int nRow, System.Drawing.Color cr)
        {
            SetCellBackColor(nCol, nRow, getExcelColorIndex(cr));
        }
        public void SetCellBackColor(int nCol, int nRow, int iColor)
        {
            string cellAddress = getCellAddressName(nCol, nRow);
            SetCellBackColor(cellAddress, iColor);
        }
        /// <summary>
        /// Builds an address for each corner and passes both to Range, which yields the whole
        /// rectangle between them. For example, columns 1 to 3 with rows 2 to 4 cover nine cells,
        /// and a single Interior write colours all of them.
        /// </summary>
        public void SetCellBackColor(int nColFrom, int nColTo, int nRowFrom, int nRowTo, System.Drawing.Color cr)
        {
            string cellAddressFrom = getCellAddressName(nColFrom, nRowFrom);
            string cellAddressTo = getCellAddressName(nColTo, nRowTo);

            Worksheet pXsheet = (Worksheet)m_pBook.ActiveSheet;
            Range pXrange = pXsheet.Range[cellAddressFrom, cellAddressTo];
            Interior fInterior = pXrange.Interior;
            fInterior.ColorIndex = getExcelColorIndex(cr);

            Marshal.ReleaseComObject(fInterior);
            Marshal.ReleaseComObject(pXrange);
            Marshal.ReleaseComObject(pXsheet);

        }
        /// <summary>
        /// Selection-based fill: like the font-colour selection method, it leaves m_pSelectRange
        /// unreleased so later calls can reuse it.
        /// </summary>
        public void SetCellBackColor( int iColor ) 
        {
            if ( m_pSelectRange == null ) return;
            Worksheet pXsheet = (Worksheet)m_pBook.ActiveSheet;
            Interior fInterior = m_pSelectRange.Interior;
            fInterior.ColorIndex = iColor;
            
            Marshal.ReleaseComObject( fInterior );
            Marshal.ReleaseComObject( pXsheet );
        }
        public void SetCellBackColor( System.Drawing.Color cr )
        {
            SetCellBackColor( getExcelColorIndex( cr ));
        }
        /// <summary>
        /// Writes every font attribute in one pass and is shared by the whole-cell and partial-text
        /// setters. nScript picks the script: 1 turns superscript on, 2 turns subscript on, and any
        /// other value turns both off. nUnderline goes straight to Font.Underline, so it must be an
        /// underline style value Excel accepts.
        /// </summary>
        private void _changeFont( Font oFont, string sFontName, string sFontStyle, int nFontSize, 
            bool bStrikethrough, int nScript, int nUnderline, System.Drawing.Color cr)
        {
            oFont.Name = sFontName;
            oFont.FontStyle = sFontStyle;
            oFont.Size = nFontSize;
            oFont.Strikethrough = bStrikethrough;
            oFont.Superscript = nScript == 1;
            oFont.Subscript = nScript == 2;
            oFont.Underline = nUnderline;
            oFont.ColorIndex = getExcelColorIndex(cr);            
        }
        /// <summary>
        /// Range[sCell, sCell] names the same cell as both corners, so the result is that one cell.
        /// Every font attribute is overwritten, so callers must pass the values they want kept as
        /// well as the ones they change.
        /// </summary>
        public void SetCellFont(string sCell, string sFontName, string sFontStyle, int nFontSize, 
            bool bStrikethrough, int nScript, int nUnderline, System.Drawing.Color cr)
        {
            Worksheet pXsheet = (Worksheet)m_pBook.ActiveSheet;
            Range pXrange = pXsheet.Range[sCell, sCell];

            if ( pXrange != null )
            {
                _changeFont(pXrange.Font, sFontName, sFontStyle, nFontSize, bStrikethrough, nScript, nUnderline, cr);
            }
            Marshal.ReleaseComObject ( pXrange );
            Marshal.ReleaseComObject ( pXsheet );
        }
        public void SetCellFont(int nCol, int nRow, string sFontName, string sFontStyle, int nFontSize,
            bool bStrikethrough, int nScript, int nUnderline, System.Drawing.Color cr)
        {
            string cellAddress = getCellAddressName(nCol, nRow);
            SetCellFont(cellAddress, sFontName, sFontStyle, nFontSize, bStrikethrough, nScript, nUnderline, cr);
        }
        /// <summary>
        /// Restyles only part of the cell text. Characters takes a 1-based start position and a
        /// length, so with the text "CO2 gas", start 3 and length 1 select just the "2".
        /// </summary>
        public void SetCellPartFont(string sCell, int nStrCharNo, int nCharNum, string sFontName, string sFontStyle, int nFontSize,
            bool bStrikethrough, int nScript, int nUnderline, System.Drawing.Color cr)
        {
            Worksheet pXsheet = (Worksheet)m_pBook.ActiveSheet;
            Range pXrange = pXsheet.Range[sCell, sCell];
            
            if ( pXrange != null )
            {
                // The Characters wrapper and its Font are released inside the branch because they
                // exist only when a range was found.
                Characters pChar = pXrange.Characters[nStrCharNo, nCharNum];
                if ( pChar == null ) return;
                Microsoft.Office.Interop.Excel.Font fFont = pChar.Font;
                _changeFont( fFont, sFontName, sFontStyle, nFontSize, bStrikethrough, nScript, nUnderline, cr );
                Marshal.ReleaseComObject ( pChar );
                Marshal.ReleaseComObject ( fFont );
            }
            Marshal.ReleaseComObject ( pXrange );
            Marshal.ReleaseComObject ( pXsheet );

        }
        public void SetCellPartFont(int nCol, int nRow, int nStrCharNo, int nCharNum, string sFontName, string sFontStyle, int nFontSize,
            bool bStrikethrough, int nScript, int nUnderline, System.Drawing.Color cr)
        {
            string cellAddress = getCellAddressName(nCol, nRow);
            SetCellPartFont(cellAddress, nStrCharNo, nCharNum, sFontName, sFontStyle, nFontSize, bStrikethrough, nScript, nUnderline, cr);
        }
        /// <summary>
        /// Sets only Superscript on the chosen characters and leaves their other font properties
        /// alone. For example, on "m2" a start of 2 and a length of 1 raise the "2".
        /// </summary>
        public void SetCellPartSuperScript(string sCell, int nStrCharNo, int nCharNum)
        {
            Worksheet pXsheet = (Worksheet)m_pBook.ActiveSheet;
            Range pXrange = pXsheet.Range[sCell, sCell];

            if (pXrange != null)
            {
                Characters pChar = pXrange.Characters[nStrCharNo, nCharNum];
                if (pChar == null) return;
                Microsoft.Office.Interop.Excel.Font fFont = pChar.Font;
                fFont.Superscript = true;
                Marshal.ReleaseComObject(pChar);
                Marshal.ReleaseComObject(fFont);
            }
            Marshal.ReleaseComObject(pXrange);
            Marshal.ReleaseComObject(pXsheet);
        }
        public void SetCellPartSuperScript(int nCol, int nRow, int nStrCharNo, int nCharNum)
        {
            string cellAddress = getCellAddressName(nCol, nRow);
            SetCellPartSuperScript(cellAddress, nStrCharNo, nCharNum);
        }
        /// <summary>
        /// The subscript counterpart of SetCellPartSuperScript. On "H2O", a start of 2 and a length
        /// of 1 lower the "2".
        /// </summary>
        public void SetCellPartSubScript(string sCell, int nStrCharNo, int nCharNum)
        {
            Worksheet pXsheet = (Worksheet)m_pBook.ActiveSheet;
            Range pXrange = pXsheet.Range[sCell, sCell];

            if (pXrange != null)
            {
                Characters pChar = pXrange.Characters[nStrCharNo, nCharNum];
                if (pChar == null) return;
                Microsoft.Office.Interop.Excel.Font fFont = pChar.Font;
                fFont.Subscript = true;
                Marshal.ReleaseComObject(fFont);
                Marshal.ReleaseComObject(pChar);
            }
            Marshal.ReleaseComObject(pXrange);
            Marshal.ReleaseComObject(pXsheet);
        }

        public void SetCellPartSubScript(int nCol, int nRow, int nStrCharNo, int nCharNum)
        {
            string cellAddress = getCellAddressName(nCol, nRow);
            SetCellPartSubScript(cellAddress, nStrCharNo, nCharNum);
        }
        
        
        public void SetCellFontStyle(int nCol, int nRow, bool bItalic, bool bBold, bool bUnderLine)
        {
            SetCellFontStyle(getCellAddressName(nCol, nRow), bItalic, bBold, bUnderLine);
        }
        /// <summary>
        /// All three flags are written on every call, so passing false clears bold, italic or
        /// underline that was set earlier. The bUnderLine value is handed to Font.Underline as a
        /// bool.
        /// </summary>
        public void SetCellFontStyle(string sCell, bool bItalic, bool bBold, bool bUnderLine)
        {
            Worksheet pXsheet = (Worksheet)m_pBook.ActiveSheet;
            Range pXrange = pXsheet.Range[sCell, Missing.Value];

            if (pXrange != null)
            {
                pXrange.Font.Italic = bItalic;
                pXrange.Font.Bold = bBold;
                pXrange.Font.Underline = bUnderLine;
            }

            Marshal.ReleaseComObject(pXrange);
            Marshal.ReleaseComObject(pXsheet);
        }
        /// <summary>
        /// Same three writes on m_pSelectRange, skipped when nothing has been selected.
        /// </summary>
        public void SetCellFontStyle(bool bItalic, bool bBold, bool bUnderLine)
        {
            if (m_pSelectRange == null) return;
            m_pSelectRange.Font.Italic = bItalic;
            m_pSelectRange.Font.Bold = bBold;
            m_pSelectRange.Font.Underline = bUnderLine;
        }

        /// <summary>
        /// One enum serves both axes. The horizontal setter maps Left and Right to xlLeft and
        /// xlRight, while the vertical setter reads Left as top and Right as bottom, and Stretch
        /// means justify on either axis. Callers pass the member cast to int, so the numbering from
        /// Stretch 0 to Right 3 is relied on.
        /// </summary>
        public enum Alignment
        {
            Stretch,
            Left,
            Center,
            Right
        }

        /// <summary>
        /// nAlign is compared with the enum members cast to int. For example, 2 matches Center and
        /// sets xlCenter, and any value outside 0 to 3 falls to default, leaving the alignment
        /// unchanged.
        /// </summary>
        public void SetCellHorizontalAlignment(int nCol, int nRow, int nAlign)
        {
            Worksheet pXsheet = (Worksheet)m_pBook.ActiveSheet;
            string cellAddress = getCellAddressName(nCol, nRow);
            Range pXrange = pXsheet.Range[cellAddress, Missing.Value];
            switch (nAlign)
            {
                // xlBoth spreads the text across the cell width, which is what Stretch stands for
                // on the horizontal axis.
                case (int)Alignment.Stretch:
                    pXrange.HorizontalAlignment = Constants.xlBoth;
                    break;
                case (int)Alignment.Left:
                    pXrange.HorizontalAlignment = Constants.xlLeft;
                    break;
                case (int)Alignment.Center:
                    pXrange.HorizontalAlignment = Constants.xlCenter;
                    break;
                case (int)Alignment.Right:
                    pXrange.HorizontalAlignment = Constants.xlRight;
                    break;
                
                default:
                    break;
            }
    
            Marshal.ReleaseComObject(pXrange);
            Marshal.ReleaseComObject(pXsheet);
        }

        /// <summary>
        /// Uses the same numbering as the horizontal setter mapped onto vertical positions: 0 gives
        /// justify, 1 top, 2 centre and 3 bottom. Any other value leaves the alignment unchanged.
        /// </summary>
        public void SetCellVerticalAlignment(int nCol, int nRow, int nAlign)
        {
            Worksheet pXsheet = (Worksheet)m_pBook.ActiveSheet;
            string cellAddress = getCellAddressName(nCol, nRow);
            Range pXrange = pXsheet.Range[cellAddress, Missing.Value];
            switch (nAlign)
            {
                case (int)Alignment.Stretch:
                    pXrange.VerticalAlignment = Constants.xlJustify;
                    break;
                case (int)Alignment.Left:
                    pXrange.VerticalAlignment = Constants.xlTop;
                    break;
                case (int)Alignment.Center:
                    pXrange.VerticalAlignment = Constants.xlCenter;
                    break;
                case (int)Alignment.Right:
                    pXrange.VerticalAlignment = Constants.xlBottom;
                    break;
                default:
                    break;
            }

            Marshal.ReleaseComObject(pXrange);
            Marshal.ReleaseComObject(pXsheet);
        }
        #endregion Cell Color, Font

        #region Cell String, Formula
        /// <summary>
        /// Parameters come row first, unlike the (column, row) methods elsewhere in this class.
        /// They are put back into column-first order for GetRangeAddress, which receives the same
        /// column twice and the same row twice so that it names one cell. Text starting with = is
        /// evaluated by Excel, and other text is stored as a constant.
        /// </summary>
        public void SetFormula(int iRow, int iCol, string szFormula)
        {
            Worksheet pXsheet = (Worksheet)m_pBook.ActiveSheet;
            string cellAddress = GetRangeAddress(iCol, iCol, iRow, iRow);
            Range pXrange = pXsheet.Range[cellAddress, Missing.Value];
            pXrange.Formula = szFormula;
	
            Marshal.ReleaseComObject(pXrange);
            Marshal.ReleaseComObject(pXsheet);
        }
        /// <summary>
        /// Uses the same row-first order as SetFormula. Convert.ToString turns the Formula value
        /// into text, so a cell without a formula returns its constant and an empty cell returns an
        /// empty string.
        /// </summary>
        public string GetFormula(int iRow, int iCol)
        {
            Worksheet pXsheet = (Worksheet)m_pBook.ActiveSheet;
            string cellAddress = GetRangeAddress(iCol, iCol, iRow, iRow);
            Range pXrange = pXsheet.Range[cellAddress, Missing.Value];
            string sRtn = Convert.ToString(pXrange.Formula);
       
            Marshal.ReleaseComObject(pXrange);
            Marshal.ReleaseComObject(pXsheet);

            return sRtn;
        }
        #endregion Cell String, Formula

        #region HyperLink
        /// <summary>
        /// Anchors a link to the address in link on orgCell in m_pSheet, which need not be the
        /// active sheet the formatting methods use. Selecting the cell first moves the sheet's
        /// selection to orgCell as a side effect. The subaddress, tip and display text are passed
        /// as Missing, so Excel uses its defaults.
        /// </summary>
        public void AddHyperLink(string orgCell, string link)
        {
            Range linkRange = m_pSheet.get_Range(orgCell, System.Type.Missing);
            linkRange.Select();
            m_pSheet.Hyperlinks.Add(linkRange, link, System.Type.Missing, System.Type.Missing, System.Type.Missing);
            Marshal.ReleaseComObject ( linkRange );
        }

        public void AddHyperLink(int nCol, int nRow, string link)
        {
            AddHyperLink(getCellAddressName(nCol, nRow), link);
        }
        
        /// <summary>
        /// Forwards with a null screen tip, which the four-argument overload turns into Missing.
        /// </summary>
        public void AddHyperLink(string orgCell, string sheetName, string cellRange) 
        {
            AddHyperLink(orgCell, sheetName, cellRange, null);
        }
        
        public void AddHyperLink(int nCol, int nRow, string sheetName, string cellRange)
        {
            AddHyperLink(getCellAddressName(nCol, nRow), sheetName, cellRange, null);
        }

        /// <summary>
        /// Builds a link inside the workbook: the address is empty and the subaddress is the sheet
        /// name in single quotes, then "!", then the range, so sheet names with spaces still parse.
        /// For example, sheet "Sales 2" and range "B4" give 'Sales 2'!B4. A null screenTip becomes
        /// Missing so that no tip is set.
        /// </summary>
        public void AddHyperLink(string orgCell, string sheetName, string cellRange, string screenTip)
        {
            Range linkRange = m_pSheet.get_Range(orgCell, System.Type.Missing);
            linkRange.Select();

            string strLink = string.Format("'{0}'!{1}", sheetName, cellRange);
            m_pSheet.Hyperlinks.Add(
                linkRange, "", strLink,
                screenTip == null ? System.Type.Missing : screenTip,
                System.Type.Missing);
            Marshal.ReleaseComObject ( linkRange );
        }
        public void AddHyperLink(int nCol, int nRow, string sheetName, string cellRange, string screenTip)
        {
            AddHyperLink(getCellAddressName(nCol, nRow), sheetName, cellRange, screenTip);
        }

        /// <summary>
        /// Works like the four-argument form but also passes textDisplay as the text shown in the
        /// cell. Unlike screenTip, it is passed on as given even when null.
        /// </summary>
        public void AddHyperLink(string orgCell, string sheetName, string cellRange, string screenTip, string textDisplay)
        {
            Range linkRange = m_pSheet.get_Range(orgCell, System.Type.Missing);
            linkRange.Select();

            string strLink = string.Format("'{0}'!{1}", sheetName, cellRange);
            m_pSheet.Hyperlinks.Add(
                linkRange, "", strLink,
                screenTip == null ? System.Type.Missing : screenTip,
                textDisplay);
            Marshal.ReleaseComObject(linkRange);
        }

        public void AddHyperLink(int nCol, int nRow, string sheetName, string cellRange, string screenTip, string textDisplay)
        {
            AddHyperLink(getCellAddressName(nCol, nRow), sheetName, cellRange, screenTip, textDisplay);
        }
        #endregion HyperLink

        #region Validation
        /// <summary>
        /// Makes sCell a drop-down list whose entries come from the cells in sRange. The leading =
        /// is added here, so callers pass the bare reference; for example, Lists!A1:A5 becomes
        /// =Lists!A1:A5. The stop alert style is used. Any exception from Modify is caught and
        /// discarded, so the method returns normally either way.
        /// </summary>
        public void SetValidation(string sCell, int nType, string sRange)
        {
            Worksheet pXsheet = (Worksheet)m_pBook.ActiveSheet;
            Range pXrange = pXsheet.Range[sCell, Missing.Value];
            Validation vValidation = pXrange.Validation;
            sRange = "="+sRange;
            try
            {
                vValidation.Modify(XlDVType.xlValidateList, XlDVAlertStyle.xlValidAlertStop,
                    XlFormatConditionOperator.xlBetween, sRange, Missing.Value);
            }
            catch (Exception)
            {
            }

            Marshal.ReleaseComObject(vValidation);
            Marshal.ReleaseComObject(pXrange);
            Marshal.ReleaseComObject(pXsheet);
        }

        /// <summary>
        /// The selection variant, with a caller-chosen alert style. nAlertStyle is cast straight to
        /// XlDVAlertStyle, so it must be one of that enum's values. The error settings sit in the
        /// same try after Modify, so they are skipped if Modify throws.
        /// </summary>
        public void SetListValidation(bool bShowError, int nAlertStyle, string szErrorTitle, string szErrorMessage, string sRange)
        {
            if (m_pSelectRange == null) return;
            Validation vValidation = m_pSelectRange.Validation;
            sRange = "=" + sRange;
            XlDVAlertStyle alertStyle = (XlDVAlertStyle)nAlertStyle;
            try
            {
                vValidation.Modify(XlDVType.xlValidateList, alertStyle, XlFormatConditionOperator.xlBetween, sRange, Missing.Value);
                vValidation.ShowError = bShowError;
                vValidation.ErrorMessage = szErrorMessage;
                vValidation.ErrorTitle = szErrorTitle;
            }
            catch (Exception)
            {
            }

            Marshal.ReleaseComObject(vValidation);
        }
        /// <summary>
        /// Does the same as the selection variant, but for the single cell at (nCol, nRow) on the
        /// active sheet. The cell's wrappers are released after the try.
        /// </summary>
        public void SetListValidation(int nCol, int nRow, bool bShowError, int nAlertStyle, string szErrorTitle, string szErrorMessage, string sRange)
        {
            string cellAddress = getCellAddressName(nCol, nRow);
   			Worksheet pXsheet = (Worksheet)m_pBook.ActiveSheet;
            Range pXrange = pXsheet.Range[cellAddress, Missing.Value];
            Validation vValidation = pXrange.Validation;
            sRange = "=" + sRange;
            XlDVAlertStyle alertStyle = (XlDVAlertStyle)nAlertStyle;
            try
            {
                vValidation.Modify(XlDVType.xlValidateList, alertStyle, XlFormatConditionOperator.xlBetween, sRange, Missing.Value);
                vValidation.ShowError = bShowError;
                vValidation.ErrorMessage = szErrorMessage;
                vValidation.ErrorTitle = szErrorTitle;
            }
            catch (Exception)
            {
            }

            Marshal.ReleaseComObject(vValidation);
            Marshal.ReleaseComObject(pXrange);
            Marshal.ReleaseComObject(pXsheet);
        }

        /// <summary>
        /// Whole-number validation in which nOpType picks the comparison. Codes 1 (between) and 7
        /// (not between) use both bounds, while codes 2 to 6 and 8 use only nFomula1 and send
        /// Missing as the second formula. For example, nOpType 4 with nFomula1 10 accepts whole
        /// numbers of 10 or more.
        /// </summary>
        public void SetIntValidation(int nCol, int nRow, int nOpType, bool bShowError, int nAlertStyle, string szErrorTitle, string szErrorMessage, int nFomula1, int nFomula2)
        {
            string cellAddress = getCellAddressName(nCol, nRow);
            Worksheet pXsheet = (Worksheet)m_pBook.ActiveSheet;
            Range pXrange = pXsheet.Range[cellAddress, Missing.Value];
            Validation vValidation = pXrange.Validation;
            XlDVAlertStyle alertStyle = (XlDVAlertStyle)nAlertStyle;
            try
            {
                // http://msdn.microsoft.com/en-us/library/office/ff245095(v=office.14).aspx
                // OpFomula(Min, Max)
                switch (nOpType)
                {
                    // nFomula1 is the minimum and nFomula2 the maximum, inclusive, so bounds of 1
                    // and 100 accept 1 through 100.
                    case 1: // xlBetween
                        vValidation.Modify(XlDVType.xlValidateWholeNumber, alertStyle, XlFormatConditionOperator.xlBetween, nFomula1, nFomula2);
                        break;
                    case 2: // xlEqual
                        vValidation.Modify(XlDVType.xlValidateWholeNumber, alertStyle, XlFormatConditionOperator.xlEqual, nFomula1, Missing.Value);
                        break;
                    case 3: // xlGreater
                        vValidation.Modify(XlDVType.xlValidateWholeNumber, alertStyle, XlFormatConditionOperator.xlGreater, nFomula1, Missing.Value);
                        break;
                    case 4: // xlGreaterEqual
                        vValidation.Modify(XlDVType.xlValidateWholeNumber, alertStyle, XlFormatConditionOperator.xlGreaterEqual, nFomula1, Missing.Value);
                        break;
                    case 5: // xlLess
                        vValidation.Modify(XlDVType.xlValidateWholeNumber, alertStyle, XlFormatConditionOperator.xlLess, nFomula1, Missing.Value);
                        break;
                    case 6: // xlLessEqual
                        vValidation.Modify(XlDVType.xlValidateWholeNumber, alertStyle, XlFormatConditionOperator.xlLessEqual, nFomula1, Missing.Value);
                        break;
                    case 7: // xlNotBetween
                        vValidation.Modify(XlDVType.xlValidateWholeNumber, alertStyle, XlFormatConditionOperator.xlNotBetween, nFomula1, nFomula2);
                        break;
                    case 8: // xlNotEqual
                        vValidation.Modify(XlDVType.xlValidateWholeNumber, alertStyle, XlFormatConditionOperator.xlNotEqual, nFomula1, Missing.Value);
                        break;
                    default:
                        break;
                }
                // These run after the switch even when nOpType matched no case. In that case only
                // the error fields of the cell's existing validation change.
                vValidation.ShowError = bShowError;
                vValidation.ErrorMessage = szErrorMessage;
                vValidation.ErrorTitle = szErrorTitle;
            }
            catch (Exception)
            {
            }

            Marshal.ReleaseComObject(vValidation);
            Marshal.ReleaseComObject(pXrange);
            Marshal.ReleaseComObject(pXsheet);
        }

        /// <summary>
        /// The decimal counterpart uses the same op codes with xlValidateDecimal and double bounds.
        /// For example, code 1 with 0.5 and 2.5 accepts any number in that span, including
        /// fractions.
        /// </summary>
        public void SetDblValidation(int nCol, int nRow, int nOpType, bool bShowError, int nAlertStyle, string szErrorTitle, string szErrorMessage, double nFomula1, double nFomula2)
        {
            string cellAddress = getCellAddressName(nCol, nRow);
            Worksheet pXsheet = (Worksheet)m_pBook.ActiveSheet;
            Range pXrange = pXsheet.Range[cellAddress, Missing.Value];
            Validation vValidation = pXrange.Validation;
            XlDVAlertStyle alertStyle = (XlDVAlertStyle)nAlertStyle;
            try
            {
                // http://msdn.microsoft.com/en-us/library/office/ff245095(v=office.14).aspx
                // OpFomula(Min, Max)
                switch (nOpType)
                {
                    // As in the whole-number version, the second bound is used only by codes 1 and
                    // 7.
                    case 1: // xlBetween
                        vValidation.Modify(XlDVType.xlValidateDecimal, alertStyle, XlFormatConditionOperator.xlBetween, nFomula1, nFomula2);
                        break;
                    case 2: // xlEqual
                        vValidation.Modify(XlDVType.xlValidateDecimal, alertStyle, XlFormatConditionOperator.xlEqual, nFomula1, Missing.Value);
                        break;
                    case 3: // xlGreater
                        vValidation.Modify(XlDVType.xlValidateDecimal, alertStyle, XlFormatConditionOperator.xlGreater, nFomula1, Missing.Value);
                        break;
                    case 4: // xlGreaterEqual
                        vValidation.Modify(XlDVType.xlValidateDecimal, alertStyle, XlFormatConditionOperator.xlGreaterEqual, nFomula1, Missing.Value);
                        break;
                    case 5: // xlLess
                        vValidation.Modify(XlDVType.xlValidateDecimal, alertStyle, XlFormatConditionOperator.xlLess, nFomula1, Missing.Value);
                        break;
                    case 6: // xlLessEqual
                        vValidation.Modify(XlDVType.xlValidateDecimal, alertStyle, XlFormatConditionOperator.xlLessEqual, nFomula1, Missing.Value);
                        break;
                    case 7: // xlNotBetween
                        vValidation.Modify(XlDVType.xlValidateDecimal, alertStyle, XlFormatConditionOperator.xlNotBetween, nFomula1, nFomula2);
                        break;
                    case 8: // xlNotEqual
                        vValidation.Modify(XlDVType.xlValidateDecimal, alertStyle, XlFormatConditionOperator.xlNotEqual, nFomula1, Missing.Value);
                        break;
                    default:
                        break;
                }
                vValidation.ShowError = bShowError;
                vValidation.ErrorMessage = szErrorMessage;
                vValidation.ErrorTitle = szErrorTitle;
            }
            catch (Exception)
            {
            }

            Marshal.ReleaseComObject(vValidation);
            Marshal.ReleaseComObject(pXrange);
            Marshal.ReleaseComObject(pXsheet);
        }

        // 특정 셀에 할당되어 있던 validation 제거.
        public void DeleteValidation(int nCol, int nRow)
        {
            string cellAddress = getCellAddressName(nCol, nRow);
            Worksheet pXsheet = (Worksheet)m_pBook.ActiveSheet;
            Range pXrange = pXsheet.Range[cellAddress, Missing.Value];
            Validation vValidation = pXrange.Validation;
            try
            {
                // Delete removes the current rule, and Add then installs an input-only rule, which
                // accepts any value. The flags that follow set blanks allowed, the in-cell
                // drop-down, no IME control, the input message and error display, so the cell is
                // back to the allow-any-value state.
                vValidation.Delete();
                vValidation.Add(XlDVType.xlValidateInputOnly, XlDVAlertStyle.xlValidAlertStop, XlFormatConditionOperator.xlBetween, Missing.Value, Missing.Value);
                vValidation.IgnoreBlank = true;
                vValidation.InCellDropdown = true;
                vValidation.IMEMode = (int)XlIMEMode.xlIMEModeNoControl;
                vValidation.ShowInput = true;
                vValidation.ShowError = true;
            }
            catch (Exception)
            {
            }

            Marshal.ReleaseComObject(vValidation);
            Marshal.ReleaseComObject(pXrange);
            Marshal.ReleaseComObject(pXsheet);
        }
        #endregion Validation

        #region Comment
        /// <summary>
        /// Returns false when any step in the try fails, for example when AddComment is called on a
        /// cell that already has a comment. The range and sheet wrappers are released in finally on
        /// both paths.
        /// </summary>
        public bool setComment(int nCol, int nRow, bool bVisible, string sText)
        {
            bool bRtn = true;
            string cellAddress = getCellAddressName(nCol, nRow);
			Worksheet pXsheet = (Worksheet)m_pBook.ActiveSheet;
			Range pXrange = pXsheet.Range[cellAddress, Missing.Value];
            try
            {
                // An empty string is replaced by a single space before AddComment, so the comment
                // is always created with non-empty text.
                if (sText == "")
                {
                    sText = " ";
                }
                pXrange.AddComment(sText);
                pXrange.Comment.Visible = bVisible;
                // msoFalse scales relative to the box's current size, not its original size, and
                // msoScaleFromTopLeft keeps the top-left corner fixed. At factors 0.45 and 0.3, a
                // 200 by 100 point box becomes 90 by 30 points.
                pXrange.Comment.Shape.ScaleWidth(0.45f, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoScaleFrom.msoScaleFromTopLeft);
                pXrange.Comment.Shape.ScaleHeight(0.3f, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoScaleFrom.msoScaleFromTopLeft);
            }
            catch 
            {
                bRtn = false;
            }
            finally
            {
                Marshal.ReleaseComObject(pXrange);
                Marshal.ReleaseComObject(pXsheet);
            }
            return bRtn;
        }

        /// <summary>
        /// sText is cleared before anything else, so on failure the caller receives an empty string
        /// along with false. A cell without a comment has a null Comment, and the exception that
        /// causes is caught below and turned into false.
        /// </summary>
        public bool getComment(int nCol, int nRow, ref string sText)
        {
            bool bRtn = true;
            sText = "";
            
            string cellAddress = getCellAddressName(nCol, nRow);
   			Worksheet pXsheet = (Worksheet)m_pBook.ActiveSheet;
			Range pXrange = pXsheet.Range[cellAddress, Missing.Value];
            try
            {
                // With all three arguments Missing, Text returns the whole comment text without
                // changing it.
                sText = pXrange.Comment.Text(Missing.Value, Missing.Value, Missing.Value);
            }
            catch
            {
                bRtn = false;
            }
            finally
            {

                Marshal.ReleaseComObject(pXrange);
                Marshal.ReleaseComObject(pXsheet);
            }
            return bRtn;
        }
        #endregion Comment 
    }
}
