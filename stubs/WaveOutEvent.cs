// Stand-in for NAudio's WaveOutEvent (package NAudio.WinMM), the audio output device. It calls
// Windows' winmm.dll, which does not exist here, and these machines have no sound card: this
// stand-in keeps the player's state (Init, Play, Pause, Stop, Volume, PlaybackStopped) so the
// program's audio code runs, and sends the sound nowhere.
using System;

namespace NAudio.Wave
{
    public class WaveOutEvent : IWavePlayer
    {
        private IWaveProvider source;

        public float Volume { get; set; } = 1f;

        public int DeviceNumber { get; set; } = -1;

        public PlaybackState PlaybackState { get; private set; } = PlaybackState.Stopped;

        public WaveFormat OutputWaveFormat { get { return source?.WaveFormat; } }

        public event EventHandler<StoppedEventArgs> PlaybackStopped;

        public void Init(IWaveProvider waveProvider)
        {
            source = waveProvider;
        }

        public void Play()
        {
            PlaybackState = PlaybackState.Playing;
        }

        public void Pause()
        {
            if (PlaybackState == PlaybackState.Playing)
                PlaybackState = PlaybackState.Paused;
        }

        public void Stop()
        {
            if (PlaybackState == PlaybackState.Stopped)
                return;
            PlaybackState = PlaybackState.Stopped;
            PlaybackStopped?.Invoke(this, new StoppedEventArgs(null));
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
