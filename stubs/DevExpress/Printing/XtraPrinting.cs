// Stand-in for DevExpress.XtraPrinting: the alignment, borders and padding that report controls keep.
using System;

namespace DevExpress.XtraPrinting
{
    public enum TextAlignment
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        MiddleJustify,
        BottomLeft,
        BottomCenter,
        BottomRight
    }

    [Flags]
    public enum BorderSide
    {
        None = 0,
        Left = 1,
        Top = 2,
        Right = 4,
        Bottom = 8,
        All = Left | Top | Right | Bottom
    }

    public struct PaddingInfo
    {
        public PaddingInfo(int left, int right, int top, int bottom)
        {
            this.Left = left;
            this.Right = right;
            this.Top = top;
            this.Bottom = bottom;
        }

        public int Left { get; set; }

        public int Right { get; set; }

        public int Top { get; set; }

        public int Bottom { get; set; }
    }
}

namespace DevExpress.Utils
{
    /// <summary>
    /// A point with float coordinates.
    /// </summary>
    public struct PointFloat
    {
        public PointFloat(float x, float y)
        {
            this.X = x;
            this.Y = y;
        }

        public float X { get; set; }

        public float Y { get; set; }
    }
}
