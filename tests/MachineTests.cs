using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xunit;

namespace ZALRERIX.Applications.Tests
{
    /// <summary>
    /// Machine's chain end to end, on a sound card, with LANCom collecting the results.
    /// </summary>
    public class MachineTests
    {
        /// <summary>
        /// Runs Machine on its own thread until the queue holds blocks elements, then stops it
        /// by clearing running and returns the last element.
        /// </summary>
        internal static QueueType Measure(ISoundCard soundCard, int blocks)
        {
            ILANCom lanCom = new LANCom();
            Queue<IQueueType> queue = lanCom.GetQueue();
            Machine machine = new Machine(lanCom, soundCard, 48000, 200, 9600, 20, 0);
            Thread thread = new Thread(machine.run);
            thread.Start();
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!machine.running && DateTime.Now < end)
                Thread.Sleep(1);
            // As MyClass does once the machine runs: the broadband detectors take their roles.
            machine.SetRmsAveragingBB();
            while (queue.Count < blocks && DateTime.Now < end)
                Thread.Sleep(10);
            machine.running = false;
            Assert.True(thread.Join(10000));
            Assert.True(queue.Count >= blocks);
            return (QueueType)queue.Last();
        }

        internal static void AssertNear(double expected, double actual, double tolerance = 30) =>
            Assert.InRange(actual, expected - tolerance, expected + tolerance);

        [Fact]
        public void ChainMeasuresASineOnEveryDetector()
        {
            // The simulator's 1 kHz sine of amplitude 16384 has an energy of 81.28 dB.
            QueueType result = Measure(new Simulator(9600), 40);
            foreach (short level in new[] { result.rmsZF[0], result.rmsZS[0], result.rmsAF[0], result.rmsAS[0], result.leqZ, result.leqA })
                AssertNear(8128, level);
            AssertNear(8425, result.peak);
            AssertNear(8128, result.rmsSpectrum3[16][0]);
            AssertNear(8128, result.leqSpectrum3[16]);
            AssertNear(8128, result.rmsSpectrum1[5][0]);
            AssertNear(8128, result.leqSpectrum1[5]);
            Assert.All(Enumerable.Range(0, 27).Where(k => Math.Abs(k - 16) >= 4), k => Assert.True(result.rmsSpectrum3[k][0] < 8128 - 2000));
            Assert.All(new[] { 0, 1, 2, 3, 7, 8 }, k => Assert.True(result.rmsSpectrum1[k][0] < 8128 - 2000));
            // 10 Hz lines at first: 1000 Hz is line 100.
            AssertNear(8128, result.autospectrum[100]);
            AssertNear(8128, result.statisticsZ[1], 100);
            AssertNear(8128, result.statisticsA[1], 100);
            Assert.False(result.overload);
        }

        [Fact]
        public void FunctionBlockPublishesEveryFifthInterval()
        {
            DisplayData Data() => new DisplayData { leqSpectrum1 = new int[9], leqSpectrum3 = new int[27] };
            DisplayData input = Data(), output = Data();
            FunctionBlock block = new FunctionBlock(input, output);
            block.Reset();
            int[] leqs = { 6000, 6000, 6000, 6000, 8000 };
            for (int i = 0; i < 5; i++)
            {
                input.leqZ = leqs[i];
                input.maxFA = 5000 + 100 * (i % 3);
                input.peak = 9000 - i;
                block.Compute();
                Assert.Equal(i < 4 ? short.MinValue : 7318, output.leqZ);
            }
            Assert.Equal(1, output.elapsedTime);
            Assert.Equal(5200, output.maxFA);
            Assert.Equal(9000, output.peak);
            block.Reset();
            Assert.Equal(0, output.elapsedTime);
            Assert.Equal(short.MinValue, output.leqZ);
            Assert.Equal(short.MinValue, output.maxFA);
        }
    }
}
