using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using TopDownEditor.NewUI.Prefabs;
using TopDownEditor.NewUI.Screens;

namespace TopDownEditor
{
    /// <summary>
    /// A world object the player (and sims) can use: beds, signs, shop plinths, larders, farm
    /// plots, fruit trees, gates and so on; type says which. The player may use it while they
    /// stand in its trigger area (relative to Location; the whole object when the area is empty),
    /// and sims walk to its nav point. Components are made in Init from the type: a stall for
    /// plinths, a growable for farm plots, a gate for gates, a spawn for ponds and hives.
    /// </summary>
    public class InteractableObject : ScriptableGameObject, IBubbleHelp
    {
        /// <summary>
        /// Bees fill a hive up to this; sims collect honey from it.
        /// </summary>
        public const int HIVE_MAX_CAPACITY = 100;
        /// <summary>
        /// CollectLevel of a shop sign the player opened by hand; opening hours then leave it
        /// open.
        /// </summary>
        public const int MANUAL_SIGN_OPEN_STATE = 1;
        /// <summary>
        /// The radius of a brazier's light when it is lit.
        /// </summary>
        private const int BRAZIER_LIGHT_RADIUS = 300;

        /// <summary>
        /// True while the lantern's focus sits on an object's focus point, which portals and
        /// henge stones need before they react.
        /// </summary>
        public static bool OnFocusPoint;

        public InteractType type;
        public List<SpriteForObject> ObjectSprites = new List<SpriteForObject>();
        public bool ExpandedSprite;
        public bool UseSpriteAlpha;
        /// <summary>
        /// Where sims stand to use the object, relative to Location.
        /// </summary>
        public Point relativeNavPoint;
        /// <summary>
        /// Where the player can use the object, relative to Location.
        /// </summary>
        public Rectangle triggerArea;
        /// <summary>
        /// Where a shaken tree drops its fruit, relative to Location.
        /// </summary>
        public Rectangle treeShakeArea;
        public string Message;
        public string InteractMessageOverride;
        public int BookID;
        public int GrowingPreset = -1;
        public int GrowingStage;
        public int SpawnPreset;
        public int LootTableIdx;
        public int HoursToRefresh = 24;
        public int InitialRefreshTime;
        public int RefreshProbability = 100;
        public bool Open;
        public int CollectLevel;
        public bool HasCollectables;
        public int KegContent = -1;
        /// <summary>
        /// The item (and its rating) a shop lode or an offering bowl holds; -1 for none.
        /// </summary>
        public int ContentItemID = -1;
        public int ContentRating;
        public Component_Stall stall;
        public Component_Gate gate;

        [XmlIgnore]
        public Component_Growable growable;
        [XmlIgnore]
        internal Component_Spawn Spawn;
        [XmlIgnore]
        public Component_Kynseed kynseed;
        [XmlIgnore]
        internal Component_Trough troughComp;
        [XmlIgnore]
        internal Component_Focused focusComp;
        [XmlIgnore]
        public bool Occupied;
        [XmlIgnore]
        public int PickupID = -1;
        /// <summary>
        /// How far above the object the target arrow sits beyond its usual place.
        /// </summary>
        [XmlIgnore]
        public int AdditionalTargetArrowOffset;
        /// <summary>
        /// The object's trigger area in world coordinates.
        /// </summary>
        [XmlIgnore]
        public Rectangle actualTriggerArea;
        [XmlIgnore]
        public float SpriteAlpha = 1f;
        /// <summary>
        /// How high the object floats above its place, drawn as an upward offset.
        /// </summary>
        [XmlIgnore]
        protected internal float height;
        /// <summary>
        /// Which of ObjectSprites is drawn: a goddess statue's 0 is undiscovered, 1 discovered,
        /// 2 given today's offering (the last one present stands in for a missing one).
        /// </summary>
        private int spriteState;

        private ScriptSimBase occupier;
        private int hoursSinceRefresh;

