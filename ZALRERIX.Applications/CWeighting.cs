/*
 * Filters a block of doubles in unmanaged memory through a fixed cascade of three biquad sections.
 * The constructor allocates Output, creates the filter with IIRFactory and hands it the
 * coefficients. Connect stores the input pointer, Compute filters Input into Output, and Free
 * releases Output.
 */
using System;
using System.Runtime.InteropServices;
namespace ZALRERIX.Applications
{
    public class CWeighting
    {
        /// <summary>
        /// Input belongs to the caller; only Output is allocated here and freed by Free.
        /// </summary>
        public nint Input, Output;
        private BiQuad[] biQuads;
        private Iiir iir;

        public CWeighting(int length, int id)
        {
            // Output is sized for length doubles, so the connected input must hold at least length
            // doubles when Compute runs.
            Output = Marshal.AllocHGlobal(length * sizeof(double));
            iir = new IIRFactory().Create(1, length, id);
            biQuads = new BiQuad[3];
            for (int i = 0; i < biQuads.Length; i++)
            {
                biQuads[i] = new BiQuad();
            }
            biQuads[0].a1 = -1.9946;
            biQuads[0].a2 = 0.99460729;
            biQuads[0].b0 = 1.0;
            biQuads[0].b1 = -2.0;
            biQuads[0].b2 = 1;
            biQuads[1].a1 = -0.66;
            biQuads[1].a2 = 0.1089;
            biQuads[1].b0 = 0.157130322;
            biQuads[1].b1 = 0.474533711;
            biQuads[1].b2 = -0.182625174;
            biQuads[2].a1 = 0;
            biQuads[2].a2 = 0;
            biQuads[2].b0 = 0.891798115;
            biQuads[2].b1 = 0.134875351;
            biQuads[2].b2 = -0.02647733;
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
