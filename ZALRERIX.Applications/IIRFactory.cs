using System;


namespace ZALRERIX.Applications
{
    public class IIRFactory
    {
        /// <summary>
        /// create an IIR object needed for fast filtering
        /// </summary>
        /// <param name="type">
        /// selects the implementation: 1 floating point, 2 integer, 3 integer coefficients
        /// </param>
        /// <param name="length">
        /// length of iir input array
        /// </param>
        /// <returns>
        /// an IIR object with a predifined type and length for fast filtering
        /// </returns>
        public Iiir Create(int type,int length, int id)
        {
            // Type 1 gets length and id, types 2 and 3 get only length; any other type yields
            // null, so callers must check before calling Initialize.
            switch (type)
            {
                case 1: return new IIRFloat(length, id);
                case 2: return new IIRInt(length);
                case 3: return new IIRCInt(length);
                default: return null;
            }
        }
        /// <summary>
        /// Floating-point cascade whose per-call work is done by Iirfilter using a native state
        /// block made in Initialize.
        /// </summary>
        public class IIRFloat : Iiir
        {
            private int length;
            private int nBiQuads;
            double[] dBiQuads;
            private IntPtr state;
            private int id;

            public IIRFloat(int length, int id)
            {
                this.length = length;
                this.id = id;
            }

            public void Initialize(BiQuad[] biQuads)
            {
                nBiQuads = biQuads.Length;
                // Coefficients are packed five per section in the order a1, a2, b0, b1, b2; the
                // filter reads them in that order.
                dBiQuads = new double[5 * nBiQuads];
                for (int i = 0; i < nBiQuads; i++)
                {
                    BiQuad biQuad = biQuads[i];
                    int index = 5 * i;
                    dBiQuads[index] = biQuad.a1;
                    dBiQuads[index + 1] = biQuad.a2;
                    dBiQuads[index + 2] = biQuad.b0;
                    dBiQuads[index + 3] = biQuad.b1;
                    dBiQuads[index + 4] = biQuad.b2;
                }
                // The state is allocated only here, so Initialize must run before Iir and before
                // Free.
                state = Iirfilter.Init(nBiQuads);
            }

            /// <summary>
            /// Releases the native state; calling Iir afterwards would use a freed block.
            /// </summary>
            public void Free()
            {
                Iirfilter.Free(state);
            }
            public void Iir(IntPtr input, IntPtr output)
            {
                Iirfilter.Filter(length, input, output, nBiQuads, dBiQuads, state, id);
            }


        }
        public class IIRInt : Iiir
        {
            private int length;
            private BiQuadInt[] biQuadsInt;
            int[][] delayLines;

            public IIRInt(int length)
            {
                this.length = length;
            }

            public void Initialize(BiQuad[] biQuads)
            {
                int nBiQuads = biQuads.Length;
                biQuadsInt = new BiQuadInt[nBiQuads];
                delayLines = new int[nBiQuads][];

                // Coefficients become fixed point with 30 fractional bits, e.g. 0.5 becomes
                // 536870912; values with magnitude 2 or more do not fit in an int.
                int m = 30;
                for (int i = 0; i < nBiQuads; i++)
                {
                    BiQuad p = biQuads[i];
                    biQuadsInt[i] = new BiQuadInt();
                    delayLines[i] = new int[2];
                    // The cast truncates toward zero, unlike IIRCInt, which rounds.
                    biQuadsInt[i].a1 = (int)(p.a1 * (1 << m));
                    biQuadsInt[i].a2 = (int)(p.a2 * (1 << m));
                    biQuadsInt[i].b0 = (int)(p.b0 * (1 << m));
                    biQuadsInt[i].b1 = (int)(p.b1 * (1 << m));
                    biQuadsInt[i].b2 = (int)(p.b2 * (1 << m));
                    // Each section starts with a zeroed two-sample delay line.
                    delayLines[i][0] = 0;
                    delayLines[i][1] = 0;
                }
               
            }
            public void Free()
            {
                
            }

