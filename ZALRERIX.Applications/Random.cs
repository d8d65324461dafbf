/*
 * A 64-bit linear congruential generator: each draw advances r and scales it by 2^-64.
 */
using System;

namespace ZALRERIX.Applications
{
    public class Random
    {
        private const ulong a = 6364136223846793005;
        private const ulong b = 1442695040888963407;
        private static readonly double c = Math.Pow(2, -64);
        private ulong r;

        public Random()
        {
            // Instances created within one clock tick get the same seed and yield the same
            // sequence.
            r = (ulong)(DateTime.Now.Ticks);
        }
        public Random(ulong seed)
        {
            r = seed;
        }
        private void rnd()
        {
            // Wraps modulo 2^64 under C#'s default unchecked arithmetic.
            r = a * r + b;
        }

        public double RandomDouble()
        {
            rnd();
            return r * c;
        }
        public double RandomGauss()
        {
            double x = 0;
            for (int i = 0; i<12; i++)
            {
                x = x + RandomDouble();
            }
            // Twelve uniform draws have mean 6 and variance 12·(1/12) = 1, so subtracting 6
            // centres the result on 0.
            x = x - 6;
            return x;
        }
    }
}
