using System.Collections.Generic;
using System.Diagnostics;

namespace MonoProtoFramework
{
	/// <summary>
	/// The parts of start-up, loading and drawing that are timed: a group (START, DRAW_2D, ...)
	/// and the sections reported within it.
	/// </summary>
	public enum ReportSection
	{
		START,
		CALCULATE_OVERVIEW_MAPS,
		NORMAL_GENERATION,
		CHECKING_PREFAB_DATA,
		EDITOR,
		EXPRESS_SETUP,
		EDITOR_ASSET_STATE,
		READING_AI_PATROLS,
		CHECKING_TEXT_DATA,
		Load,
		DRAW_2D,
		EDITOR_LOADMAP,
		EDITOR_LOADMAP_FINISH,
		_4____DRAW_MAP,
		_7_3____FAST_FORWARD_WATER_DEPTH_MAP,
		_7_4____REAL_WATER_DEPTH_MAP,
		SpriteAnimWeather,
		SpriteAnimWaterFlow,
		ScriptDGames
	}

	/// <summary>
	/// Times stretches of work: each report within a group records how long it has been since
	/// the group's previous report (or its first), under the section's name, and writes it to the
	/// debug output. END_TIMING also closes the group, so its next report starts afresh.
	/// </summary>
	public class ProfilingAssistance
	{
		private readonly Dictionary<ReportSection, Stopwatch> groups = new Dictionary<ReportSection, Stopwatch>();

		/// <summary>
		/// The last time reported for each section, in milliseconds.
		/// </summary>
		public Dictionary<ReportSection, double> Timings = new Dictionary<ReportSection, double>();

		public void REPORT_TIMING(ReportSection group, ReportSection section)
		{
			if (!groups.TryGetValue(group, out Stopwatch watch))
			{
				watch = Stopwatch.StartNew();
				groups.Add(group, watch);
			}
			double milliseconds = watch.Elapsed.TotalMilliseconds;
			Timings[section] = milliseconds;
			System.Diagnostics.Debug.WriteLine(group + " " + section + " " + milliseconds.ToString("0.0") + "ms");
			watch.Restart();
		}

		public void END_TIMING(ReportSection group, ReportSection section)
		{
			REPORT_TIMING(group, section);
			groups.Remove(group);
		}
	}
}
