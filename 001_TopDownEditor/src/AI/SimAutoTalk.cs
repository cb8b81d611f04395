/*
 * Makes a permanent NPC start an automatic conversation by pushing an auto-talk order carrying
 * TalkID onto its brain orders. A sim that is missing from the lookup, or is not a ScriptSim_NPC,
 * gives Failure. NearBed adds a range of 300, an override position picked from the player's X
 * coordinate, and a wait for free movement.
 */
using Microsoft.Xna.Framework;
using TopDownEditor.Editor;
namespace TopDownEditor.AI
{
	[BehaviourCategory(BehaviourCategoryType.Action)]
	[EditorTooltip("MISSING.")]
	public class SimAutoTalk : Behaviour
	{
		public SimAutoTalk.BehaviourData Data;

		public SimAutoTalk(BehaviourTree tree, SimAutoTalk.BehaviourData data) : base(tree, BehaviourType.SimAutoTalk, data)
		{
			Data = data;
		}

		public override BehaviourStatus Run()
		{
			if (SimManager.PermanentSimLookup.ContainsKey(Data.SimID))
			{
				ScriptSim_NPC scriptSim_NPC = SimManager.PermanentSimLookup[Data.SimID] as ScriptSim_NPC;
				if (scriptSim_NPC != null)
				{
					SimOrder_AutoTalk simOrder_AutoTalk = SetupAutoTalk(scriptSim_NPC, Data.TalkID);
					if (Data.NearBed)
					{
						simOrder_AutoTalk.Range = 300;
						Point destination = Point.Zero;
						// Example: a player at X 4900 is below 5100, so the NPC is sent to (4608,
						// 1301). At X 5100 or more it is sent to (5270, 1599).
						if (GameStatePlayGame.player.MovementComp.Location.X < 5100)
						{
							destination = new Point(4608, 1301);
						}
						else
						{
							destination = new Point(5270, 1599);
						}
						simOrder_AutoTalk.SetOverridePosition(destination);
						simOrder_AutoTalk.WaitForFreeMove = true;
					}
					return BehaviourStatus.Success;
				}
			}
			return BehaviourStatus.Failure;
		}

		private SimOrder_AutoTalk SetupAutoTalk(ScriptSim_NPC npc, string tag)
		{
			// Normal conversation is turned off and ScriptedCanTalk is set before the order goes
			// on top of the NPC's brain orders.
			npc.CanConverse = false;
			npc.SetCurrentScriptedBehaviour(ScriptedBehaviours.ScriptedCanTalk, true);
			SimOrder_AutoTalk result = new SimOrder_AutoTalk
			{
				AutoTextKey = tag
			};
			npc.BrainOrders.PushTopOrder(result);
			return result;
		}

		public class BehaviourData : BaseBehaviourData
		{
			[EditorTooltip("MISSING.")]
			[NPC]
			public int SimID;

			[EditorTooltip("MISSING.")]
			[TextAttribute]
			public string TalkID;

			[EditorTooltip("MISSING.")]
			public bool NearBed;

			public BehaviourData() : base(BehaviourType.SimAutoTalk)
			{
			}
		}
	}
}
