using Microsoft.Xna.Framework;

namespace MonoProtoFramework
{
	/// <summary>
	/// Window sizes the game switches between: Low is the 4:3 size, Medium the 16:9 one,
	/// QuarterSize a quarter of full HD (for a preview beside the editor) and MATCH_DEFAULT the
	/// display's own size (a size of zero, read from the display when applied).
	/// </summary>
	public class ResolutionPresets
	{
		public static readonly ResolutionPresets Low = new ResolutionPresets(1024, 768);
		public static readonly ResolutionPresets Medium = new ResolutionPresets(1280, 720);
		public static readonly ResolutionPresets QuarterSize = new ResolutionPresets(960, 540);
		public static readonly ResolutionPresets Window1920x1080 = new ResolutionPresets(1920, 1080);
		public static readonly ResolutionPresets MATCH_DEFAULT = new ResolutionPresets(0, 0);

		public Point Size { get; private set; }

		public bool MatchesDisplay
		{
			get { return Size == Point.Zero; }
		}

		private ResolutionPresets(int width, int height)
		{
			Size = new Point(width, height);
		}
	}

	/// <summary>
	/// Numbers of SetResolution's fixed sizes: Plenty is the tall 1280x920 window that leaves the
	/// editors room for their panels.
	/// </summary>
	public enum ResolutionModes
	{
		Plenty = 6
	}

	/// <summary>
	/// How the game picture fills a window of another shape: fitted whole, or scaled to fill it
	/// with the overhang cropped.
	/// </summary>
	public enum ScalingModes
	{
		Fit,
		CropOverscan
	}
}
