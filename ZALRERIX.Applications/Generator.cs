using System;
using System.Runtime.InteropServices;

/// <summary>
/// No length argument is passed, so the size of the buffer at output is fixed by the native side.
/// </summary>
public class Generator
{
    
    [DllImport(@"libGenerator.so", EntryPoint = "sin")]
    public static extern void sin(nint output, double samplingFrequency, double frequency, double scale);
    [DllImport(@"libGenerator.so", EntryPoint = "random")]
    public static extern void random(nint output, double scale);

    
}
