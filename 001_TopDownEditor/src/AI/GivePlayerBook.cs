/*
 * Gives the player a book as a behaviour-tree action. If BookManager knows the configured book ID,
 * it opens the book with Books.Read, adds the ID to the player's save data as picked up, and
 * reports Success. An unknown ID changes nothing and reports Failure.
 */
using TopDownEditor.Editor;
using TopDownEditor.NewUI.Screens;
namespace TopDownEditor.AI
{
	[BehaviourCategory(BehaviourCategoryType.Action)]
	[EditorTooltip("MISSING.")]
	public class GivePlayerBook : Behaviour
	{
		public GivePlayerBook.BehaviourData Data;

		public GivePlayerBook(BehaviourTree tree, GivePlayerBook.BehaviourData data) : base(tree, BehaviourType.GivePlayerBook, data)
		{
			Data = data;
		}

		public override BehaviourStatus Run()
		{
			if (BookManager.DoesBookExist(Data.BookID))
			{
				Books.Read(Data.BookID, null);
				GameStatePlayGame.saveData.PlayerData.PickedUpBooks.Add(Data.BookID);
				return BehaviourStatus.Success;
			}
			return BehaviourStatus.Failure;
		}

		public class BehaviourData : BaseBehaviourData
		{
			[EditorTooltip("MISSING.")]
			[BookAttribute]
			public int BookID;

			public BehaviourData() : base(BehaviourType.GivePlayerBook)
			{
			}
		}
	}
}
