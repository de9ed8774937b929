using System;
namespace MilaVia.Types
{
    using System.Drawing;

    public class MMImageRes
    {
        public float x;
        public float y;

        public override string ToString()
        {
            // Convert.ToInt32 rounds to nearest with halves to even, so 1023.5 shows as 1024 and
            // 1022.5 as 1022; the fields keep the fraction.
            return Convert.ToInt32(x) + "x" + Convert.ToInt32(y);
        }
        public MMImageRes(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
        /// <summary>
        /// Swapping sides suits a turn either way, so 800x600 becomes 600x800.
        /// </summary>
        public void RotateRight()
        {
            float a = x;
            x = y;
            y = a;
        }
        /// <summary>
        /// Only quarter turns swap the sides, with or without a flip (Rotate90FlipY is the same
        /// value as Rotate270FlipX); any other value, including 180 degrees, leaves the size
        /// unchanged.
        /// </summary>
        public void RotateRight(RotateFlipType rotationType)
        {
            if ((rotationType == RotateFlipType.Rotate90FlipNone) || (rotationType == RotateFlipType.Rotate270FlipNone) ||
                (rotationType == RotateFlipType.Rotate90FlipX) || (rotationType == RotateFlipType.Rotate270FlipX))
            {
                float a = x;
                x = y;
                y = a;
            }
        }
    }
}
