using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ZALRERIX.Applications
{
    /// <summary>
    /// Filter types.
    /// </summary>
    public enum FilterType
    {
        /// <summary>
        /// Declaration order fixes the underlying values from 0 upward. Reordering changes any
        /// stored or compared integer.
        /// </summary>
        LP,
        HP,
        BP
    }

    /// <summary>
    /// Octave band filters.
    /// </summary>
    public enum OctaveFilterType
    {
        /// <summary>
        /// Values 0 to 4 follow declaration order. Insert new members only at the end.
        /// </summary>
        Octave,
        ThirdOctave,
        ThirdOctave10,
        TwelfthOctave,
        TwentyfourthOctave
    }

    /// <summary>
    /// Filter interface.
    /// </summary>
    public interface Iiir
    {
        /// <summary>
        /// The filter sections are handed over as BiQuad values before any filtering call.
        /// </summary>
        void Initialize(BiQuad[] biQuads);
        void Free();
        /// <summary>
        /// This takes raw input and output pointers with no length, so the implementation must
        /// already know the buffer size.
        /// </summary>
        void Iir(nint input, nint output);
    };

    /// <summary>
    /// Element of the results queue that ILANCom hands out.
    /// </summary>
    public interface IQueueType
    {
    }

    /// <summary>
    /// Interface for lan communication.
    /// </summary>
    public interface ILANCom
    {
        /// <summary>
        /// Connect the sound card, channel by channel.
        /// </summary>
        void Connect(object input, int i);
        /// <summary>
        /// Main compute method.
        /// </summary>
        void Compute();
        /// <summary>
        /// Return true if device is ready to receive a packet.
        /// </summary>
        bool ReadyForConnection();
        /// <summary>
        /// Waits for the device to be ready for receiving data.
        /// </summary>
        void WaitForConnection();
        /// <summary>
        /// Returns true if device is fully initialized/connected.
        /// </summary>
        bool Connected();
        /// <summary>
        /// Get parameter queue.
        /// </summary>

        Queue<IQueueType> GetQueue();

        /// <summary>
        /// Read system gain into Android code.
        /// </summary>
        /// <param name="gain"></param>
        void SetSystemGain(double gain);
    }

    /// <summary>
    /// Interface to simple internal sound card or bluethooth sound card receiver device.
    /// </summary>
    public interface ISoundCard
    {
        /// <summary>
        /// Main computation function is called with period of the input.
        /// </summary>
        void Compute();
        /// <summary>
        /// Dispose of sound card resources.
        /// </summary>
        void Dispose();
        /// <summary>
        /// Free memory.
        /// </summary>
        void Free();
        /// <summary>
        /// Output from sound card.
        /// </summary>
        nint Output(int channel);
        /// <summary>
        /// Set IP address string to talk to server.
        /// </summary>
        void SetIpAddress(string ipAddress);
        /// <summary>
        /// Callers must check the result. The simulator always returns false.
        /// </summary>
        bool SetDeviceId(int deviceId);
    }
}
