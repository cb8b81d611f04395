/*
 * Opens an ending popup selected by PopupType. Only DaddyLongLegs is handled: it opens through
 * Ending.OpenDaddyLongLegs and reports Success. Every other situation reports Failure without
 * showing anything.
 */
using TopDownEditor.Combat.UI;
using TopDownEditor.Editor;
namespace TopDownEditor.AI
{
	[BehaviourCategory(BehaviourCategoryType.Action)]
	[EditorTooltip("MISSING.")]
	public class ShowDeathTaxPopup : Behaviour
	{
		public ShowDeathTaxPopup.BehaviourData Data;

		public ShowDeathTaxPopup(BehaviourTree tree, ShowDeathTaxPopup.BehaviourData data) : base(tree, BehaviourType.ShowDeathTaxPopup, data)
		{
			Data = data;
		}

		public override BehaviourStatus Run()
		{
			Ending.Situations popupType = Data.PopupType;
			if (popupType != Ending.Situations.DaddyLongLegs)
			{
				return BehaviourStatus.Failure;
			}
			Ending.OpenDaddyLongLegs();
			return BehaviourStatus.Success;
		}

		public class BehaviourData : BaseBehaviourData
		{
			[EditorTooltip("MISSING.")]
			public Ending.Situations PopupType;

			public BehaviourData() : base(BehaviourType.ShowDeathTaxPopup)
			{
			}
		}
	}
}
