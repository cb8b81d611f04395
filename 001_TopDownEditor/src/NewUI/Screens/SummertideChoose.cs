/*
 * Offers a choice between sims 31 and 32, each shown in its own panel with a Choose button bound
 * to the left or right mouse button. Choosing a panel spares that sim and records the other as the
 * sacrifice in the save data. It then registers both sims under cutscene tags and sets the
 * after-event line for the spared NPC and, if it exists, for NPC 5. Finally it closes the screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI.Overlays;

namespace TopDownEditor.NewUI.Screens
{
	class SummertideChoose : UIElementBase
	{
		public static void Open()
		{
			UIRoot newRoot = MonoProtoFramework.NewUI.UIManagerBase.Instance.AddNewRoot(false, true, true, UIRoot.SoundSets.None, null);
			new SummertideChoose(newRoot);
		}
		private SummertideChoose(UIElementBase parent) : base(parent)
		{
			UIElementBase left = new UINineSlice(this, UINineSlice.Types.Dialogue_Square, new Rectangle(-60, 0,72,72), UINineSliceBase.Modes.None, true,ScrollBar.Styles.Inventory).Align(Aligns.Center);
			new UINineSlice(left, UINineSlice.Types.Paper_Border_Light, new Rectangle(9, 8, 54, 52), UINineSliceBase.Modes.None, true, ScrollBar.Styles.Inventory);
			// The left panel shows sim 31, so picking left spares 31 and sacrifices 32.
			new UISim(left, 31, new Point(11, 10), true, UISim.Types.BigAvatar, UISim.Outlines.None, null, false, null);
			var leftButton = new UI_ControlHint(left, new Point(0, 66), "UI_Choose", UIManagerBase.Actions.LeftMouseButton, null, false, false, false, UIControlHintBase.Modes.Normal, UIControlHintBase.ButtonPosition.Left).Align(Aligns.Middle) as UI_ControlHint;

			UIElementBase right = new UINineSlice(this, UINineSlice.Types.Dialogue_Square, new Rectangle(60, 0, 72, 72), UINineSliceBase.Modes.None, true,ScrollBar.Styles.Inventory).Align(Aligns.Center);
			new UINineSlice(right, UINineSlice.Types.Paper_Border_Light, new Rectangle(9, 8, 54, 52), UINineSliceBase.Modes.None, true, ScrollBar.Styles.Inventory);
			new UISim(right, 32, new Point(11, 10), true, UISim.Types.BigAvatar, UISim.Outlines.None, null, false, null);
			var rightButton = new UI_ControlHint(right, new Point(0, 66), "UI_Choose", UIManagerBase.Actions.RightMouseButton, null, false, false, false, UIControlHintBase.Modes.Normal, UIControlHintBase.ButtonPosition.Left).Align(Aligns.Middle) as UI_ControlHint;
			leftButton.SetMinimumTextWidth(70);
			rightButton.SetMinimumTextWidth(70);
			leftButton.IgnoreParentPosition = rightButton.IgnoreParentPosition = false;

			leftButton.Activated += () =>
			{
				Choose(true);
			};
			rightButton.Activated += () =>
			{
				Choose(false);
			};
		}
		/// <summary>
		/// Returns the sim that is not shown on the chosen side: left gives 32 and right gives 31.
		/// </summary>
		private int GetSacrificeID(bool left)
		{
			if (left)
			{
				return 32;
			}
			return 31;
		}
		private int GetSparedID(bool left)
		{
			if (left)
			{
				return 31;
			}
			return 32;
		}
		private void Choose(bool left)
		{
			GameStatePlayGame.saveData.AddSummertideChosen(GetSacrificeID(left));
			GameStatePlayGame.CutsceneThing.SetupCharacterTagLookup("Sacrifice", SimManager.PermanentSimLookup[GetSacrificeID(left)]);
			GameStatePlayGame.CutsceneThing.SetupCharacterTagLookup("Spared", SimManager.PermanentSimLookup[GetSparedID(left)]);
			// The spared sim gets a line override only when it is a ScriptSim_NPC. Other types are
			// skipped.
			ScriptSim_NPC sparedNpc = SimManager.PermanentSimLookup[GetSparedID(left)] as ScriptSim_NPC;
			if (sparedNpc != null)
			{
				sparedNpc.OverrideLineToSay("AfterSummertide");
			}
			var otherNpc = SimManager.TryGettingNPC(5);
			if (otherNpc != null)
			{
				otherNpc.OverrideLineToSay("AfterSummertide");
			}

			Manager.RequestCloseRoot();
		}
	}
}
