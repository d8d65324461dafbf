/*
 * Binds libUpsampling.so: Init builds a native state from down, up and an int coefficient array,
 * and Resample uses that state.
 */
using System;
using System.Runtime.InteropServices;

public class Upsampling
{
    
    [DllImport(@"libUpsampling.so", EntryPoint = "Init")]
    public static extern nint Init(int down, int up, int[] coef);
    [DllImport(@"libUpsampling.so", EntryPoint = "Resample")]
    public static extern void Resample(nint input, nint output, nint state);

    
}
