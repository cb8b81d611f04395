using System;
using MonoProtoFramework.Audio;
using NAudio.Wave;

namespace MonoProtoFramework
{
	/// <summary>
	/// The music side of a container: which track it holds, how it loops, the volume it starts
	/// at, and what to do when a fade takes it to silence. A container made empty (for threaded
	/// loading) has no track until it is loaded.
	/// </summary>
	public partial class NAudioContainer
	{
		public string FileName;
		public float InitialVolume = 1f;
		public LoopingState Looping = LoopingState.None;
		public OnEndVolumeZero actionOnZeroVolume = OnEndVolumeZero.DoNothing;

		public bool ValidAudioFileLoaded
		{
			get { return WaveOut != null && VolumeControl != null && wavReader != null; }
		}

		/// <summary>
		/// The decoded track, for its time and position.
		/// </summary>
		public WaveStream wavStream
		{
			get { return wavReader; }
		}

		/// <summary>
		/// How far into the track playback is.
		/// </summary>
		public TimeSpan GetPosition()
		{
			return wavReader != null ? wavReader.CurrentTime : TimeSpan.Zero;
		}
	}
}
