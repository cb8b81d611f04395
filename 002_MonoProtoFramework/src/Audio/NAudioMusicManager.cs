using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NAudio.Vorbis;
using NAudio.Wave;

namespace MonoProtoFramework.Audio
{
	/// <summary>
	/// How a piece of music repeats: not at all, straight round again (Loop, FullLoop,
	/// LoopedWithTrim, and the old spellings LOOP and Looping), or with a pause before each
	/// repeat (LoopWithDelay).
	/// </summary>
	public enum LoopingState
	{
		None,
		Loop,
		LoopWithDelay,
		FullLoop,
		LoopedWithTrim,
		LOOP = Loop,
		Looping = Loop
	}

	/// <summary>
	/// Music played through NAudio from Ogg files in the Audio folder (Audio\&lt;name&gt;.ogg), or
	/// from the one package file PackageMusic makes of them. Tracks are loaded on a thread into
	/// their container, which is kept in CachedAudioMusic by name; a track is ready once its
	/// container has loaded.
	/// </summary>
	public static class NAudioMusicManager
	{
		private const string AUDIO_FOLDER = "Audio";
		private const string PACKAGE_FILE = "Music.pak";

		/// <summary>
		/// The output device new music plays on; -1 is the default device.
		/// </summary>
		public static int AudioDeviceID = -1;

		public static Dictionary<string, NAudioContainer> CachedAudioMusic = new Dictionary<string, NAudioContainer>();

		private static readonly object loadLock = new object();
		private static readonly List<string> failedLoads = new List<string>();

		/// <summary>
		/// Makes sure the track is in the cache, loading it on a thread if it is new; its settings
		/// are updated if it is there already, and restart sends a loaded track back to its start.
		/// </summary>
		public static void SetupCachedMusic(string name, float volume, LoopingState looping = LoopingState.Loop, OnEndVolumeZero onEnd = OnEndVolumeZero.DoNothing, bool restart = false)
		{
			NAudioContainer container;
			if (CachedAudioMusic.TryGetValue(name, out container))
			{
				container.InitialVolume = volume;
				container.Looping = looping;
				container.actionOnZeroVolume = onEnd;
				if (restart && container.ValidAudioFileLoaded)
				{
					container.wavReader.Position = 0;
				}
				return;
			}
			container = new NAudioContainer() { FileName = name + ".ogg", InitialVolume = volume, Looping = looping, actionOnZeroVolume = onEnd };
			CachedAudioMusic.Add(name, container);
			int id = GetMusicID(name);
			new Thread(() => Load(id, name, container, false)) { IsBackground = true }.Start();
		}

		public static bool IsMusicReadyToPlay(string name)
		{
			return CachedAudioMusic.TryGetValue(name, out NAudioContainer container) && container.ValidAudioFileLoaded;
		}

		/// <summary>
		/// The track's number in the package, or among the Audio folder's tracks when there is no
		/// package; -1 when there is no such track.
		/// </summary>
		public static int GetMusicID(string name)
		{
			return GetTrackNames().IndexOf(name);
		}

		private static List<string> GetTrackNames()
		{
			List<string> names = new List<string>();
			string package = Path.Combine(AUDIO_FOLDER, PACKAGE_FILE);
			if (File.Exists(package))
			{
				using (BinaryReader reader = new BinaryReader(File.OpenRead(package)))
				{
					int count = reader.ReadInt32();
					for (int i = 0; i < count; i++)
					{
						names.Add(reader.ReadString());
						reader.BaseStream.Seek(reader.ReadInt32(), SeekOrigin.Current);
					}
				}
			}
			else if (Directory.Exists(AUDIO_FOLDER))
			{
				foreach (string file in Directory.GetFiles(AUDIO_FOLDER, "*.ogg"))
				{
					names.Add(Path.GetFileNameWithoutExtension(file));
				}
				names.Sort(StringComparer.Ordinal);
			}
			return names;
		}

