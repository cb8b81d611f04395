/*
 * Scripted good-store event for one sim, stepped each frame through TaskState, also while the sim
 * walks. The sim queues an intro line and waits in place facing the player; once the line leaves
 * its chat data it heads for the level exit, the clock advances to 9 and the shop opens in trial
 * mode. From 12:55 it returns, speaks an outro when the player is near and ends the trial. Past 9
 * with the task missing or still at step 1, CheckEndCondition removes the task and undoes this
 * setup.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI;
using TopDownEditor.NewUI.Screens;
namespace TopDownEditor
{
	public class SimOrder_IcabodGoodStore : SimOrder
	{
		private SimOrder_IcabodGoodStore.TaskState state;
		private GameTask task;
		private int waitCounter = 60;
		public override void Init(ScriptSimBase sim, object inObject)
		{
			base.Init(sim, inObject);
			// CheckEndCondition treats a null task as failure once past 9.
			this.task = GameStatePlayGame.player.ptm.GetTask(TaskType.GOODSTORE_WE);
			sim.CanConverse = false;
		}
		public override SimActivity GetActivity()
		{
			return SimActivity.ICABOD_GS;
		}
		internal override void UpdateWhileMoving()
		{
			// Running the state logic during movement lets RETURN_TO_SHOP see arrival and
			// HIDE_FOR_HOURS watch the clock while the sim walks.
			this.Update();
		}
		public override void Update()
		{
			switch (this.state)
			{
			case SimOrder_IcabodGoodStore.TaskState.MORNING_TALK:
				// While the line is already present the state does not advance.
				if (!this.sim.saveData.simChatData.HasLine("GoodStoreIntro"))
				{
					this.sim.saveData.simChatData.AddLineToSay("GoodStoreIntro", SimSaveData.TextType.WholeGroup, true, -1, TextContextType.General);
					this.state = SimOrder_IcabodGoodStore.TaskState.AWAITING_TALK;
					return;
				}
				return;
			case SimOrder_IcabodGoodStore.TaskState.AWAITING_TALK:
				// Repeated every frame, so the sim stays pinned with no route while it waits.
				this.sim.moveComp.SetPosition(4816f, 3536f, false, true, false);
				this.sim.moveComp.TurnToFaceObject(GameStatePlayGame.player.MovementComp.Centre);
				this.sim.ClearDestination();
				this.sim.moveComp.ClearRoute();
				if (this.CheckEndCondition())
				{
					return;
				}
				if (!this.sim.saveData.simChatData.HasLine("GoodStoreIntro"))
				{
					this.sim.Destination = GameStatePlayGame.FindLevelExit();
					this.sim.SetStopByPlayerTarget(false);
					// Step 2 stops CheckEndCondition from failing the task, since it fails only at
					// step 1 or with no task.
					this.task.CurrentTaskStep = 2;
					this.state = SimOrder_IcabodGoodStore.TaskState.HIDE_FOR_HOURS;
					// No hours are added if it is already 9 or later.
					while (GameStatePlayGame.TimeOfDay < 9)
					{
						GameStatePlayGame.AddHour(true);
					}
					this.OpenShopAndLetPlayerAcceptCustomers();
					return;
				}
				return;
			case SimOrder_IcabodGoodStore.TaskState.HIDE_FOR_HOURS:
				if (!this.sim.IsOnScreen())
				{
					this.sim.SetCurrentLocationAndDestination(Point.Zero);
				}
				// Return time: hour 13 or later, or hour 12 with more than 55 minutes passed.
				if (GameStatePlayGame.TimeOfDay > 12 || (GameStatePlayGame.TimeOfDay == 12 && GameStatePlayGame.GetMinutesPassed() > 55.0))
				{
					this.sim.moveComp.SetPosition(4971f, 2824f, false, true, false);
					this.sim.Destination = new Point(4959, 3414);
					this.state = SimOrder_IcabodGoodStore.TaskState.RETURN_TO_SHOP;
					return;
				}
				return;
			case SimOrder_IcabodGoodStore.TaskState.RETURN_TO_SHOP:
				if (this.sim.HasReachedDestination())
				{
					this.state = SimOrder_IcabodGoodStore.TaskState.OUTRO;
					return;
				}
				return;
			case SimOrder_IcabodGoodStore.TaskState.OUTRO:
				// Until the player is visible within 300, the break leaves the state at OUTRO for
				// the next frame.
				if (this.sim.IsPlayerVisible(300f, false))
				{
					GameStatePlayGame.player.MovementComp.TurnToFaceObject(this.sim.moveComp.Centre);
					GameStatePlayGame.player.TalkToPlayer(this.sim, "GoodStoreOutro", true, false, true, false, DialogueBox.Colors.Neutral);
					this.sim.SetStopByPlayerTarget(true);
					Shop shopForHomeID = GameStatePlayGame.saveData.GetShopForHomeID(this.sim.AssociatedHome);
					if (shopForHomeID != null)
					{
						shopForHomeID.GoodStorePlayerTrial = false;
					}
					this.state = SimOrder_IcabodGoodStore.TaskState.WRAP_UP;
					return;
				}
				break;
			case SimOrder_IcabodGoodStore.TaskState.WRAP_UP:
				break;
			default:
				return;
			}
		}
		private void OpenShopAndLetPlayerAcceptCustomers()
		{
			InteractableObject interactableObject = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Gate, this.sim.AssociatedHome);
			InteractableObject interactableObject2 = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Sign, this.sim.AssociatedHome);
			// Gate and sign change only when found and closed, and the opened-shop log entry is
			// written only when the sign opens.
			if (interactableObject != null && !interactableObject.Open)
			{
				interactableObject.ToggleGate(true, true);
			}
			if (interactableObject2 != null && !interactableObject2.Open)
			{
				GameStatePlayGame.log.AddEntry(LogEntryType.OPENED_SHOP, (ushort)GameStatePlayGame.GetCurrentMapID(), (ushort)this.sim.AssociatedHome, int.MaxValue, int.MaxValue, int.MaxValue);
				interactableObject2.Open = true;
			}
			Shop shopForHomeID = GameStatePlayGame.saveData.GetShopForHomeID(this.sim.AssociatedHome);
			if (shopForHomeID != null)
			{
				shopForHomeID.GoodStorePlayerTrial = true;
			}
		}
		internal bool CheckEndCondition()
		{
			// The state is not changed here; true only tells Update to skip the rest of the frame.
			if (GameStatePlayGame.TimeOfDay > 9 && (this.task == null || this.task.CurrentTaskStep == 1))
			{
				if (this.task != null)
				{
					GameStatePlayGame.player.ptm.RemoveTask(this.task);
				}
				PopUpBoxPrefab.PopUpSimpleText("UI_GoodStoreTaskFailed", null, null, 0, UIRoot.ClickOutsideActions.Forget, 180, null, null, true, null);
				GameStatePlayGame.saveData.ClearNPCRoutineOverride(this.sim.UniqueID, NPCRoutineOverride.IcabodGSExperience);
				this.sim.saveData.simChatData.RemoveLine("GoodStoreIntro");
				Shop shopForHomeID = GameStatePlayGame.saveData.GetShopForHomeID(this.sim.AssociatedHome);
				if (shopForHomeID != null)
				{
					shopForHomeID.GoodStorePlayerTrial = false;
				}
				return true;
			}
			return false;
		}
		public override string ToString()
		{
			return "Idle";
		}
		protected override void InternalCleanup()
		{
			base.InternalCleanup();
			// Restores player-target stopping, which the order turns off while the sim heads out.
			this.sim.SetStopByPlayerTarget(true);
		}
		public enum TaskState
		{
			MORNING_TALK,
			AWAITING_TALK,
			HIDE_FOR_HOURS,
			RETURN_TO_SHOP,
			OUTRO,
			WRAP_UP
		}
	}
}
