/*
 * Accumulates per-call level readings into running energy averages and held maxima, and publishes
 * them to a shared output record on every fifth call. Compute reads the current values from
 * dataIn, adds their linear power to sums and updates the maxima. On each fifth call it writes
 * averaged levels, maxima and an elapsed counter into dataOut. Reset clears the sums, the maxima
 * and the published values, while ResetMaxStatistics restarts only the rms maxima.
 * setRunning(false) makes Compute do nothing, freezing the accumulation without losing it.
 */
using Android.Media;
using Android.Provider;
using Android.Security.Identity;
using Android.Widget;
using Java.Net;
using ZALRERIX.Applications;
using System;
using System.Linq;
using System.Timers;


namespace ZALRERIX.Applications
{
    /// <summary>
    /// Plain holder of level values and spectra; FunctionBlock reads one instance as its input and
    /// writes another as its output.
    /// </summary>
    public class DisplayData
    {
        // summary data
        public int elapsedTime;
        public int[] rmsSpectrum1;
        public int[] maxSpectrum1;
        public int[] leqSpectrum1;
        public int[] rmsSpectrum3;
        public int[] maxSpectrum3;
        public int[] leqSpectrum3;
        public int[] fftSpectrum;
        public int[] fftSpectrumAll;
        public int rmsSZ;
        public int rmsSA;
        public int rmsFZ;
        public int rmsFA;
        public int maxSZ;
        public int maxSA;
        public int maxFZ;
        public int maxFA;
        public int leqZ;
        public int leqA;
        public int peak;
        public bool overload;
        public bool latchedOvl;
        public int ln1Z;
        public int ln50Z;
        public int ln99Z;
        public int ln1A;
        public int ln50A;
        public int ln99A;
    }

    public class FunctionBlock
    {
        DisplayData dataIn;
        public DisplayData dataOut;
        double doseZ;
        double doseA;
        /// <summary>
        /// Number of Compute calls accumulated since the last Reset; it divides the energy sums and
        /// sets the publishing rhythm.
        /// </summary>
        int count;
        double[] doseSpectrum3;
        double[] doseSpectrum1;

        int rmsMaxSZ;
        int rmsMaxSA;
        int rmsMaxFZ;
        int rmsMaxFA;
        int peakMax;
        int noSpectralLines3;
        int noSpectralLines1;

        bool running = true;

        /// <summary>
        /// The spectrum lengths come from dataIn, so dataOut's leqSpectrum3 and leqSpectrum1 must
        /// be at least as long, or the publishing and Reset loops index past their ends.
        /// </summary>
        public FunctionBlock(DisplayData dataIn, DisplayData dataOut)
        {
            this.dataIn = dataIn;
            this.dataOut = dataOut;
            noSpectralLines3 = dataIn.leqSpectrum3.Length;
            doseSpectrum3 = new double[noSpectralLines3];
            noSpectralLines1 = dataIn.leqSpectrum1.Length;
            doseSpectrum1 = new double[noSpectralLines1];
        }

