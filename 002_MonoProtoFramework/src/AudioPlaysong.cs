/*
 * Loads Ogg Vorbis files through NAudio into playable WaveOutEvent outputs, either as a reloadable
 * asset or as NAudioContainer bundles built by two static setup helpers. A container holds the
 * output, its volume stage and the file reader so they can be stopped and disposed together, and
 * both helpers record each container in a shared static list. Looping playback puts LoopStream
 * between reader and volume stage; it rewinds the source whenever a read comes up short and stops
 * supplying data once the game reports it is shutting down.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using NAudio.Vorbis;
using NAudio.Wave;
using System.Collections.Generic;
using System.Threading;

namespace MonoProtoFramework
{
	public class AutoReloadedOggSoundEffect : AutoReloadedAsset
	{
		public WaveOutEvent SFX { get; private set; }

		public AutoReloadedOggSoundEffect(string file)
			: base(file)
		{
		}

		public override void Load(GraphicsDevice device)
		{
			SFX = SoundEffectFromFile(FilePath);
		}

		public static implicit operator WaveOutEvent (AutoReloadedOggSoundEffect arse)
		{
			return arse.SFX;
		}

		private WaveOutEvent SoundEffectFromFile(string path)
		{
			VorbisWaveReader _VorbisReader = new VorbisWaveReader(path);
			{
				WaveOutEvent newEvent = new WaveOutEvent();
				// Volume is fixed at 0.05 with centre pan (0), and unlike the setup helpers this
				// output is not added to ContainersToDispose.
				WaveChannel32 volumeControl = new WaveChannel32(_VorbisReader, 0.05f, 0);
				newEvent.Init(volumeControl);
				

				return newEvent;
			}
		}

		public static NAudioContainer SetupSound(string filename, float volume)
		{
			WaveOutEvent WaveOut = new WaveOutEvent();
			// Reads Audio/<filename>.ogg relative to the working directory, so callers pass the
			// name without its extension.
			VorbisWaveReader wavReader = new VorbisWaveReader(System.IO.Path.Combine("Audio", filename + ".ogg"));
			WaveChannel32 VolumeControl = new WaveChannel32(wavReader, volume, 0);
			WaveOut.Init(VolumeControl);

			NAudioContainer container = new NAudioContainer() { VolumeControl = VolumeControl, WaveOut = WaveOut, wavReader = wavReader };
			ContainersToDispose.Add(container);

			return container;
		}

		public static NAudioContainer SetupSoundLooping(string filename, float volume)
		{
			WaveOutEvent WaveOut = new WaveOutEvent();
			VorbisWaveReader wavReader = new VorbisWaveReader(System.IO.Path.Combine("Audio", filename + ".ogg"));
			// Wrapping the reader in LoopStream keeps the output from reaching end of stream; the
			// container still keeps the raw reader so Dispose can release it.
			WaveChannel32 VolumeControl = new WaveChannel32(new LoopStream(wavReader), volume, 0);
			WaveOut.Init(VolumeControl);

			NAudioContainer container = new NAudioContainer() { VolumeControl = VolumeControl, WaveOut = WaveOut, wavReader = wavReader };
			// Only the looping helper hooks PlaybackStopped, which is what lets Dispose learn that
			// the output has stopped.
			container.Init();

			ContainersToDispose.Add(container);

			return container;
		}

		/// <summary>
		/// Shared by both helpers; ManualDispose removes its entry, while calling Dispose alone
		/// leaves the container listed.
		/// </summary>
		public static List<NAudioContainer> ContainersToDispose = new List<NAudioContainer>();
	}

	public partial class NAudioContainer
	{
		/// <summary>
		/// Starts signalled so a Dispose before any Play does not wait; Play clears it and the
		/// PlaybackStopped handler sets it again.
		/// </summary>
		ManualResetEvent resetevent = new ManualResetEvent(true);
		public WaveChannel32 VolumeControl;
		public WaveOutEvent WaveOut;
		public VorbisWaveReader wavReader;

		public PlaybackState PlayState
		{
			get { return WaveOut.PlaybackState; }
		}

		public void Play()
		{
			if (WaveOut != null)
			{
				resetevent.Reset();
				WaveOut.Play();
			}
		}

		public void Stop()
		{
			WaveOut.Stop();
		}

		public void SetVolume(float newVolume)
		{
			VolumeControl.Volume = newVolume;
		}

		public void ManualDispose()
		{
			Dispose();
			AutoReloadedOggSoundEffect.ContainersToDispose.Remove(this);
		}

		public void Dispose()
		{
			WaveOut.Stop();
			// Waits at most 250 ms for the stop to be reported before the streams are released;
			// without Init nothing sets the event on a stop, so after a Play the full 250 ms
			// passes.
			resetevent.WaitOne(250);
			VolumeControl.Dispose();
			wavReader.Dispose();
			WaveOut.Dispose();
		}

		internal void Init()
		{
			WaveOut.PlaybackStopped += WaveOut_PlaybackStopped;
		}

		void WaveOut_PlaybackStopped(object sender, StoppedEventArgs e)
		{
			resetevent.Set();
		}
	}

	public class LoopStream : WaveStream
	{
		private readonly WaveStream sourceStream;
		public LoopStream(WaveStream sourceStream)
		{
			this.sourceStream = sourceStream;
		}

		public override WaveFormat WaveFormat
		{
			get { return sourceStream.WaveFormat; }
		}

		public override long Length
		{
			get { return 288230376151711743L; }
		}

		public override long Position
		{
			get { return sourceStream.Position; }
			set { sourceStream.Position = value; }
		}

		public override bool HasData(int count)
		{
			return !BaseGame.ShuttingDown;
		}

		/// <summary>
		/// Fills the whole request, rewinding the source to 0 whenever it returns fewer bytes than
		/// still needed or sits at its end. Example: count 4096 with 1000 bytes left reads 1000,
		/// rewinds, then reads the other 3096 from the start. Shutdown ends the loop with a partial
		/// count, and any exception returns 0.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count)
		{
			int totalBytesRead = 0;
			try
			{
				while (!BaseGame.ShuttingDown && totalBytesRead < count && sourceStream != null)
				{
					int bytesRead = sourceStream.Read(buffer, offset + totalBytesRead, count - totalBytesRead);
					if (bytesRead < count - totalBytesRead && sourceStream != null)
					{
						sourceStream.Position = 0;
					}

					if (sourceStream != null && sourceStream.Position >= sourceStream.Length)
					{
						sourceStream.Position = 0;
					}

					totalBytesRead += bytesRead;
				}
			}
			catch
			{
				return 0;
			}
			return totalBytesRead;
		}
		protected override void Dispose(bool disposing)
		{
			sourceStream.Dispose();
			base.Dispose(disposing);
		}
	}
}
