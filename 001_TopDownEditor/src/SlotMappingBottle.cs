/*
 * A container slot (bottle or open jar) that collects something by holding the input and pours or
 * releases it by holding again. CollectState moves from HAS_NOTHING to COLLECTING once contents
 * are obtained, to CAN_RELEASE on the following release, and back to HAS_NOTHING when
 * PercentFilled runs out. Collecting needs a hold longer than COLLECT_TIME and takes a nearby
 * bottleable sim first, then a bottleable interactable. Open containers can also scoop poop during
 * any hold. Pouring starts after POUR_STARTUP_TIME and spends one PercentFilled per update into a
 * trough or a ground spill, while a creature is released whole. StreamDrop supplies the falling
 * pixels drawn for the pour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class SlotMappingBottle : SlotMappingBase
    {
        /// <summary>
        /// HAS_NOTHING collects, COLLECTING waits for the collecting press to end, and CAN_RELEASE
        /// pours on the next press.
        /// </summary>
        private enum CollectState
        {
            HAS_NOTHING = 0,
            COLLECTING,
            CAN_RELEASE
        }

        public BottleContent contents = BottleContent.EMPTY;
        /// <summary>
        /// True while PullBack is positive, that is, on every frame of a press except the first.
        /// </summary>
        private bool useInProgress;

        /// <summary>
        /// Static, so every drop from every container shares one colour, and a new collection
        /// recolours drops already falling.
        /// </summary>
        public static Color STREAM_DROP_COLOUR = Color.Blue;

        /// <summary>
        /// Units left to pour. Collection sets 100 for enclosed containers and 200 for open ones,
        /// and each pouring update removes one.
        /// </summary>
        private int PercentFilled;
        private bool Enclosed = true;

        /// <summary>
        /// Seconds of holding before a collection attempt.
        /// </summary>
        private double COLLECT_TIME = 1;

        /// <summary>
        /// Set once a collection or pour has started during a press, and cleared on release. It
        /// hides the progress bar and stops further collection attempts within the same press.
        /// </summary>
        private bool HideBar = false;

        private List<StreamDrop> Drops = new List<StreamDrop>();
        /// <summary>
        /// Seconds of holding before pouring starts. It also drives the tilt animation.
        /// </summary>
        private double POUR_STARTUP_TIME = 0.4;

        internal ScriptSim_Creature creatureContent;

        CollectState collectState = CollectState.HAS_NOTHING;
        /// <summary>
        /// The spill patch fed by the current pour. It is reused while alive and cleared on
        /// release, so each press starts a new patch.
        /// </summary>
        private GroundObject newGround;

        public SlotMappingBottle(string name, int inSprite, bool isEnclosed) : base(name, inSprite)
        {
            // Enclosed decides whether creatures can be caught and which sprite set is drawn.
            this.Enclosed = isEnclosed;
            this.type = AbilityType.Container;
        }

        /// <summary>
        /// The inventory container this mapping uses, null for a stand-alone one.
        /// </summary>
        private ItemContainer container;

        /// <summary>
        /// A mapping for a carried container, starting with what the container holds.
        /// </summary>
        public SlotMappingBottle(ItemContainer inContainer) : this(inContainer.LinkedItemReference.Name, inContainer.LinkedItemReference.spriteIdx, inContainer.Enclosed)
        {
            container = inContainer;
            contents = inContainer.contents;
            PercentFilled = inContainer.PercentFilled;
            creatureContent = inContainer.creatureContent;
        }

        internal override int LinkedItemID
        {
            get { return container != null ? container.LinkedItemID : base.LinkedItemID; }
        }

        /// <summary>
        /// The star rating of the contents, 1 when they have none; set on the container.
        /// </summary>
        internal int StarRating
        {
            // Returns 1 unless there is a container and the contents are honey or yum. The setter
            // writes only to a container and is ignored without one.
            get { return container != null && DoesContentHaveStarRating() ? container.ContentStarRating : 1; }
            set { if (container != null) container.ContentStarRating = value; }
        }

        internal bool DoesContentHaveStarRating()
        {
            return contents == BottleContent.HONEY || contents == BottleContent.YUM;
        }

        /// <summary>
        /// The container, brought up to date with what this mapping holds now.
        /// </summary>
        internal ItemContainer GetContainer()
        {
            // Copies the mapping's live state back first, so the returned container reflects any
            // collecting or pouring done since construction.
            if (container != null)
            {
                container.contents = contents;
                container.PercentFilled = PercentFilled;
                container.creatureContent = creatureContent;
            }
            return container;
        }

        internal override string GetRightBumperAction()
        {
            return "";
        }
        internal override string GetRightTriggerAction()
        {
            return "Contain/Release";
        }

        public override void Draw(BaseGame game, PlayerEntity parent)
        {
            Rectangle itemLocation = new Rectangle();
            // A zero-size rectangle moved to the player's centre, then offset by 16 and 10, places
            // the held item to the side.
            itemLocation.Location += parent.MovementComp.Centre.ToPoint();
            itemLocation.X += 16;
            itemLocation.Y += 10;

            // A held creature's light is drawn even while dodging.
            if (this.creatureContent != null)
                creatureContent.DrawLightOnly((int)parent.MovementComp.Centre.X, (int)parent.MovementComp.Centre.Y);

            for (int i = 0; i < Drops.Count; i++)
                Drops[i].Draw(game);

            if (parent.playerMode != PlayerMode.InDodge)
            {
                // Dictates holding direction
                float playerAngle = parent.MovementComp.FacingDirection.GetAngleForVectorInDegrees();
                float angle = 0;

                // While an empty container is held, it swings from ±90 degrees to 0 over
                // POUR_STARTUP_TIME. For example, facing left at PullBack 0.2 gives -90 + 45 =
                // -45. A full one tips from 0 to -90 (facing left) or +90 (facing right) over the
                // same time and stays tipped after it. With no press and no dodge the angle is 0.
                if (PullBack > POUR_STARTUP_TIME)
                {
                    if(collectState == CollectState.HAS_NOTHING)
                        angle = 0;
                    else
                        angle = (playerAngle > 90 && playerAngle < 270) ? -90 : 90;
                }
                else if (PullBack != -1)
                {
                    if (collectState == CollectState.HAS_NOTHING)
                    {
                        angle = (playerAngle > 90 && playerAngle < 270) ? -90 : 90;
                        
                        if (playerAngle > 90 && playerAngle < 270)
                            angle += (float)(PullBack / POUR_STARTUP_TIME * 90);
                        else
                            angle -= (float)(PullBack / POUR_STARTUP_TIME * 90);
                    }
                    else
                        if (playerAngle > 90 && playerAngle < 270)
                        angle -= (float)(PullBack / POUR_STARTUP_TIME * 90);
                    else
                        angle += (float)(PullBack / POUR_STARTUP_TIME * 90);
                }

                Sprite sprite = GetSpriteForContents();
                // Draws at twice the source size, capped at 32 pixels per side.
                itemLocation.Width = Math.Min(32, sprite.sourcerect.Width * 2);
                itemLocation.Height = Math.Min(32, sprite.sourcerect.Height * 2);

                game.DrawSprite(sprite, itemLocation, Color.White, angle, sprite.GetMiddleOrigin());
            }

            // Outlines a nearby trough only when there is something to pour.
            if (collectState == CollectState.CAN_RELEASE)
            {
                InteractableObject fillable = GameStatePlayGame.FindFillableNearby(parent.MovementComp.Centre);

                if(fillable != null)
                {
                    if(fillable.type == InteractType.Trough)
                    game.DrawRectOutline(Color.Green, fillable.Location);
                }
            }

            if (useInProgress)
            {
                // The bar only shows while collecting, so its fill is hold time over COLLECT_TIME.
                // A 16-pixel-wide player at PullBack 0.5 gets (16 - 2) * 0.5 = 7 pixels. Once the
                // hold passes COLLECT_TIME, HideBar removes it.
                if (HideBar == false && collectState == CollectState.HAS_NOTHING)
                {
                    var barRect = new Rectangle(parent.MovementComp.Location.X, parent.MovementComp.Location.Bottom,
                                            parent.MovementComp.Location.Width, 8);

                    game.DrawColoredRectangle(barRect, Color.Black);

                    barRect.X++;
                    barRect.Y++;
                    barRect.Height -= 2;

                    if(collectState == CollectState.HAS_NOTHING)
                        barRect.Width = (int)((barRect.Width - 2) * (PullBack / COLLECT_TIME));
                    else
                        barRect.Width = (int)((barRect.Width - 2) * (PullBack / POUR_STARTUP_TIME));
                    game.DrawColoredRectangle(barRect, Color.White);
                }

                if (GameStatePlayGame.DrawDebug)
                    game.DrawString(PercentFilled.ToString(), parent.MovementComp.Centre, Color.Blue);
            }
        }

        internal override Sprite GetSprite()
        {
            return GetSpriteForContents();
        }

        /// <summary>
        /// Enclosed containers fall back to their own sprite for contents without a dedicated
        /// sprite, while open ones use a fixed expanded sprite per content with a default for the
        /// rest.
        /// </summary>
        private Sprite GetSpriteForContents()
        {
            if (Enclosed)
            {
                var defaultsprite = UseExpandedSprite ? BaseGame.allSprites.GetExpandedSprite(spriteIdx) : BaseGame.allSprites.sprites[spriteIdx];

                if (contents == BottleContent.HONEY)
                    return BaseGame.allSprites.sprites[332];
                else if (contents == BottleContent.MILK)
                    return BaseGame.allSprites.sprites[331];
                else if (contents == BottleContent.WATER)
                    return BaseGame.allSprites.sprites[330];

                return defaultsprite;
            }
            else
            {
                if (contents == BottleContent.JAM || contents == BottleContent.HONEY)
                    return BaseGame.allSprites.GetExpandedSprite(29239);
                else if (contents == BottleContent.MILK)
                    return BaseGame.allSprites.GetExpandedSprite(29225);
                else if (contents == BottleContent.POOP)
                    return BaseGame.allSprites.GetExpandedSprite(29241);
                else if (contents == BottleContent.FERTILISER)
                    return BaseGame.allSprites.GetExpandedSprite(29241);
                else if (contents == BottleContent.WATER)
                    return BaseGame.allSprites.GetExpandedSprite(29223);

                return BaseGame.allSprites.GetExpandedSprite(29221);
            }
        }

        /// <summary>
        /// Empties the mapping without touching a linked container until GetContainer is next
        /// called.
        /// </summary>
        internal void RemoveContents()
        {
            contents = BottleContent.EMPTY;
            PercentFilled = 0;
            this.collectState = CollectState.HAS_NOTHING;
        }

        protected override void ReactToChargeRelease(PlayerEntity parent)
        {
        }

        protected override void SpecificUpdate(PlayerEntity parent)
        {
            // PullBack is 0 on the press's first frame, so this becomes true from the second
            // frame.
            if (PullBack > 0)
                useInProgress = true;
            else
                useInProgress = false;

            if (PullBack == -1)
            {
                HideBar = false;

                // Releasing after a successful collection arms pouring. Releasing while armed
                // drops the spill patch so the next pour starts a fresh one.
                if (this.collectState == CollectState.COLLECTING)
                    this.collectState = CollectState.CAN_RELEASE;
                else if (this.collectState == CollectState.CAN_RELEASE)
                    newGround = null;
            }

            // UPDATE POUR STREAM
            for (int i = Drops.Count - 1; i >= 0; i--)
            {
                // Iterating backwards keeps RemoveAt from skipping the drop that shifts into the
                // freed index.
                if (Drops[i].Update())
                    Drops.RemoveAt(i);
            }
            // UPDATE POUR STREAM

            if (HideBar == false && collectState == CollectState.HAS_NOTHING && contents == BottleContent.EMPTY)
            {
                TryToCollectSomething(parent);

                // TryToCollectSomething doesn't change collectState, so a successful collection is
                // marked here and the stream colour set to match.
                if (contents != BottleContent.EMPTY)
                {
                    this.collectState = CollectState.COLLECTING;
                    STREAM_DROP_COLOUR = GetColorOfContent();
                }
            }
            else if (collectState == CollectState.CAN_RELEASE)
            {
                if (PullBack > POUR_STARTUP_TIME)
                {
                    HideBar = true;

                    if (creatureContent != null)
                    {
                        // The creature is placed 50 pixels ahead in the facing direction and
                        // handed back to SimManager. The state only returns to HAS_NOTHING through
                        // the PercentFilled check below.
                        BaseGame.AddBanner("Releasing " + creatureContent.Name + "!");

                        creatureContent.moveComp.SetPosition(parent.MovementComp.Centre.X + parent.MovementComp.FacingDirection.X * 50,
                                                            parent.MovementComp.Centre.Y + parent.MovementComp.FacingDirection.Y * 50);
                        creatureContent.Personality.LetOutOfBottle();

                        SimManager.AddTemporarySim(creatureContent);

                        creatureContent = null;
                        contents = BottleContent.EMPTY;
                    }
                    else
                    {
                        // Is there a trough nearby?
                        InteractableObject fillable = GameStatePlayGame.FindFillableNearby(parent.MovementComp.Centre);

                        if (fillable != null && fillable.type == InteractType.Trough)
                        {
                            GameStatePlayGame.player.eventsController.Add(EventType.FILL_TROUGH);
                            fillable.Fill(contents);
                        }
                        else
                        {
                            // A new 12x12 spill patch is centred 10 pixels ahead and pushed down
                            // by GROUND_OFFSET to line up with where drops land. Later updates of
                            // the same pour add liquid to that patch while it is still alive.
                            if (newGround == null || !newGround.Alive)
                            {
                                newGround = new GroundObject(GetSpillType(), new Rectangle((int)(parent.MovementComp.Centre.X + parent.MovementComp.FacingDirection.X * 10) - 6,
                                                    (int)(parent.MovementComp.Centre.Y + parent.MovementComp.FacingDirection.Y * 10) + StreamDrop.GROUND_OFFSET - 6, 12, 12));
                                newGround.GroundColor = GetColorOfContent();

                                GameStatePlayGame.currentMap.AddDynamicGameObject(newGround);
                            }

                            newGround.AddLiquid();
                        }

                        AddToPourStream(parent);
                        // One unit per update, so an enclosed container filled to 100 pours for
                        // 100 updates.
                        PercentFilled--;
                    }

                    if (PercentFilled <= 0)
                    {
                        newGround = null;
                        this.contents = BottleContent.EMPTY;
                        this.collectState = CollectState.HAS_NOTHING;
                    }
                }
                else if (useInProgress)
                {
                    // Between the press starting and POUR_STARTUP_TIME, drops are drawn without
                    // using up contents.
                    AddToPourStream(parent);
                }
            }
        }

        private void AddToPourStream(PlayerEntity parent)
        {
            Drops.Add(new StreamDrop((int)(parent.MovementComp.Centre.X + parent.MovementComp.FacingDirection.X * 10), (int)(parent.MovementComp.Centre.Y + parent.MovementComp.FacingDirection.Y * 10)));
        }

        private void TryToCollectSomething(PlayerEntity parent)
        {
            // After COLLECT_TIME, sims take priority over interactables. Every outcome sets
            // HideBar, so one press makes at most one attempt. When a creature can't be bottled
            // there is no banner and the contents stay empty.
            if (PullBack > COLLECT_TIME)
            {
                HideBar = true;

                ScriptSimBase scriptSim = SimManager.FindBottleableSimNearby(parent.MovementComp.Centre, Enclosed);

                if (scriptSim == null)
                {
                    // Is there an interactable nearby?
                    ScriptableGameObject obj = GameStatePlayGame.FindBottleableInteractableNearby(parent.MovementComp.Centre, Enclosed);

                    if (obj == null)
                    {
                        BaseGame.AddBanner("Collected nothing in " + this.Name);
                        this.contents = BottleContent.EMPTY;
                        return;
                    }
                    else
                    {
                        CollectFromInteractable(obj as InteractableObject);
                        return;
                    }
                }

                if (scriptSim is ScriptSim_Animal)
                {
                    BaseGame.AddBanner("Collected milk in " + this.Name);
                    this.contents = BottleContent.MILK;

                    if (Enclosed)
                        PercentFilled = 100;
                    else
                        PercentFilled = 200;
                }
                else if (scriptSim is ScriptSim_Creature)
                {
                    if (Enclosed)
                    {
                        ScriptSim_Creature creature = scriptSim as ScriptSim_Creature;

                        if (creature.CanPutInBottle(Enclosed))
                        {
                            BaseGame.AddBanner("Collected " + creature.Name + " in " + this.Name);

                            this.creatureContent = creature;
                            SimManager.RemoveTemporarySim(creature);
                            this.contents = BottleContent.CREATURE;
                        }
                    }
                    else
                    {
                        this.contents = BottleContent.EMPTY;
                        BaseGame.AddBanner("Couldn't catch " + scriptSim.Name + " as container is not sealable!");
                    }
                }
                else
                {
                    this.contents = BottleContent.EMPTY;
                    BaseGame.AddBanner("Found " + scriptSim.Name + " but couldn't collect!");
                }
            }
            else if (PullBack > 0 && !Enclosed)
            {
                // Can we pick up poop?
                bool poop = GameStatePlayGame.currentMap.FindAndRemoveOnePoop(new Rectangle(parent.MovementComp.Location.X - 50,
                                                    parent.MovementComp.Location.Y - 50, parent.MovementComp.Location.Width + 100, parent.MovementComp.Location.Height + 100));

                if (poop)
                    this.contents = BottleContent.POOP;
            }
        }

        public void CollectFromInteractable(InteractableObject interactable)
        {
            if (interactable != null)
            {
                if (interactable.type == InteractType.BeeHive)
                {
                    // Each honey collection lowers the hive's CollectLevel by 20, and a hive at 0
                    // or below gives nothing.
                    if (interactable.CollectLevel > 0)
                    {
                        ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseNeutral, "Filled " + Name, "You collected some honey!");
                        this.contents = BottleContent.HONEY;
                        interactable.CollectLevel -= 20;
                    }
                    else
                    {
                        ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseError, "Nothing to collect", "");
                        this.contents = BottleContent.EMPTY;
                    }
                }
                else if (interactable.type == InteractType.JamMachine)
                {
                    GameStatePlayGame.player.eventsController.Add(EventType.MAKE);

                    ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseNeutral, "Filled " + Name, "You collected some jam!");
                    this.contents = BottleContent.JAM;
                }
                else if (interactable.type == InteractType.Well)
                {
                    GameStatePlayGame.player.eventsController.Add(EventType.COLLECT_WATER);
                    ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseNeutral, "Filled " + Name, "You collected some water!");
                    this.contents = BottleContent.WATER;
                }
                else if (interactable.type == InteractType.CompostHeap)
                {
                    ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseNeutral, "Filled " + Name, "You collected some fertiliser!");
                    this.contents = BottleContent.FERTILISER;
                }

                // The fill amount is set whenever an interactable is given, even when nothing was
                // collected or the type matched no branch.
                if (Enclosed)
                    PercentFilled = 100;
                else
                    PercentFilled = 200;
            }
        }

        /// <summary>
        /// Wraps CollectFromInteractable with the state change that SpecificUpdate otherwise makes.
        /// It is for callers outside the hold-to-collect path.
        /// </summary>
        internal void TryToCollectFromInteractable(InteractableObject interactableObject)
        {
            CollectFromInteractable(interactableObject);

            if (contents != BottleContent.EMPTY)
            {
                this.collectState = CollectState.COLLECTING;
                STREAM_DROP_COLOUR = GetColorOfContent();
            }
            else
                ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseError, "Nothing to collect", "");
        }

        private SpillType GetSpillType()
        {
            switch (contents)
            {
                case BottleContent.HONEY:
                    return SpillType.HONEY;

                case BottleContent.JAM:
                    return SpillType.JAM;
                case BottleContent.MILK:
                    return SpillType.MILK;
                case BottleContent.WATER:
                    return SpillType.WATER;
                case BottleContent.FERTILISER:
                    return SpillType.FERTILISER;
                default:
                    // Contents without a spill type of their own, such as poop, spill as honey,
                    // while GetColorOfContent gives them black.
                    return SpillType.HONEY;
            }
        }

        private Color GetColorOfContent()
        {
            switch (contents)
            {
                case BottleContent.HONEY:
                    return Color.Gold;
                case BottleContent.JAM:
                    return Color.Red;
                case BottleContent.MILK:
                    return Color.White;
                case BottleContent.WATER:
                    return GameStatePlayGame.WATER_COLOR;
                case BottleContent.FERTILISER:
                    return Color.Brown;
                default:
                    return Color.Black;
            }
        }
    }

    /// <summary>
    /// One pixel-high falling drop of the pour stream, drawn in the shared STREAM_DROP_COLOUR.
    /// </summary>
    public class StreamDrop
    {
        Rectangle position;

        public static int GROUND_OFFSET = 40;

        int maximum;

        public StreamDrop(int x, int y)
        {
            this.position.X = x;
            this.position.Y = y;
            this.position.Width = 3;
            this.position.Height = 1;
            // The drop falls GROUND_OFFSET pixels from where it was made.
            this.maximum = position.Y + GROUND_OFFSET;
        }

        /// <summary>
        /// Moves down one pixel per call and returns true for removal once past its maximum.
        /// Starting at y 100, it is removed on the 41st call at y 141.
        /// </summary>
        public bool Update()
        {
            this.position.Y++;

            if(this.position.Y > maximum)
                return true;

            return false;
        }

        internal void Draw(BaseGame game)
        {
            game.DrawColoredRectangle(this.position, SlotMappingBottle.STREAM_DROP_COLOUR);
        }
    }
}
