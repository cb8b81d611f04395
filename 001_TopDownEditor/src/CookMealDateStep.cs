/*
 * Defines four kinds of date step. Each one drives a single stage of a date from its Update method
 * and sets the inherited Finished flag when that stage is done. The cook-meal and gift steps wait
 * for a gift from the player to this NPC, which they read from ScriptedSequenceManager. The visit
 * and show steps wait for the player to enter a trigger area on the step's level, then walk the
 * NPC there and have it speak. Every step adds one ADORING reaction to the NPC's opinion when it
 * completes, and ShouldFollow reports whether the player is away from where that step takes place.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    /// <summary>
    /// Runs as a small state machine. It stays in Wait_For_Gift until a cooked gift arrives, then
    /// in React until the player is back in FreeMove mode, then moves to Finish, where Update does
    /// nothing further.
    /// </summary>
    public class CookMealDateStep : DateStep
    {
        private enum CookingProcess
        {
            Wait_For_Gift,
            React,
            Finish
        }

        /// <summary>
        /// Starts at Wait_For_Gift, the enum's default value, because nothing assigns it before the
        /// first Update.
        /// </summary>
        private CookingProcess cookingProcess;
        private bool cookingComment;

        public CookMealDateStep() { }

        public CookMealDateStep(ScriptSim_NPC npc) : base(npc) { }

        public CookMealDateStep(ScriptSim_NPC npc, DateStep step) : base(npc, step) 
        {
            // Level 0 ties this step to map ID 0, so IsInRightLevel holds only while that map is
            // current. The other constructors keep the base default of -1, which matches any map.
            AssociatedLevel = 0;
        }

        internal override string GetShortDescription()
        {
            return TextManager.Get("DateTaskCook");
        }

        internal override void Update()
        {
            // Nothing advances while another map is current; the state is kept and resumes when
            // the player returns.
            if (IsInRightLevel())
            {
                switch (cookingProcess)
                {
                    case CookingProcess.Wait_For_Gift:

                        // Only while the player is inside the house does the NPC walk to a fixed
                        // tile, converted to world coordinates, and face along positive X once it
                        // arrives.
                        if (IsInPlayerHouse())
                        {
                            NPC.Move(TopDownMap.ToWorldPoint(new Point(82, 30)));
                            if (NPC.HasReachedDestination())
                            {
                                // this probably will cause a poor facing to continue for other reasons
                                // means they don't face the screen when standing at their chair
                                NPC.moveComp.SetFacing(new Vector2(1, 0));
                            }
                        }

                        // The gift counts only when the manager's character ID is this NPC, a gift
                        // ID is recorded (-1 means none) and the item passes the COOKED filter.
                        // Any other gift leaves the state unchanged.
                        if (ScriptedSequenceManager.characterID == NPC.UniqueID && ScriptedSequenceManager.GiftRecievedID != -1 && Component_Inventory.MatchesFilter(LootManager.FullItemLookup[ScriptedSequenceManager.GiftRecievedID], FilterForItems.COOKED))
                        {
                            string dialogue;                            
                            if (LootManager.FullItemLookup[ScriptedSequenceManager.GiftRecievedID].IsItemID(ItemLookup.Mess))
                            {
                                dialogue = "CookedMealReactionPoor";
                            }
                            else
                            {
                                // Next(10) returns 0 to 9, so 0, 1 and 2 give the good reaction (3
                                // in 10) and the other seven give the ok reaction. A Mess item
                                // always gives the poor one.
                                dialogue = BaseGame.randgenerator.Next(10) < 3 ? "CookedMealReactionGood" : "CookedMealReactionOk";
                            }
                            GameStatePlayGame.player.TalkToPlayer(NPC, dialogue, false, false, true, false, TopDownEditor.NewUI.DialogueBox.Colors.Neutral);
                            cookingProcess = CookingProcess.React;
                        }
                        break;
                    case CookingProcess.React:
                        // Completion waits until the player is in FreeMove mode again after
                        // TalkToPlayer. The opinion boost and Finished are applied only once,
                        // because the state then moves on to Finish.
                        if (GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                        {
                            NPC.Opinion.AddReaction(OpinionType.ADORING, 1.0f, aftereffect: 1);
                            Finished = true; // well, might want another dialogue, the next button will decide on the end prompt after that for some reason
                            cookingProcess = CookingProcess.Finish;
                        }
                        break;
                }
            }      
        }

        internal override bool ShouldFollow()
        {
            // True while the player is outside the house and false once inside.
            return !IsInPlayerHouse();
        }

        private bool IsInPlayerHouse()
        {
            // Compares the player's collision rectangle, not the NPC's position, with the house
            // rectangle.
            return GameStatePlayGame.player.MovementComp.ActualCollision.Intersects(GameStatePlayGame.PlayerHouse);
        }
    }

    /// <summary>
    /// DatePlaceManager supplies the target polygon, its level and an optional hint text group for
    /// the NPC's region. The player must reach the polygon, and then the NPC pathfinds to its
    /// centre and reacts once.
    /// </summary>
    public class VisitPlaceDateStep : DateStep
    {
        private bool sayThing = false;
        private DrawablePolygon drawablePolygon;

        /// <summary>
        /// Because of XmlIgnore, the polygon is not written when a step is serialized. A
        /// deserialized step therefore keeps this default rectangle, while hint and
        /// AssociatedLevel, as public fields, are restored.
        /// </summary>
        [XmlIgnore]
        public Polygon triggerArea = new Polygon(new Rectangle(6384, 3170, 230, 198));

        /// <summary>
        /// Counts Update calls until the NPC nags the player. The first nag comes after 1000 calls,
        /// and later ones after a random 1000 to 2999 calls.
        /// </summary>
        private int patienceCounter = 1000; 
        public string hint = "";

        public VisitPlaceDateStep() { }
        public VisitPlaceDateStep(ScriptSim_NPC npc) : base(npc) { }

        public VisitPlaceDateStep(ScriptSim_NPC npc, DateStep step, RegionRep region) : base(npc, step)
        {
            triggerArea = DatePlaceManager.GetLocationForRegion(region, out AssociatedLevel, out hint);
        }        

        internal override string GetShortDescription()
        {           
            return string.IsNullOrEmpty(hint) ? "Visit a place in " + GameStatePlayGame.Overview.MapLookup[AssociatedLevel].LevelName : TextManager.GiveMeRandomTextFromGroup(hint);
        }

        internal override void Update()
        {
            // Counts down on every Update, even on the wrong level, so the reminders continue
            // while the player is elsewhere.
            patienceCounter--;
            if (patienceCounter <= 0)
            {
                // With no hint, a red banner names only the level. Otherwise the NPC queues a
                // random line from the hint's text group.
                if (string.IsNullOrEmpty(hint))
                {
                    BaseGame.AddBanner("We need to get to <HINT NOT FOUND> in " + GameStatePlayGame.Overview.MapLookup[AssociatedLevel].LevelName, Color.Red);
                }
                else
                {
                    NPC.talkComponent.AddDialogue(TextManager.GiveMeRandomTextFromGroup(hint, NPC));
                }
                // Next(1000, 3000) never returns 3000.
                patienceCounter = BaseGame.randgenerator.Next(1000, 3000);
            }

            if (IsInRightLevel())
            {
                if (IsRightLocation())
                {
                    // DatePlaceManager returns -1 when no place exists for the region or for its
                    // VALE fallback. In that case the NPC is not moved and sayThing stays false.
                    if (AssociatedLevel != -1) // this would only happen if there was no place for that region
                    {
                        NPC.Move(triggerArea.Center.X, triggerArea.Center.Y, SimMovementPathingType.Pathfinding);
                        // Turned off while the NPC walks to the spot and back on once it has
                        // arrived. End also turns it back on in case the step is replaced
                        // mid-walk.
                        NPC.SetStopByPlayerTarget(false);
                        if (NPC.HasReachedDestination())
                        {
                            NPC.moveComp.TurnToFaceObject(GameStatePlayGame.player.MovementComp.Centre);
                            // The reaction dialogue and the ADORING reaction fire only on the
                            // first Update that finds the NPC at its destination.
                            if (!sayThing)
                            {
                                GameStatePlayGame.player.TalkToPlayer(NPC, "VisitPlaceReaction", false, false, true, false, TopDownEditor.NewUI.DialogueBox.Colors.Neutral);
                                NPC.Opinion.AddReaction(OpinionType.ADORING, 1.0f, aftereffect: 1);
                                sayThing = true;
                            }
                            NPC.SetStopByPlayerTarget(true);
                        }
                    }

                    // Completion needs the player to still be inside the area and in FreeMove mode
                    // after the reaction.
                    if (sayThing && GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                    {
                        Finished = true; // well, might want another dialogue, the next button will decide on the end prompt after that for some reason
                    }
                }
                // The outline is built lazily the first time the area's bounds meet the camera
                // window. It is then updated only while the area is visible and the player is on
                // the right level.
                if (triggerArea.Bounds.Intersects(BaseGame.CameraWindowRect))
                {
                    if (drawablePolygon == null)
                    {
                        drawablePolygon = new DrawablePolygon(triggerArea, 24, 1, 40);
                    }
                    drawablePolygon.Update(true);
                }
            }
        }

        internal override void End()
        {
            // Restores the stop-by-player setting, which Update may have left off if the step ends
            // early.
            NPC.SetStopByPlayerTarget(true);
        }

        private bool IsRightLocation()
        {
            // Tests the player's collision rectangle against the polygon using
            // IntersectsSmallerRect.
            return triggerArea.IntersectsSmallerRect(GameStatePlayGame.player.MovementComp.ActualCollision);
        }

        internal override void Draw(BaseGame game)
        {
            // Debug overlay that draws only the polygon's bounding rectangle, in half-transparent
            // green with a one-pixel outline.
            if (GameStatePlayGame.DrawDebug)
            {
                game.DrawColoredRectangle(triggerArea.Bounds, Color.Green * 0.5f);
                game.DrawRectOutline(Color.Green, triggerArea.Bounds, 1);
            }
        }

        internal override bool ShouldFollow()
        {
            return !IsRightLocation();
        }
    }

    /// <summary>
    /// Works like the visit step, but uses a hard-coded rectangle per region, and the NPC walks to
    /// the rectangle's top-left corner (X, Y) rather than its centre.
    /// </summary>
    public class GoToShowDateStep : DateStep
    {
        private bool sayThing = false;
        private Polygon polygon;
        private DrawablePolygon drawablePolygon;

        public Rectangle triggerArea = new Rectangle(6384, 3170, 230, 198);

        public GoToShowDateStep() { }
        public GoToShowDateStep(ScriptSim_NPC npc) : base(npc) { }

        public GoToShowDateStep(ScriptSim_NPC npc, DateStep step, RegionRep region) : base(npc, step)
        {
            // Each listed region sets a level and a rectangle. DEEPSTONE, PINEHAVEN and any
            // unlisted value keep the base AssociatedLevel of -1 and the default rectangle, so
            // IsInRightLevel passes on every map and the movement and reaction block is skipped.
            switch (region)
            {
                case RegionRep.VALE:
                    AssociatedLevel = 2;
                    triggerArea = new Rectangle(6384, 3170, 230, 198);
                    break;
                case RegionRep.SUMMERDOWN:
                    AssociatedLevel = 20;
                    triggerArea = new Rectangle(3778, 7191, 401, 293);
                    break;
                case RegionRep.MELLOWFIELDS:
                    AssociatedLevel = 27;
                    triggerArea = new Rectangle(5450, 4741, 525, 287);
                    break;
                case RegionRep.WOEMARSH:
                    AssociatedLevel = 42;
                    triggerArea = new Rectangle(6927, 6198, 361, 308);
                    break;
                case RegionRep.DEEPSTONE:
                case RegionRep.PINEHAVEN:
                    break;
            }
        }        

        internal override string GetShortDescription()
        {
            return TextManager.Get("DateTaskShow");
        }

        internal override void Update()
        {
            if (IsInRightLevel())
            {
                if (IsRightLocation())
                {
                    if (AssociatedLevel != -1) // this would only happen if there was no place for that region
                    {
                        NPC.Move(triggerArea.X, triggerArea.Y, SimMovementPathingType.Pathfinding);
                        if (NPC.HasReachedDestination())
                        {
                            NPC.moveComp.TurnToFaceObject(GameStatePlayGame.player.MovementComp.Centre);
                            // The dialogue and the ADORING reaction fire only on the first
                            // arrival; sayThing then allows completion once the player is in
                            // FreeMove mode.
                            if (!sayThing)
                            {
                                GameStatePlayGame.player.TalkToPlayer(NPC, "VisitShowReaction", false, false, true, false, TopDownEditor.NewUI.DialogueBox.Colors.Neutral);
                                NPC.Opinion.AddReaction(OpinionType.ADORING, 1.0f, aftereffect: 1);
                                sayThing = true;
                            }
                        }
                    }

                    if (sayThing && GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                    {
                        Finished = true; // well, might want another dialogue, the next button will decide on the end prompt after that for some reason
                    }
                }
                if (triggerArea.Intersects(BaseGame.CameraWindowRect))
                {
                    // Builds an oval polygon from the rectangle the first time the area comes into
                    // view, then reuses it.
                    if (polygon == null)
                    {
                        polygon = Polygon.CreateForOval(triggerArea);
                        drawablePolygon = new DrawablePolygon(polygon, 24, 1, 40);
                    }
                    drawablePolygon.Update(true);
                }
            }            
        }

        private bool IsRightLocation()
        {
            // A plain rectangle intersection between the player's collision rectangle and the
            // trigger rectangle.
            return GameStatePlayGame.player.MovementComp.ActualCollision.Intersects(triggerArea);
        }

        internal override void Draw(BaseGame game)
        {
            if (GameStatePlayGame.DrawDebug)
            {
                game.DrawColoredRectangle(triggerArea, Color.Green * 0.5f);
                game.DrawRectOutline(Color.Green, triggerArea, 1);
            }
        }

        internal override bool ShouldFollow()
        {
            return !IsRightLocation();
        }
    }

    /// <summary>
    /// Completes on the first Update after any gift from the player to this NPC is recorded. There
    /// is no item filter and no level check, since this step never calls IsInRightLevel.
    /// </summary>
    public class GetGiftDateStep : DateStep
    {
        public GetGiftDateStep() { }
        public GetGiftDateStep(ScriptSim_NPC npc) : base(npc) { }
        public GetGiftDateStep(ScriptSim_NPC npc, DateStep step) : base(npc, step) { }

        internal override string GetShortDescription()
        {
            return TextManager.Get("DateTaskGift");
        }

        internal override void Update()
        {
            if (ScriptedSequenceManager.characterID == NPC.UniqueID && ScriptedSequenceManager.GiftRecievedID != -1)
            {
                GameStatePlayGame.player.TalkToPlayer(NPC, "DateGiftReaction", false, false, true, false, TopDownEditor.NewUI.DialogueBox.Colors.Neutral);
                NPC.Opinion.AddReaction(OpinionType.ADORING, 1.0f, aftereffect: 1);                
                Finished = true;
            }
        }

        internal override bool ShouldFollow()
        {
            // Always false, so this step never asks for following.
            return false;
        }
    }
}
