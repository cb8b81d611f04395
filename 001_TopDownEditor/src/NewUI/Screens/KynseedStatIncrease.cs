/*
 * Lets the player raise one base stat by at most one point. The dialog shows the player's base
 * stats, a side list of localized stat names and an accept button; moving through the list calls
 * Change, which previews the gain on the chosen stat, and Accept writes it into the save data,
 * records the pick, closes the dialog and shows a reward popup. A list index i is read as
 * NPCStats.Stats[i] while its label came from NPCStats.StatStrings[i], so both arrays must share
 * one order.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
namespace TopDownEditor.NewUI.Screens
{
	class KynseedStatIncrease : UIElementBase
	{
		public static UIRoot Open()
		{
			UIRoot root = UIManagerBase.Instance.AddNewRoot(false, true, true);
			new KynseedStatIncrease(root).Align(Aligns.Center);
			return root;
		}

		UISideList list;
		NPCStats stats;
		private KynseedStatIncrease(UIElementBase parent) : base(parent, new Rectangle(0, 0, 256, 208), false)
		{
			UINineSlice root = new UINineSlice(this, UINineSlice.Types.Message_Generic, new Rectangle(0, 0, Offset.Width, Offset.Height));
			stats = new NPCStats(root, 12, 16, 240, 18, TextStyleEnum.Message, true, null, true);
			stats.SetPlayerBaseStats();
			List<string> choices = new List<string>();
			for (int i = 0; i < NPCStats.StatStrings.Length; i++)
			{
				choices.Add(TextManager.Get(NPCStats.StatStrings[i]));
			}

			new UILabel(root, TextManager.Get("UI_StatIncrease_Which"), new Point(0, -72), UILabel.TextHAlignments.Center, style: TextStyleEnum.Message).Align(Aligns.BottomCenter);
			list = new UISideList(root, null, choices, new Point(0, -56), 128, 0, Change).Align(Aligns.BottomCenter) as UISideList;
			UIElementBase confirmButton = new UIButton(root, 0, -16, 128, TextManager.Get("UI_Accept"), 32, UINineSlice.Types.Button_Neutral, UINineSlice.Types.Button_Hover, UINineSlice.Types.Button_Press, false).Align(Aligns.BottomCenter);
			confirmButton.Activated += Accept;


			// Previews the list's starting stat before any input arrives, then gives the list
			// focus.
			Change(list.Value);
			Root.ForceSelectElement(list, false);
		}


		private void Change(int value)
		{
			StatType stat = NPCStats.Stats[value];
			stats.SetSingleStatModifier(stat, ChangeValue(stat));
		}
		/// <summary>
		/// Math.Min keeps the gain at 1 unless the raw base is within one of 20: a base of 17 gives
		/// min(1, 3) = 1, a base of 20 gives min(1, 0) = 0.
		/// </summary>
		private int ChangeValue(StatType stat)
		{
			return Math.Min(1, 20 - GameStatePlayGame.saveData.PlayerData.characterStats.GetRawBaseStat(stat));
		}
		private void Accept()
		{
			StatType stat = NPCStats.Stats[list.Value];
			// change feeds the popup, and val below ends as the stat's new base value, so the
			// popup reports both the result and the gain.
			int change = ChangeValue(stat);
			int val = 0;
			switch (stat)
			{
				case StatType.ACCURACY:
					GameStatePlayGame.saveData.PlayerData.characterStats.BASE_ACCURACY += ChangeValue(stat);
					val = GameStatePlayGame.saveData.PlayerData.characterStats.BASE_ACCURACY;
					break;
				case StatType.BARTER:
					GameStatePlayGame.saveData.PlayerData.characterStats.BASE_BARTER += ChangeValue(stat);
					val = GameStatePlayGame.saveData.PlayerData.characterStats.BASE_BARTER;
					break;
				case StatType.CHARM:
					GameStatePlayGame.saveData.PlayerData.characterStats.BASE_CHARM += ChangeValue(stat);
					val = GameStatePlayGame.saveData.PlayerData.characterStats.BASE_CHARM;
					break;
				case StatType.CONSTITUTION:
					GameStatePlayGame.saveData.PlayerData.characterStats.BASE_CONSTITUTION += ChangeValue(stat);
					val = GameStatePlayGame.saveData.PlayerData.characterStats.BASE_CONSTITUTION;
					break;
				case StatType.INTELLIGENCE:
					GameStatePlayGame.saveData.PlayerData.characterStats.BASE_INTELLIGENCE += ChangeValue(stat);
					val = GameStatePlayGame.saveData.PlayerData.characterStats.BASE_INTELLIGENCE;
					break;
				case StatType.SPEED:
					GameStatePlayGame.saveData.PlayerData.characterStats.BASE_SPEED += ChangeValue(stat);
					val = GameStatePlayGame.saveData.PlayerData.characterStats.BASE_SPEED;
					break;
				case StatType.STAMINA:
					GameStatePlayGame.saveData.PlayerData.characterStats.BASE_STAMINA += ChangeValue(stat);
					val = GameStatePlayGame.saveData.PlayerData.characterStats.BASE_STAMINA;
					break;
				case StatType.STRENGTH:
					GameStatePlayGame.saveData.PlayerData.characterStats.BASE_STRENGTH += ChangeValue(stat);
					val = GameStatePlayGame.saveData.PlayerData.characterStats.BASE_STRENGTH;
					break;
				case StatType.TOUGHNESS:
					GameStatePlayGame.saveData.PlayerData.characterStats.BASE_TOUGHNESS += ChangeValue(stat);
					val = GameStatePlayGame.saveData.PlayerData.characterStats.BASE_TOUGHNESS;
					break;
				case StatType.VIRILITY:
					GameStatePlayGame.saveData.PlayerData.characterStats.BASE_VIRILITY += ChangeValue(stat);
					val = GameStatePlayGame.saveData.PlayerData.characterStats.BASE_VIRILITY;
					break;
			}
			// PointsGained is indexed by the stat's enum value and counts the pick even when the
			// gain was 0.
			GameStatePlayGame.saveData.PlayerData.PointsGained[(int)stat]++;
			// The dialog's root closes before the reward popup is created.
			Manager.RequestCloseRoot();
			GenericReward.Create().AddStat(stat, val, change);
		}
	}
}
