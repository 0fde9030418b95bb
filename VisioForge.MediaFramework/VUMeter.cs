using System;
using System.Runtime.InteropServices;
using VisioForge.Types;

namespace VisioForge.MediaFramework
{
    // Audio level meter: the peak of each channel (0..1 of full scale) of every PCM buffer it is given, raised through
    // OnAudioVUMeter while started.
    public class VUMeter
    {
        private byte[] data = new byte[0];

        public int SampleRate { get; set; } = 44100;

        public int Channels { get; set; } = 2;

        public int BitsPerSample { get; set; } = 16;

        public int BlockAlign { get; set; }

        public int AvgBytesPerSec { get; set; }

        public int BytesPerSecond
        {
            get => AvgBytesPerSec;
            set => AvgBytesPerSec = value;
        }

        private bool started;

        public double[] Levels { get; private set; } = new double[0];

        public event EventHandler<VUMeterEventArgs> OnAudioVUMeter;

        public void Start()
        {
            started = true;
        }

        public void ProcessPCM(IntPtr buffer, int length)
        {
            if (buffer == IntPtr.Zero || length <= 0)
            {
                return;
            }

            if (data.Length < length)
            {
                data = new byte[length];
            }

            Marshal.Copy(buffer, data, 0, length);
            ProcessPCM(data, length);
        }

        public void ProcessPCM(byte[] pcm, int length)
        {
            int channels = Math.Max(1, Channels), bytes = Math.Max(1, BitsPerSample / 8);
            int block = BlockAlign > 0 ? BlockAlign : channels * bytes;
            var peaks = new double[channels];
            for (int frame = 0; frame + block <= length; frame += block)
            {
                for (int c = 0; c < channels; c++)
                {
                    int i = frame + c * bytes;
                    double v;
                    switch (bytes)
                    {
                        case 1:
                            v = (pcm[i] - 128) / 128.0;
                            break;
                        case 2:
                            v = (short)(pcm[i] | pcm[i + 1] << 8) / 32768.0;
                            break;
                        case 3:
                            v = (pcm[i] << 8 | pcm[i + 1] << 16 | pcm[i + 2] << 24) / 2147483648.0;
                            break;
                        default:
                            v = BitConverter.ToInt32(pcm, i) / 2147483648.0;
                            break;
                    }

                    peaks[c] = Math.Max(peaks[c], Math.Min(1.0, Math.Abs(v)));
                }
            }

            Levels = peaks;
            if (started)
            {
                OnAudioVUMeter?.Invoke(this, new VUMeterEventArgs(peaks));
            }
        }
    }
}
