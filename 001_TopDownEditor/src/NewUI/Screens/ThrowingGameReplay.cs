/*
 * Shows the result panel after a throwing minigame. It holds labelled hit and perfect counts with
 * icons, the score, a blinking high-score line when newScore is true, and the prize if there is
 * one. Open creates a root on which a click outside closes it negatively, then centres the panel.
 * The Play hint closes the root and calls ReplayMinigame, while Leave closes it and calls
 * EndMinigame. The prize is handed to the player from the root's AfterClose handler, not from
 * either button.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Screens
{
	class ThrowingGameReplay : UIElementBase
	{
		public const string SPRITEGROUP = "UI/ThrowingGame";
		
		/// <summary>
		/// Kept so Update knows whether newScoreLabel exists and should blink.
		/// </summary>
		bool newScore;
		UIElementBase newScoreLabel;
		UIPickupableObject prize;
		
		public static void Open(MiniGame minigame, int hit, int perfect, int score, bool newScore, PickupableObject prize)
		{
			var root = UIManagerBase.Instance.AddNewRoot();
			root.ClickOutsideAction = UIRoot.ClickOutsideActions.CloseRootNegative;
			root.CentralBottomControlHintOffset = -89;
			new ThrowingGameReplay(root, minigame, hit, perfect, score, newScore, prize).Align(Aligns.Middle);
		}
		
		ThrowingGameReplay(UIElementBase parent, MiniGame minigame, int hit, int perfect, int score, bool newScore, PickupableObject prize) : base(parent, new Rectangle(0, 0, 256, 160))
		{			
			this.newScore = newScore;
						
			var nineSlice = new UINineSlice(this, UINineSlice.Types.Message_Generic, new Rectangle(0, 0, Offset.Width, Offset.Height), UINineSliceBase.Modes.DrawSetSize, false, ScrollBar.Styles.Inventory);
			
			// The hit and perfect columns sit 32 px left and right of the top centre, with label,
			// icon and count stacked at y 8, 28 and 56.
			new UILabel(nineSlice, TextManager.Get("UI_ThrowingGame_Hit"), new Point(-32, 8), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, style: TextStyleEnum.BigMenuText).Align(Aligns.TopOf);
			new UILabel(nineSlice, TextManager.Get("UI_ThrowingGame_Perfect"), new Point(+32,  8), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, style: TextStyleEnum.BigMenuText).Align(Aligns.TopOf);

			new UISprite(nineSlice, SPRITEGROUP, "hit", new Point(-32, 28)).Align(Aligns.TopOf);
			new UISprite(nineSlice, SPRITEGROUP, "perfect", new Point(+32, 28)).Align(Aligns.TopOf);

			new UILabel(nineSlice, StringCache.Get(hit), new Point(-32, 56), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, style: TextStyleEnum.BigMenuText).Align(Aligns.TopOf);
			new UILabel(nineSlice, StringCache.Get(perfect), new Point(+32 , 56), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, style: TextStyleEnum.BigMenuText).Align(Aligns.TopOf);

			new UILabel(nineSlice, TextManager.GetSub("UI_ThrowingGame_Score", StringCache.Get(score)), new Point(0, 72), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, style: TextStyleEnum.BigMenuText).Align(Aligns.TopOf);

			if (newScore)
				newScoreLabel = new UILabel(nineSlice, TextManager.Get("UI_ThrowingGame_HighScore"), new Point(0, 88), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, style: TextStyleEnum.BigMenuText).Align(Aligns.TopOf);

			if (prize != null)
			{
				this.prize = new UIPickupableObject(nineSlice, prize, UIPickupableObject.Features.None, null, new Point(0, 104), false) { DrawQuantity = UIPickupableObject.NumberModes.None } .Align(Aligns.TopOf) as UIPickupableObject;
				this.prize.MaximiseStars();
				// This captures the prize parameter, the game object, not the UI field of the same
				// name.
				Root.AfterClose += delegate { GameStatePlayGame.player.StoreObject(prize); };
			}
			
			var btnPlay = new UI_ControlHint(Root, UIRoot.Corners.BottomRight, "UI_ThrowingGame_Play", UIManagerBase.Actions.Accept, null, false, false, false, UIControlHintBase.Modes.Normal, null, StringCache.Get(5));
			btnPlay.Activated += () => { Manager.RequestCloseRoot(); GameStatePlayGame.player.ReplayMinigame(); };

			var btnEnd = new UI_ControlHint(Root, UIRoot.Corners.BottomRight, "UI_Leave", UIManagerBase.Actions.Cancel);
			btnEnd.Activated += () => { Manager.RequestCloseRoot(); GameStatePlayGame.player.EndMinigame(); };
			
			BrassDisplay.CreateNormalPosition(Root);
		}

		protected override void Update()
		{
			// The guard matters because newScoreLabel is created only when newScore is true. The
			// label is visible for 12 of every 20 frames.
			if (newScore)
				newScoreLabel.Visible = Root.Frames % 20 < 12;
		}
	}
}
