/*
 * Checks the numeric building blocks on their own: a three-segment decay fit, a linear solver,
 * integer IIR filters against a biquad's exact response, and the uniform and Gaussian random
 * draws. MeasuredGain drives a filter through unmanaged buffers and compares RMS levels, while
 * SectionGain evaluates the same section's transfer function, so the two must agree. The assembly
 * attribute below turns off parallel test runs for every test class in this assembly.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;
using ZALRERIX.Applications;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZALRERIX.Applications.Tests
{
    public class FilterAndSolverTests
    {
        /// <summary>
        /// Flat, two slopes, flat: the model LSFDecay fits.
        /// </summary>
        private static double Decay(int i)
        {
            // Breakpoints at 100, 300 and 600 and levels 90, 60 and 40, so i = 200 gives 90 - 30 *
            // 100 / 200 = 75.
            if (i < 100) return 90;
            if (i < 300) return 90 - 30.0 * (i - 100) / 200;
            if (i < 600) return 60 - 20.0 * (i - 300) / 300;
            return 40;
        }

        [Fact]
        public void LSFDecayFitsAThreeSegmentDecay()
        {
            double[] levels = Enumerable.Range(0, 1000).Select(Decay).ToArray();
            // Going by the expected array, the order is final level, middle level, first level,
            // then the three breakpoints; each guess is off by 2 to 20 and must land within 1.5.
            double[] fit = new LSFDecay().Solve(levels, levels.Length, new double[] { 42, 58, 88, 110, 280, 620 });
            double[] expected = { 40, 60, 90, 100, 300, 600 };
            for (int i = 0; i < 6; i++)
                Assert.InRange(fit[i], expected[i] - 1.5, expected[i] + 1.5);
            // Started at the answer, the first step already meets the stop test.
            fit = new LSFDecay().Solve(levels, levels.Length, (double[])expected.Clone());
            // From the exact answer the result may move by no more than 0.01.
            for (int i = 0; i < 6; i++)
                Assert.InRange(fit[i], expected[i] - 0.01, expected[i] + 0.01);
        }

        [Fact]
        public void SolveNbyNPivotsAndRejectsASingularMatrix()
        {
            // A zero on the diagonal needs a row swap.
            double[][] a = { new double[] { 0, 2, 1 }, new double[] { 1, 1, 1 }, new double[] { 2, 1, 0 } };
            double[] x = new double[3];
            // The solution checks as 0+4+1 = 5, 1+2+1 = 4 and 2+2+0 = 4, and rounding to nine
            // places absorbs floating-point error.
            new SolveNbyN().Solve(a, new double[] { 5, 4, 4 }, x);
            Assert.Equal(new[] { 1.0, 2.0, 1.0 }, x.Select(v => Math.Round(v, 9)));
            // The second row is twice the first, so the determinant is zero and any
            // ArithmeticException subtype passes.
            double[][] singular = { new double[] { 1, 2 }, new double[] { 2, 4 } };
            Assert.ThrowsAny<ArithmeticException>(() => new SolveNbyN().Solve(singular, new double[] { 1, 2 }, new double[2]));
        }

        /// <summary>
        /// Gain of the filter on a sine of frequency f at 48 kHz, after its transient.
        /// </summary>
        private static double MeasuredGain(Iiir iir, double f, int length)
        {
            // Amplitude 16384 matches the level used by the chain tests.
            double[] x = new double[length];
            for (int n = 0; n < length; n++)
                x[n] = 16384 * Math.Sin(2 * Math.PI * f * n / 48000);
            // Iir takes native pointers, so the samples are copied out to unmanaged memory and
            // back, and both buffers are freed before the result is used.
            nint input = Marshal.AllocHGlobal(length * sizeof(double));
            nint output = Marshal.AllocHGlobal(length * sizeof(double));
            Marshal.Copy(x, 0, input, length);
            iir.Iir(input, output);
            double[] y = new double[length];
            Marshal.Copy(output, y, 0, length);
            Marshal.FreeHGlobal(input);
            Marshal.FreeHGlobal(output);
            // Only the second half counts, which leaves the filter's transient out; with 48000
            // samples that is 24000, whole periods for 50, 300 and 1000 Hz, so the sine's RMS is
            // exact.
            double rmsIn = Math.Sqrt(x.Skip(length / 2).Average(v => v * v));
            double rmsOut = Math.Sqrt(y.Skip(length / 2).Average(v => v * v));
            return rmsOut / rmsIn;
        }

        private static double SectionGain(BiQuad q, double f)
        {
            // H(z) is evaluated on the unit circle with z1 = e^(-jw); at 1000 Hz, w = 2π/48 ≈
            // 0.131 rad.
            double w = 2 * Math.PI * f / 48000;
            System.Numerics.Complex z1 = System.Numerics.Complex.FromPolarCoordinates(1, -w);
            return (q.b0 + q.b1 * z1 + q.b2 * z1 * z1).Magnitude / (1 + q.a1 * z1 + q.a2 * z1 * z1).Magnitude;
        }

        [Theory]
        [InlineData(2)]
        [InlineData(3)]
        public void IntegerFiltersFollowTheSectionsResponse(int type)
        {
            // The second A-weighting section: a highpass with poles close to z = 1.
            BiQuad q = new BiQuad { a1 = -1.89387049481, a2 = 0.89515976917, b0 = 0.946969696969, b1 = -1.89393939393, b2 = 0.946969696969 };
            foreach (double f in new[] { 50.0, 300.0, 1000.0 })
            {
                // Each frequency gets a new filter, so no state carries over from the previous
                // sine.
                Iiir iir = new IIRFactory().Create(type, 48000, 0);
                iir.Initialize(new[] { q });
                Assert.InRange(MeasuredGain(iir, f, 48000) / SectionGain(q, f), 0.99, 1.01);
            }
        }

        [Fact]
        public void RandomIsUniformAndGaussian()
        {
            // A fixed seed makes every draw repeatable.
            Random random = new Random(12345);
            double[] uniform = Enumerable.Range(0, 100000).Select(i => random.RandomDouble()).ToArray();
            // The upper bound keeps any value of 1 out.
            Assert.All(uniform, u => Assert.InRange(u, 0.0, 0.9999999999));
            double[] gauss = Enumerable.Range(0, 100000).Select(i => random.RandomGauss()).ToArray();
            double mean = gauss.Average();
            // With 100000 draws the mean's standard error is about 0.003, so ±0.02 leaves a wide
            // margin.
            Assert.InRange(mean, -0.02, 0.02);
            Assert.InRange(gauss.Average(g => (g - mean) * (g - mean)), 0.97, 1.03);
        }
    }
}
