/*
 * Builds and runs the combat HUD overlay: one overlay root holding the weapon toggle, the
 * navigation strip, a help binding, a title banner with a timer line, and one row per combat task.
 * Create must run before SetTitle, SetTimer, CloseTitle or ShowHelp, since they use the root,
 * banner and labels it makes. OpenBag and OpenEffigies each push their own modal root, which blurs
 * the game world outside tutorials and closes on cancel with an out-animation. Destroy removes the
 * overlay root.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using static TopDownEditor.Combat.Input;
using TopDownEditor.Combat.UI;
using TopDownEditor.NewUI;

namespace TopDownEditor.Combat
{
	class CombatUI
	{
		#region Constants

		public const string SpriteGroup = "Combat/UI";

		#endregion

		#region Members fileds

		private UIRoot overlayRoot;
		private Combat combat;

		#endregion

		#region Properties

        public BagIcon Bag { get; private set; }

        public WeaponToggle WeaponToggle { get; private set; }

        public Navigation Navigation { get; private set; }

		#endregion

		#region Constructors

		public CombatUI(Combat combat)
		{
			this.combat = combat;
		}

		#endregion

		#region Methods

        private UIElementBase titleSlice;
        private UILabel title;
        private UILabel timer;
        
		public void Create()
		{
			// The root is kept so Destroy can remove it. Destroy then nulls it, so a second
			// Destroy does nothing.
			overlayRoot = (UIRoot)BaseGame.uiManager.AddNewOverlayRoot(UIRoot.OverlayLayers.Size0);

            WeaponToggle = new WeaponToggle(overlayRoot, new Point(64, 320), combat);
            // Align returns the base element type, so the result is cast back to Navigation before
            // it is stored.
            this.Navigation = new Navigation(overlayRoot, new Point(-16, 16), combat)
                .Align(UIElementBase.Aligns.Left) as Navigation;

            // On the overlay root, the Cancel_R3 action, D-pad up or any mouse click opens the
            // mapping book's whole text in a 320 by 256 scrolling popup. ShowHelp is passed to
            // that popup. The press is ignored while the renderer is transitioning.
            overlayRoot.AddFeature(
                new UIFeature_Pressable(overlayRoot, UIManagerBase.Actions.Cancel_R3, Buttons.DPadUp, 
                    UIFeature_Pressable.MouseClicks.Any, UIFeature_Pressable.ActiveModes.Always, false,
                    delegate()
                    {
                        if (Renderer.Instance.Transitioning)
                            return;

                        PopUpBoxPrefab.PopUpScrollingText(BookManager.Books[(int)BookManager.BookID.Mapping].GetWholeText(),
                            null, ShowHelp, UIRoot.ClickOutsideActions.Close, 320, 256);
                    }), true);
            
            // The banner is a 192-wide three-slice placed 16 down and centred horizontally. It
            // stays hidden until SetTitle or SetTimer animates it in.
            titleSlice = new ThreeSlice(overlayRoot, "UI/ThreeSlice", "banner_neutral", new Point(0, 16), 192)
                .Align(UIElementBase.Aligns.CenterHorz);
			// The title starts 8 above the banner centre and the timer 8 below. SetTitle and
			// SetTimer later overwrite both Y offsets.
			this.title = new UILabel(titleSlice, "", new Point(0, -8), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Middle, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.Medieval36Brown1, true, drawShadow: true)
                .Align( UIElementBase.Aligns.Center ) as UILabel;
            this.timer = new UILabel(titleSlice, "", new Point(0, 8), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Middle, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.Medieval36Brown1, drawShadow: true)
                .Align( UIElementBase.Aligns.Center ) as UILabel;
			titleSlice.Visible = false;

            // Task rows are stacked down the left edge starting at 54. Each next offset adds the
            // current row's height plus a 4-pixel gap.
            int offset = 54;
            // The pooled list goes back to GlobalObjectPool once the rows are built, so no row may
            // keep a reference to it.
            List<GameTask> tasks = GameStatePlayGame.player.ptm.GetCombatTasks(combat.DungeonType);

            foreach (var task in tasks)
            {
                // Rows are not stored; they stay attached to the overlay root. For example, two
                // rows 20 high sit at offsets 54 and 78.
                UIElementBase taskUI = new Task(overlayRoot, task, offset).Align(UIElementBase.Aligns.Left);
                offset += taskUI.Offset.Height + 4;
            }

            GlobalObjectPool.Return(tasks);
		}

        /// <summary>
        /// The banner is resized to fit the rendered title plus 48 pixels, so a 200-pixel title
        /// gives a 248 by 64 banner. Showing a plain title moves the title to Y 2 and hides the
        /// timer.
        /// </summary>
        public void SetTitle(string title)
        {
            this.title.SetText(title);

            titleSlice.SetSizeAndOriginalSize(new Point(this.title.RenderedWidth + 48, 64));
            titleSlice.AnimateIn(UIElementBase.AnimationTypes.Inertia);
            
            this.title.Offset.Y = 2;
            this.timer.Visible = false;
        }

        /// <summary>
        /// The banner is re-animated on every call. The title moves up to -6 to make room for the
        /// timer at 8, and the number's text comes from StringCache.
        /// </summary>
        public void SetTimer(int seconds)
        {
            titleSlice.AnimateIn(UIElementBase.AnimationTypes.Inertia);
            this.timer.SetText(StringCache.Get(seconds));
            this.timer.Visible = true;
            this.title.Offset.Y = -6;
            this.timer.Offset.Y = 8;
        }

        public void CloseTitle()
        {
            // Only the banner animates out. Its labels' text and offsets stay as they were until
            // the next SetTitle or SetTimer.
            titleSlice.AnimateOut(UIElementBase.AnimationTypes.Inertia, 1f, 1f, 0f, false, false, false);
        }

        /// <summary>
        /// Nothing opens if the combat bans bag drops. During a tutorial, nothing opens if items
        /// are banned or the player holds none; the empty check applies only inside a tutorial. Bag
        /// is replaced on each open.
        /// </summary>
        public void OpenBag(List<PickupableObject> items)
        {
            if (combat.BanBagDrop)
                return;

            if (combat.Tutorial != null)
                if (combat.Tutorial.State.banItems || combat.Player.Items.Count == 0)
                    return;

			SoundManager.PlaySound("Combat_Bag_Open", 1);
            UIRoot bagRoot = (UIRoot)BaseGame.uiManager.AddNewRoot(false, true, true, UIRoot.SoundSets.Default, null);
            bagRoot.CloseOnCancel = UIRoot.CloseStyles.OutAnimateClose;
            bagRoot.BlurGameWorld = combat.Tutorial == null ? Blurer.Modes.Standard : Blurer.Modes.None;
            bagRoot.AnimateIn(UIElementBase.AnimationTypes.Default, 2);
            // A click outside the bag stops processing instead of closing it, so only cancel
            // closes the root.
            bagRoot.ClickOutsideAction = UIRoot.ClickOutsideActions.StopProcessing;
		
			this.Bag = new BagIcon(bagRoot, new Point(128, 160), combat, items);
        }

        /// <summary>
        /// Opens only in combat rooms. The root setup matches OpenBag, but the selector is not
        /// stored and Bag is left unchanged.
        /// </summary>
        public void OpenEffigies()
        {
            if (!combat.CurrentRoom.IsCombatRoom)
                return;

            SoundManager.Play("Combat_Bag_Open");
            UIRoot bagRoot = (UIRoot)BaseGame.uiManager.AddNewRoot(false, true, true, UIRoot.SoundSets.Default, null);
            bagRoot.CloseOnCancel = UIRoot.CloseStyles.OutAnimateClose;
            bagRoot.BlurGameWorld = combat.Tutorial == null ? Blurer.Modes.Standard : Blurer.Modes.None;
            bagRoot.AnimateIn(UIElementBase.AnimationTypes.Default, 2);
            bagRoot.ClickOutsideAction = UIRoot.ClickOutsideActions.StopProcessing;

            new EffigySelector(bagRoot, combat);
        }

        private void ShowHelp()
        {
            // The tutorial root goes below the current root and does not blur, so the scene it
            // labels stays visible.
            UIRoot tutorialRoot = overlayRoot.Manager.InsertNewRootBelowCurrent(true);
            tutorialRoot.BlurGameWorld = Blurer.Modes.None;
            TutorialOverlay tutorial = new TutorialOverlay(tutorialRoot);
            // Node and player positions are halved before use; a node at (200, 120) gets its label
            // at (100, 60).
            tutorial.AddControlLabel(combat.GetNode(CharacterNode.Locations.OpponentLeft).BasePosition.ToPoint() / new Point(2), "UI_Mapping_COMBAT_ENEMY_LEFT", CombatActions.OppLeft, InputIcon.Alts.None);
            tutorial.AddControlLabel(combat.GetNode(CharacterNode.Locations.OpponentTop).BasePosition.ToPoint() / new Point(2), "UI_Mapping_COMBAT_ENEMY_TOP", CombatActions.OppTop, InputIcon.Alts.None);
            tutorial.AddControlLabel(combat.GetNode(CharacterNode.Locations.OpponentBottom).BasePosition.ToPoint() / new Point(2), "UI_Mapping_COMBAT_ENEMY_BOTTOM", CombatActions.OppBottom, InputIcon.Alts.None);
            
            Point above = combat.Player.PositionAboveHead.ToPoint() / new Point(2);
            Point basePos = combat.Player.Position.ToPoint() / new Point(2);

            tutorial.AddControlLabel(above + new Point(0, -32), "UI_Mapping_COMBAT_UP", UIManagerBase.Actions.Up, InputIcon.Alts.LeftStick_Up);
            tutorial.AddControlLabel(basePos + new Point(0, 32), "UI_Mapping_COMBAT_DOWN", UIManagerBase.Actions.Down, InputIcon.Alts.LeftStick_Down);
            // The block label sits midway between the point above the head and the base position.
            tutorial.AddControlLabel((above + basePos) / new Point(2), "UI_Mapping_COMBAT_BLOCK", CombatActions.Block, InputIcon.Alts.None);
            tutorial.AddControlLabel(new Point(128, -38), "UI_Mapping_COMBAT_TOGGLE_WEAPON", CombatActions.ToggleWeapon, InputIcon.Alts.None).Align(UIElementBase.Aligns.TopRight);
            tutorial.AddControlLabel(combat.Player.backpack.drawPosition.ToPoint() / new Point(2), "UI_Mapping_COMBAT_ITEM", CombatActions.Item, InputIcon.Alts.None);
            // The ranged label is added only when the player has a bow. It is placed at the right
            // opponent node and adds a hold-right-click mouse hint.
            if (combat.Player.HasBow)
                tutorial.AddControlLabel(combat.GetNode(CharacterNode.Locations.OpponentRight).BasePosition.ToPoint() / new Point(2), "UI_Mapping_COMBAT_BOW", CombatActions.Ranged, InputIcon.Alts.None, InputIcon.MouseMotions.HoldRightClick);

            tutorialRoot.Manager.RequestCloseRoot();   
        }

		public void Destroy()
        {
            if (overlayRoot != null)
            {
                BaseGame.uiManager.RemoveOverlayRoot(overlayRoot);
                this.overlayRoot = null;
            }
		}

		#endregion
	}
}
