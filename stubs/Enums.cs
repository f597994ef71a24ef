// Stand-in for Microsoft Excel's interop assembly: the enumerations that ExcelIO uses, with Excel's documented values.
namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Each enumeration holds only some of Excel's members; any other value still casts to the type
    /// but has no name here.
    /// </summary>
    public enum XlBordersIndex { xlDiagonalDown = 5, xlDiagonalUp = 6, xlEdgeLeft = 7, xlEdgeTop = 8, xlEdgeBottom = 9, xlEdgeRight = 10, xlInsideVertical = 11, xlInsideHorizontal = 12 }
    public enum XlLineStyle { xlContinuous = 1, xlDash = -4115, xlDashDot = 4, xlDashDotDot = 5, xlDot = -4118, xlDouble = -4119, xlLineStyleNone = -4142, xlSlantDashDot = 13 }
    public enum XlBorderWeight { xlHairline = 1, xlThin = 2, xlMedium = -4138, xlThick = 4 }
    public enum XlCalculation { xlCalculationAutomatic = -4105 }
    public enum XlFileFormat { xlWorkbookNormal = -4143, xlExcel8 = 56 }
    public enum XlSaveAsAccessMode { xlExclusive = 3 }
    public enum XlFixedFormatType { xlTypePDF = 0 }
    public enum XlFixedFormatQuality { xlQualityStandard = 0 }
    public enum XlAxisType { xlCategory = 1, xlValue = 2 }
    public enum XlAxisGroup { xlPrimary = 1 }
    public enum XlChartType { xlColumnStacked = 52, xlAreaStacked = 76 }
    public enum XlMarkerStyle { xlMarkerStyleNone = -4142 }
    public enum XlWindowView { xlNormalView = 1, xlPageBreakPreview = 2 }
    public enum XlDirection { xlDown = -4121 }
    public enum XlLookAt { xlPart = 2 }
    public enum XlSearchOrder { xlByRows = 1 }
    public enum XlRangeValueDataType { xlRangeValueDefault = 10 }
    public enum XlDVType { xlValidateInputOnly = 0, xlValidateWholeNumber = 1, xlValidateDecimal = 2, xlValidateList = 3 }
    public enum XlDVAlertStyle { xlValidAlertStop = 1 }
    public enum XlFormatConditionOperator { xlBetween = 1, xlNotBetween = 2, xlEqual = 3, xlNotEqual = 4, xlGreater = 5, xlLess = 6, xlGreaterEqual = 7, xlLessEqual = 8 }
    public enum XlIMEMode { xlIMEModeNoControl = 0 }
    public enum Constants { xlBoth = 1, xlLeft = -4131, xlCenter = -4108, xlRight = -4152, xlTop = -4160, xlBottom = -4107, xlJustify = -4130 }
}

namespace Microsoft.Office.Core
{
    // As the comment in ExcelIO/ExcelIO.cs has them.
    public enum MsoTriState { msoCTrue = -1, msoFalse = 0, msoTriStateToggle = -3, msoTrue = 1 }
    public enum MsoScaleFrom { msoScaleFromTopLeft = 0 }
    public enum MsoAutoShapeType { msoShapeMixed = -2, msoShapeRectangle = 1 }
    public enum MsoShapeType { msoAutoShape = 1, msoLine = 9, msoPicture = 13 }
    public enum MsoLineStyle { msoLineSingle = 1 }
}
