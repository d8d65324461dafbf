/*
 * Copies measurement values out of native memory into a new QueueType on each Compute call and
 * queues it for a reader that gets the queue through ILANCom.GetQueue. Connect registers one or
 * more pointers for each ExpectedInput slot. Compute then walks every slot, reads doubles with
 * Marshal.Copy, adds systemGain and clamps each value to the short range before storing it. The
 * autospectrum is the exception: it is converted to a logarithmic level first. Every slot needs a
 * Connect before Compute runs, and SetSystemGain affects every Compute after it. WaitForConnection
 * only starts a thread that sets the connected flag.
 */
using Android.Content;
using Android.Hardware.Usb;
using Android.OS;
using Android.Text;
using Android.Widget;
using Java.Interop;
using Java.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;


/// <summary>
/// Indices into the input slots; each spectrum takes two slots, the named one and the next, which
/// carries the rest of the bands.
/// </summary>
public enum ExpectedInput
{
    /// <summary>
    /// The explicit values leave a gap after each spectrum entry, so its continuation slot is the
    /// named value plus one. For example, rmsSpectrum1 uses slots 0 and 1, and rmsSpectrum3 uses
    /// slots 2 and 3.
    /// </summary>
    rmsSpectrum1 = 0,
    rmsSpectrum3 = 2,
    leqSpectrum1 = 4,
    leqSpectrum3 = 6,
    /// <summary>
    /// From here on the values count up by one, so rmsZS is 8 and autospectrum is 18.
    /// </summary>
    rmsZS = 8,
    rmsZF,
    rmsAS,
    rmsAF,
    leqZ,
    leqA,
    peak,
    statisticsZ,
    statisticsA,
    overload,
    autospectrum,
    /// <summary>
    /// dataSize is not a slot but the slot count, 19, which sizes the outer Input array.
    /// </summary>
    dataSize
}


namespace ZALRERIX.Applications
{
    /// <summary>
    /// Copies native measurement buffers into QueueType elements and queues one element per Compute
    /// call.
    /// </summary>
    public class LANCom : ILANCom
    {
        /// <summary>
        /// The outer index is an ExpectedInput slot, and the inner array holds the pointers for
        /// that slot, each pointing at native doubles.
        /// </summary>
        System.IntPtr[][] Input;
        /// <summary>
        /// Set by the thread started in WaitForConnection and read through Connected.
        /// </summary>
        public bool connected;

        public bool readyForConnection;

        /// <summary>
        /// Held in hundredths of a decibel and zero until SetSystemGain is called, so readings pass
        /// through unchanged by default.
        /// </summary>
        private int systemGain;

        /// <summary>
        /// Receives one element per Compute call, and GetQueue hands out this same instance.
        /// </summary>
        private Queue<IQueueType> queue;
        /// <summary>
        /// Replaced by a new object on each Compute call, so elements already in the queue are not
        /// overwritten by later calls.
        /// </summary>
        private QueueType queueElement;

        public LANCom()
        {
            // One slot per ExpectedInput value, filled by Connect; Compute reads every slot, so
            // each must be connected first.
            Input = new System.IntPtr[(int)ExpectedInput.dataSize][];
            connected = false;
            readyForConnection = true;
            queue = new Queue<IQueueType>(5);
        }

        public bool ReadyForConnection()
        {
            return readyForConnection;
        }

        /// <summary>
        /// readyForConnection is cleared before the thread starts, so ReadyForConnection reports
        /// false from this call on. Connected can still return false for a short time after this
        /// returns, until the new thread runs.
        /// </summary>
        public void WaitForConnection()
        {
            readyForConnection = false;
            Thread thread = new Thread(StartServer);
            thread.Start();
        }

        public bool Connected()
        {
            return connected;
        }

        /// <summary>
        /// Runs on the thread created by WaitForConnection, though a direct call sets the flag the
        /// same way.
        /// </summary>
        public void StartServer()
        {
            // Only sets the flag; the server thread does no other work.
            connected = true;
        }

        /// <summary>
        /// Accepts a single pointer or an array of pointers and keeps its own copy of the list for
        /// slot i.
        /// </summary>
        public void Connect(object input, int i)
        {
            // Calling Connect again with the same i replaces that slot's pointers. An i outside 0
            // to 18 throws IndexOutOfRangeException.
            IntPtr[] input_array;
            if (input is System.IntPtr[] ip)
            {
                input_array = ip;
            }
            else
            {
                input_array = new System.IntPtr[1];
                // Anything that is neither an IntPtr[] nor a boxed IntPtr fails this unboxing cast
                // with InvalidCastException.
                input_array[0] = (IntPtr)input;
            }
            Input[i] = new System.IntPtr[input_array.Length];
            for (int j = 0; j < input_array.Length; j++)
            {
                Input[i][j] = input_array[j];
            }
        }