        public void Compute()
        {
            if (running)
            {
                // Levels are turned into linear power with 10^(L/1000) so that energies, not
                // levels, are averaged. For example, inputs of 1000 and 2000 add 10 and 100,
                // giving a mean of 55, which lies far closer to the louder reading than a mean of
                // the levels would.
                doseZ += Math.Pow(10, dataIn.leqZ / 1000.0);
                doseA += Math.Pow(10, dataIn.leqA / 1000.0);
                for (int j = 0; j < noSpectralLines3; j++)
                {
                    doseSpectrum3[j] += Math.Pow(10, dataIn.leqSpectrum3[j] / 1000.0);
                }
                for (int j = 0; j < noSpectralLines1; j++)
                {
                    doseSpectrum1[j] += Math.Pow(10, dataIn.leqSpectrum1[j] / 1000.0);
                }
                rmsMaxSZ = Math.Max(rmsMaxSZ, dataIn.maxSZ);
                rmsMaxSA = Math.Max(rmsMaxSA, dataIn.maxSA);
                rmsMaxFZ = Math.Max(rmsMaxFZ, dataIn.maxFZ);
                rmsMaxFA = Math.Max(rmsMaxFA, dataIn.maxFA);
                peakMax = Math.Max(peakMax, dataIn.peak);
                // latchedOvl stays true once any overload has been seen, until Reset clears it.
                dataOut.latchedOvl |= dataIn.overload;
                dataOut.overload |= dataIn.overload;
                count++;

                // At count 5, 10 and 15 the counter becomes 1, 2 and 3, so elapsedTime counts
                // groups of five Compute calls.
                if (count % 5 == 0)
                {
                    dataOut.elapsedTime++;
                    dataOut.maxSZ = rmsMaxSZ;
                    dataOut.maxSA = rmsMaxSA;
                    dataOut.maxFZ = rmsMaxFZ;
                    dataOut.maxFA = rmsMaxFA;
                    // The mean energy since Reset goes back through DB10000.TodB10000 and is
                    // divided by 100 with integer truncation.
                    dataOut.leqZ = DB10000.TodB10000(doseZ / count) / 100;
                    dataOut.leqA = DB10000.TodB10000(doseA / count) / 100;
                    dataOut.peak = peakMax;
                    for (int j = 0; j < noSpectralLines3; j++)
                    {
                        dataOut.leqSpectrum3[j] = DB10000.TodB10000(doseSpectrum3[j] / count) / 100;
                    }
                    for (int j = 0; j < noSpectralLines1; j++)
                    {
                        dataOut.leqSpectrum1[j] = DB10000.TodB10000(doseSpectrum1[j] / count) / 100;
                    }
                }
            }
        }

        public void Reset()
        {
            //reset cumulated summary and history
            doseZ = 0;
            doseA = 0;
            for (int j = 0; j < noSpectralLines3; j++)
            {
                doseSpectrum3[j] = 0;
            }
            for (int j = 0; j < noSpectralLines1; j++)
            {
                doseSpectrum1[j] = 0;
            }
            count = 0;
            // short.MinValue serves as the lowest start value, so the first Math.Max in Compute
            // takes whatever value arrives.
            rmsMaxSZ = short.MinValue;
            rmsMaxSA = short.MinValue;
            rmsMaxFZ = short.MinValue;
            rmsMaxFA = short.MinValue;
            peakMax = short.MinValue;

            dataOut.elapsedTime = 0;
            dataOut.latchedOvl = false;
            // The leq, peak and max outputs stay at short.MinValue until the fifth Compute call
            // after Reset publishes new ones.
            dataOut.leqZ = short.MinValue;
            dataOut.leqA = short.MinValue;
            dataOut.peak = short.MinValue;
            dataOut.maxSZ = short.MinValue;
            dataOut.maxSA = short.MinValue;
            dataOut.maxFZ = short.MinValue;
            dataOut.maxFA = short.MinValue;
            dataOut.ln1Z = short.MinValue;
            dataOut.ln50Z = short.MinValue;
            dataOut.ln99A = short.MinValue;
            dataOut.ln1A = short.MinValue;
            dataOut.ln50A = short.MinValue;
            dataOut.ln99Z = short.MinValue;

            for (int j = 0; j < noSpectralLines3; j++)
            {
                dataOut.leqSpectrum3[j] = short.MinValue;
            }
            for (int j = 0; j < noSpectralLines1; j++)
            {
                dataOut.leqSpectrum1[j] = short.MinValue;
            }
        }


        /// <summary>
        /// Only the four rms maxima restart; peakMax and the energy sums carry on, and dataOut
        /// keeps the old maxima until the next fifth-call publish.
        /// </summary>
        public void ResetMaxStatistics()
        {
            rmsMaxSZ = short.MinValue;
            rmsMaxSA = short.MinValue;
            rmsMaxFZ = short.MinValue;
            rmsMaxFA = short.MinValue;
        }

        /// <summary>
        /// Returns true while running.
        /// </summary>
        public bool getRunning()
        {
            return running;
        }
        /// <summary>
        /// While this is false, Compute returns without touching sums, maxima or count, so
        /// accumulation resumes where it stopped once it is set back to true.
        /// </summary>
        public void setRunning(bool value)
        {
            running = value;
        }

    }
}
