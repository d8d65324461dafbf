/*
 * Runs a fixed cascade of three biquad sections over a block of doubles held in unmanaged memory.
 * The constructor allocates Output, builds the filter through IIRFactory and loads the
 * coefficients. Connect stores the caller's input pointer, Compute filters Input into Output, and
 * Free releases Output.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRERIX.Applications
{
    public class AWeighting
    {
        /// <summary>
        /// Input is borrowed from the caller and never freed here, while Output is owned by this
        /// object and released by Free.
        /// </summary>
        public nint Input, Output;
        private BiQuad[] biQuads;
        private Iiir iir;

        public AWeighting(int length, int id) 
        {
            // Output holds length doubles, so Input must also point to at least length doubles
            // when Compute runs.
            Output = Marshal.AllocHGlobal(length * sizeof(double));
            iir = new IIRFactory().Create(1, length, id);
            biQuads = new BiQuad[3];
            for (int i = 0; i < biQuads.Length; i++)
            {
                biQuads[i] = new BiQuad();
            }
            biQuads[0].a1 = -1.34730722798;
            biQuads[0].a2 = 0.349057529796;
            biQuads[0].b0 = 0.96525096525;
            biQuads[0].b1 = -1.34730163086;
            biQuads[0].b2 = 0.382050665614;
            biQuads[1].a1 = -1.89387049481;
            biQuads[1].a2 = 0.89515976917;
            biQuads[1].b0 = 0.946969696969;
            biQuads[1].b1 = -1.89393939393;
            biQuads[1].b2 = 0.946969696969;
            biQuads[2].a1 = -1.34730722798;
            biQuads[2].a2 = 0.349057529796;
            biQuads[2].b0 = 0.6466654281;
            biQuads[2].b1 = -0.38362237137;
            biQuads[2].b2 = -0.26304305672;
            iir.Initialize(biQuads);
        }

        public void Free()
        {
            Marshal.FreeHGlobal(Output);
        }

        public void Connect(nint input)
        {
            Input = input;
        }

        public void Compute()
        {
            iir.Iir(Input, Output);
        }
    }
}