		/// <summary>
		/// Writes every Ogg track in the Audio folder into the package: the track count, then
		/// each track's name, byte length and bytes.
		/// </summary>
		public static void PackageMusic()
		{
			string[] files = Directory.GetFiles(AUDIO_FOLDER, "*.ogg");
			Array.Sort(files, StringComparer.Ordinal);
			using (BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine(AUDIO_FOLDER, PACKAGE_FILE))))
			{
				writer.Write(files.Length);
				foreach (string file in files)
				{
					byte[] bytes = File.ReadAllBytes(file);
					writer.Write(Path.GetFileNameWithoutExtension(file));
					writer.Write(bytes.Length);
					writer.Write(bytes);
				}
			}
			BaseGame.AddBanner("Packaged " + files.Length + " music tracks");
		}

		/// <summary>
		/// Loads the track with this number into the container on a thread and plays it there,
		/// at the container's InitialVolume and Looping.
		/// </summary>
		public static void PlayPackagedMusicThreaded(int id, NAudioContainer container)
		{
			List<string> names = GetTrackNames();
			string name = id >= 0 && id < names.Count ? names[id] : "";
			container.FileName = name + ".ogg";
			new Thread(() => Load(id, name, container, true)) { IsBackground = true }.Start();
		}

		/// <summary>
		/// Reports tracks whose loading failed and takes them out of the cache, so they can be
		/// set up again.
		/// </summary>
		public static void Update()
		{
			lock (loadLock)
			{
				foreach (string name in failedLoads)
				{
					BaseGame.AddBanner("Music not loaded " + name, Microsoft.Xna.Framework.Color.Red);
					if (CachedAudioMusic.TryGetValue(name, out NAudioContainer container) && !container.ValidAudioFileLoaded)
					{
						CachedAudioMusic.Remove(name);
					}
				}
				failedLoads.Clear();
			}
		}

		private static void Load(int id, string name, NAudioContainer container, bool play)
		{
			try
			{
				VorbisWaveReader reader = new VorbisWaveReader(new MemoryStream(ReadTrack(id, name)), true);
				WaveStream stream = reader;
				if (container.Looping == LoopingState.LoopWithDelay)
				{
					stream = new DelayedLoopStream(reader);
				}
				else if (container.Looping != LoopingState.None)
				{
					stream = new LoopStream(reader);
				}
				WaveChannel32 volumeControl = new WaveChannel32(stream, container.InitialVolume, 0);
				WaveOutEvent waveOut = new WaveOutEvent() { DeviceNumber = AudioDeviceID };
				waveOut.Init(volumeControl);
				lock (loadLock)
				{
					container.wavReader = reader;
					container.VolumeControl = volumeControl;
					container.WaveOut = waveOut;
					container.Init();
				}
				if (play)
				{
					container.Play();
				}
			}
			catch (Exception)
			{
				lock (loadLock)
				{
					failedLoads.Add(name);
				}
			}
		}

		/// <summary>
		/// The track's bytes from the package, or from its own file when there is no package.
		/// </summary>
		private static byte[] ReadTrack(int id, string name)
		{
			string package = Path.Combine(AUDIO_FOLDER, PACKAGE_FILE);
			if (File.Exists(package) && id >= 0)
			{
				using (BinaryReader reader = new BinaryReader(File.OpenRead(package)))
				{
					int count = reader.ReadInt32();
					for (int i = 0; i < count; i++)
					{
						reader.ReadString();
						int length = reader.ReadInt32();
						if (i == id)
						{
							return reader.ReadBytes(length);
						}
						reader.BaseStream.Seek(length, SeekOrigin.Current);
					}
				}
			}
			return File.ReadAllBytes(Path.Combine(AUDIO_FOLDER, name + ".ogg"));
		}

		/// <summary>
		/// Loops its source with DELAY_SECONDS of silence before each repeat.
		/// </summary>
		private class DelayedLoopStream : WaveStream
		{
			private const int DELAY_SECONDS = 5;
			private readonly WaveStream sourceStream;
			private long silenceLeft;

			public DelayedLoopStream(WaveStream sourceStream)
			{
				this.sourceStream = sourceStream;
			}

			public override WaveFormat WaveFormat
			{
				get { return sourceStream.WaveFormat; }
			}

			public override long Length
			{
				get { return long.MaxValue / 2; }
			}

			public override long Position
			{
				get { return sourceStream.Position; }
				set { sourceStream.Position = value; }
			}

			public override int Read(byte[] buffer, int offset, int count)
			{
				int total = 0;
				while (!BaseGame.ShuttingDown && total < count)
				{
					if (silenceLeft > 0)
					{
						int silence = (int)Math.Min(silenceLeft, count - total);
						Array.Clear(buffer, offset + total, silence);
						silenceLeft -= silence;
						total += silence;
						continue;
					}
					int read = sourceStream.Read(buffer, offset + total, count - total);
					total += read;
					if (read == 0 || sourceStream.Position >= sourceStream.Length)
					{
						sourceStream.Position = 0;
						silenceLeft = (long)WaveFormat.AverageBytesPerSecond * DELAY_SECONDS / WaveFormat.BlockAlign * WaveFormat.BlockAlign;
					}
				}
				return total;
			}

			protected override void Dispose(bool disposing)
			{
				sourceStream.Dispose();
				base.Dispose(disposing);
			}
		}
	}

	/// <summary>
	/// Sets up single sounds from Audio\&lt;filename&gt;.ogg through AutoReloadedOggSoundEffect:
	/// looping or not, and, for a sound that does not loop, whether disposing waits for its
	/// output to stop.
	/// </summary>
	public static class NAudioLoader
	{
		public static NAudioContainer SetupSound(string filename, float volume, bool looping, bool waitForStop)
		{
			NAudioContainer container = looping ? AutoReloadedOggSoundEffect.SetupSoundLooping(filename, volume) : AutoReloadedOggSoundEffect.SetupSound(filename, volume);
			if (waitForStop && !looping)
			{
				container.Init();
			}
			container.FileName = filename + ".ogg";
			container.InitialVolume = volume;
			container.Looping = looping ? LoopingState.Loop : LoopingState.None;
			return container;
		}
	}
}
