// Stand-in for Microsoft Excel's interop assembly: pictures, auto shapes, lines, text boxes and check boxes on a sheet.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    public partial class _Worksheet
    {
        public Shapes Shapes { get { return new Shapes { Sheet = this }; } }

        /// <summary>
        /// Index is ignored, so the whole collection always comes back, whereas Excel returns the
        /// single check box that Index names.
        /// </summary>
        public object CheckBoxes(object Index) { return new CheckBoxes { Sheet = this }; }

        public object TextBoxes(object Index)
        {
            // Only a name is matched, and a name that isn't found throws
            // InvalidOperationException; Excel also accepts a number and reports a missing text
            // box with a COMException.
            return Kids.OfType<TextBox>().First(t => Equals(t.Get("Name"), Index));
        }

        /// <summary>Pastes a shape that was cut; a format that names JPEG turns its picture into a JPEG one.</summary>
        public void PasteSpecial(object Format, object Link, object DisplayAsIcon, object IconFileName = null, object IconIndex = null,
            object IconLabel = null, object NoHTMLFormatting = null)
        {
            Shape sh = App.Clipboard as Shape;
            // With nothing cut, this stub returns silently, unlike Excel, which throws when there
            // is nothing to paste.
            if (sh == null)
                return;
            sh = Add(Clone(sh));
            sh.Name = NewName("Picture");
            sh.P["Type"] = (double)(int)MsoShapeType.msoPicture;
            if (Convert.ToString(Format).Contains("JPEG") && sh.P.ContainsKey("Picture"))
            {
                using (MemoryStream src = new MemoryStream(Convert.FromBase64String((string)sh.P["Picture"])))
                using (Image img = Image.FromStream(src))
                using (MemoryStream jpeg = new MemoryStream())
                {
                    img.Save(jpeg, ImageFormat.Jpeg);
                    sh.P["Picture"] = Convert.ToBase64String(jpeg.ToArray());
                }
            }
            Range at = Selection ?? new Range(this, 1, 1, 1, 1);
            sh.Left = Convert.ToSingle(at.Left);
            sh.Top = Convert.ToSingle(at.Top);
        }

        internal string NewName(string sKind)
        {
            int n = Get(0, "LastId") + 1;
            P["LastId"] = (double)n;
            return sKind + " " + n;
        }
    }

    public class Shape : StandIn
    {
        public string Name { get { return Get<string>(null); } set { Set(value); } }
        public MsoShapeType Type { get { return Get(MsoShapeType.msoAutoShape); } }
        public MsoAutoShapeType AutoShapeType { get { return Get(MsoAutoShapeType.msoShapeMixed); } }
        public MsoTriState LockAspectRatio { get { return Get(MsoTriState.msoFalse); } set { Set(value); } }
        public float Left { get { return Get(0f); } set { Set(value); } }
        public float Top { get { return Get(0f); } set { Set(value); } }
        public float Width { get { return Get(0f); } set { Set(value); } }
        public float Height { get { return Get(0f); } set { Set(value); } }
        public LineFormat Line { get { return Kid<LineFormat>(); } }
        public TextFrame TextFrame { get { return Kid<TextFrame>(); } }

        // Selecting a shape leaves nothing behind that a later call reads.
        public void Select(object Replace) { }

        public void IncrementLeft(float Increment) { Left += Increment; }
        public void IncrementTop(float Increment) { Top += Increment; }

        public void ScaleWidth(float Factor, MsoTriState RelativeToOriginalSize, object Scale)
        {
            // Scale is ignored, so the left edge always stays put. A shape with no stored original
            // size (anything but a picture) scales from its current width, whereas Excel accepts
            // RelativeToOriginalSize only for pictures and OLE objects.
            Width = Factor * (RelativeToOriginalSize == MsoTriState.msoFalse ? Width : Get(Width, "OriginalWidth"));
        }

        public void ScaleHeight(float Factor, MsoTriState RelativeToOriginalSize, object Scale)
        {
            Height = Factor * (RelativeToOriginalSize == MsoTriState.msoFalse ? Height : Get(Height, "OriginalHeight"));
        }

        public void Cut()
        {
            Remove();
            App.Clipboard = this;
        }
    }

    public class LineFormat : StandIn
    {
        public float Weight { get { return Get(0.75f); } set { Set(value); } }
        public MsoLineStyle Style { get { return Get(MsoLineStyle.msoLineSingle); } set { Set(value); } }
        public MsoTriState Visible { get { return Get(MsoTriState.msoTrue); } set { Set(value); } }
    }

    /// <summary>A shape's text; it is kept in the frame itself.</summary>
    public class TextFrame : StandIn
    {
        /// <summary>With no start and length, the whole text.</summary>
        public Characters Characters() { return StandIn.View<Characters>(new StandIn[] { this }); }
    }

    public class Shapes
    {
        internal _Worksheet Sheet;

        public int Count { get { return Sheet.Kids.OfType<Shape>().Count(); } }

        public Shape Item(object Index)
        {
            // Only a number works here and a name throws FormatException, unlike Excel, which also
            // finds a shape by its name.
            return Sheet.Kids.OfType<Shape>().ElementAt(Convert.ToInt32(Index) - 1);
        }

        Shape New(string sKind, MsoShapeType type, MsoAutoShapeType autoType, float left, float top, float width, float height)
        {
            Shape sh = Sheet.Add(new Shape());
            sh.Name = Sheet.NewName(sKind);
            sh.P["Type"] = (double)(int)type;
            sh.P["AutoShapeType"] = (double)(int)autoType;
            sh.Left = left;
            sh.Top = top;
            sh.Width = width;
            sh.Height = height;
            return sh;
        }

        /// <summary>The picture is kept in the sheet; a width or height of -1 takes the picture's own, at 96 dpi.</summary>
        public Shape AddPicture(string Filename, MsoTriState LinkToFile, MsoTriState SaveWithDocument, float Left, float Top, float Width, float Height)
        {
            // LinkToFile and SaveWithDocument are ignored, and the file's bytes are always
            // embedded.
            byte[] data = File.ReadAllBytes(Filename);
            float w, h;
            using (Image img = Image.FromStream(new MemoryStream(data)))
            {
                w = img.Width * 0.75f;
                h = img.Height * 0.75f;
            }
            Shape sh = New("Picture", MsoShapeType.msoPicture, MsoAutoShapeType.msoShapeRectangle, Left, Top, Width < 0 ? w : Width, Height < 0 ? h : Height);
            sh.P["OriginalWidth"] = w;
            sh.P["OriginalHeight"] = h;
            sh.P["Picture"] = Convert.ToBase64String(data);
            return sh;
        }

        public Shape AddShape(MsoAutoShapeType Type, float Left, float Top, float Width, float Height)
        {
            return New("AutoShape", MsoShapeType.msoAutoShape, Type, Left, Top, Width, Height);
        }

        public Shape AddLine(float BeginX, float BeginY, float EndX, float EndY)
        {
            Shape sh = New("Line", MsoShapeType.msoLine, MsoAutoShapeType.msoShapeMixed, Math.Min(BeginX, EndX), Math.Min(BeginY, EndY), Math.Abs(EndX - BeginX), Math.Abs(EndY - BeginY));
            sh.P["BeginX"] = BeginX;
            sh.P["BeginY"] = BeginY;
            sh.P["EndX"] = EndX;
            sh.P["EndY"] = EndY;
            return sh;
        }
    }

    public class TextBox : StandIn
    {
        public string Text { get { return Get<string>(""); } set { Set(value); } }
    }

    public class CheckBox : StandIn
    {
        public string Text { get { return Get<string>(""); } set { Set(value); } }
        public object Value { get { return Get(); } set { Set(value); } }
    }

    public class CheckBoxes
    {
        internal _Worksheet Sheet;

        public int Count { get { return Sheet.Kids.OfType<CheckBox>().Count(); } }

        public object Item(object Index) { return Sheet.Kids.OfType<CheckBox>().ElementAt(Convert.ToInt32(Index) - 1); }

        public CheckBox Add(double Left, double Top, double Width, double Height)
        {
            CheckBox box = Sheet.Add(new CheckBox());
            box.P["Name"] = Sheet.NewName("Check Box");
            box.P["Left"] = Left;
            box.P["Top"] = Top;
            box.P["Width"] = Width;
            box.P["Height"] = Height;
            box.Text = (string)box.P["Name"];
            return box;
        }
    }
}
