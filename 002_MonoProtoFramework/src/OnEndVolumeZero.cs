namespace MonoProtoFramework
{
	/// <summary>
	/// What happens to a piece of music once it has faded to zero volume: nothing, stopped,
	/// stopped as the active music, stopped so the queued music starts, or paused in the cache so
	/// it can be resumed where it left off.
	/// </summary>
	public enum OnEndVolumeZero
	{
		DoNothing,
		Stop,
		StopActive,
		StartQueued,
		ResumeCache,
		Do_Nothing = DoNothing
	}
}
