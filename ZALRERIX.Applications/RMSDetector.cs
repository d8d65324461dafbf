using System.Runtime.InteropServices;
namespace ZALRERIX.Applications
{
    /// <summary>
    /// RMS detector.
    /// </summary>
    public class RMSDetector
    {
        /// <summary>
        /// Averaging modes.
        /// FAST averaging uses the filter with the shorter time constant.
        /// SLOW averaging uses the filter with the longer time constant.
        /// </summary>
        public enum Averaging
        {
            /// <summary>
            /// Short time constant averaging.
            /// </summary>
            Fast,
            /// <summary>
            /// Long time constant averaging.
            /// </summary>
            Slow
        }
        /// <summary>
        /// biQuad1 serves the Fast setting and biQuad2 the Slow one. Only their five coefficients
        /// reach the native code, copied through dBiQuads.
        /// </summary>
        private BiQuad biQuad1;
        private BiQuad biQuad2;
        private double[] dBiQuads;
        /// <summary>
        /// Dose for the whole input.
        /// </summary>
        private double[] dose;
        /// <summary>
        /// Maximum dose for any of the sliding windows.
        /// </summary>
        private double[] doseMax;
        /// <summary>
        /// Maximum position.
        /// </summary>
        private int[] maxPos;
        /// <summary>
        /// Number of parallel outputs and inputs.
        /// </summary>
        private int noOutputs;
        /// <summary>
        /// RMS values.
        /// </summary>
        private double[] rms;
        /// <summary>
        /// Pointer to a structure in unmanaged memory containing the state of the algorithm.
        /// </summary>
        private nint state;
        /// <summary>
        /// Length of RMS detection.
        /// </summary>
        private int inputLength;
        /// <summary>
        /// Input data. [length inputLength*noInputs]
        /// </summary>
        public nint Input;
        /// <summary>
        /// Output data. [length noOutputs*3]
        /// Running: dB values, [0:noOutputs-1]
        /// Max: dB values [noOutputs:2*noOutputs-1]
        /// Max positions [2*noOutputs:3*noOutputs-1]
        /// </summary>
        public nint Output;
        /// <summary>
        /// Output RMS values. [length inputLength]
        /// </summary>
        public nint rmsOutput;
        /// <summary>
        /// The constructor function.
        /// </summary>
        /// <param name="noOutputs">Number of outputs.</param>
        /// <param name="inputLength">Length of input.</param>
        public RMSDetector(int noOutputs, int inputLength)
        {
            this.noOutputs = noOutputs;
            // Output holds 3 * noOutputs doubles. It must stay the same size as rms, because
            // Compute copies rms into it whole.
            Output = Marshal.AllocHGlobal(3 * noOutputs * sizeof(double));
            this.inputLength = inputLength;
            rmsOutput = Marshal.AllocHGlobal(inputLength * sizeof(double));
            dose = new double[noOutputs];
            doseMax = new double[noOutputs];
            maxPos = new int[noOutputs];
            rms = new double[3 * noOutputs];
            biQuad1 = new BiQuad();
            // This is a one-pole smoother, y[n] = b0*x[n] - a1*y[n-1]. Since b0 = 1 + a1 (0.008 =
            // 1 - 0.992), the DC gain is 1 and a steady input keeps its level. The time constant
            // is about 1/0.008 = 125 samples.
            biQuad1.a1 = -0.992;
            biQuad1.a2 = 0; biQuad1.b0 = 0.008;
            biQuad1.b1 = 0; biQuad1.b2 = 0;

            biQuad2 = new BiQuad();
            // This uses the same unity-gain form with 0.001 = 1 - 0.999. That gives about 1000
            // samples, eight times slower than Fast.
            biQuad2.a1 = -0.999;
            biQuad2.a2 = 0; biQuad2.b0 = 0.001;
            biQuad2.b1 = 0; biQuad2.b2 = 0;
            dBiQuads = new double[5];
            // Slow averaging is in effect until SetAveraging is called.
            SetBiQuad(biQuad2);
            state = Detectors.Init();
        }
        /// <summary>
        /// Deallocate memory.
        /// </summary>
        public void Free()
        {
            // Both buffers come from AllocHGlobal and are not garbage collected. Call Free once,
            // after every holder of Output or rmsOutput has stopped reading them.
            Detectors.Free(state);
            Marshal.FreeHGlobal(Output);
            Marshal.FreeHGlobal(rmsOutput);
        }
        /// <summary>
        /// Connect method.
        /// </summary>
        public void Connect(nint input)
        {
            Input = input;
        }
        /// <summary>
        /// Main compute method called from parent.
        /// </summary>
        public void Compute()
        {
            // Call DSP function with unmanaged input.
            Detectors.Rms(inputLength, Input, rmsOutput, dose, doseMax, maxPos, dBiQuads, noOutputs, state);

            // dose, doseMax and maxPos are read only after Detectors.Rms has filled them for this
            // block. The TodB10000 result is divided by 100 before output.
            for (int n = 0; n < noOutputs; ++n)
                rms[n] = DB10000.TodB10000(dose[n]) / 100.0;
            for (int n = 0; n < noOutputs; ++n)
                rms[n + noOutputs] = DB10000.TodB10000(doseMax[n]) / 100.0;
            // Positions are stored as doubles, so the whole output can go out as one block of
            // doubles.
            for (int n = 0; n < noOutputs; ++n)
                rms[n + 2 * noOutputs] = maxPos[n];
            Marshal.Copy(rms, 0, Output, rms.Length);
        }
        /// <summary>
        /// Set averaging mode.
        /// </summary>
        public void SetAveraging(Averaging averaging)
        {
            // Only the coefficient array changes here; state is not touched. The new averaging
            // applies from the next Compute.
            if (averaging == Averaging.Fast)
                SetBiQuad(biQuad1);
            else
                SetBiQuad(biQuad2);
        }
        /// <summary>
        /// Copy the a1, a2, b0, b1 and b2 parameters to the arrary used in the DLL.
        /// </summary>
        private void SetBiQuad(BiQuad biQuad)
        {
            // Keep the order a1, a2, b0, b1, b2. This is the layout Detectors.Rms receives, and
            // reordering would mix up the coefficients.
            dBiQuads[0] = biQuad.a1;
            dBiQuads[1] = biQuad.a2;
            dBiQuads[2] = biQuad.b0;
            dBiQuads[3] = biQuad.b1;
            dBiQuads[4] = biQuad.b2;
        }
    }
}
