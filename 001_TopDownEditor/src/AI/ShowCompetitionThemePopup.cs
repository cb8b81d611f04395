/*
 * Shows a simple closable popup announcing an annual competition's current theme, and always
 * reports Success. The popup title is the competition's display name and the body is the theme
 * text.
 */
using TopDownEditor.Editor;
using TopDownEditor.NewUI;
namespace TopDownEditor.AI
{
	[BehaviourCategory(BehaviourCategoryType.Action)]
	[EditorTooltip("MISSING.")]
	public class ShowCompetitionThemePopup : Behaviour
	{
		public ShowCompetitionThemePopup.BehaviourData Data;

		public ShowCompetitionThemePopup(BehaviourTree tree, ShowCompetitionThemePopup.BehaviourData data) : base(tree, BehaviourType.ShowCompetitionThemePopup, data)
		{
			Data = data;
		}

		public override BehaviourStatus Run()
		{
			// The theme text is looked up in a single-line text group whose key is built from
			// CurrentTheme. For example, a theme value of 2 gives the key
			// AnnualCompetition_Theme_2.
			string singleLine = TextManager.GiveMeTextFromSingleLineGroup(string.Format("AnnualCompetition_Theme_{0}", AnnualCompetitionManager.GetCompetition(Data.Competition).CurrentTheme), null, true, "");
			AnnualCompetition competition = AnnualCompetitionManager.GetCompetition(Data.Competition);
			PopUpBoxPrefab.PopUpSimpleText("AnnualCompetition_ThemePopup", null, null, 0, MonoProtoFramework.NewUI.UIRoot.ClickOutsideActions.CLOSE, 180, AnnualCompetitionManager.GetCompetitionName(competition), singleLine, true, null);
			return BehaviourStatus.Success;
		}

		public class BehaviourData : BaseBehaviourData
		{
			[EditorTooltip("MISSING.")]
			public AnnualCompetitionType Competition;

			public BehaviourData() : base(BehaviourType.ShowCompetitionThemePopup)
			{
			}
		}
	}
}
