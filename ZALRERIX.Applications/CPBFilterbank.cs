using System;
using System.Runtime.InteropServices;
using ZALRERIX.Applications;

namespace ZALRERIX.Sound
{
    /// <summary>
    /// Bank of constant percentage bandwidth (octave or 1/3-octave) bandpass filters. The centre
    /// frequencies are fm = 1000*2^(k/b) for the k that round lowerCenterFreq..upperCenterFreq;
    /// each band is a 3rd-order Butterworth bandpass made of three biquads, gain 1 at fm.
    /// </summary>
    public class CPBFilterbank
    {
        public int noFilters;
        public nint Input;
        public nint[] Output;
        private double[] centerFrequencies;
        private int bandsPerOctave;
        private int fs;
        private Iiir[] iirs;

        public CPBFilterbank(OctaveFilterType type, double lowerCenterFreq, double upperCenterFreq, int fs)
        {
            this.fs = fs;
            // Machine uses Octave and ThirdOctave banks.
            bandsPerOctave = type == OctaveFilterType.Octave ? 1 : 3;
            int kLow = (int)Math.Round(bandsPerOctave * Math.Log2(lowerCenterFreq / 1000.0));
            int kHigh = (int)Math.Round(bandsPerOctave * Math.Log2(upperCenterFreq / 1000.0));
            noFilters = kHigh - kLow + 1;
            centerFrequencies = new double[noFilters];
            for (int i = 0; i < noFilters; i++)
                centerFrequencies[i] = 1000.0 * Math.Pow(2.0, (double)(kLow + i) / bandsPerOctave);
        }

        /// <summary>
        /// Makes one Iiir of the given IIRFactory type per band and an Output buffer of length
        /// doubles for each.
        /// </summary>
        public void Initialize(int type, int length)
        {
            IIRFactory iirFactory = new();
            iirs = new Iiir[noFilters];
            Output = new nint[noFilters];
            for (int i = 0; i < noFilters; i++)
            {
                iirs[i] = iirFactory.Create(type, length, i);
                iirs[i].Initialize(Bandpass(centerFrequencies[i]));
                Output[i] = Marshal.AllocHGlobal(length * sizeof(double));
            }
        }

        /// <summary>
        /// Bilinear transform of the analog 3rd-order Butterworth bandpass with prewarped edges
        /// fm*2^(-1/(2b)) and fm*2^(1/(2b)). Each section holds one pole pair and the zeros at
        /// z = 1 and z = -1, scaled to gain 1 at fm.
        /// </summary>
        private BiQuad[] Bandpass(double fm)
        {
            double edge = Math.Pow(2.0, 1.0 / (2 * bandsPerOctave));
            double wl = 2 * fs * Math.Tan(Math.PI * fm / edge / fs);
            double wh = 2 * fs * Math.Tan(Math.PI * fm * edge / fs);
            double bandwidth = wh - wl;
            BiQuad[] biQuads = new BiQuad[3];
            int n = 0;
            for (int k = 0; k < 3; k++)
            {
                // Lowpass prototype pole p; s^2 - p*B*s + w0^2 = 0 gives its two bandpass poles.
                Complex p = new Complex(Math.Cos(Math.PI * (2 * k + 4) / 6), Math.Sin(Math.PI * (2 * k + 4) / 6));
                Complex pb = Complex.Mul(p, bandwidth);
                Complex root = Sqrt(Complex.Sub(Complex.Mul(pb, pb), 4 * wl * wh));
                foreach (Complex s in new[] { Complex.Add(pb, root), Complex.Sub(pb, root) })
                {
                    Complex z = Complex.Div(Complex.Add(4.0 * fs, s), Complex.Sub(4.0 * fs, s));
                    // Keep the pole of each conjugate pair in the upper half plane.
                    if (z.im <= 0)
                        continue;
                    BiQuad biQuad = new BiQuad();
                    biQuad.a1 = -2 * z.re;
                    biQuad.a2 = Complex.AbsSqr(z);
                    double gain = 1.0 / Math.Sqrt(Complex.AbsSqr(Response(biQuad, fm)));
                    biQuad.b0 = gain;
                    biQuad.b1 = 0;
                    biQuad.b2 = -gain;
                    biQuads[n++] = biQuad;
                }
            }
            return biQuads;
        }

        /// <summary>
        /// (1 - z^-2) / (1 + a1 z^-1 + a2 z^-2) at frequency f.
        /// </summary>
        private Complex Response(BiQuad biQuad, double f)
        {
            double w = 2 * Math.PI * f / fs;
            Complex z1 = new Complex(Math.Cos(w), -Math.Sin(w));
            Complex z2 = Complex.Mul(z1, z1);
            return Complex.Div(Complex.Sub(1.0, z2), Complex.Add(Complex.Add(1.0, Complex.Mul(biQuad.a1, z1)), Complex.Mul(biQuad.a2, z2)));
        }

        private static Complex Sqrt(Complex c)
        {
            double r = Math.Sqrt(Math.Sqrt(Complex.AbsSqr(c)));
            double phi = Math.Atan2(c.im, c.re) / 2;
            return new Complex(r * Math.Cos(phi), r * Math.Sin(phi));
        }

        public void Free()
        {
            for (int i = 0; i < noFilters; i++)
            {
                iirs[i].Free();
                Marshal.FreeHGlobal(Output[i]);
            }
        }

        /// <summary>
        /// All bands read the same input.
        /// </summary>
        public void Connect(nint input)
        {
            Input = input;
        }

        public void Compute()
        {
            for (int i = 0; i < noFilters; i++)
                iirs[i].Iir(Input, Output[i]);
        }
    }
}
