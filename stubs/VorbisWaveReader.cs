// A small replacement for NAudio.Vorbis's VorbisWaveReader (the NAudio.Vorbis package is not
// served here): an NAudio WaveStream and ISampleProvider that hands on to NVorbis, giving 32-bit
// IEEE float samples.
using System;
using System.IO;
using System.Runtime.InteropServices;
using NAudio.Wave;

namespace NAudio.Vorbis
{
    public class VorbisWaveReader : WaveStream, ISampleProvider
    {
        NVorbis.VorbisReader reader;
        readonly WaveFormat waveFormat;

        public VorbisWaveReader(string fileName)
            : this(new NVorbis.VorbisReader(fileName))
        {
        }

        public VorbisWaveReader(Stream sourceStream, bool closeOnDispose = false)
            : this(new NVorbis.VorbisReader(sourceStream, closeOnDispose))
        {
        }

        VorbisWaveReader(NVorbis.VorbisReader reader)
        {
            this.reader = reader;
            waveFormat = WaveFormat.CreateIeeeFloatWaveFormat(reader.SampleRate, reader.Channels);
        }

        public override WaveFormat WaveFormat
        {
            get { return waveFormat; }
        }

        /// <summary>
        /// Length and Position are in bytes of the float output, as for any WaveStream.
        /// </summary>
        public override long Length
        {
            get { return reader.TotalSamples * waveFormat.BlockAlign; }
        }

        public override long Position
        {
            get { return reader.SamplePosition * waveFormat.BlockAlign; }
            set { reader.SamplePosition = value / waveFormat.BlockAlign; }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // Whole sample frames only, so the channels stay in step.
            Span<float> samples = MemoryMarshal.Cast<byte, float>(buffer.AsSpan(offset, count));
            int floats = samples.Length - samples.Length % reader.Channels;
            return Read(samples.Slice(0, floats)) * sizeof(float);
        }

        public int Read(Span<float> buffer)
        {
            return reader.ReadSamples(buffer);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && reader != null)
            {
                reader.Dispose();
                reader = null;
            }
            base.Dispose(disposing);
        }
    }
}