        public void Compute()
        {
            // All fields are sized here before any slot is read, so slots that write fewer bands
            // leave the rest at zero.
            queueElement = new QueueType();
            queueElement.rmsSpectrum1 = new short[9][];
            // Nine octave bands and 27 third-octave bands, each holding two values; the two slots
            // of a spectrum must together give no more pointers than that.
            for (int j = 0; j < 9; j++)
            {
                queueElement.rmsSpectrum1[j] = new short[2];
            }
            queueElement.leqSpectrum1 = new short[9];
            queueElement.rmsSpectrum3 = new short[27][];
            for (int j = 0; j < 27; j++)
            {
                queueElement.rmsSpectrum3[j] = new short[2];
            }
            queueElement.leqSpectrum3 = new short[27];
            queueElement.rmsZS = new short[2];
            queueElement.rmsZF = new short[2];
            queueElement.rmsAS = new short[2];
            queueElement.rmsAF = new short[2];
            queueElement.statisticsZ = new short[3];
            queueElement.statisticsA = new short[3];
            // At most 4001 autospectrum lines fit; a larger count from the buffer header overflows
            // this array.
            queueElement.autospectrum = new short[4001];

            // If a slot was never connected, Input[i] is null and reading its Length throws
            // NullReferenceException, so nothing is enqueued on that call.
            for (int i = 0; i < Input.Length; i++)
            {
                // For spectrum slots, j is the band index. For single-value slots with several
                // pointers, each pointer overwrites the same field, so the last pointer's value is
                // kept.
                for (int j = 0; j < Input[i].Length; j++)
                {
                    double[] buffer;
                    double temp;
                    // There is a case for every slot value from 0 to 18, so every connected slot
                    // is read.
                    switch (i)
                    {
                        case (int)ExpectedInput.rmsSpectrum1:
                            buffer = new double[2];
                            // Marshal.Copy reads buffer.Length doubles starting at the pointer, so
                            // each rms band pointer must address at least two doubles.
                            Marshal.Copy(Input[i][j], buffer, 0, buffer.Length);
                            for (int k = 0; k < buffer.Length; k++)
                            {
                                temp = buffer[k];
                                // systemGain is in hundredths of a decibel, the same unit as the
                                // readings, so it adds straight on.
                                temp += systemGain;
                                // Clamping before the cast keeps out-of-range values from wrapping
                                // when narrowed to short.
                                if (temp < short.MinValue) temp = short.MinValue;
                                if (temp > short.MaxValue) temp = short.MaxValue;
                                // Example: a reading of 9000.4 with gain 123 becomes 9123.4, and
                                // the cast truncates it to 9123. A sum of 40000 is clamped to
                                // 32767 first.
                                queueElement.rmsSpectrum1[j][k] = (short)temp;
                            }
                            break;
                        // Example: if the first rmsSpectrum1 slot holds 5 pointers, then j = 0
                        // here writes band 5.
                        case (int)ExpectedInput.rmsSpectrum1 + 1:
                            buffer = new double[2];
                            Marshal.Copy(Input[i][j], buffer, 0, buffer.Length);
                            for (int k = 0; k < buffer.Length; k++)
                            {
                                temp = buffer[k];
                                temp += systemGain;
                                if (temp < short.MinValue) temp = short.MinValue;
                                if (temp > short.MaxValue) temp = short.MaxValue;
                                // The second slot continues after the bands of the first, so its
                                // indices are offset by the first slot's pointer count.
                                queueElement.rmsSpectrum1[j + Input[(int)ExpectedInput.rmsSpectrum1].Length][k] = (short)temp;
                            }
                            break;
                        case (int)ExpectedInput.rmsSpectrum3:
                            buffer = new double[2];
                            Marshal.Copy(Input[i][j], buffer, 0, buffer.Length);
                            for (int k = 0; k < buffer.Length; k++)
                            {
                                temp = buffer[k];
                                temp += systemGain;
                                if (temp < short.MinValue) temp = short.MinValue;
                                if (temp > short.MaxValue) temp = short.MaxValue;
                                queueElement.rmsSpectrum3[j][k] = (short)temp;
                            }
                            break;
                        case (int)ExpectedInput.rmsSpectrum3 + 1:
                            buffer = new double[2];
                            Marshal.Copy(Input[i][j], buffer, 0, buffer.Length);
                            for (int k = 0; k < buffer.Length; k++)
                            {
                                temp = buffer[k];
                                temp += systemGain;
                                if (temp < short.MinValue) temp = short.MinValue;
                                if (temp > short.MaxValue) temp = short.MaxValue;
                                queueElement.rmsSpectrum3[j + Input[(int)ExpectedInput.rmsSpectrum3].Length][k] = (short)temp;
                            }
                            break;
                        case (int)ExpectedInput.leqSpectrum1:
                            // Leq spectrum bands carry a single double per pointer, unlike the
                            // two-value rms bands.
                            buffer = new double[1];
                            Marshal.Copy(Input[i][j], buffer, 0, buffer.Length);
                            temp = buffer[0];
                            temp += systemGain;
                            if (temp < short.MinValue) temp = short.MinValue;
                            if (temp > short.MaxValue) temp = short.MaxValue;
                            queueElement.leqSpectrum1[j] = (short)temp;
                            break;
                        case (int)ExpectedInput.leqSpectrum1 + 1:
                            buffer = new double[1];
                            Marshal.Copy(Input[i][j], buffer, 0, buffer.Length);
                            temp = buffer[0];
                            temp += systemGain;
                            if (temp < short.MinValue) temp = short.MinValue;
                            if (temp > short.MaxValue) temp = short.MaxValue;
                            queueElement.leqSpectrum1[j + Input[(int)ExpectedInput.leqSpectrum1].Length] = (short)temp;
                            break;
                        case (int)ExpectedInput.leqSpectrum3:
                            buffer = new double[1];
                            Marshal.Copy(Input[i][j], buffer, 0, buffer.Length);
                            temp = buffer[0];
                            temp += systemGain;
                            if (temp < short.MinValue) temp = short.MinValue;
                            if (temp > short.MaxValue) temp = short.MaxValue;
                            queueElement.leqSpectrum3[j] = (short)temp;
                            break;
                        case (int)ExpectedInput.leqSpectrum3 + 1:
                            buffer = new double[1];
                            Marshal.Copy(Input[i][j], buffer, 0, buffer.Length);
                            temp = buffer[0];
                            temp += systemGain;
                            if (temp < short.MinValue) temp = short.MinValue;
                            if (temp > short.MaxValue) temp = short.MaxValue;
                            queueElement.leqSpectrum3[j + Input[(int)ExpectedInput.leqSpectrum3].Length] = (short)temp;
                            break;
                        // Each pointer of the rmsZS, rmsZF, rmsAS and rmsAF slots supplies two
                        // values, which fill the two-element arrays sized above.
                        case (int)ExpectedInput.rmsZS:
                            buffer = new double[2];
                            Marshal.Copy(Input[i][j], buffer, 0, buffer.Length);
                            for (int k = 0; k < buffer.Length; k++)
                            {
                                temp = buffer[k];
                                temp += systemGain;
                                if (temp < short.MinValue) temp = short.MinValue;
                                if (temp > short.MaxValue) temp = short.MaxValue;
                                queueElement.rmsZS[k] = (short)temp;
                            }
                            break;
                        case (int)ExpectedInput.rmsZF:
                            buffer = new double[2];
                            Marshal.Copy(Input[i][j], buffer, 0, buffer.Length);
                            for (int k = 0; k < buffer.Length; k++)
                            {
                                temp = buffer[k];
                                temp += systemGain;
                                if (temp < short.MinValue) temp = short.MinValue;
                                if (temp > short.MaxValue) temp = short.MaxValue;
                                queueElement.rmsZF[k] = (short)temp;
                            }
                            break;
                        case (int)ExpectedInput.rmsAS:
                            buffer = new double[2];
                            Marshal.Copy(Input[i][j], buffer, 0, buffer.Length);
                            for (int k = 0; k < buffer.Length; k++)
                            {
                                temp = buffer[k];
                                temp += systemGain;
                                if (temp < short.MinValue) temp = short.MinValue;
                                if (temp > short.MaxValue) temp = short.MaxValue;
                                queueElement.rmsAS[k] = (short)temp;
                            }
                            break;
                        case (int)ExpectedInput.rmsAF:
                            buffer = new double[2];
                            Marshal.Copy(Input[i][j], buffer, 0, buffer.Length);
                            for (int k = 0; k < buffer.Length; k++)
                            {
                                temp = buffer[k];
                                temp += systemGain;
                                if (temp < short.MinValue) temp = short.MinValue;
                                if (temp > short.MaxValue) temp = short.MaxValue;
                                queueElement.rmsAF[k] = (short)temp;
                            }
                            break;
                        case (int)ExpectedInput.leqZ:
                            buffer = new double[1];
                            Marshal.Copy(Input[i][j], buffer, 0, buffer.Length);
                            temp = buffer[0];
                            temp += systemGain;
                            if (temp < short.MinValue) temp = short.MinValue;
                            if (temp > short.MaxValue) temp = short.MaxValue;
                            queueElement.leqZ = (short)temp;
                            break;
                        case (int)ExpectedInput.leqA:
                            buffer = new double[1];
                            Marshal.Copy(Input[i][j], buffer, 0, buffer.Length);
                            temp = buffer[0];
                            temp += systemGain;
                            if (temp < short.MinValue) temp = short.MinValue;
                            if (temp > short.MaxValue) temp = short.MaxValue;
                            queueElement.leqA = (short)temp;
                            break;
                        case (int)ExpectedInput.peak:
                            buffer = new double[1];
                            Marshal.Copy(Input[i][j], buffer, 0, buffer.Length);
                            temp = buffer[0];
                            temp += systemGain;
                            if (temp < short.MinValue) temp = short.MinValue;
                            if (temp > short.MaxValue) temp = short.MaxValue;
                            queueElement.peak = (short)temp;
                            break;
                        case (int)ExpectedInput.statisticsZ:
                            // Three doubles are read per pointer, which matches the three-element
                            // statistics arrays.
                            buffer = new double[3];
                            Marshal.Copy(Input[i][j], buffer, 0, buffer.Length);
                            for (int k = 0; k < buffer.Length; k++)
                            {
                                temp = buffer[k];
                                temp += systemGain;
                                if (temp < short.MinValue) temp = short.MinValue;
                                if (temp > short.MaxValue) temp = short.MaxValue;
                                queueElement.statisticsZ[k] = (short)temp;
                            }
                            break;
                        case (int)ExpectedInput.statisticsA:
                            buffer = new double[3];
                            Marshal.Copy(Input[i][j], buffer, 0, buffer.Length);
                            for (int k = 0; k < buffer.Length; k++)
                            {
                                temp = buffer[k];
                                temp += systemGain;
                                if (temp < short.MinValue) temp = short.MinValue;
                                if (temp > short.MaxValue) temp = short.MaxValue;
                                queueElement.statisticsA[k] = (short)temp;
                            }
                            break;
                        case (int)ExpectedInput.overload:
                            buffer = new double[1];
                            Marshal.Copy(Input[i][j], buffer, 0, buffer.Length);
                            // Neither systemGain nor the clamp is applied here, because the value
                            // only feeds the boolean test.
                            temp = buffer[0];
                            // Overload is set only by an exact value of 1; any other value counts
                            // as no overload.
                            queueElement.overload = (temp == 1);
                            break;
                        case (int)ExpectedInput.autospectrum:
                            buffer = new double[2];
                            Marshal.Copy(Input[i][j], buffer, 0, buffer.Length);
                            // The buffer starts with a two-value header: the total length
                            // including the header, then a scale value used for the reference
                            // level.
                            int n = (int)buffer[0] - 2;
                            // The scale value is truncated to an int, so 2.9 becomes 2.
                            int c = (int)buffer[1];

                            // The lines follow the header, hence the read starting two doubles in.
                            buffer = new double[n];
                            // Adding to an IntPtr moves it in bytes, so 2 * sizeof(double), which
                            // is 16, skips the two header doubles.
                            Marshal.Copy(Input[i][j] + 2 * sizeof(double), buffer, 0, buffer.Length);
                            // The offset is the level of the reference c * c / 2 in hundredths
                            // of a decibel.
                            double offset = 1000 * Math.Log10(c * c / 2.0);
                            for (int k = 0; k < n; k++)
                            {
                                // A zero line gives negative infinity, which the clamp turns into
                                // short.MinValue.
                                temp = 1000 * Math.Log10(buffer[k]) - offset;
                                temp += systemGain;
                                if (temp < short.MinValue) temp = short.MinValue;
                                if (temp > short.MaxValue) temp = short.MaxValue;
                                queueElement.autospectrum[k] = (short)temp;
                            }
                            break;
                    }
                }
            }
            // The queue grows without bound unless the reader drains it; 5 is only its starting
            // capacity.
            queue.Enqueue(queueElement);
        }

        /// <summary>
        /// The new gain is used from the next Compute call onward. Elements already queued keep the
        /// gain they were built with.
        /// </summary>
        public void SetSystemGain(double gain)
        {
            // Gain in decibels becomes hundredths, truncated toward zero: 1.237 dB gives 123.
            systemGain = (int)(100.0 * gain);
        }

        /// <summary>
        /// As an explicit interface implementation, this is reachable only through an ILANCom
        /// reference. It returns the live queue field itself, so the caller sees elements as they
        /// are enqueued.
        /// </summary>
        Queue<IQueueType> ILANCom.GetQueue()
        {
            return queue;
        }
    }
}
