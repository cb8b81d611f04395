/*
 * Opens the skills screen as a new root: a side sheet with a SkillInfo panel, and top tabs with
 * one SkillCase per skill tree. The default of -1 gives every tree a tab; a tree ID from 0 to 5
 * opens only that tree's tab. Switching tabs sets CurrentSkillCase and shows its info, and closing
 * the root sets CurrentSkillCase back to null.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Screens
{
	static class Skills
	{
		/// <summary>
		/// Horizontal shift of the centred panel; SkillItemTransfer uses the same value so its
		/// panel lines up.
		/// </summary>
		public const int OFFSET = -60;
		public const string SpriteGroup = "UI/Skills";

		/// <summary>
		/// Replaced on each Open. Slots follow tab order, not tree ID: slot 2 holds tree 3
		/// (cooking) and slot 3 holds tree 2 (melee).
		/// </summary>
		static SkillCase[] skillCases;
		public static SkillCase CurrentSkillCase { get; set; }

		public static void Open(int skillTreeId = -1)
		{
			UIRoot r = UIManagerBase.Instance.AddNewRoot();

			UIElementBase centreEmpty = new UIEmpty(r, new Rectangle(OFFSET, 0, 356, 245)).Align(UIElementBase.Aligns.Center);
			ToggleSheets topTabs = new ToggleSheets(centreEmpty, new Rectangle(128, 8, 128, centreEmpty.Offset.Height - 16), ToggleSheets.Types.Side).Align(UIElementBase.Aligns.CentreLeft) as ToggleSheets;

			SkillInfo skillInfo = new SkillInfo(topTabs.AddSheet());

			skillCases = new SkillCase[6];
			// Passed to every SkillCase and decides how ChangeTab finds the active case.
			bool onlyTab = skillTreeId >= 0;
			TabbedPanels topTabsA = new TabbedPanels(centreEmpty, Point.Zero, TabbedPanels.Styles.Top, new Point(2, 0));
            
            if (skillTreeId == -1 || skillTreeId == 0)
            {
                var garden = topTabsA.AddPanel("Garden", "skill_gardening", "UI_Skills_Gardening");
                skillCases[0] = new SkillCase(garden, SkillTreeType.GARDEN, topTabsA, skillInfo, "Garden", TextManager.Get("UI_Skills_Gardening"), onlyTab);
            }

			if (skillTreeId == -1 || skillTreeId == 1)
			{
                var fishing = topTabsA.AddPanel("Fishing", "skill_fishing", "UI_Skills_Fishing");
                skillCases[1] = new SkillCase(fishing, SkillTreeType.FISHING, topTabsA, skillInfo, "Fishing", TextManager.Get("UI_Skills_Fishing"), onlyTab);
            }

			if (skillTreeId == -1 || skillTreeId == 3)
			{
                var cooking = topTabsA.AddPanel("Cooking", "skill_cooking", "UI_Skills_Cooking");
                skillCases[2] = new SkillCase(cooking, SkillTreeType.COOKING, topTabsA, skillInfo, "Cooking", TextManager.Get("UI_Skills_Cooking"), onlyTab);
            }

			if (skillTreeId == -1 || skillTreeId == 2)
			{
                var melee = topTabsA.AddPanel("Melee", "skill_melee", "UI_Skills_Melee");
                skillCases[3] = new SkillCase(melee, SkillTreeType.MELEE, topTabsA, skillInfo, "Melee", TextManager.Get("UI_Skills_Melee"), onlyTab);
            }

			if (skillTreeId == -1 || skillTreeId == 4)
			{
                var ranged = topTabsA.AddPanel("Ranged", "skill_ranged", "UI_Skills_Ranged");
                skillCases[4] = new SkillCase(ranged, SkillTreeType.RANGED, topTabsA, skillInfo, "Ranged", TextManager.Get("UI_Skills_Ranged"), onlyTab);
            }

			if (skillTreeId == -1 || skillTreeId == 5)
			{
                var explore = topTabsA.AddPanel("Explore", "skill_exploration", "UI_Skills_Explore");
                skillCases[5] = new SkillCase(explore, SkillTreeType.EXPLORE, topTabsA, skillInfo, "Explore", TextManager.Get("UI_Skills_Explore"), onlyTab);
            }

			topTabsA.ChangeTab += () =>
			{
				// CurrentPanelId matches the array index when all tabs were added; a single
				// tab uses the one filled slot.
				int caseIndex = onlyTab ? System.Array.FindIndex(skillCases, c => c != null) : topTabsA.CurrentPanelId;
				// With only tree ID 3 opened, FindIndex returns 2 and the cooking case becomes
				// current.
				CurrentSkillCase = skillCases[caseIndex];
				CurrentSkillCase.DisplaySkillInfo(true);
			};

			UI_ControlHint cancel = new UI_ControlHint(r, UIRoot.Corners.BottomRight, "UI_Close", UIManagerBase.Actions.Back);
			cancel.Activated += UIManagerBase.Instance.RequestCloseRoot;
			// Once the root has closed, CurrentSkillCase reads null.
			r.AfterClose += AfterClose;
		}

		static void AfterClose()
		{
			CurrentSkillCase = null;
		}
	}
}