        public Component_Stall Stall
        {
            get { return stall; }
        }

        public InteractableObject()
        {
            Drawable = true;
            Updateable = true;
        }

        /// <summary>
        /// A placed copy of a prefab's object.
        /// </summary>
        public InteractableObject(InteractableObject existing, Point location)
        {
            Copy(existing);
            Location.Location = location;
            type = existing.type;
            HomeID = existing.HomeID;
            CustomData = existing.CustomData;
            foreach (SpriteForObject sprite in existing.ObjectSprites)
            {
                ObjectSprites.Add(new SpriteForObject(sprite));
            }
            ExpandedSprite = existing.ExpandedSprite;
            UseSpriteAlpha = existing.UseSpriteAlpha;
            relativeNavPoint = existing.relativeNavPoint;
            triggerArea = existing.triggerArea;
            treeShakeArea = existing.treeShakeArea;
            Message = existing.Message;
            InteractMessageOverride = existing.InteractMessageOverride;
            BookID = existing.BookID;
            GrowingPreset = existing.GrowingPreset;
            GrowingStage = existing.GrowingStage;
            SpawnPreset = existing.SpawnPreset;
            LootTableIdx = existing.LootTableIdx;
            HoursToRefresh = existing.HoursToRefresh;
            InitialRefreshTime = existing.InitialRefreshTime;
            RefreshProbability = existing.RefreshProbability;
            Open = existing.Open;
            CollectLevel = existing.CollectLevel;
            if (existing.stall != null)
            {
                stall = new Component_Stall(existing.stall, this);
            }
            if (existing.gate != null)
            {
                gate = new Component_Gate() { OpenSprite = existing.gate.OpenSprite, ClosedSprite = existing.gate.ClosedSprite, Offset = existing.gate.Offset };
            }
        }

        internal static string[] GetTypes()
        {
            List<string> types = new List<string>();
            foreach (InteractType t in Enum.GetValues(typeof(InteractType)))
            {
                if (t != InteractType.MAX)
                {
                    types.Add(t.ToString());
                }
            }
            return types.ToArray();
        }

        /// <summary>
        /// index is a position in GetTypes, whose order the editor's dropdown shows.
        /// </summary>
        internal void SetType(int index)
        {
            type = (InteractType)Enum.Parse(typeof(InteractType), GetTypes()[index]);
            SetupTypeComponents();
        }

        public override void Init()
        {
            base.Init();
            SetupTypeComponents();
            hoursSinceRefresh = InitialRefreshTime;
            HasCollectables = type == InteractType.TreeShake && InitialRefreshTime >= HoursToRefresh;
        }

        /// <summary>
        /// Sets CustomData (a sign's text index, a portal's destination) before the usual Init.
        /// </summary>
        internal void Init(int customData)
        {
            CustomData = customData;
            Init();
        }

        private void SetupTypeComponents()
        {
            switch (type)
            {
                case InteractType.ShopPlinth:
                case InteractType.PetPlinth:
                case InteractType.Stall:
                case InteractType.LemonadeStand:
                case InteractType.BiddingPlatform:
                    if (stall == null)
                    {
                        stall = new Component_Stall();
                    }
                    stall.Setup(this);
                    break;
                case InteractType.FarmableArea:
                case InteractType.AutoGrower:
                    growable = new Component_Growable(this, GrowingPreset, GrowingStage, type == InteractType.AutoGrower);
                    break;
                case InteractType.Gate:
                case InteractType.Door:
                    if (gate == null)
                    {
                        gate = new Component_Gate();
                    }
                    gate.Init();
                    break;
                case InteractType.Pond:
                case InteractType.BeeHive:
                    if (SpawnPreset >= 0 && SpawnPreset < SpawnPresetManager.Presets.Count)
                    {
                        Spawn = SpawnPresetManager.CreateBasedOnPreset(this);
                    }
                    break;
                case InteractType.GluttonTrough:
                    troughComp = new Component_Trough(this);
                    break;
                case InteractType.Teleporter:
                case InteractType.Rootway:
                case InteractType.HengeStone:
                    focusComp = new Component_Focused(this);
                    break;
                case InteractType.OfferingPlinth:
                    if (IsGoddessStatue() && GameStatePlayGame.saveData != null)
                    {
                        PlayerSavedData psd = GameStatePlayGame.saveData.PlayerData;
                        spriteState = !psd.GoddessStatuePlacesVisited.Contains(GameStatePlayGame.GetCurrentMapID()) ? 0 : (psd.MadeOffering && GameStatePlayGame.IsGoddessDay() ? 2 : 1);
                    }
                    break;
                case InteractType.PLANT:
                    // The family's kynseed tree grows from its plant once it has been planted.
                    if (GameStatePlayGame.saveData != null && GameStatePlayGame.saveData.PlayerData.KynseedPlanted)
                    {
                        kynseed = new Component_Kynseed(UniqueID);
                    }
                    break;
            }
        }

