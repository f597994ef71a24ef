/*
 * Starts Excel through ExcelIO, adds a workbook and fills it with a header row and three
 * item/price rows. It then styles the header, colours one cell, draws borders, and saves to the
 * path given as the only argument. The exit code is 2 for a wrong argument count, 1 if Excel or
 * the workbook can't be started or the save fails, and 0 on success.
 */
using System;

namespace ExcelIO.Example
{
    /// <summary>Writes a small formatted table into a new workbook and saves it to the file named on the command line.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: ExcelIO.Example.exe <workbook file>");
                return 2;
            }

            ExcelIO excel = new ExcelIO();
            if (!excel.StartUpExcel(false) || !excel.AddNewWorkBook())
            {
                Console.Error.WriteLine("Excel could not be started.");
                return 1;
            }
            Console.WriteLine("Started Excel {0}", excel.GetVersion());

            string[] items = { "Apples", "Pears", "Plums" };
            double[] prices = { 1.25, 0.8, 2.5 };
            excel.SetCellValue("A1", "Item");
            excel.SetCellValue("B1", "Price");
            excel.SetCellFontStyle("A1", false, true, false);
            excel.SetCellFontStyle("B1", false, true, false);
            for (int i = 0; i < items.Length; i++)
            {
                // The numeric overloads take the column before the row, which matches the printed
                // addresses: for i = 0 this writes A2 and B2, just below the header in row 1.
                excel.SetCellValue(1, i + 2, items[i]);
                excel.SetCellValue(2, i + 2, prices[i], 2);
                Console.WriteLine("A{0} = {1}, B{0} = {2:0.00}", i + 2, items[i], prices[i]);
            }
            excel.SetCellBackColor(1, 2, 1, 1, System.Drawing.Color.Yellow);
            excel.DrawBorderLine(1, 1, 2, items.Length + 1, 1, 2, System.Drawing.Color.Black, 9);

            bool bSaved = excel.SaveWorkbook(args[0]);
            Console.WriteLine(bSaved ? "Saved {0}" : "Could not save {0}", args[0]);
            excel.ShutDownExcel(true);
            return bSaved ? 0 : 1;
        }
    }
}
