/*
 * Filters a block of length doubles through one fixed biquad section. The constructor allocates
 * Output and builds a type-1 filter from IIRFactory, Connect sets the borrowed Input, and each
 * Compute filters Input into Output.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRERIX.Applications
{
    public class MM1equalize
    {
        private BiQuad[] biQuads;
        private Iiir iir;
        public IntPtr Input;
        public IntPtr Output;
        public MM1equalize(int length)
        {
            // length doubles of 8 bytes each, matching the block the filter writes.
            Output = Marshal.AllocHGlobal(length * 8);
            IIRFactory factory = new IIRFactory();
            iir = factory.Create(1, length,0);
            biQuads = new BiQuad[1];
            for (int i = 0; i < biQuads.Length; i++)
            {
                biQuads[i] = new BiQuad();
            }
            biQuads[0].a1 = -0.175068198;
            biQuads[0].a2 = -0.103123060;
            biQuads[0].b0 = 0.748070059;
            biQuads[0].b1 = -0.027015380;
            biQuads[0].b2 = 0.000243905;
            // Initialize must run before the first Compute, because Iir uses the coefficients and
            // state it sets up.
            iir.Initialize(biQuads);
        }
        public void Free()
        {
            Marshal.FreeHGlobal(Output);
        }
        public void Connect(IntPtr input)
        {
            Input = input;
 
        }
        public void Compute()
        {
            iir.Iir(Input, Output);
        }

    }
}