            /// <summary>
            /// Direct Form II per section: w = x - a1*w1 - a2*w2, y = b0*w + b1*w1 + b2*w2, with
            /// 64-bit products of the Q30 coefficients and the int delay lines.
            /// </summary>
            public unsafe void Iir(IntPtr input, IntPtr output)
            {
                double* x = (double*)input;
                double* y = (double*)output;
                for (int n = 0; n < length; n++)
                {
                    long sample = (long)Math.Round(x[n]);
                    for (int i = 0; i < biQuadsInt.Length; i++)
                    {
                        BiQuadInt q = biQuadsInt[i];
                        int[] d = delayLines[i];
                        int w = (int)(sample - (((long)q.a1 * d[0] + (long)q.a2 * d[1]) >> 30));
                        sample = ((long)q.b0 * w + (long)q.b1 * d[0] + (long)q.b2 * d[1]) >> 30;
                        d[1] = d[0];
                        d[0] = w;
                    }
                    y[n] = sample;
                }
            }

            /// <summary>
            /// Fixed-point copy of one section's coefficients.
            /// </summary>
            public class BiQuadInt
            {
                public int a1;
                public int a2;
                public int b0;
                public int b1;
                public int b2;
            }
        }
        public class IIRCInt : Iiir
        {
            private int length;
            private int nBiQuads;
            private int[] intBiQuads;
            private long[] state;

            public IIRCInt(int length)
            {
                this.length = length;
            }

            public void Initialize(BiQuad[] biQuads)
            {
                nBiQuads = biQuads.Length;
                // Same 30-bit scaling as IIRInt, but rounded to nearest, e.g. 0.1 becomes
                // 107374182.
                const int m = 30;
                // The state holds two 64-bit values per section, laid out like the coefficient
                // array.
                state = new long[2 * nBiQuads];
                intBiQuads = new int[5 * nBiQuads];
                for (int i = 0; i < nBiQuads; i++)
                {
                    BiQuad biQuad = biQuads[i];
                    int index = 5 * i;
                    intBiQuads[index] =     (int)Math.Round(biQuad.a1 * (1 << m));
                    intBiQuads[index + 1] = (int)Math.Round(biQuad.a2 * (1 << m));
                    intBiQuads[index + 2] = (int)Math.Round(biQuad.b0 * (1 << m));
                    intBiQuads[index + 3] = (int)Math.Round(biQuad.b1 * (1 << m));
                    intBiQuads[index + 4] = (int)Math.Round(biQuad.b2 * (1 << m));
                }
            }
            public void Free()
            {

            }
            /// <summary>
            /// Transposed Direct Form II per section: y = b0*x + s1, s1 = b1*x - a1*y + s2,
            /// s2 = b2*x - a2*y, the state kept in Q30.
            /// </summary>
            public unsafe void Iir(IntPtr input, IntPtr output)
            {
                const int m = 30;
                double* x = (double*)input;
                double* y = (double*)output;
                for (int n = 0; n < length; n++)
                {
                    long sample = (long)Math.Round(x[n]);
                    for (int i = 0; i < nBiQuads; i++)
                    {
                        int index = 5 * i;
                        long acc = intBiQuads[index + 2] * sample + state[2 * i];
                        long result = (acc + (1L << (m - 1))) >> m;
                        // The feedback uses acc, the output at the state's Q30 precision; result,
                        // rounded to a whole sample, only goes on to the next section.
                        state[2 * i] = intBiQuads[index + 3] * sample - (long)((Int128)intBiQuads[index] * acc >> m) + state[2 * i + 1];
                        state[2 * i + 1] = intBiQuads[index + 4] * sample - (long)((Int128)intBiQuads[index + 1] * acc >> m);
                        sample = result;
                    }
                    y[n] = sample;
                }
            }
        }
    }
}
