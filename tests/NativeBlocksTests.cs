/*
 * Drives native-library blocks through their managed wrappers, using the Native, Read and Sine
 * helpers imported from ChainRulesTests to move arrays to and from unmanaged memory. The tests
 * cover a cross-spectrum from the intensity block, Gaussian draws from the allocator, the
 * generator's sine and noise, two-times upsampling through a polyphase lowpass, and a ring buffer
 * of band energy sums. Each test frees the native memory and blocks it created.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;
using ZALRERIX.Sound;
using static ZALRERIX.Applications.Tests.ChainRulesTests;

namespace ZALRERIX.Applications.Tests
{
    /// <summary>
    /// The library's other native blocks, through their wrappers.
    /// </summary>
    public class NativeBlocksTests
    {
        [Fact]
        public void IntensityPutsASinesCrossSpectrumOnItsLine()
        {
            // The block size is 1024 samples, and the output is read as 401 lines, with even
            // indices treated as real parts and odd ones as imaginary parts.
            Intensity intensity = new Intensity(1024);
            double[] CrossSpectrum(double delay)
            {
                // 50 periods in the block: line 50; the delay is in periods.
                nint input1 = Native(Enumerable.Range(0, 1024).Select(n => 1000 * Math.Sin(2 * Math.PI * 50 * n / 1024)).ToArray());
                nint input2 = Native(Enumerable.Range(0, 1024).Select(n => 1000 * Math.Sin(2 * Math.PI * (50 * n / 1024.0 - delay))).ToArray());
                // Reset comes before each run so the in-phase result does not add into the delayed
                // one.
                intensity.Reset();
                intensity.Connect(input1, input2);
                intensity.Compute();
                Marshal.FreeHGlobal(input1);
                Marshal.FreeHGlobal(input2);
                return Read(intensity.Output, 2 * 401);
            }
            double[] same = CrossSpectrum(0);
            double peak = same[2 * 50];
            Assert.True(peak > 0);
            Assert.All(Enumerable.Range(0, 401).Where(k => Math.Abs(k - 50) > 2), k => Assert.True(Math.Abs(same[2 * k]) < peak / 1000));
            Assert.True(Math.Abs(same[2 * 50 + 1]) < peak / 1000);
            // A quarter-period delay is a 90° shift, so the whole magnitude moves into the
            // imaginary part.
            double[] quarter = CrossSpectrum(0.25);
            Assert.True(Math.Abs(quarter[2 * 50]) < peak / 1000);
            Assert.InRange(Math.Abs(quarter[2 * 50 + 1]), 0.99 * peak, 1.01 * peak);
            intensity.IntensityFree();
        }

        [Fact]
        public void AllocatorDrawsStandardNormalValues()
        {
            // With 200000 draws the mean's standard error is about 0.0022, well inside ±0.01.
            Allocator.RandomInit();
            double[] values = new double[200000];
            Allocator.RandomGauss(values, values.Length);
            double mean = values.Average();
            Assert.InRange(mean, -0.01, 0.01);
            Assert.InRange(values.Average(v => (v - mean) * (v - mean)), 0.98, 1.02);
        }

        [Fact]
        public void GeneratorContinuesItsSineAndBoundsItsNoise()
        {
            const int block = 9600;
            nint output = Marshal.AllocHGlobal(block * sizeof(double));
            double[] sine = new double[2 * block];
            // Two calls fill two blocks, which are compared to one sine of amplitude 100 running
            // across all 19200 samples to within 1e-6.
            for (int call = 0; call < 2; call++)
            {
                Generator.sin(output, 48000, 1000, 100);
                Array.Copy(Read(output, block), 0, sine, call * block, block);
            }
            for (int n = 0; n < sine.Length; n++)
                Assert.InRange(sine[n] - 100 * Math.Sin(2 * Math.PI * 1000 * n / 48000), -1e-6, 1e-6);
            Generator.random(output, 2);
            double[] noise = Read(output, block);
            // Noise with scale 2 stays in [-2, 2), and a spread over 3.9 shows it covers nearly
            // that whole range.
            Assert.All(noise, v => Assert.InRange(v, -2, 2 - 1e-12));
            Assert.True(noise.Max() - noise.Min() > 3.9);
            Marshal.FreeHGlobal(output);
        }

        [Fact]
        public void UpsamplingKeepsALowSine()
        {
            // 32 taps a phase, up by 2 to 96 kHz: the windowed sinc's outer tap is zero.
            int[] coef = Resampling2000.LowpassFilter(20000, 28250, 96000, 2).Take(64).Select(c => (int)Math.Round(c * (1 << 30))).ToArray();
            // The state returned here is passed to Resample.
            nint state = Upsampling.Init(1, 2, coef);
            nint input = Native(Sine(1000, 48000, 10000, 9600));
            nint output = Marshal.AllocHGlobal(2 * 9600 * sizeof(double));
            Upsampling.Resample(input, output, state);
            double[] y = Read(output, 2 * 9600);
            Marshal.FreeHGlobal(input);
            Marshal.FreeHGlobal(output);
            // Fit the second half to a 1 kHz sine at 96 kHz.
            double re = 0, im = 0;
            for (int n = 9600; n < 2 * 9600; n++)
            {
                re += y[n] * Math.Cos(2 * Math.PI * 1000 * n / 96000);
                im += y[n] * Math.Sin(2 * Math.PI * 1000 * n / 96000);
            }
            double amplitude = 2 * Math.Sqrt(re * re + im * im) / 9600;
            Assert.InRange(amplitude, 9990, 10010);
            // The largest deviation from the fitted sine must stay under 10, which is 0.1% of the
            // amplitude.
            double residual = Enumerable.Range(9600, 9600).Max(n => Math.Abs(y[n] - 2 * (re * Math.Cos(2 * Math.PI * 1000 * n / 96000) + im * Math.Sin(2 * Math.PI * 1000 * n / 96000)) / 9600));
            Assert.True(residual < 10);
        }

        [Fact]
        public void RtLeqBufferStoresEachBandsSumInItsRing()
        {
            // Two bands in group 0, one in group 1, three entries a ring, four energies an input.
            RtLeqBufferClass buffer = new RtLeqBufferClass(4, 2, 2, 1, 3);
            nint[] group0 = { Native(new double[] { 1, 2, 3, 4.4 }), Native(new double[] { 10, 10, 10, 10 }) };
            nint[] group1 = { Native(new double[] { 100, 200, 300, 400.6 }) };
            buffer.Connect(group0, 0);
            buffer.Connect(group1, 1);
            // Each call overwrites band 0's first energy with the call number, so calls 1 to 3 sum
            // to 10.4, 11.4 and 12.4 and are stored as 10, 11 and 12.
            for (int call = 0; call < 4; call++)
            {
                Marshal.Copy(new double[] { call }, 0, group0[0], 1);
                buffer.Compute();
            }
            long[] Ring(int band)
            {
                long[] ring = new long[3];
                Marshal.Copy(buffer.Output[band], ring, 0, 3);
                return ring;
            }
            // The fourth call wraps to entry 0.
            Assert.Equal(new long[] { 12, 10, 11 }, Ring(0));
            Assert.Equal(new long[] { 40, 40, 40 }, Ring(1));
            // 100+200+300+400.6 = 1000.6 is stored as 1001, so sums round to nearest rather than
            // truncate.
            Assert.Equal(new long[] { 1001, 1001, 1001 }, Ring(2));
            // Four calls over three entries: 4 mod 3 = 1.
            Assert.Equal(1, buffer.state[2]);
            buffer.Free();
        }
    }
}