        public override bool EquivalentTo(object obj)
        {
            InteractableObject targ = obj as InteractableObject;
            if (targ != null && base.EquivalentTo(obj))
            {
                return type == targ.type && ExpandedSprite == targ.ExpandedSprite && ObjectSprites.Count == targ.ObjectSprites.Count
                    && (ObjectSprites.Count == 0 || ObjectSprites[0].SpriteIdx == targ.ObjectSprites[0].SpriteIdx);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal override bool ShouldSave()
        {
            // Interactables keep their state (growth, stock, open or shut) between visits.
            return true;
        }

        internal override string GetObjectInfo()
        {
            return "Interact-" + type;
        }

        internal override bool HasSecondThing()
        {
            return true;
        }

        public override bool IntersectsSecondThing(Rectangle mouseRelativePosition)
        {
            return GetTriggerArea().Intersects(mouseRelativePosition);
        }

        internal override void MoveSecondThing(int x, int y)
        {
            triggerArea.X += x;
            triggerArea.Y += y;
        }

        internal override void UpdateSecondThingSize(int width, int height)
        {
            triggerArea.Width = width > 0 ? width : 1;
            triggerArea.Height = height > 0 ? height : 1;
        }

        private Rectangle GetTriggerArea()
        {
            if (triggerArea.Width <= 0 || triggerArea.Height <= 0)
            {
                return Location;
            }
            return new Rectangle(Location.Location + triggerArea.Location, triggerArea.Size);
        }

        public Point GetNavPoint()
        {
            return Location.Location + relativeNavPoint;
        }

        public override void Update()
        {
            actualTriggerArea = GetTriggerArea();
            if (GameStatePlayGame.player != null && GameStatePlayGame.player.MovementComp.Intersects(actualTriggerArea) && CanInteract())
            {
                GameStatePlayGame.player.InteractAvailable(this);
            }

            if (UseSpriteAlpha && GameStatePlayGame.player != null)
            {
                // The object fades while the player is behind it, so they stay visible.
                bool behind = GameStatePlayGame.player.MovementComp.Intersects(Location) && GameStatePlayGame.player.MovementComp.Location.Bottom < GetMaxHeight();
                SpriteAlpha = MathHelper.Clamp(SpriteAlpha + (behind ? -0.05f : 0.05f), 0.4f, 1f);
            }

            growable?.Update();
            Spawn?.Update();
            kynseed?.Update(Location, this);
            troughComp?.Update(Location.Location);
            focusComp?.Update();
            BounceUpdate();
        }

        private bool CanInteract()
        {
            if (stall != null)
            {
                return stall.CanInteract();
            }
            if (type == InteractType.TreeShake)
            {
                return CanTreeShake();
            }
            return true;
        }

        public override void Draw(BaseGame game)
        {
            if (gate != null)
            {
                gate.Draw(game, this);
            }
            else if (ObjectSprites.Count > 0)
            {
                Sprite sprite = ObjectSprites[Math.Min(spriteState, ObjectSprites.Count - 1)].GetSprite(ExpandedSprite);
                if (sprite != null)
                {
                    Rectangle dest = new Rectangle(Location.X, Location.Y - (int)height, Location.Width, Location.Height);
                    game.DrawSprite(sprite, dest, Color.White * (UseSpriteAlpha ? SpriteAlpha : 1f), HorizontalFlip);
                }
            }
            if (ContentItemID != -1 && ContentItemID < LootManager.FullItemList.Count)
            {
                Sprite item = BaseGame.allSprites.GetExpandedSprite(LootManager.FullItemList[ContentItemID].spriteIdx);
                game.DrawSprite(item, new Rectangle(Location.Center.X - item.sourcerect.Width, Location.Y - item.sourcerect.Height, item.sourcerect.Width * 2, item.sourcerect.Height * 2), Color.White);
            }
            stall?.Draw(game);
            troughComp?.Draw(game, Location);
            kynseed?.Draw(game);
        }

        /// <summary>
        /// What the player sees while standing by it: a stall's price and item.
        /// </summary>
        internal void DrawNearPlayerMessage(BaseGame game)
        {
            if (stall != null && stall.HasItemToSell && !IsPlayerOwned())
            {
                game.DrawOutlinedString(stall.GetItemDisplayName() + " - " + stall.GetItemCost(), new Vector2(Location.Center.X - BaseGame.PixelWindowRect.X, Location.Y - BaseGame.PixelWindowRect.Y - 30), Color.White, Color.Black, true);
            }
        }

        internal override void DrawUI(BaseGame game)
        {
            growable?.DrawUI(game, this);
        }

        internal override void DrawDebug(BaseGame game)
        {
            growable?.DrawDebug(game);
            focusComp?.DrawDebug(game);
            game.DrawRectOutline(Color.Yellow, GetTriggerArea(), 1);
        }

        internal override void WaterObject()
        {
            growable?.GiveWater();
        }

        internal override void GatherObject()
        {
            if (IsRipe())
            {
                growable.HarvestObject();
            }
        }

        internal override void DebugInstantGrow()
        {
            growable?.InstantGrow();
        }

        internal override void ReactToDayChange()
        {
            growable?.ReactToDayChanged();
        }

        /// <summary>
        /// Hourly: a bare fruit tree may grow new fruit once HoursToRefresh have passed, with
        /// RefreshProbability percent chance; a glutton's trough feeds its animals.
        /// </summary>
        internal override void ReactToTimeChange()
        {
            if (type == InteractType.TreeShake && !HasCollectables)
            {
                hoursSinceRefresh++;
                if (hoursSinceRefresh >= HoursToRefresh && BaseGame.randgenerator.Next(100) < RefreshProbability)
                {
                    HasCollectables = true;
                    hoursSinceRefresh = 0;
                }
            }
            troughComp?.ReactToTimeChange(GameStatePlayGame.currentMap != null && GameStatePlayGame.currentMap.GameObjects.Contains(this));
        }

        /// <summary>
        /// What using the object does, by the player or, for lights, doors and signs, by a sim.
        /// Beds and books are settled by the player after this.
        /// </summary>
        internal void OnInteract(ScriptSimBase sim = null)
        {
            switch (type)
            {
                case InteractType.Sign:
                    if (GetLinkedShop() != null)
                    {
                        Open = !Open;
                        CollectLevel = Open ? MANUAL_SIGN_OPEN_STATE : 0;
                    }
                    else
                    {
                        PopupTextMessage.OpenSignpost(this);
                    }
                    break;
                case InteractType.Signpost:
                case InteractType.WantedPoster:
                    PopupTextMessage.OpenSignpost(this);
                    break;
                case InteractType.Gate:
                case InteractType.Door:
                    ToggleGate(!Open, true);
                    break;
                case InteractType.Brazier:
                    if (light != null)
                    {
                        light.Relight(BRAZIER_LIGHT_RADIUS);
                    }
                    break;
                case InteractType.ShopPlinth:
                    if (IsPlayerOwned())
                    {
                        if (stall.HasItemToSell)
                        {
                            ShopPlinthQuestion.Open(this);
                        }
                        else
                        {
                            Gifting.Open(this);
                        }
                    }
                    else
                    {
                        stall.HandleInteract();
                    }
                    break;
                case InteractType.PetPlinth:
                    if (IsPlayerOwned())
                    {
                        PetWhistle.Open(this);
                    }
                    else
                    {
                        stall.HandleInteract();
                    }
                    break;
                case InteractType.Stall:
                case InteractType.BiddingPlatform:
                    stall.HandleInteract();
                    break;
                case InteractType.LemonadeStand:
                    LemonadeStand.Open(this);
                    break;
                case InteractType.Pantry:
                case InteractType.GluttonTrough:
                case InteractType.BlacksmithStock:
                case InteractType.BlacksmithCrafting:
                case InteractType.ApothCabinet:
                case InteractType.ApothMatStorage:
                case InteractType.SellingBox:
                    NewUI.Screens.Storage.Storage.Open(this);
                    break;
                case InteractType.FarmableArea:
                case InteractType.AutoGrower:
                    if (IsRipe())
                    {
                        growable.HarvestObject();
                    }
                    else
                    {
                        Gifting.Open(this);
                    }
                    break;
                case InteractType.OfferingPlinth:
                    if (IsGoddessStatue())
                    {
                        NewUI.Screens.GoddessOfferings.GoddessStatue.Open();
                    }
                    else
                    {
                        Gifting.Open(this);
                    }
                    break;
                case InteractType.InspectingGadget:
                    Gifting.Open(this);
                    break;
                case InteractType.TreeShake:
                    if (CanTreeShake())
                    {
                        HandleTreeShake(-1, true);
                    }
                    break;
                case InteractType.BlacksmithLedger:
                case InteractType.GoodStoreLedger:
                case InteractType.ApothecaryLedger:
                    NewUI.Screens.Ledger.Ledger.Open(HomeID);
                    break;
                case InteractType.MonumentStone:
                    FamilyMonument.Open(HomeID);
                    break;
                case InteractType.FamilySecretBox:
                    NewUI.Screens.FamilySecretBox.Open(HomeID, CustomData);
                    break;
                case InteractType.Postbox:
                case InteractType.MailBox:
                    MailboxOwners.Open(HomeID);
                    break;
                case InteractType.Outhouse:
                    if (sim == null)
                    {
                        OccupyItem(null);
                        GameStatePlayGame.player.SetPlayerMode(PlayerMode.HidingInObject);
                        LevelRegionManager.OnHideInOuthouse();
                    }
                    break;
                case InteractType.Stove:
                    GameStatePlayGame.player.PrepForStoveScreen();
                    break;
            }
        }

        internal void ToggleGate(bool open, bool playSound)
        {
            if (Open != open && playSound && IsOnScreen())
            {
                SoundManager.PlaySound(open ? "DoorOpen" : "DoorClose");
            }
            Open = open;
        }

        internal void OpenLedger()
        {
            Open = true;
        }

        internal void CloseLedger()
        {
            Open = false;
        }

        internal Shop GetLinkedShop()
        {
            if (HomeID == -1 || GameStatePlayGame.saveData == null)
            {
                return null;
            }
            return GameStatePlayGame.saveData.GetShopForHomeID(HomeID);
        }

        /// <summary>
        /// The help bubble's text keys are "Bubble_{type}_Name" and "_Desc"; types without a
        /// name text get no bubble.
        /// </summary>
        public string GetBubbleKey()
        {
            return "Bubble_" + type;
        }

        public bool HasBubbleHelp()
        {
            return BubbleHelp.HasText(GetBubbleKey());
        }

        public string GetBubbleName()
        {
            return BubbleHelp.GetName(GetBubbleKey());
        }

        public string GetBubbleDescription()
        {
            return BubbleHelp.GetDescription(GetBubbleKey());
        }

        public Rectangle GetBubbleLocation()
        {
            return Location;
        }

        /// <summary>
        /// A shop's ledger, opened to see its accounts.
        /// </summary>
        internal bool IsLedger()
        {
            return type == InteractType.BlacksmithLedger || type == InteractType.GoodStoreLedger || type == InteractType.ApothecaryLedger;
        }

        /// <summary>
        /// A goddess statue the player has just found wakes up (its discovered sprite).
        /// </summary>
        internal void SetDiscovered()
        {
            spriteState = Math.Max(spriteState, 1);
        }

        /// <summary>
        /// A goddess statue shows the offering given to it today.
        /// </summary>
        internal void SetGivenOffering()
        {
            spriteState = 2;
        }

        internal bool IsPlayerOwned()
        {
            return GameStatePlayGame.saveData != null && GameStatePlayGame.saveData.PlayerData.ShopsOwned.Contains(HomeID);
        }

        /// <summary>
        /// A shop's plinth that stands in its window (CustomData 1); window shoppers look there
        /// first.
        /// </summary>
        internal bool IsWindowDisplay()
        {
            return (type == InteractType.ShopPlinth || type == InteractType.PetPlinth) && CustomData == 1;
        }

        /// <summary>
        /// An offering plinth that belongs to no home is a goddess's statue; a home's one is its
        /// brounie bowl.
        /// </summary>
        internal bool IsGoddessStatue()
        {
            return type == InteractType.OfferingPlinth && HomeID == -1;
        }

        /// <summary>
        /// Road signs and unowned signs show their text by the object, dismissed with the next
        /// press, instead of doing something.
        /// </summary>
        [XmlIgnore]
        public bool HasDismissableMessage
        {
            get { return (type == InteractType.Sign || type == InteractType.Signpost) && !string.IsNullOrEmpty(Message) && GetLinkedShop() == null; }
        }

        /// <summary>
        /// A sign's text: the sign text CustomData picks (the pad wording when a controller was
        /// used last), or the object's own Message.
        /// </summary>
        internal string GetMessage()
        {
            if (CustomData >= 0 && CustomData < BookManager.AllSigns.Count)
            {
                string text = BaseGame.LastUsedController ? BookManager.AllSigns[CustomData].Text_GC : BookManager.AllSigns[CustomData].Text_PC;
                if (string.IsNullOrWhiteSpace(text))
                {
                    text = BookManager.AllSigns[CustomData].Text_GC;
                }
                return text;
            }
            return Message;
        }

        private static readonly HashSet<InteractType> HomeTypes = new HashSet<InteractType>()
        {
            InteractType.Bed, InteractType.Sign, InteractType.Postbox, InteractType.MailBox, InteractType.Pantry, InteractType.Stove, InteractType.Brazier,
            InteractType.Outhouse, InteractType.ShopPlinth, InteractType.PetPlinth, InteractType.SellingBox, InteractType.BlacksmithStock,
            InteractType.BlacksmithCrafting, InteractType.BlacksmithLedger, InteractType.GoodStoreLedger, InteractType.ApothecaryLedger,
            InteractType.ApothCabinet, InteractType.ApothMatStorage, InteractType.ShopLode, InteractType.InnKeg, InteractType.MonumentStone,
            InteractType.FamilySecretBox, InteractType.OfferingPlinth, InteractType.FarmableArea, InteractType.TreeShake, InteractType.Gate,
            InteractType.Door, InteractType.Scheduler, InteractType.Mealbreak, InteractType.Trough, InteractType.BeeHive
        };

        private static readonly HashSet<InteractType> NavigableTypes = new HashSet<InteractType>()
        {
            InteractType.Bed, InteractType.Outhouse, InteractType.Brazier, InteractType.Stove, InteractType.ShopPlinth, InteractType.PetPlinth,
            InteractType.Stall, InteractType.OfferingPlinth, InteractType.Pantry, InteractType.Postbox, InteractType.Sign, InteractType.FarmableArea,
            InteractType.TreeShake, InteractType.BeeHive, InteractType.Trough, InteractType.Well, InteractType.SellingBox, InteractType.BlacksmithStock,
            InteractType.BlacksmithCrafting, InteractType.ApothCabinet, InteractType.ApothMatStorage, InteractType.BiddingPlatform, InteractType.Gate,
            InteractType.Door, InteractType.InnKeg, InteractType.Mealbreak, InteractType.MonumentStone
        };

        /// <summary>
        /// Whether the editor offers a home to tie the object to.
        /// </summary>
        internal bool UseHomeDropdown()
        {
            return HomeTypes.Contains(type);
        }

        internal bool HasHomeConnections()
        {
            return UseHomeDropdown();
        }

        /// <summary>
        /// Whether sims walk to it, so its nav point must be reachable.
        /// </summary>
        internal bool ShouldBeNPCNavigable()
        {
            return NavigableTypes.Contains(type);
        }

        internal void Occupy(ScriptSimBase sim)
        {
            occupier = sim;
        }

        internal void OccupyItem(ScriptSimBase sim)
        {
            Occupied = true;
            occupier = sim;
            LevelRegionManager.InteractableObjectOccupied(type);
        }

        /// <summary>
        /// Frees the object; with a sim given, only if that sim (or nobody known) holds it.
        /// </summary>
        internal void LeftItem(ScriptSimBase sim = null)
        {
            if (sim != null && occupier != null && occupier != sim)
            {
                return;
            }
            Occupied = false;
            occupier = null;
            LevelRegionManager.InteractableObjectUnoccupied(type);
        }

        internal bool IsSimOccupying(ScriptSimBase sim)
        {
            return Occupied && occupier == sim;
        }

        internal void AlterCollectLevel(int amount)
        {
            CollectLevel = Math.Max(0, CollectLevel + amount);
        }

        internal bool CanFill()
        {
            return type == InteractType.Trough;
        }

        /// <summary>
        /// Poured liquid fills a trough by one unit.
        /// </summary>
        internal void Fill(BottleContent contents)
        {
            if (contents != BottleContent.EMPTY)
            {
                CollectLevel++;
            }
        }

        internal bool CanTreeShake()
        {
            return type == InteractType.TreeShake && HasCollectables;
        }

        internal void ClearCollectablesFromTree()
        {
            HasCollectables = false;
            hoursSinceRefresh = 0;
        }

        internal int GetLootTable(bool forSim)
        {
            return LootTableIdx;
        }

        /// <summary>
        /// Drops the tree's fruit into its shake area, onto the map, and leaves it bare.
        /// </summary>
        internal void HandleTreeShake(int homeID, bool byPlayer)
        {
            Rectangle area = treeShakeArea.Width > 0 ? new Rectangle(Location.Location + treeShakeArea.Location, treeShakeArea.Size) : Location;
            foreach (ScriptableGameObject loot in LootManager.GetLoot(area.Center.X, area.Center.Y, GetLootTable(!byPlayer), true, 0))
            {
                GameStatePlayGame.currentMap.AddDynamicGameObject(loot);
            }
            if (byPlayer)
            {
                SoundManager.PlaySound("TreeShake");
            }
            ClearCollectablesFromTree();
        }

        internal bool HasSeed()
        {
            return growable != null && growable.activeObject != null;
        }

        internal PickupableObject GetActiveGrowableObject()
        {
            return growable?.activeObject;
        }

        internal bool IsRipe()
        {
            return growable != null && growable.activeObject != null && growable.Ripe;
        }

        internal bool IsWaterRequired()
        {
            return growable != null && growable.IsWaterRequired();
        }

        /// <summary>
        /// Plants a seed in a farm plot.
        /// </summary>
        internal void GiveItem(PickupableObject item)
        {
            if (growable != null)
            {
                GrowingPreset = item.GrowablePresetIdx;
                growable.GiveItem(item, item.GrowablePresetIdx);
            }
        }

        /// <summary>
        /// An item given to the object: seeds are planted, offerings and lode items are held,
        /// food goes in the larder. False when the object takes nothing of the kind.
        /// </summary>
        internal bool ReactToItem(PickupableObject item)
        {
            switch (type)
            {
                case InteractType.FarmableArea:
                case InteractType.AutoGrower:
                    if (item.pickupType != PickupType.SEED)
                    {
                        return false;
                    }
                    GiveItem(item);
                    return true;
                case InteractType.OfferingPlinth:
                case InteractType.ShopLode:
                    SetContent(item.UniqueID, item.StarRating);
                    HasCollectables = true;
                    return true;
                case InteractType.InspectingGadget:
                    PopupTextMessage.OpenProverb(item.Description, item);
                    return true;
                case InteractType.Trough:
                    CollectLevel += 10;
                    return true;
                case InteractType.Pantry:
                case InteractType.GluttonTrough:
                    List<NewLarder> larders = GetRelevantStorage();
                    return larders.Count > 0 && larders[0].TryToAddOneItem(item);
            }
            return false;
        }

        internal void SetContent(int itemID, int rating)
        {
            ContentItemID = itemID;
            ContentRating = rating;
        }

        internal void SetKegContent(int stockIdx)
        {
            KegContent = stockIdx;
        }

        /// <summary>
        /// The items the object's give screen offers.
        /// </summary>
        internal FilterForItems GetRelevantFilterForItems()
        {
            switch (type)
            {
                case InteractType.FarmableArea:
                case InteractType.AutoGrower:
                    return FilterForItems.SEEDS;
                case InteractType.OfferingPlinth:
                    return FilterForItems.GODDESS_FOOD;
                case InteractType.ShopPlinth:
                case InteractType.Stall:
                case InteractType.SellingBox:
                    return FilterForItems.TO_SELL;
                case InteractType.Pantry:
                    return FilterForItems.FOOD;
                case InteractType.Trough:
                case InteractType.GluttonTrough:
                    return FilterForItems.EDIBLE;
                case InteractType.BlacksmithStock:
                    return FilterForItems.BLACKSMITH_CRAFTED;
                case InteractType.BlacksmithCrafting:
                    return FilterForItems.BLACKSMITH_CRAFTING;
                case InteractType.ApothMatStorage:
                    return FilterForItems.APOTH_CRAFTING;
                case InteractType.ApothCabinet:
                    return FilterForItems.APOTH_CURE_RESULTS;
            }
            return FilterForItems.ANY;
        }

        /// <summary>
        /// The larders a storage object opens onto, one per tab when there are several: the
        /// player's larder, the glutton's trough, or its shop's shelves.
        /// </summary>
        internal List<NewLarder> GetRelevantStorage()
        {
            List<NewLarder> larders = new List<NewLarder>();
            Shop shop = GetLinkedShop();
            switch (type)
            {
                case InteractType.Pantry:
                    larders.Add(GameStatePlayGame.saveData.PlayerData.newLarder);
                    break;
                case InteractType.GluttonTrough:
                    larders.Add(GameStatePlayGame.saveData.PlayerData.GluttonTroughLarder);
                    break;
                case InteractType.BlacksmithStock:
                    if (shop != null)
                    {
                        larders.Add(shop.Larder_CraftedShelf);
                        larders.Add(shop.Larder_BlacksmithOrders);
                    }
                    break;
                case InteractType.ApothCabinet:
                    if (shop != null)
                    {
                        larders.Add(shop.Larder_CraftedShelf);
                    }
                    break;
                case InteractType.BlacksmithCrafting:
                case InteractType.ApothMatStorage:
                case InteractType.SellingBox:
                    if (shop != null)
                    {
                        larders.Add(shop.Larder_Materials);
                    }
                    break;
            }
            return larders;
        }
    }
}
