// Stand-in for DevExpress.XtraPrinting: the text alignment that report controls keep.
using System;

namespace DevExpress.XtraPrinting
{
    public enum TextAlignment
    {
        TopLeft,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        MiddleJustify,
        BottomCenter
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
