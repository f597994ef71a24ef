/*
 * Drives drawing-related Excel automation on the workbook's active sheet: clearing and drawing
 * cell borders, fitting image files into cells, adding and ticking checkboxes, placing shapes and
 * lines, and selecting, deleting and rescaling embedded charts. Most methods read ActiveSheet,
 * build a Range from A1-style addresses made by getCellAddressName, change it, then release the
 * COM wrappers they obtained. Two pieces of state link calls together. SelectRange stores
 * m_pSelectRange for the first DrawBorderLine overload, and SetActiveChart stores m_pChartObj for
 * ChangeChartTitle and SetChartAxis, so those must be called first. Integer codes for borders,
 * line styles, weights and colours are translated by helpers in the main partial.
 */
using System;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelIO
{
    //<SUMMARY>
    //Excel入出力クラス
    //</SUMMARY>
    public partial class ExcelIO
    {
        #region コメント操作

        /// <summary>
        /// 指定したシートのコメントの表示状態を切り替える
        /// </summary>
        public void ShowOrHideComments(string sSeetName, bool show)
        {
            // SetActiveSheet activates the named sheet, so when the name exists the ActiveSheet
            // read below is that sheet.
            this.SetActiveSheet(sSeetName);

            Excel.Worksheet sheet = (Excel.Worksheet)m_pBook.ActiveSheet;
            // Excel's Comments collection is 1-based, hence the loop from 1 up to and including
            // Count; on a sheet without comments the loop body never runs.
            for (int i = 1; i <= sheet.Comments.Count; ++i)
                sheet.Comments[i].Visible = show;

            System.Runtime.InteropServices.Marshal.ReleaseComObject(sheet);
        }

        #endregion


        #region 枠線操作

        /// <summary>罫線を消す</summary>
        public void DeleteBorderLine(int nStartCol, int nStartRow, int nEndCol, int nEndRow, int nBorder)
        {
            // Codes 0 and 10 are composites handled by recursive calls, one per listed code. 0
            // expands to top, bottom, left, right, inside vertical and inside horizontal (1, 2, 3,
            // 4, 7, 8), and 10 expands to the four outer edges only. Neither composite includes
            // the diagonals 5 and 6.
            if (nBorder == 0 || nBorder == 10)
            {
                int[] borders = nBorder == 0
                    ? new[] { 1, 2, 3, 4, 7, 8 }
                    : new[] { 1, 2, 3, 4 };
                for (int n = 0; n < borders.Length; ++n)
                    this.DeleteBorderLine(nStartCol, nStartRow, nEndCol, nEndRow, borders[n]);
                return;
            }

            // This works on whatever sheet is active. The range is the rectangle between the two
            // corner cells, so (2,3) and (4,6) become "B3" to "D6".
            Excel.Worksheet sheet = (Excel.Worksheet)m_pBook.ActiveSheet;

            string sRange1 = this.getCellAddressName(nStartCol, nStartRow);
            string sRange2 = this.getCellAddressName(nEndCol, nEndRow);
            Excel.Range range = sheet.Range[sRange1, sRange2];
            Excel.Border border = null;
            
            // Codes 1 to 8 follow the same numbering as getBorderIndex. Any other code leaves
            // border null, so nothing is changed, but the wrappers are still released.
            switch (nBorder)
            {
                case 1://'上
                    border = range.Borders[Excel.XlBordersIndex.xlEdgeTop];
                    break;
                case 2://'下
                    border = range.Borders[Excel.XlBordersIndex.xlEdgeBottom];
                    break;
                case 3://'左
                    border = range.Borders[Excel.XlBordersIndex.xlEdgeLeft];
                    break;
                case 4://'右
                    border = range.Borders[Excel.XlBordersIndex.xlEdgeRight];
                        break;
                case 5:
                    border = range.Borders[Excel.XlBordersIndex.xlDiagonalUp];
                    break;
                case 6:
                    border = range.Borders[Excel.XlBordersIndex.xlDiagonalDown];
                        break;
                case 7:
                    border = range.Borders[Excel.XlBordersIndex.xlInsideVertical];
                    break;
                case 8:
                    border = range.Borders[Excel.XlBordersIndex.xlInsideHorizontal];
                    break;
            }

            // Setting LineStyle to none erases that line across the whole range, whatever style,
            // weight or colour it had.
            if (border != null)
                border.LineStyle = Excel.XlLineStyle.xlLineStyleNone;

            System.Runtime.InteropServices.Marshal.ReleaseComObject(range);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(sheet);
        }

        /// <summary>範囲を選択する（選択範囲に対する罫線・色・書式・入力規則の操作で使う）</summary>
        public void SelectRange(int nStartCol, int nStartRow, int nEndCol, int nEndRow)
        {
            // Only one stored selection is kept: the previous range wrapper is released before it
            // is replaced, so repeated calls do not pile up references.
            if (this.m_pSelectRange != null)
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_pSelectRange);

            Excel.Worksheet sheet = (Excel.Worksheet)this.m_pBook.ActiveSheet;

            string sRange1 = this.getCellAddressName(nStartCol, nStartRow);
            string sRange2 = this.getCellAddressName(nEndCol, nEndRow);
            // The range outlives this call in m_pSelectRange. The first DrawBorderLine overload
            // draws on it, and ShutDownExcel releases it.
            this.m_pSelectRange = sheet.Range[sRange1, sRange2];
            // Select also makes the range Excel's own selection on the active sheet.
            this.m_pSelectRange.Select();

            System.Runtime.InteropServices.Marshal.ReleaseComObject(sheet);
        }

        /// <summary>罫線を引く</summary>
        /// <param name="lineStyle">線の種類</param>
        /// <param name="lineThin">線の太さ</param>
        /// <param name="cr">線の色</param>
        public void DrawBorderLine(int lineStyle, int lineThin, System.Drawing.Color cr, int border)
        {
            // If SelectRange has not been called, nothing is drawn and no error is raised.
            if (this.m_pSelectRange == null)
                return;

            Excel.Worksheet sheet = (Excel.Worksheet)this.m_pBook.ActiveSheet;
            
            // Code 9 draws all four outer edges. getBorderIndex maps 1 to 4 to top, bottom, left
            // and right, and each edge gets the same style, weight and colour.
            if (border == 9)
            {
                for (int n = 1; n < 5; ++n)
                {
                    // Each attribute goes through a helper. getLineStyle and getBorderWeight fall
                    // back to continuous and thin for unknown codes. getExcelColorIndex picks the
                    // nearest palette entry, so Color.FromArgb(250,0,0) ends up as index 3.
                    this.m_pSelectRange.Borders[this.getBorderIndex(n)].LineStyle = this.getLineStyle(lineStyle);
                    this.m_pSelectRange.Borders[this.getBorderIndex(n)].Weight = this.getBorderWeight(lineThin);
                    this.m_pSelectRange.Borders[this.getBorderIndex(n)].ColorIndex = this.getExcelColorIndex(cr);
                }
            }
            else
            {
                // Any other code goes straight to getBorderIndex. There 5 to 8 select the
                // diagonals and inside lines, and any unknown value falls back to the bottom edge.
                this.m_pSelectRange.Borders[this.getBorderIndex(border)].LineStyle = this.getLineStyle(lineStyle);
                this.m_pSelectRange.Borders[this.getBorderIndex(border)].Weight = this.getBorderWeight(lineThin);
                this.m_pSelectRange.Borders[this.getBorderIndex(border)].ColorIndex = this.getExcelColorIndex(cr);
            }

            System.Runtime.InteropServices.Marshal.ReleaseComObject(sheet);
        }

         /// <summary>罫線を引く</summary>
        /// <param name="lineStyle">線の種類</param>
        /// <param name="lineThin">線の太さ</param>
        /// <param name="cr">線の色</param>
        public void DrawBorderLine(int nStartCol, int nStartRow, int nEndCol, int nEndRow, int lineStyle, int lineThin, System.Drawing.Color cr, int border)
        {
            // Uses the same drawing rules as the overload above, but on an explicit rectangle of
            // the active sheet. It neither reads nor changes m_pSelectRange or Excel's selection.
            Excel.Worksheet sheet = (Excel.Worksheet)this.m_pBook.ActiveSheet;

            string sRange1 = this.getCellAddressName(nStartCol, nStartRow);
            string sRange2 = this.getCellAddressName(nEndCol, nEndRow);

            Excel.Range range = sheet.Range[sRange1, sRange2];
            // Code 9 again means the four outer edges. The range wrapper is local to this call and
            // is released at the end.
            if (border == 9)
            {
                for (int i = 1; i < 5; ++i)
                {
                    range.Borders[this.getBorderIndex(i)].LineStyle = this.getLineStyle(lineStyle);
                    range.Borders[this.getBorderIndex(i)].Weight = this.getBorderWeight(lineThin);
                    range.Borders[this.getBorderIndex(i)].ColorIndex = this.getExcelColorIndex(cr);
                }
            }
            else
            {
                range.Borders[this.getBorderIndex(border)].LineStyle = this.getLineStyle(lineStyle);
                range.Borders[this.getBorderIndex(border)].Weight = this.getBorderWeight(lineThin);
                range.Borders[this.getBorderIndex(border)].ColorIndex = this.getExcelColorIndex(cr);
            }
            System.Runtime.InteropServices.Marshal.ReleaseComObject(range);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(sheet);
        }

        #endregion


        #region Excelに写真を貼る操作

        /// <summary>Excelのセルに写真を追加する</summary>
        public bool InsertPicture(string sCell, string sFileName, double dMargin, bool bCompress)
        {
            // An empty or missing path does not throw. A message containing the path is written
            // into the target cell instead, and false is returned.
            if (string.IsNullOrEmpty(sFileName) || !System.IO.File.Exists(sFileName))
            {
                this.SetCellValue(sCell, string.Format("以下のファイルが見つかりませんでした\n{0}", sFileName));
                return false;
            }

            Excel.Worksheet sheet = (Excel.Worksheet)m_pBook.ActiveSheet;
                
            // MergeArea makes a cell inside a merged block measure as the whole block, so the
            // picture is fitted to the merged area.
            Excel.Range range = sheet.Range[sCell];

            float posx = System.Convert.ToSingle(range.MergeArea.Left);
            float posy = System.Convert.ToSingle(range.MergeArea.Top);
            float hgt = 0;
            float wdt = 0;
            // The image is decoded only to read its pixel width and height. The stream is closed
            // before Excel opens the same file itself.
            using (System.IO.FileStream fs = new System.IO.FileStream(sFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                System.Drawing.Image img = System.Drawing.Bitmap.FromStream(fs);
                hgt = img.Height;
                wdt = img.Width;
                img.Dispose();
            }

            //'セルのサイズにあわせて書き出すサイズを調整する
            double widthRatio = 1.0;
            double heightRatio = 1.0;

            // Pixel sizes are compared directly with the area's point sizes. A ratio above 1 is
            // the factor that axis must shrink by. It stays 1.0 when the image already fits, so
            // this overload never enlarges an image.
            if (System.Convert.ToSingle(range.MergeArea.Height) < hgt)
                heightRatio = hgt / System.Convert.ToSingle(range.MergeArea.Height);//'マージしたセルの高さに合わせて縮小する割合
            if (System.Convert.ToSingle(range.MergeArea.Width) < wdt)
                widthRatio = wdt / System.Convert.ToSingle(range.MergeArea.Width);//'マージしたセルの横に合わせて縮小する割合

            //'アスペクト比を固定してセルに収まるようにする
            double ratio = widthRatio > heightRatio ? widthRatio : heightRatio;
            // Dividing both sides by the larger ratio keeps the proportions. An image of 400x300
            // in an area 200 wide and 100 high gives ratios 2 and 3, so it becomes about
            // 133.3x100.
            hgt /= System.Convert.ToSingle(ratio);//'書き出す写真の高さ
            wdt /= System.Convert.ToSingle(ratio);//'書き出す写真の横

            //'リサイズ後の、写真の位置情報を調整
            if (System.Convert.ToSingle(range.MergeArea.Width) - wdt > 0)
                posx += (System.Convert.ToSingle(range.MergeArea.Width) - wdt) / 2;
            // Leftover space on each axis is split evenly to centre the picture. In the example
            // posx moves right by (200-133.3)/2, about 33.3, while posy stays because the height
            // is filled exactly.
            if (System.Convert.ToSingle(range.MergeArea.Height) - hgt > 0)
                posy += (System.Convert.ToSingle(range.MergeArea.Height) - hgt) / 2;

            Excel.Shapes shapes = sheet.Shapes;
            
            /*
             *'MsoTriState
                   msoCTrue = -1
                    msoFalse = 0
                    msoTriStateToggle = -3
                    msoTrue = 1      
            */
            Excel.Shape sh = shapes.AddPicture(sFileName, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoCTrue,
                                    posx + System.Convert.ToSingle(dMargin), posy + System.Convert.ToSingle(dMargin), wdt - System.Convert.ToSingle(dMargin * 2), hgt - System.Convert.ToSingle(dMargin * 2));
            // The picture was added unlinked and saved with the workbook, inset by dMargin on
            // every side. Its origin moves by dMargin and each size shrinks by 2*dMargin, so its
            // centre stays where the fitting put it. Locking the aspect ratio affects later
            // resizing in Excel.
            sh.LockAspectRatio = Microsoft.Office.Core.MsoTriState.msoTrue;
            
            // The wrappers are released in the reverse order they were obtained.
            System.Runtime.InteropServices.Marshal.ReleaseComObject(sh);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(shapes);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(range);

            System.Runtime.InteropServices.Marshal.ReleaseComObject(sheet);
            
            return true;
        }

        /// <summary>Excelのセルに写真を追加する</summary>
        public bool InsertPicture(string sCell, string sFileName, double dMarginL, double dMarginR, double dMarginT, double dMarginB, bool bCompress)
        {
            // Missing files are handled as in the overload above: a message goes into the cell and
            // false is returned.
            if (string.IsNullOrEmpty(sFileName) || !System.IO.File.Exists(sFileName))
            {
                this.SetCellValue(sCell, string.Format("以下のファイルが見つかりませんでした\n{0}", sFileName));
                return false;
            }

            Excel.Worksheet sheet = (Excel.Worksheet)m_pBook.ActiveSheet;

                
            Excel.Range range = sheet.Range[sCell];

            // The Bitmap is disposed right after its size is read, so the file is not held open
            // while Excel inserts it.
            System.Drawing.Bitmap img = new System.Drawing.Bitmap(sFileName);
            // The four margins first define an inner box. For a 200x100 area with margins L=10,
            // R=10, T=5, B=5, the box starts 10 and 5 points in and is 180 wide and 90 high.
            float posx = (float)(System.Convert.ToSingle(range.MergeArea.Left) + dMarginL);
            float posy = (float)(System.Convert.ToSingle(range.MergeArea.Top) + dMarginT);
            float height = System.Convert.ToSingle(range.MergeArea.Height) - (float)(dMarginT + dMarginB);
            float width = System.Convert.ToSingle(range.MergeArea.Width) - (float)(dMarginL + dMarginR);
            float hgt = img.Height;
            float wdt = img.Width;
            img.Dispose();

            //'セルのサイズにあわせて書き出すサイズを調整する
            double widthRatio = 1.0;//'横基準比率
            double heightRatio = 1.0;//'縦基準比率

            // Fitting and centring happen inside that inner box, and no further inset is applied
            // when the picture is added. A 360x90 image gives ratios 2 and 1, so it becomes 180x45
            // and is placed 22.5 points lower than the box top.
            if (height < hgt)
                heightRatio = hgt / height;//'マージしたセルの高さに合わせて縮小する割合
            if (width < wdt)
                widthRatio = wdt / width;//'マージしたセルの横に合わせて縮小する割合

            //'アスペクト比を固定してセルに収まるようにする
            double ratio = widthRatio > heightRatio ? widthRatio : heightRatio;
            hgt /= System.Convert.ToSingle(ratio);//'書き出す写真の高さ
            wdt /= System.Convert.ToSingle(ratio);//'書き出す写真の横

            //'リサイズ後の、写真の位置情報を調整
            if (width - wdt > 0)
                posx += (width - wdt) / 2;
            if (height - hgt > 0)
                posy += (height - hgt) / 2;


            //'Excelに写真を貼る
            Excel.Shapes shapes = sheet.Shapes;
            
            //'Excelに貼りつける写真を生成
            /*
             * 'MsoTriState
                '   msoCTrue = -1
                '    msoFalse = 0
                '    msoTriStateToggle = -3
                '    msoTrue = 1
            * */
            Excel.Shape sh = shapes.AddPicture(sFileName, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoCTrue, posx, posy, wdt, hgt);

            //'貼り付けた写真をリサイズする
            sh.LockAspectRatio = Microsoft.Office.Core.MsoTriState.msoTrue;
            
            System.Runtime.InteropServices.Marshal.ReleaseComObject(sh);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(shapes);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(range);

            System.Runtime.InteropServices.Marshal.ReleaseComObject(sheet);
            return true;
        }

        /// <summary>Excelのセルに写真を追加する</summary>
        public bool InsertPicture(string sCellLT, string sCellRB, string sFileName, double dMargin, bool bCompress)
        {
            // When the file is missing, the message goes into the top-left corner cell of the
            // target rectangle.
            if (string.IsNullOrEmpty(sFileName) || !System.IO.File.Exists(sFileName))
            {
                this.SetCellValue(sCellLT, string.Format("以下のファイルが見つかりませんでした\n{0}", sFileName));
                return false;
            }

            Excel.Worksheet sheet = (Excel.Worksheet)m_pBook.ActiveSheet;
               
            // The area is the rectangle between the two corner cells. Sizing and centring follow
            // the single-cell overload, and dMargin is applied as an inset when the picture is
            // added.
            Excel.Range range = sheet.Range[sCellLT, sCellRB];

            System.Drawing.Bitmap img = new System.Drawing.Bitmap(sFileName);
            float posx = System.Convert.ToSingle(range.MergeArea.Left);
            float posy = System.Convert.ToSingle(range.MergeArea.Top);
            float hgt = img.Height;
            float wdt = img.Width;
            img.Dispose();

            double widthRatio = 1.0;
            double heightRatio = 1.0;

            if (System.Convert.ToSingle(range.MergeArea.Height) < hgt)
                heightRatio = hgt / System.Convert.ToSingle(range.MergeArea.Height);//'マージしたセルの高さに合わせて縮小する割合
            if (System.Convert.ToSingle(range.MergeArea.Width) < wdt)
                widthRatio = wdt / System.Convert.ToSingle(range.MergeArea.Width);//'マージしたセルの横に合わせて縮小する割合
            
            {
                //'アスペクト比を固定してセルに収まるようにする
                double ratio = widthRatio > heightRatio ? widthRatio : heightRatio;
                hgt /= System.Convert.ToSingle(ratio);//'書き出す写真の高さ
                wdt /= System.Convert.ToSingle(ratio);//'書き出す写真の横

                //'リサイズ後の、写真の位置情報を調整
                if (System.Convert.ToSingle(range.MergeArea.Width) - wdt > 0)
                    posx += (System.Convert.ToSingle(range.MergeArea.Width) - wdt) / 2;
                if (System.Convert.ToSingle(range.MergeArea.Height) - hgt > 0)
                    posy += (System.Convert.ToSingle(range.MergeArea.Height) - hgt) / 2;
            }

            //'Excelに写真を貼る
            Excel.Shapes shapes = sheet.Shapes;
            
            //'Excelに貼りつける写真を生成
            /*
             * 'MsoTriState
                '   msoCTrue = -1
                '    msoFalse = 0
                '    msoTriStateToggle = -3
                '    msoTrue = 1
            * */
            Excel.Shape sh = shapes.AddPicture(sFileName, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoCTrue,
                                    posx + System.Convert.ToSingle(dMargin), posy + System.Convert.ToSingle(dMargin), wdt - System.Convert.ToSingle(dMargin * 2), hgt - System.Convert.ToSingle(dMargin * 2));

            sh.LockAspectRatio = Microsoft.Office.Core.MsoTriState.msoTrue;

            System.Runtime.InteropServices.Marshal.ReleaseComObject(sh);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(shapes);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(range);

            System.Runtime.InteropServices.Marshal.ReleaseComObject(sheet);
            return true;
        }

        /// <summary>
        /// These wrappers supply a 2.5-point margin when none is given and always forward
        /// bCompress, defaulting it to false.
        /// </summary>
        public bool InsertPicture(string sCell, string sFileName)
        {
            return this.InsertPicture(sCell, sFileName, 2.5, false);
        }

        public bool InsertPicture(string sCell, string sFileName, double dMargin)
        {
            return this.InsertPicture(sCell, sFileName, dMargin, false);
        }

        /// <summary>
        /// Column/row forms become an address first, so (3,5) is turned into "C5" before
        /// forwarding.
        /// </summary>
        public bool InsertPicture(int nCol, int nRow, string sFileName)
        {
            return this.InsertPicture(this.getCellAddressName(nCol, nRow), sFileName, 2.5, false);
        }

        public bool InsertPicture(int nCol, int nRow, string sFileName, double dMargin)
        {
            return this.InsertPicture(this.getCellAddressName(nCol, nRow), sFileName, dMargin, false);
        }

        public bool InsertPicture(int nCol, int nRow, string sFileName, double dMargin, bool bCompress)
        {
            return this.InsertPicture(this.getCellAddressName(nCol, nRow), sFileName, dMargin, bCompress);
        }

        /// <summary>Excelのセルに写真を追加する</summary>
        public bool AddPicture(int nCol, int nRow, string sFileName, double dMargin, bool bCompress)
        {
            // These overloads mirror the InsertPicture ones but route to the AddPicture
            // implementation, which sizes the picture differently.
            return this.AddPicture(this.getCellAddressName(nCol, nRow), sFileName, dMargin, bCompress);
        }
        
        public bool AddPicture(int nCol, int nRow, string sFileName, double dMargin)
        {
            return this.AddPicture(this.getCellAddressName(nCol, nRow), sFileName, dMargin, false);
        }

        public bool AddPicture(int nCol, int nRow, string sFileName)
        {
            return this.AddPicture(this.getCellAddressName(nCol, nRow), sFileName, 2.5, false);
        }

        public bool AddPicture(string sCell, string sFileName, double dMargin)
        {
            return AddPicture(sCell, sFileName, dMargin, false);
        }

        public bool AddPicture(string sCell, string sFileName)
        {
            return AddPicture(sCell, sFileName, 2.5, false);
        }

        /// <summary>Excelのセルに写真を追加する
        /// 
        /// </summary>
        public bool AddPicture(string sCell, string sFileName, double dMargin, bool bCompress)
        {
            // Missing files get the same in-cell message and false result as InsertPicture.
            if (string.IsNullOrEmpty(sFileName) || !System.IO.File.Exists(sFileName))
            {
                SetCellValue(sCell, string.Format("以下のファイルが見つかりませんでした\n{0}", sFileName));
                return false;
            }

            //'セル範囲取得
            Excel.Worksheet sheet = (Excel.Worksheet)m_pBook.ActiveSheet;

            Excel.Range range = sheet.Range[sCell];
            // The Bitmap is only read for its pixel size further down, then disposed.
            System.Drawing.Bitmap img = new System.Drawing.Bitmap(sFileName);
            //'貼付セル開始位置
            float posx = System.Convert.ToSingle(range.MergeArea.Left);
            float posy = System.Convert.ToSingle(range.MergeArea.Top);
            float width = System.Convert.ToSingle(range.MergeArea.Width);
            float height = System.Convert.ToSingle(range.MergeArea.Height);

            //'貼付用Shapes取得
            Excel.Shapes shapes = sheet.Shapes;
            //'貼付画像を一時的に左上に配置
            //'MsoTriState
            //'  msoCTrue = -1
            //'  msoFalse = 0
            //'  msoTriStateToggle = -3
            //'  msoTrue = 1
          
            Excel.Shape sh = shapes.AddPicture(sFileName,
                Microsoft.Office.Core.MsoTriState.msoFalse,
                Microsoft.Office.Core.MsoTriState.msoTrue, 5, 5, 10000, 10000);
            // The picture is first added at (5,5) in a 10000x10000 box. ScaleHeight and ScaleWidth
            // with factor 1 relative to the original size then reset it to the image's own size
            // before the real sizing below.
            sh.Select(Microsoft.Office.Core.MsoTriState.msoTrue);
            sh.ScaleHeight(1, Microsoft.Office.Core.MsoTriState.msoTrue,
                Microsoft.Office.Core.MsoScaleFrom.msoScaleFromTopLeft);
            sh.ScaleWidth(1, Microsoft.Office.Core.MsoTriState.msoTrue,
                Microsoft.Office.Core.MsoScaleFrom.msoScaleFromTopLeft);
            
            float imgHeight = img.Height;
            float imgWidth = img.Width;
            img.Dispose();

            // Unlike InsertPicture, the factor fits the image into the area minus 2*dMargin and
            // may exceed 1, so small images are enlarged. An area of 200x100 with margin 2.5 and a
            // 400x300 image gives 195/400 = 0.4875 and 95/300 ≈ 0.3167. The smaller factor wins,
            // making the image about 126.7x95.
            double cellWidthRatio = (width - 2 * dMargin) / imgWidth;
            double cellHeightRatio = (height - 2 * dMargin) / imgHeight;
            double resizeRatio = System.Math.Min(cellWidthRatio, cellHeightRatio);
            
            //'画像リサイズ
            sh.Width = (float)(imgWidth * resizeRatio);
            sh.Height = (float)(imgHeight * resizeRatio);

            // The remainders include the margins: about 73.3 and 5 in the example. Half of each,
            // about 36.7 and 2.5, is added to the area's top-left corner so the picture sits
            // centred.
            double remainWidth = width - imgWidth * resizeRatio;
            double remainHeight = height - imgHeight * resizeRatio;

            //'画像を貼り付けるセルを中央に配置
            sh.Left = posx;
            sh.Top = posy;

            //'残りの余白から均等に画像を移動
            sh.IncrementLeft((float)(remainWidth / 2));
            sh.IncrementTop((float)(remainHeight / 2));

            //'アスペクト比固定
            sh.LockAspectRatio = Microsoft.Office.Core.MsoTriState.msoTrue;
            
            // Compression works on the clipboard. The shape is found again by name in the sheet's
            // Shapes, which is 1-based, hence shIdx + 1. It is moved to (5,5), cut, and pasted
            // back with PasteSpecial in the format named by the string, which creates a new
            // picture in its place.
            if (bCompress)
            {
                //'画像の圧縮
                string shname = sh.Name;
                int shCnt = sheet.Shapes.Count;
                for (int shIdx = 0; shIdx < shCnt; shIdx++)
                {
                    Excel.Shape sh2 = sheet.Shapes.Item(shIdx + 1);
                    string shname2 = sh2.Name;
                    if (shname == shname2)
                    {
                        sh2.Left = 5;
                        sh2.Top = 5;
                        sh2.Cut();
                        sheet.PasteSpecial("図 (JPEG)", Microsoft.Office.Core.MsoTriState.msoFalse,
                            Microsoft.Office.Core.MsoTriState.msoFalse);

                        // The pasted picture is taken to be the last shape in the collection. It
                        // is moved to the same centred position the original had.
                        int totalShCnt = sheet.Shapes.Count;

                        Excel.Shape sh3 = sheet.Shapes.Item(totalShCnt);
                        sh3.Select(Microsoft.Office.Core.MsoTriState.msoTrue);
                        sh3.Left = posx + (float)(remainWidth / 2);
                        sh3.Top = posy + (float)(remainHeight / 2);
                        sh3.LockAspectRatio = Microsoft.Office.Core.MsoTriState.msoTrue;

                        // Clipboard.Clear from Windows Forms requires an STA thread. Selecting the
                        // cell range afterwards moves the selection off the pasted picture.
                        System.Windows.Forms.Clipboard.Clear();
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(sh3);
                        range.Select();
                        // Only the first shape with a matching name is processed; the loop stops
                        // after it.
                        break;
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(sh2);
                }
            }

            // In the compress path sh refers to the shape that was cut away, and its wrapper is
            // still released here.
            System.Runtime.InteropServices.Marshal.ReleaseComObject(sh);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(shapes);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(range);

            System.Runtime.InteropServices.Marshal.ReleaseComObject(sheet);
            return true;
        }

        /// <summary>
        /// Looks up a text box on the active sheet by name and replaces its whole text. It returns
        /// true whenever the calls complete.
        /// </summary>
        private bool SetTextToTextBox(string sShapeName, string sText)
        {
            Excel.Worksheet sheet = (Excel.Worksheet)m_pBook.ActiveSheet;
           
            Excel.TextBox txt = (Excel.TextBox)sheet.TextBoxes(sShapeName);
            txt.Text = sText;

            System.Runtime.InteropServices.Marshal.ReleaseComObject(txt);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(sheet);

            return true;
        }

        #endregion



        #region チェックボックス

        /// <summary>
        /// Adds a checkbox with an empty caption that starts unticked.
        /// </summary>
        public bool AddCheckBox(string sCell)
        {
            return this.AddCheckBox(sCell, "", false);
        }

         /// <summary>チェックボックス追加</summary>
        public bool AddCheckBox(string sCell, string sCaption, bool bSelect)
        {
            Excel.Worksheet sheet = (Excel.Worksheet)m_pBook.ActiveSheet;
            
            Excel.Range range = sheet.Range[sCell];
            // CheckBoxes with Type.Missing yields the sheet's checkbox collection. The new box is
            // laid over the cell's own bounds, not its merge area, and caption and tick state are
            // set after creation.
            Excel.CheckBoxes checkBoxes = (Excel.CheckBoxes)sheet.CheckBoxes(Type.Missing);
            Excel.CheckBox chkBox = checkBoxes.Add(System.Convert.ToDouble(range.Left), System.Convert.ToDouble(range.Top), System.Convert.ToDouble(range.Width), System.Convert.ToDouble(range.Height));
            chkBox.Text = sCaption;
            chkBox.Value = bSelect;

            System.Runtime.InteropServices.Marshal.ReleaseComObject(chkBox);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(checkBoxes);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(range);

            System.Runtime.InteropServices.Marshal.ReleaseComObject(sheet);
            return true;
        }

        /// <summary>チェックボックス追加</summary>
        public bool AddCheckBox(int nCol, int nRow)
        {
            // The cell address is built from the column and row, e.g. (2,4) gives "B4".
            return this.AddCheckBox(this.getCellAddressName(nCol, nRow));
        }

        public bool AddCheckBox(int nCol, int nRow, string sCaption, bool bSelect)
        {
            return this.AddCheckBox(this.getCellAddressName(nCol, nRow), sCaption, bSelect);
        }

        /// <summary>チェックボックスを入れる</summary>
        public void SetCheckBox(string sShapeName)
        {
            this.SetCheckBox(sShapeName, true);
        }

        /// <summary>
        /// The parameter is compared with each checkbox's Text, its caption. The first match in
        /// collection order is set and the loop stops. With no match, or no checkboxes at all, the
        /// sheet is left unchanged.
        /// </summary>
        public void SetCheckBox(string sShapeName, bool bOn)
        {
            Excel.Worksheet sheet = (Excel.Worksheet)m_pBook.ActiveSheet;
            Excel.CheckBoxes checkBoxes = (Excel.CheckBoxes)sheet.CheckBoxes(Type.Missing);
            int cbCnt = checkBoxes.Count;

            if (cbCnt < 1)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(checkBoxes);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sheet);
                return;
            }

            for (int cbIdx = 0; cbIdx < cbCnt; cbIdx++)
            {
                // The checkbox collection's Item is 1-based, hence cbIdx + 1.
                Excel.CheckBox chkBox = (Excel.CheckBox)checkBoxes.Item(cbIdx + 1);
                if (chkBox.Text == sShapeName)
                {
                    chkBox.Value = bOn;
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(chkBox);
                    break;
                }
                System.Runtime.InteropServices.Marshal.ReleaseComObject(chkBox);
            }

            System.Runtime.InteropServices.Marshal.ReleaseComObject(checkBoxes);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(sheet);

        }

        #endregion


        #region 図形操作

        /// <summary>
        /// Adds an autoshape whose type is the MsoAutoShapeType with numeric value iShape. It is
        /// sized like the cell and moved dShiftX and dShiftY points from the cell's top-left
        /// corner, and sText becomes its text.
        /// </summary>
        public void AddAutoShape(string sCell, double dShiftX, double dShiftY, int iShape, string sText)
        {
            Excel.Worksheet sheet = (Excel.Worksheet)m_pBook.ActiveSheet;

            Excel.Range range = sheet.Range[sCell];
            Excel.Shapes shapes = sheet.Shapes;
            Excel.Shape sh = shapes.AddShape((Microsoft.Office.Core.MsoAutoShapeType)iShape, 
                System.Convert.ToSingle(range.Left) + System.Convert.ToSingle(dShiftX),
                System.Convert.ToSingle(range.Top) + System.Convert.ToSingle(dShiftY),
                System.Convert.ToSingle(range.Width), System.Convert.ToSingle(range.Height));
            sh.TextFrame.Characters().Text = sText;

            System.Runtime.InteropServices.Marshal.ReleaseComObject(sh);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(shapes);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(range);

            System.Runtime.InteropServices.Marshal.ReleaseComObject(sheet);
        }

        public void AddAutoShape(int nCol, int nRow, double dShiftX, double dShiftY, int iShape, string sText)
        {
            this.AddAutoShape(this.getCellAddressName(nCol, nRow), dShiftX, dShiftY, iShape, sText);
        }

        /// <summary>ラインを引く</summary>
        /// <param name="dThick">線の太さ</param>
        public void AddArrowLine(double dBeginX, double dBeginY, double dEndX, double dEndY, double dThick)
        {
            Excel.Worksheet sheet = (Excel.Worksheet)this.m_pBook.ActiveSheet;
            Excel.Shapes shapes = sheet.Shapes;
            
            // Draws a straight line between the two points, given in points on the sheet, and sets
            // its thickness through Line.Weight.
            Excel.Shape sh = shapes.AddLine(System.Convert.ToSingle(dBeginX), System.Convert.ToSingle(dBeginY), System.Convert.ToSingle(dEndX), System.Convert.ToSingle(dEndY));
            sh.Line.Weight = System.Convert.ToSingle(dThick);

            System.Runtime.InteropServices.Marshal.ReleaseComObject(sh);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(shapes);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(sheet);
        }

        /// <summary>
        /// Returns the Left of the first shape, in Shapes order, that has the given autoshape type
        /// and shape type, a Left strictly between left and right, and a Top strictly above top. It
        /// returns -1 when no shape qualifies.
        /// </summary>
        public double GetAutoShapeLeftLocate(Microsoft.Office.Core.MsoAutoShapeType autoShapeType, Microsoft.Office.Core.MsoShapeType shapeType, double left, double right, double top)
        {
            double dLeft = -1;
            Excel.Worksheet sheet = (Excel.Worksheet)this.m_pBook.ActiveSheet;
            Excel.Shapes shapes = sheet.Shapes;
            
            int iCnt = shapes.Count;
            for (int iIdx = 1; iIdx < iCnt + 1; ++iIdx)
            {
                Excel.Shape sh = shapes.Item(iIdx);
                if (sh.AutoShapeType == autoShapeType && sh.Type == shapeType && left < sh.Left && sh.Left < right && sh.Top < top)
                {
                    dLeft = sh.Left;
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(sh);
                    break;
                }
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sh);
            }
            
            System.Runtime.InteropServices.Marshal.ReleaseComObject(shapes);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(sheet);
            return dLeft;

        }

        #endregion




        #region グラフ操作

        /// <summary>
        /// Gives the 1-based position of a chart sheet in the workbook's Charts collection. It
        /// returns 0 when no workbook is open.
        /// </summary>
        private int _getChartSheetIndex(string sheetName)
        {
            if (this.m_pBook != null)
                return this._getChartSheetIndex(sheetName, this.m_pBook.Charts);
            return 0;
        }
        
        private int _getChartSheetIndex(string sheetName, Excel.Sheets chs)
        {
            int iIdx = 0;
            int returnValue = 0;
            // Names are compared exactly, so matching is case-sensitive. Each chart wrapper is
            // released as the loop passes it, and 0 is returned when no name matches.
            foreach (Excel.Chart chart in chs)
            {
                if (sheetName == chart.Name)
                {
                    returnValue = iIdx + 1;
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(chart);
                    break;
                }
                iIdx += 1;
                System.Runtime.InteropServices.Marshal.ReleaseComObject(chart);
            }
            return returnValue;
        }

        /// <summary>
        /// Activates a separate chart sheet, unlike SetActiveChart, which works on charts embedded
        /// in the active worksheet.
        /// </summary>
        public bool SetActiveChartSheet(string sChartName)
        {
            int iChart = this._getChartSheetIndex(sChartName);
            if (iChart < 1)
                return false;

            Excel.Chart chart = (Excel.Chart)this.m_pBook.Charts.get_Item(iChart);
            chart.Activate();

            System.Runtime.InteropServices.Marshal.ReleaseComObject(chart);
            return true;
        }

        /// <summary>アクティブなグラフの選択</summary>
        /// <param name="iChart">表示するグラフのインデックス</param>
        [System.Obsolete("SetActiveChartへ移管")]
        public bool SetActiveChartSheet(int iChart)
        {
            return this.SetActiveChart(iChart);
        }

        /// <summary>
        /// nChartIdx is 1-based among the ChartObjects on the active sheet, and values above Count
        /// return false. On success the object stays in m_pChartObj for ChangeChartTitle and
        /// SetChartAxis and is released in ShutDownExcel.
        /// </summary>
        public bool SetActiveChart(int nChartIdx)
        {
            Excel.Worksheet sheet = (Excel.Worksheet)m_pBook.ActiveSheet;
            
            Excel.ChartObjects chs = (Excel.ChartObjects)sheet.ChartObjects();

            if (chs == null)
                return false;

            int lCnt = chs.Count;
            if (nChartIdx > lCnt)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(chs);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sheet);
                return false;
            }

            m_pChartObj = (Excel.ChartObject)chs.Item(nChartIdx);
            m_pChartObj.Activate();

            System.Runtime.InteropServices.Marshal.ReleaseComObject(chs);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(sheet);
            return true;
        }

        /// <summary>
        /// Deletes an embedded chart by its 1-based index on the active sheet. It returns false for
        /// an index above Count or when Delete throws, and the finally block releases the wrappers
        /// either way.
        /// </summary>
        public bool DeleteChart(int nChartIdx)
        {
            bool bResult = true;

            Excel.Worksheet sheet = (Excel.Worksheet)m_pBook.ActiveSheet;
            
            Excel.ChartObjects chs = (Excel.ChartObjects)sheet.ChartObjects();

            if (chs == null)
                return false;

            int iCnt = chs.Count;
            if (nChartIdx > iCnt)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(chs);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sheet);
                return false;
            }

            Excel.ChartObject pObjChart = (Excel.ChartObject)chs.Item(nChartIdx);
            try
            {
                pObjChart.Delete();
            }
            catch { bResult = false; }
            finally
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(pObjChart);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(chs);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sheet);
            }
            return bResult;
        }

        /// <summary>グラフ数をカウント</summary>
        public int GetChartNum()
        {
            int iResult = 0;
           
            Excel.Worksheet sheet = (Excel.Worksheet)m_pBook.ActiveSheet;

            Excel.ChartObjects chs = (Excel.ChartObjects)sheet.ChartObjects();
            iResult = chs.Count;

            System.Runtime.InteropServices.Marshal.ReleaseComObject(chs);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(sheet);
            return iResult;
        }

        /// <summary>グラフのタイトルを変更する</summary>
        public void ChangeChartTitle(string sTitle)
        {
            // Nothing happens until SetActiveChart has stored a chart.
            if (m_pChartObj != null)
                m_pChartObj.Chart.ChartTitle.Text = sTitle;
        }

        /// <summary>グラフの軸の目盛りを設定する</summary>
        public bool SetChartAxis(int nMinVal, int nMaxVal, int nAxisType)
        {
            // The integer bounds are converted to double and handled by the overload below.
            return SetChartAxis(System.Convert.ToDouble(nMinVal), System.Convert.ToDouble(nMaxVal), nAxisType);
        }

        public bool SetChartAxis(double dMinVal, double dMaxVal, int nAxisType)
        {
            // Type 0 sets the primary category (X) axis; any other value sets the primary value
            // (Y) axis. m_pChartObj must already be set by SetActiveChart, and the result is
            // always true.
            if (nAxisType == 0)
            {
                Excel.Chart chart = this.m_pChartObj.Chart;

                Excel.Axis axisX = (Excel.Axis)chart.Axes(Excel.XlAxisType.xlCategory, Excel.XlAxisGroup.xlPrimary);
                axisX.MinimumScale = dMinVal;//'最小値
                axisX.MaximumScale = dMaxVal;// '最大値
                
                System.Runtime.InteropServices.Marshal.ReleaseComObject(chart);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(axisX);
                
            }
            else
            {
                Excel.Chart chart = this.m_pChartObj.Chart;

                Excel.Axis axisY = (Excel.Axis)chart.Axes(Excel.XlAxisType.xlValue, Excel.XlAxisGroup.xlPrimary);
                axisY.MinimumScale = dMinVal;//'最小値
                axisY.MaximumScale = dMaxVal;// '最大値

                System.Runtime.InteropServices.Marshal.ReleaseComObject(chart);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(axisY);
            }
            return true;
        }

       

        #endregion
    }
}
