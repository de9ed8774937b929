/*
 * Each read of MME_x_p_Dt builds a new date from the public, writable static field expy, so
 * assigning expy changes every later result.
 */
namespace MilaVia.Types
{
    using System;

    public class MMConst
    {
        public static int expy = 2010;
        public static DateTime MME_x_p_Dt
        {
            get
            {
                return new DateTime(expy, 11, 0x1e);
            }
        }
    }
}
