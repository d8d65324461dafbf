/*
 * RandomInit and RandomGauss forward to native entry points of libAllocator.so.
 */
using System.Runtime.InteropServices;

namespace ZALRERIX.Applications
{
    public class Allocator
    {
        [DllImport(@"libAllocator.so", EntryPoint = "RandomInit")]
        public static extern void RandomInitC();
        public static void RandomInit()
        {
            RandomInitC();
        }
        [DllImport(@"libAllocator.so", EntryPoint = "RandomGauss")]
        public static extern unsafe void RandomGaussC(double* dataOutPointer, int length);
        public static unsafe void RandomGauss(double[] dataOut, int length)
        {
            // The array is pinned only for this call so the native side gets a stable pointer;
            // length is passed as given and must not exceed dataOut.Length.
            fixed(double* dataOutPointer = dataOut)
            {
                RandomGaussC(dataOutPointer, length); 
            }
        }
    }
}
