/*
 * Queues a line for an NPC to say by adding it to the NPC's saved chat data, and can also make it
 * the NPC's repeating line. The NPC comes from a tree variable when VariableName is non-empty,
 * otherwise from SimManager by SimID. The action reports Success even when no NPC is found, and in
 * that case nothing is queued.
 */
using TopDownEditor.Editor;
namespace TopDownEditor.AI
{
	[BehaviourCategory(BehaviourCategoryType.Action)]
	[EditorTooltip("MISSING.")]
	public class SimSayLine : Behaviour
	{
		public SimSayLine.BehaviourData Data;

		public SimSayLine(BehaviourTree tree, SimSayLine.BehaviourData data) : base(tree, BehaviourType.SimSayLine, data)
		{
			Data = data;
		}

		public override BehaviourStatus Run()
		{
			ScriptSim_NPC scriptSim_NPC;
			if (!string.IsNullOrEmpty(Data.VariableName))
			{
				scriptSim_NPC = TreeVariableManager.GetVariable<ScriptSim_NPC>(Tree, Data.VariableName, Data.SharedVariable, false, false);
			}
			else
			{
				scriptSim_NPC = SimManager.TryGettingNPC(Data.SimID);
			}
			if (scriptSim_NPC != null)
			{
				// SayWholeGroup picks WholeGroup, otherwise RandomLine. The same choice and
				// Context are reused for the repeating line below, so both calls describe the line
				// identically.
				scriptSim_NPC.saveData.simChatData.AddLineToSay(Data.LineID, Data.SayWholeGroup ? SimSaveData.TextType.WholeGroup : SimSaveData.TextType.RandomLine, Data.ShouldRepeat, -1, Data.Context);
				if (Data.SetRepeatLine)
				{
					scriptSim_NPC.saveData.simChatData.SetRepeatingLine(Data.LineID, Data.SayWholeGroup ? SimSaveData.TextType.WholeGroup : SimSaveData.TextType.RandomLine, -1, Data.Context);
				}
			}
			return BehaviourStatus.Success;
		}

		public class BehaviourData : BaseBehaviourData
		{
			[EditorTooltip("MISSING.")]
			public string VariableName;

			[EditorTooltip("MISSING.")]
			public bool SharedVariable;

			[EditorTooltip("MISSING.")]
			[NPC]
			public int SimID;

			[EditorTooltip("MISSING.")]
			[TextAttribute]
			public string LineID;

			[EditorTooltip("MISSING.")]
			public bool SayWholeGroup;

			[EditorTooltip("WRONG NAME, ACTUALLY SETS IMPORTANT.")]
			public bool ShouldRepeat;

			[EditorTooltip("Should this be set as a constant repeating line?")]
			public bool SetRepeatLine;

			[EditorTooltip("MISSING.")]
			public TextContextType Context;

			public BehaviourData() : base(BehaviourType.SimSayLine)
			{
			}
		}
	}
}
