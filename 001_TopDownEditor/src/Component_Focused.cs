/*
 * Decides when a darklight-focused portal object activates, and opens the level exit that leads to
 * its destination. While not Active, each Update call checks the player's lantern, darklight state
 * and whether the object is on screen. On the first interaction that passes the sandbox/map check,
 * Update records an ACTIVATED event and sets Active. It then asks GetPortalTargetExit for an exit.
 * That method turns the parent's CustomData into a level through GetPortalTargetLevel, which needs
 * the matching lens item, and searches the overview map's level links for that destination.
 * DrawDebug reuses the same lookup.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Diagnostics;

namespace TopDownEditor
{
    class Component_Focused
    {
        /// <summary>
        /// These values are compared with the parent's CustomData, so they must match the numbers
        /// set on the parent objects.
        /// </summary>
        private enum PortalDestination
        {
            BRIAR_FAIRWEATHER = 1,
            TIRNANOG = 2,
            BRIAR = 3,
            EVERGREEN = 4,
            VOIDE = 5
        }

        public static bool Debug = false;
        public bool Active;
        private ScriptableGameObject _parent;
        public Component_Focused(ScriptableGameObject parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// target is -1 if the required lens is not held
        /// </summary>
        /// <returns></returns>
        public int GetPortalTargetLevel()
        {
            // Example: CustomData 3 (BRIAR) with Glass_Lens held gives 17. The same CustomData
            // without the lens leaves -1. BRIAR_FAIRWEATHER and BRIAR share both the lens and the
            // target.
            int target = -1;
            if (_parent.CustomData == (int)PortalDestination.TIRNANOG && GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Glass_Lens_TNN))
                target = 56;

            else if (_parent.CustomData == (int)PortalDestination.BRIAR_FAIRWEATHER || _parent.CustomData == (int)PortalDestination.BRIAR)
            {
                if (GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Glass_Lens))
                    target = 17;
            }
            else if (_parent.CustomData == (int)PortalDestination.EVERGREEN && GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Glass_Lens_Evergreen))
                target = 58;

            else if (_parent.CustomData == (int)PortalDestination.VOIDE && GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Glass_Lens_V))
                target = 57;

            return target;
        }

        public ScriptObject_LevelExit GetPortalTargetExit()
        {
            int target = GetPortalTargetLevel();
            if (target == -1)
                return null;

            // The first link whose DestinationID matches wins. No match returns null, so callers
            // must null-check.
            foreach (ScriptObject_LevelExit exit in GameStatePlayGame.Overview.mouseoverMap.LevelLinks)
            {
                if (exit.DestinationID == target)
                    return exit;
            }

            return null;
        }

        internal void Update()
        {
            if (!Active)
            {
                // check for mouse proximity
                bool interact = SlotMappingLight.CanUseDarkLight && GameStatePlayGame.player.HasLanternAndDarklightOn() && _parent.IsOnScreen() && (BaseGame.LastUsedController
                    ? GameStatePlayGame.player.IsLanternFocusedAtPoint(_parent.Location.Center.ToVector2(), false)
                    : GameStatePlayGame.player.IsLanternIntersecting(_parent) && InteractableObject.OnFocusPoint);
                // The darklight, lantern and on-screen conditions are always needed; the last used
                // controller only picks the focused-point test over the intersect-and-focus-point
                // test.
                if (interact)
                {
                    // Outside the sandbox and away from map 6 the interaction is ignored and
                    // Active stays false, so the check repeats on later updates.
                    if (!GameStatePlayGame.saveData.PlayerData.EnteredSandbox && GameStatePlayGame.GetCurrentMapID() != 6)
                    {
                        return;
                    }

                    GameStatePlayGame.player.eventsController.Add(EventType.ACTIVATED, _parent.CustomData);

                    // Active is set before the exit lookup, so the event is recorded once even
                    // when no matching exit exists.
                    Active = true;
                    ScriptObject_LevelExit exit = GetPortalTargetExit();
                    if (exit != null)
                    {
                        exit.SetExitState(true);
                        exit.StartPortalOpenSequence();
                    }
                }
            }
        }

        /// <summary>
        /// Example: 4 gives "EVERGREEN"; 0 or 6 give "Invalid".
        /// </summary>
        internal static string GetDestination(int id)
        {
            if (System.Enum.IsDefined(typeof(PortalDestination), id))
                return ((PortalDestination)id).ToString();

            return "Invalid";
        }

        /// <summary>
        /// The Conditional attribute strips calls from non-DEBUG builds, and the static Debug flag
        /// also gates it at runtime.
        /// </summary>
        [Conditional("DEBUG")]
        public void DrawDebug(BaseGame game)
        {
            if (!Debug)
                return;

            ScriptObject_LevelExit exit = GetPortalTargetExit();
            if (exit == null)
                return;

            Point mousePos = BaseGame.MouseRelativePosition.Location;
            Line line = new Line(GameStatePlayGame.player.MovementComp.Location.Center, mousePos);
            var rect = exit.Location;
            // The line and rectangle turn red when the player-to-mouse line crosses the exit's
            // rectangle, and blue otherwise.
            bool collision = Collisions.LineVsRect(line, rect);
            BaseGame.gameInstance.DrawLine(collision ? Color.Red : Color.Blue, line.Start, line.End, 2f);
            BaseGame.gameInstance.DrawRectOutline(collision ? Color.Red : Color.Blue, rect, 1f);
        }
    }
}
