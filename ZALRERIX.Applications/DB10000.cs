/*
 * Binds two native conversions in libDB10000.so: TodB10000 maps a double to an int, and
 * FromdB10000 maps an int back to a double.
 */
using System.Runtime.InteropServices;

namespace ZALRERIX.Applications
{
    public class DB10000
    {
        [DllImport(@"libDB10000.so", EntryPoint = "DB10000_TodB10000")]
        public static extern int TodB10000(double data);
        [DllImport(@"libDB10000.so", EntryPoint = "DB10000_FromdB10000")]
        public static extern double FromdB10000(int data);
    }
}
