/*
 * Builds and shows the in-game HUD. The first Open creates two overlay roots and publishes the
 * widgets through static fields: a background root holds this element and most HUD widgets, and a
 * foreground root holds the item popups. Later Open calls reuse those roots, resetting their flags
 * and adding them to the manager again. Every update, enabled or not, recomputes visibility from
 * game state, root flags, a per-frame hide request and Pott's intro progress, and disables the
 * overlay whenever it is hidden.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.NewUI.Overlays
{
    class MainOverlay : UIElementBase
    {
        static MainOverlay mainOverlay;
        /// <summary>
        /// An empty child set up by each constructed MainOverlay.
        /// </summary>
        public static UIElementBase GrowableParent;

		static UIRoot blurRoot;
        static UIRoot upperRoot;
        static SummaryInfo summaryInfo;
        static NPCOverheadManager npcOverhead;
        static InfoButtons infoButtons;
        
        public static Clocks clocks;
        public static FaceButtons faceButtons;
        public static ItemCollection ItemCollection;
        public static PinnedTasks PinnedTasks;
        public static ControlLabels ControlLabels;

        public static BrassDisplay BrassDisplay;
        public static ItemToBuy ItemToBuy;

        /// <summary>
        /// HideForThisFrame lasts only for the update frame it was called in; a caller must repeat
        /// it every frame to keep the HUD hidden.
        /// </summary>
        static int hiddenFrame;
        public static bool HiddenThisFrame
        {
            get
            {
                return hiddenFrame == BaseGame.UpdateFrames;
            }
        }
        public static void HideForThisFrame()
        {
            hiddenFrame = BaseGame.UpdateFrames;
        }

        public static void Open()
        {
			// Widgets are created only once; blurRoot doubles as the marker that this has
			// happened.
			if (blurRoot == null)
            {
                blurRoot = UIManagerBase.Instance.AddNewOverlayRoot(UIRoot.OverlayLayers.Background);
                upperRoot = UIManagerBase.Instance.AddNewOverlayRoot(UIRoot.OverlayLayers.Foreground);
                mainOverlay = new MainOverlay(blurRoot);
                new TargetObject(mainOverlay);
                summaryInfo = new SummaryInfo(mainOverlay);
                npcOverhead = new NPCOverheadManager(mainOverlay);
                PinnedTasks = new PinnedTasks(mainOverlay);
                // Item popups are parented to the foreground root rather than to this element, so
                // they sit outside its visibility switching.
                ItemCollection = new ItemCollection(upperRoot);
                ControlLabels = new ControlLabels(mainOverlay);
                infoButtons = new InfoButtons(mainOverlay);
                faceButtons = new FaceButtons(mainOverlay);
                clocks = new Clocks(mainOverlay);
                BrassDisplay = new BrassDisplay(mainOverlay, new Point(-96, 16), BrassDisplay.Backdrops.MainOverlay, true).Align(Aligns.TopCenter) as BrassDisplay;
                ItemToBuy = new ItemToBuy(mainOverlay);
            }

            // Reset on every Open so that roots released earlier can be shown again; both roots
            // keep updating while a modal is open.
            blurRoot.ReadyToDestroy = false;
            blurRoot.OverlayLayer = UIRoot.OverlayLayers.Background;
            blurRoot.UpdateOverlayEvenDuringModal = true;

            upperRoot.ReadyToDestroy = false;
            upperRoot.OverlayLayer = UIRoot.OverlayLayers.Foreground;
            upperRoot.UpdateOverlayEvenDuringModal = true;
			
            UIManagerBase.Instance.AddOverlayRoot(blurRoot);
            UIManagerBase.Instance.AddOverlayRoot(upperRoot);
        }

        public MainOverlay(UIElementBase parent) : base(parent)
        {
            IgnoreMouseover = true;
            GrowableParent = new UIEmpty(this);
        }

        /// <summary>
        /// Shakes the selected hotbar item and the selected face-button item; the null-conditional
        /// chains do nothing when nothing is selected. Needs Open to have set faceButtons.
        /// </summary>
        public static void ShakeEquippedItem()
        {
            PCHotbar.Instance.SelectedSlot()?.PickupableObject?.Shake();
            faceButtons.SelectedButton()?.PickupableObject?.Shake();
        }
        
        /// <summary>
        /// Relies on Open having created clocks and faceButtons.
        /// </summary>
        public static void NewGame()
        {
            clocks.NewGame();
			faceButtons.DeactivateSlot(false);
        }
        
		/// <summary>
		/// Runs the same check while disabled, so the overlay can turn itself back on once the
		/// conditions clear.
		/// </summary>
		protected override void DisabledUpdate()
		{
            CheckEnabled();
        }

        protected override void Update()
        {
            CheckEnabled();
        }

        void CheckEnabled()
        {
            // Shown only when UI drawing is on and none of these hold: a per-frame hide, a
            // cutscene, screenshot mode, combat, screen entry, a UI screen, no player control, or
            // the Flickering_Grotto map.
            Visible = GameStatePlayGame.DrawUI && !HiddenThisFrame && !GameStatePlayGame.CutsceneMode && !GameStatePlayGame.ScreenshotDevMode && !GameStatePlayGame.combat.Active && !GameStatePlayGame.GameScreenEntry && !GameStatePlayGame.player.IsInUIScreen() && !GameStatePlayGame.player.IsPlayerMode(PlayerMode.NoPlayerControl) && !GameStatePlayGame.IsCurrentMap(LevelLookup.Flickering_Grotto);
			// Any root flagged HideMainOverlay hides it as well.
			foreach (UIRoot root in UIManagerBase.Instance.Roots)
			{
				if(root.HideMainOverlay)
				{
					Visible = false;
				}
			}
            if (HiddenThisFrame)
            {
                Visible = false;
            }

            // Pott is looked up on each check until found, then cached.
            if (pott == null)
            {
                pott = SimManager.TryGettingNPC((int)NPCLookup.Pott);
            }
            if (pott != null)
            {
                // While Pott is on the current map, an intro order not yet in LEFT_INTRO_LEVEL
                // hides the HUD; the scan stops at the first intro order that has reached that
                // state.
                if(pott.CurrentLevel == GameStatePlayGame.GetCurrentMapID())
                {
                    List<SimOrder> potts = pott.BrainOrders.orders;
                    foreach(SimOrder order in potts)
                    {
                        SimOrder_PottIntro intro = order as SimOrder_PottIntro;
                        if(intro != null)
                        {
                            if (intro.TaskState != SimOrder_PottIntro.PottTaskState.LEFT_INTRO_LEVEL)
                            {
                                Visible = false;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
            }
            // A hidden overlay is fully disabled and a shown one fully enabled.
            Disabled = Visible ? DisabledValues.None : DisabledValues.Full;
        }
        ScriptSimBase pott;
    }
}
