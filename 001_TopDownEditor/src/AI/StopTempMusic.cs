/*
 * Fades out temporary music and resumes the level's music, always reporting Success. The empty
 * BehaviourData only carries the behaviour type to the base class.
 */
using TopDownEditor.Editor;
namespace TopDownEditor.AI
{
	[BehaviourCategory(BehaviourCategoryType.Action)]
	[EditorTooltip("MISSING.")]
	public class StopTempMusic : Behaviour
	{
		public StopTempMusic(BehaviourTree tree, StopTempMusic.BehaviourData data) : base(tree, BehaviourType.StopTempMusic, data)
		{
		}

		public override BehaviourStatus Run()
		{
			GameStatePlayGame.FadeTempMusicAndResumeLevelMusic();
			return BehaviourStatus.Success;
		}

		public class BehaviourData : BaseBehaviourData
		{
			public BehaviourData() : base(BehaviourType.StopTempMusic)
			{
			}
		}
	}
}
