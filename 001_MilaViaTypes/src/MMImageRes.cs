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
            int mmLeft = Convert.ToInt32(x);
            int mmTop = Convert.ToInt32(y);
            return mmLeft.ToString() + "x" + mmTop.ToString();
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
        /// Only quarter turns without a flip swap the sides; any other value, including 180 degrees
        /// and all flipped types, leaves the size unchanged.
        /// </summary>
        public void RotateRight(RotateFlipType rotationType)
        {
            if ((rotationType == RotateFlipType.Rotate90FlipNone) || (rotationType == RotateFlipType.Rotate270FlipNone))
            {
                float a = x;
                x = y;
                y = a;
            }
        }
    }
}
