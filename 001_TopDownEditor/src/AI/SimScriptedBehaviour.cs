/*
 * Sets a permanent sim's current scripted behaviour by ID, reporting Failure when the ID is not in
 * the permanent lookup.
 */
using TopDownEditor.Editor;
namespace TopDownEditor.AI
{
	[BehaviourCategory(BehaviourCategoryType.Action)]
	[EditorTooltip("MISSING.")]
	public class SimScriptedBehaviour : Behaviour
	{
		public SimScriptedBehaviour.BehaviourData Data;

		public SimScriptedBehaviour(BehaviourTree tree, SimScriptedBehaviour.BehaviourData data) : base(tree, BehaviourType.SimScriptedBehaviour, data)
		{
			Data = data;
		}

		public override BehaviourStatus Run()
		{
			if (SimManager.PermanentSimLookup.ContainsKey(Data.SimID))
			{
				SimManager.PermanentSimLookup[Data.SimID].SetCurrentScriptedBehaviour(Data.scriptedBehaviour, true);
				// For any behaviour other than None, the sim's script and brain orders are both
				// updated inside this call. Setting None skips both updates.
				if (Data.scriptedBehaviour != ScriptedBehaviours.None)
				{
					SimManager.PermanentSimLookup[Data.SimID].UpdateScript();
					SimManager.PermanentSimLookup[Data.SimID].BrainOrders.Update();
				}
				return BehaviourStatus.Success;
			}
			return BehaviourStatus.Failure;
		}

		public class BehaviourData : BaseBehaviourData
		{
			[EditorTooltip("MISSING.")]
			[AllSims]
			public int SimID;

			[EditorTooltip("MISSING.")]
			public ScriptedBehaviours scriptedBehaviour;

			public BehaviourData() : base(BehaviourType.SimScriptedBehaviour)
			{
			}
		}
	}
}
