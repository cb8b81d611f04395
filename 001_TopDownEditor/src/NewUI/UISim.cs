/*
 * Shows one character portrait inside the UI tree in one of three forms, chosen by the Types value
 * stored at construction: a small face frame from the "UI/Avatars" sheet, a body sprite with a
 * separate head sprite, or that full sprite on a coloured panel. Each constructor stores its
 * display options and then calls a SetSim overload. The overloads take different sources (a sim
 * id, a PersonInfo, a villager animation name or a ScriptSimBase) and fill idOrZero, special,
 * CurrentSim and person before dispatching on type to SetAvatar, SetBigAvatar or SetFullSprite.
 * Those builders then apply a palette swap and the unknown-sim grey-out, both of which read the
 * same fields, so the fields must be set first. Optional black outline copies are refreshed
 * afterwards so they match the chosen frame, and avatar frame names are cached per id in a static
 * dictionary shared by every instance.
 */
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor.NewUI {
    internal partial class UISim : UIElementBase {
        /// <summary>
        /// Main sprite: the face frame in Avatar mode, or the body in the full sprite modes. The
        /// outline copies take their frame and origin from it, and grey-out tints only this sprite.
        /// </summary>
        public UISprite UISprite { get; private set; }
        /// <summary>
        /// Head sprite, used only by the full sprite paths. It is created lazily by SetFullSprite
        /// or SetPlayer_LoadGame and stays null for a pure Avatar instance, which is why
        /// SetPaletteSwap null-checks it.
        /// </summary>
        public UISprite UISprite2 { get; private set; }
        /// <summary>
        /// When true, grey-out fills the sprite with solid dark grey (64,64,64) instead of applying
        /// the translucent black tint.
        /// </summary>
        public bool GreyOutAsSolidColor { get; set; }
        /// <summary>
        /// Records the result of the last GreyOutIfUnknown call on this instance.
        /// </summary>
        public bool GreyedOut {get; private set; }
        /// <summary>
        /// Selects the builder that every SetSim overload dispatches to. Avatar is a face frame,
        /// FullSprite is a body plus head, and BigAvatar is the full sprite on an optional
        /// background panel.
        /// </summary>
        public enum Types { Avatar, BigAvatar, FullSprite }
        /// <summary>
        /// Selects how GetAvatarString picks the face frame name. Only None goes through the
        /// player, sibling, child and age-bracket rules; the other values set the name directly.
        /// </summary>
        public enum Specials { None, LoadSave_Player, LoadSave_Sibling, Trader, Villager, PersonInfo }
        /// <summary>
        /// TopSides makes three outline copies (up, left, right) and Full adds a fourth one below.
        /// </summary>
        public enum Outlines { None, TopSides, Full }
        /// <summary>
        /// Maps villager body and head animation names to avatar frame names. A body and the head
        /// with the same sex and number share one frame. SetSim(ScriptSimBase) uses this map to
        /// detect villagers, and GetAvatarString uses it to choose the frame.
        /// </summary>
        private static readonly Dictionary<string, string> Villagers = new Dictionary<string, string>()
        {
            {"MaleVillagerBody_1", "villager_male_1"},
            {"MaleVillagerBody_2", "villager_male_2"},
            {"MaleVillagerBody_3", "villager_male_3"},
            {"FemaleVillagerBody_1", "villager_female_1"},
            {"FemaleVillagerBody_2", "villager_female_2"},
            {"FemaleVillagerBody_3", "villager_female_3"},
            {"MaleVillagerHead_1", "villager_male_1"},
            {"MaleVillagerHead_2", "villager_male_2"},
            {"MaleVillagerHead_3", "villager_male_3"},
            {"FemaleVillagerHead_1", "villager_female_1"},
            {"FemaleVillagerHead_2", "villager_female_2"},
            {"FemaleVillagerHead_3", "villager_female_3"}
        };

        /// <summary>
        /// The sim being shown, if any. The player, PersonInfo and villager paths leave it null.
        /// </summary>
        public ScriptSimBase CurrentSim {  get; private set; }
        /// <summary>
        /// -1 whenever CurrentSim is null, which includes the player and PersonInfo displays even
        /// though their idOrZero is 0.
        /// </summary>
        public int SimId { get { if (CurrentSim != null) return CurrentSim.UniqueID; else return -1;  } }
        /// <summary>
        /// Id that drives frame and palette choice: 0 is the player, a negative value hides the
        /// avatar, 43 and SIBLING_YOUNG select the sibling rules, and 44 has fixed frames. For an
        /// NPC with an aging setup this holds the generation-one id rather than CurrentSim's own
        /// id.
        /// </summary>
        private int idOrZero = 0;
        /// <summary>
        /// Makes SetPaletteSwap fall back to the player's palette. GetAvatarString clears it and
        /// sets it again only for id 0 with Specials.None, so its value after an Avatar build comes
        /// from there.
        /// </summary>
        private bool playerSprite = false;
        private Specials special = Specials.None;
        /// <summary>
        /// Created once with four slots. Under TopSides the fourth slot stays null, which is why
        /// every loop over it null-checks.
        /// </summary>
        private UISprite[] uiSpriteOutlines;
        private Outlines outlined = Outlines.None;
        private bool greyOutIfUnknown = false;
        private Types type = Types.Avatar;
        /// <summary>
        /// Sentinel id for the sibling shown younger. SetSim(int) looks up sim 43 for it but keeps
        /// this value in idOrZero, and GetAvatarString pins its age to KidChange.
        /// </summary>
        public const int SIBLING_YOUNG = 20000000;
        /// <summary>
        /// Static cache keyed by id, shared by all instances. Each entry holds five frame names:
        /// index 0 is "_b", 1 is "_c", 2 is "_a", 3 is "_e" and 4 is "_unaging". Index 4 is the
        /// fallback whenever the age-chosen frame does not exist.
        /// </summary>
        private static Dictionary<int, string[]> avatars = new Dictionary<int, string[]>();
        /// <summary>
        /// DrawUnique draws this render target only when the type is BigAvatar and the target is
        /// non-null.
        /// </summary>
        private Microsoft.Xna.Framework.Graphics.RenderTarget2D bigAvatar;
        /// <summary>
        /// Background panel created lazily by SetBigAvatar and hidden when no colour is given.
        /// </summary>
        private UISolidColor bigAvatarBack;
        /// <summary>
        /// When set, the full sprite path builds a fresh adult animation from its body type and
        /// head, and SetPaletteSwap builds a palette from its hair and skin.
        /// </summary>
        private PersonInfo person = null;
        private bool displayQuestionMarkIfNull = false;

        /// <summary>
        /// When non-null, SetPaletteSwap applies this palette to both sprites and ignores every
        /// other rule.
        /// </summary>
        private PaletteSwapInstance forcePaletteSwap = null;

        /// <summary>
        /// Starts as a zero-size rectangle at the offset. The options are stored before SetSim
        /// because SetSim and its builders read type, outlined and greyOutIfUnknown.
        /// </summary>
        public UISim(UIElementBase parent, int idOrZero, Microsoft.Xna.Framework.Point offset, 
            bool greyOutIfUnknown = true, 
            Types type = Types.Avatar, Outlines outlined = Outlines.None, Microsoft.Xna.Framework.Color? bigSpriteBackgroundColor = null,
            bool displayQuestionMarkIfNull = false,
            PaletteSwapInstance forcePaletteSwap = null
            ) : base(parent, new Microsoft.Xna.Framework.Rectangle(offset, Microsoft.Xna.Framework.Point.Zero), false) {
            this.idOrZero = idOrZero;
            this.displayQuestionMarkIfNull = displayQuestionMarkIfNull;
            this.forcePaletteSwap = forcePaletteSwap;
            this.greyOutIfUnknown = greyOutIfUnknown;
            this.type = type;
            this.outlined = outlined;

            // Goes through SetSim(int), so the id rules apply: 0 or -1 shows the player, and any
            // other id is looked up in PermanentSimLookup.
            SetSim(idOrZero, Specials.None, NewSprite.Origins.MiddleCenter, bigSpriteBackgroundColor);
        }
        /// <summary>An empty avatar (id -1 hides it) until SetSim gives it a sim.</summary>
        public UISim(UIElementBase parent) : this(parent, -1, Microsoft.Xna.Framework.Point.Zero) {
        }
        /// <summary>
        /// Only type is set here, so outlines stay None and grey-out stays off for a PersonInfo
        /// portrait.
        /// </summary>
        public UISim(UIElementBase parent, PersonInfo person, Microsoft.Xna.Framework.Point offset, Types type
        ) : base(parent, new Microsoft.Xna.Framework.Rectangle(offset, Microsoft.Xna.Framework.Point.Zero), false) {
            this.type = type;
            SetSim(person);
        }
        /// <summary>
        /// Only the Avatar type works with this constructor. SetSim(string) throws for BigAvatar
        /// and FullSprite.
        /// </summary>
        public UISim(UIElementBase parent, string villagerName, Microsoft.Xna.Framework.Point offset,
            bool greyOutIfUnknown = true, 
            Types type = Types.Avatar, Outlines outlined = Outlines.None, Microsoft.Xna.Framework.Color? bigSpriteBackgroundColor = null,
            bool displayQuestionMarkIfNull = false
            ) : base(parent, new Microsoft.Xna.Framework.Rectangle(offset, Microsoft.Xna.Framework.Point.Zero), false) {
            this.idOrZero = 0;
            this.displayQuestionMarkIfNull = displayQuestionMarkIfNull;
            this.greyOutIfUnknown = greyOutIfUnknown;
            this.type = type;
            this.outlined = outlined;
            SetSim(villagerName, NewSprite.Origins.MiddleCenter, bigSpriteBackgroundColor);
        }
        public UISim(UIElementBase parent, ScriptSimBase sim, Microsoft.Xna.Framework.Point offset,
            bool greyOutIfUnknown = true, 
            Types type = Types.Avatar, Outlines outlined = Outlines.None, Microsoft.Xna.Framework.Color? bigSpriteBackgroundColor = null,
            bool displayQuestionMarkIfNull = false
            ) : base(parent, new Microsoft.Xna.Framework.Rectangle(offset, Microsoft.Xna.Framework.Point.Zero), false) {
            this.greyOutIfUnknown = greyOutIfUnknown;
            this.displayQuestionMarkIfNull = displayQuestionMarkIfNull;
            this.type = type;
            this.outlined = outlined;
            SetSim(sim, NewSprite.Origins.MiddleCenter, bigSpriteBackgroundColor);
        }
        /// <summary>
        /// Builds a portrait straight from save values without a live sim. Both LoadSave specials
        /// force FullSprite. For any other Specials value no sprite is built here, so UISprite
        /// stays null.
        /// </summary>
        public UISim(UIElementBase parent, Specials special, Microsoft.Xna.Framework.Point offset, 
            int day, int season, int year, Gender gender, int hair, int skin, int clothing1, int clothing2, ActiveAnimation.HeadVariant headType, Types type = Types.Avatar,
            bool displayQuestionMarkIfNull = false) : base(parent, new Microsoft.Xna.Framework.Rectangle(offset, Microsoft.Xna.Framework.Point.Zero), false) {
            this.greyOutIfUnknown = false;
            this.displayQuestionMarkIfNull = displayQuestionMarkIfNull;
            this.type = type;
            this.special = special;
            switch (special) {
                case Specials.LoadSave_Player:
                    this.type = Types.FullSprite;
                    // The second-to-last argument is the clothing values, and the last is the
                    // sibling flag, which is false for the player.
                    SetPlayer_LoadGame(day, season, year, gender, hair, skin, clothing1, clothing2, headType, false);
                    break;
                case Specials.LoadSave_Sibling:
                    this.type = Types.FullSprite;
                    // The sibling gets no clothing values, and the flag makes SetPlayer_LoadGame
                    // flip the gender.
                    SetPlayer_LoadGame(day, season, year, gender, hair, skin, 0, 0, headType, true);
                    break;
            }
        }
        /// <summary>
        /// Black copies of the main sprite offset by one pixel form a border once the main sprite
        /// is drawn on top of them. The copies are created only on the first call; later calls just
        /// copy the current frame and origin onto them.
        /// </summary>
        private void SetOutlines() {
            if(uiSpriteOutlines == null) {
                uiSpriteOutlines = new UISprite[4];
                // Full gives four iterations and TopSides gives three, so index 3 (the copy below)
                // exists only for Full.
                for(int i = 0; i < (outlined == Outlines.Full ? 4 : 3); i++) {
                    Microsoft.Xna.Framework.Point loc;
                    switch (i) {
                        case 0:
                            loc = new Microsoft.Xna.Framework.Point(0, -1);
                            break;
                        case 1:
                            loc = new Microsoft.Xna.Framework.Point(-1, 0);
                            break;
                        case 2:
                            loc = new Microsoft.Xna.Framework.Point(1, 0);
                            break;
                        default:
                            loc = new Microsoft.Xna.Framework.Point(0, 1);
                            break;
                    }
                    UISprite child = new UISprite(this, loc);
                    child.SetColor(Microsoft.Xna.Framework.Color.Black);
                    uiSpriteOutlines[i] = child;
                }
            }
            // Keeps the real sprite above the black copies. Without this, the copies created after
            // it would hide it.
            BringChildToTop(UISprite);

            foreach (UISprite sprite in uiSpriteOutlines) {
                if (sprite != null) {
                    // Re-syncs every copy with the current frame, so this must run after the
                    // builder has set UISprite's frame.
                    sprite.SetSprite(UISprite.Sprite.SpriteFrame);
                    sprite.Sprite.SetOrigin(UISprite.Sprite.Origin);
                }
            }
        }
        /// <summary>
        /// Unlike the other overloads, this one neither refreshes outlines nor calls
        /// UpdatePosition. BigAvatar here always gets the fixed cream background (243,234,216).
        /// </summary>
        public void SetSim(PersonInfo person, NewSprite.Origins fullSpriteOrigin = NewSprite.Origins.MiddleCenter) {
            special = Specials.PersonInfo;
            idOrZero = 0;
            this.person = person;
            CurrentSim = null;

            switch (type) {
                case Types.Avatar:
                    SetAvatar();
                    break;
                case Types.BigAvatar:
                    SetBigAvatar(new Microsoft.Xna.Framework.Color(243, 234, 216));
                    break;
                case Types.FullSprite:
                    SetFullSprite(fullSpriteOrigin);
                    break;
            }
        }
        /// <summary>
        /// A value of 0 or less takes the player branch. For positive ids, CurrentSim comes from
        /// PermanentSimLookup when the id is present there and stays null otherwise.
        /// </summary>
        public void SetSim(int idOrZero, Specials special = Specials.None, NewSprite.Origins fullSpriteOrigin = NewSprite.Origins.MiddleCenter, Microsoft.Xna.Framework.Color? bigSpriteBackgroundColor = null) {
            //If id is 0 or -1, will display the player
            this.idOrZero = idOrZero;
            this.special = special;
            if (idOrZero <= 0) {
                //This is the PlayerCharacter Pointer
                CurrentSim = null;
                person = null;
                playerSprite = true;
            }
            else {
                playerSprite = false;
                CurrentSim = null;
                person = null;
                int originalId = idOrZero;
                // Only the local copy changes: the lookup uses 43, while this.idOrZero keeps
                // SIBLING_YOUNG for the frame and palette rules.
                if (idOrZero == SIBLING_YOUNG) {
                    idOrZero = 43;
                }
                if (SimManager.PermanentSimLookup.ContainsKey(idOrZero)) {
                    CurrentSim = SimManager.PermanentSimLookup[idOrZero];
                    if (CurrentSim is ScriptSim_NPC npc) {
                        if (npc.GetAgingSetup() != null) {
                            // An aging NPC keeps itself as CurrentSim, but its frames and palette
                            // are resolved by the generation-one id stored here.
                            this.idOrZero = npc.GetAgingSetup().GetGen1SimUniqueId();
                        }
                    }
                }
            }

            switch (type) {
                case Types.Avatar:
                    SetAvatar();
                    break;
                case Types.BigAvatar:
                    SetBigAvatar(bigSpriteBackgroundColor);
                    break;
                case Types.FullSprite:
                    SetFullSprite(fullSpriteOrigin);
                    break;
            }

            if(outlined != Outlines.None) {
                SetOutlines();
            }
            // Only this overload repositions the element after rebuilding.
            UpdatePosition(true);
        }
        /// <summary>
        /// Villager portraits exist only as face frames. Any other type throws after idOrZero and
        /// special have already been changed.
        /// </summary>
        public void SetSim(string villagerName, NewSprite.Origins fullSpriteOrigin = NewSprite.Origins.MiddleCenter, Microsoft.Xna.Framework.Color? bigSpriteBackgroundColor = null) {
            idOrZero = 0;
            special = Specials.Villager;

            switch (type) {
                case Types.Avatar:
                    //There no villager body portraits, just fallback to the avatars
                    SetAvatar(villagerName);
                    break;
                case Types.BigAvatar:
                    throw new Exception("Villagers dont have big sprites");
                case Types.FullSprite:
                    throw new Exception("Villagers dont have full sprites");
            }
            // These are cleared after SetAvatar has run, so that call still sees whatever
            // CurrentSim held before.
            CurrentSim = null;
            person = null;

            if (outlined != Outlines.None) {
                SetOutlines();
            }
        }
        /// <summary>
        /// Works from a live sim. A null sim or a sim with UniqueID 0 gets id -1, which hides the
        /// avatar instead of showing the player.
        /// </summary>
        public void SetSim(ScriptSimBase sim, NewSprite.Origins fullSpriteOrigin = NewSprite.Origins.MiddleCenter, Microsoft.Xna.Framework.Color? bigSpriteBackgroundColor = null) {
            //Handles sims with aging setup ids
            if(sim is ScriptSim_NPC npc && npc.GetAgingSetup() != null) {
                idOrZero = npc.GetAgingSetup().GetGen1SimUniqueId();
            }
            else {
                idOrZero = sim == null || sim.UniqueID == 0 ? -1 : sim.UniqueID;
            }

            CurrentSim = sim;

            // With a null sim, special becomes None.
            if (sim?.CurrentScriptedBehaviour == ScriptedBehaviours.ScriptedTrader) {
                special = Specials.Trader;
            }
            else {
                special = Specials.None;
            }

            string villagerName = null;
            // Generic sims named "NPC" with more than one character info take their second info's
            // name as a villager name. idOrZero becomes 0 even if the name does not match the
            // Villagers map.
            if(sim != null && sim.Name == "NPC" && sim.AnimComp.CharInfoCount > 1) {
                villagerName = sim.AnimComp.GetAnimInfo(1).Name;
                idOrZero = 0;
                // Exact dictionary names and names with one extra underscore suffix such as
                // "MaleVillagerBody_1_x" become Villager here.
                if (Villagers.ContainsKey(villagerName) || (villagerName.Contains("_") && Villagers.ContainsKey(villagerName.Substring(0, villagerName.LastIndexOf('_'))))) {
                    special = Specials.Villager;
                }
            }

            switch (type) {
                case Types.Avatar:
                    //There no villager body portraits, just fallback to the avatars
                    SetAvatar(villagerName);
                    break;
                case Types.BigAvatar:
                    SetBigAvatar(bigSpriteBackgroundColor);
                    break;
                case Types.FullSprite:
                    SetFullSprite(fullSpriteOrigin);
                    break;
            }

            if (outlined != Outlines.None) {
                SetOutlines();
            }
        }
        /// <summary>
        /// Builds the body into UISprite and the head into UISprite2 from one of four sources: the
        /// player or a PersonInfo, the sibling (43), an NPC with a child record, or any other sim,
        /// which gets a body only. Both sprites are then centred on the element's position.
        /// </summary>
        private void SetFullSprite(NewSprite.Origins origin) {
            if (UISprite == null) {
                UISprite = new UISprite(this, Microsoft.Xna.Framework.Point.Zero);
            }
            if(UISprite2 == null) {
                UISprite2 = new UISprite(this, Microsoft.Xna.Framework.Point.Zero);
            }

            // Offsets are reset first because the centring step below adds to them with +=.
            // Repeated calls would drift otherwise.
            UISprite.Offset = UISprite.OriginalOffset;
            UISprite2.Offset = UISprite2.OriginalOffset;
            UISprite.Visible = true;

            if (idOrZero == 0 || person != null) {
                UISprite.SetSprite(GameStatePlayGame.player.GetDefaultSprite(), SpriteTypes.Expanded);
                //This is a full sprite (including head)
                Component_Animation animComp;
                if (person == null) {
                    animComp = GameStatePlayGame.player.animComponent;
                }
                else {
                    // BodyType 0 selects the male adult character and any other value selects the
                    // female one.
                    animComp = new Component_Animation(person.BodyType == 0 ? CharacterManager.GetCharacter("PlayerAdultM") : CharacterManager.GetCharacter("PlayerAdultF"));
                    animComp.activeAnim.SetHeadType((ActiveAnimation.HeadVariant)person.Head);
                }

                int bodyStart = animComp.GetFirstFrame(AnimationState.DOWN_IDLE);
                HeadPositionSetup hps = CharacterManager.HeadPositionFrames[bodyStart];
                int headStart = animComp.activeAnim.GetHeadStart();
                // The head frame index is the animation's head start plus the frame given for the
                // idle-down body frame.
                UISprite2.SetSprite(headStart + hps.headFrame, SpriteTypes.Expanded);
                // Half the stored head offset is used, and ToPoint truncates. For example, (5,-21)
                // becomes (2.5,-10.5) and then (2,-10).
                UISprite2.Offset.Location = (hps.headoffset.ToVector2() / 2).ToPoint();
            }
            else if (idOrZero == 43) {
                //Used for Sibling Young
                ScriptSimBase player = SimManager.PermanentSimLookup[idOrZero];
                UISprite.SetSprite(player.GetDefaultSprite(), SpriteTypes.Expanded);
                //This is a full sprite (including head)
                //Sibling head is saved (From save data) as its new character
                //You will never edit sibling characteristics

                int bodyStart = player.AnimComp.GetFirstFrame(AnimationState.DOWN_IDLE);
                HeadPositionSetup hps = CharacterManager.HeadPositionFrames[bodyStart];
                int headStart = player.AnimComp.activeAnim.GetHeadStart();
                UISprite2.SetSprite(headStart + hps.headFrame, SpriteTypes.Expanded);
                UISprite2.Offset.Location = (hps.headoffset.ToVector2() / 2).ToPoint();
            }
            else {
                if((CurrentSim is ScriptSim_NPC npc && npc.child != null)) {
                    //Youre a child of your own accord
                    UISprite.SetSprite(CurrentSim.GetDefaultSprite(), SpriteTypes.Expanded);
                    //This is a full sprite (including head)
                    Component_Animation animComp;
                    if (person == null) {
                        animComp = CurrentSim.AnimComp;
                    }
                    else {
                        animComp = new Component_Animation(npc.child.gender == Gender.Male ? CharacterManager.GetCharacter("PlayerAdultM") : CharacterManager.GetCharacter("PlayerAdultF"));
                        animComp.activeAnim.SetHeadType(npc.child.headtype);
                    }

                    // The head is set only when the body frame has a head position entry.
                    // Otherwise UISprite2 keeps whatever frame it already had.
                    if (CharacterManager.HeadPositionFrames.ContainsKey(animComp.GetFirstFrame(AnimationState.DOWN_IDLE))) {
                        int bodyStart = animComp.GetFirstFrame(AnimationState.DOWN_IDLE);
                        HeadPositionSetup hps = CharacterManager.HeadPositionFrames[bodyStart];
                        int headStart = animComp.activeAnim.GetHeadStart();
                        UISprite2.SetSprite(headStart + hps.headFrame, SpriteTypes.Expanded);
                        UISprite2.Offset.Location = (hps.headoffset.ToVector2() / 2).ToPoint();
                    }
                }
                else {
                    // Without CurrentSim a negative id hides the sprite; any other id must be in
                    // PermanentSimLookup or this throws.
                    if (CurrentSim == null && idOrZero < 0) {
                        UISprite.Visible = false;
                        UISprite2.SetSprite((SpriteFrame)null);
                        return;
                    }
                    // Falls back to PermanentSimLookup by id when CurrentSim is null. The sim's
                    // character sprite is handled first, and its default sprite is read after
                    // that.
                    ScriptSimBase currentSim = CurrentSim ?? SimManager.PermanentSimLookup[idOrZero];
                    currentSim.HandleCharacterSprite();
                    UISprite.SetSprite(currentSim.GetDefaultSprite(), SpriteTypes.Expanded);
                    UISprite2.SetSprite((SpriteFrame)null);
                }
            }

            // Shifts by minus half the body's source size, so a 64x64 frame moves by (-32,-32) and
            // its centre sits on the element's position.
            UISprite.Offset.Location += new Microsoft.Xna.Framework.Point(UISprite.Sprite.SpriteFrame.SourceSize.X / -2, UISprite.Sprite.SpriteFrame.SourceSize.Y / -2);
            // The head uses the body's size for the same shift, so it stays in place relative to
            // the body.
            UISprite2.Offset.Location += new Microsoft.Xna.Framework.Point(UISprite.Sprite.SpriteFrame.SourceSize.X / -2, UISprite.Sprite.SpriteFrame.SourceSize.Y / -2);

            SetPaletteSwap(idOrZero, person, CurrentSim);
            // Grey-out here uses the field idOrZero; for the player (0) it only clears any earlier
            // tint.
            GreyOutIfUnknown(idOrZero, null, false);
            UISprite.UpdateAutoSize();
            UISprite2.UpdateAutoSize();
        }
        /// <summary>
        /// The large portrait: the full sprite (body and head) on a panel of the background
        /// colour, which covers the body frame; no panel when the colour is null.
        /// </summary>
        private void SetBigAvatar(Microsoft.Xna.Framework.Color? backgroundColor) {
            // The full sprite is built first because the panel is sized and placed from the body
            // sprite's centred offset and frame.
            SetFullSprite(NewSprite.Origins.MiddleCenter);
            if (backgroundColor == null) {
                if (bigAvatarBack != null) bigAvatarBack.Visible = false;
                return;
            }
            if (bigAvatarBack == null) {
                bigAvatarBack = new UISolidColor(this, Microsoft.Xna.Framework.Rectangle.Empty, backgroundColor.Value);
                // The panel is sent behind the body and head sprites, which were created before
                // it.
                SendChildToBack(bigAvatarBack);
            }
            bigAvatarBack.Color = backgroundColor.Value;
            bigAvatarBack.Visible = true;
            // After centring, the body's offset is its top-left corner, so the panel covers
            // exactly the body frame.
            bigAvatarBack.Offset = new Microsoft.Xna.Framework.Rectangle(UISprite.Offset.Location, UISprite.Sprite.SpriteFrame.SourceSize);
        }
        /// <summary>
        /// Builds a full sprite from save-slot values. It writes the global day, season and year
        /// and reconfigures the global player's animation component, so other code reading
        /// GameStatePlayGame.player sees these changes.
        /// </summary>
        private void SetPlayer_LoadGame(int day, int season, int year, Gender gender, int hair, int skin, int clothing1, int clothing2, ActiveAnimation.HeadVariant headType, bool actuallySibling = false) {
            if (UISprite == null) {
                UISprite = new UISprite(this, Microsoft.Xna.Framework.Point.Zero);
            }
            if (UISprite2 == null) {
                UISprite2 = new UISprite(this, Microsoft.Xna.Framework.Point.Zero);
            }

            if (actuallySibling) {
                // The sibling is shown as the opposite gender of the value passed in.
                gender = gender == Gender.Female ? Gender.Male : Gender.Female;
            }
            GameStatePlayGame.CURRENT_DAY = day;
            GameStatePlayGame.CURRENT_SEASON = season;
            GameStatePlayGame.CURRENT_YEAR = year;
            // player.Age, read after the date is written, chooses between the adult and child
            // player characters.
            if (GameStatePlayGame.player.Age >= ScriptSim_NPC.AdultChange) {
                GameStatePlayGame.player.animComponent.SetAnimInfo(CharacterManager.CharacterLookup[gender == Gender.Female ? "PlayerAdultF" : "PlayerAdultM"]);
            }
            else {
                GameStatePlayGame.player.animComponent.SetAnimInfo(CharacterManager.CharacterLookup[gender == Gender.Female ? "PlayerNewFemale" : "PlayerNewMale"]);
            }
            GameStatePlayGame.player.animComponent.activeAnim.SetHeadType(headType);

            UISprite.SetSprite(GameStatePlayGame.player.GetDefaultSprite(), SpriteTypes.Expanded);

            int bodyStart = GameStatePlayGame.player.animComponent.GetFirstFrame(AnimationState.DOWN_IDLE);
            HeadPositionSetup hps = CharacterManager.HeadPositionFrames[bodyStart];
            int headStart = GameStatePlayGame.player.animComponent.activeAnim.GetHeadStart();
            UISprite2.SetSprite(headStart + hps.headFrame, SpriteTypes.Expanded);

            // A fixed (-32,-32) offset is used instead of one measured from the frame, and the
            // head is placed relative to it.
            UISprite.Offset.Location = new Microsoft.Xna.Framework.Point(-32, -32);
            UISprite2.Offset.Location = UISprite.Offset.Location + (hps.headoffset.ToVector2() / 2).ToPoint();

            // One new "Player" palette is shared by both sprites, so filling it below colours body
            // and head together.
            UISprite.Sprite.PaletteSwap = new PaletteSwapInstance("Player");
            UISprite2.Sprite.PaletteSwap = UISprite.Sprite.PaletteSwap;

            //Adult check is done inside this function
            PlayerEntity.SetPaletteSwap(UISprite.Sprite.PaletteSwap, gender, GameStatePlayGame.player.Age, hair, skin, clothing1, clothing2);
            if (outlined != Outlines.None) {
                SetOutlines();
            }
        }
        /// <summary>
        /// Same as the parameterless overload, except that the id is passed in and no villager name
        /// is given. Note that GetAvatarString still reads the field special.
        /// </summary>
        private void SetAvatar(int idOrZero) {
            string spriteString = GetAvatarString(idOrZero);

            if (UISprite == null) {
                UISprite = new UISprite(this, "UI/Avatars", spriteString);
            }
            else {
                UISprite.SetSprite("UI/Avatars", spriteString);
            }

            // Negative ids hide the sprite, while 0 (the player) and positive ids show it.
            UISprite.Visible = idOrZero >= 0;

            SetPaletteSwap(idOrZero, null, CurrentSim);
            GreyOutIfUnknown(idOrZero, null, false);
        }
        /// <summary>
        /// Uses the field idOrZero. A villager name matters only when special is Villager.
        /// </summary>
        private void SetAvatar(string villagerName = null) {
            string spriteString = GetAvatarString(idOrZero, villagerName);

            if (UISprite == null) {
                UISprite = new UISprite(this, "UI/Avatars", spriteString);
            }
            else {
                UISprite.SetSprite("UI/Avatars", spriteString);
            }
            UISprite.Visible = idOrZero >= 0;

            SetPaletteSwap(idOrZero, null, CurrentSim);
            GreyOutIfUnknown(idOrZero, null, false);
        }
        /// <summary>
        /// Resolves the face frame name in two steps. First, special or the id rules choose a
        /// candidate name. Then the candidate is checked against the "UI/Avatars" sheet, falling
        /// back to the id's "_unaging" frame and then to "missing". As a side effect it resets
        /// playerSprite and, for PersonInfo, sets forcePaletteSwap.
        /// </summary>
        private string GetAvatarString(int idOrZero, string villagerName = null) {
            //Get the different states for this person
            string[] array = null;
            for(int i = 0; i < avatars.Count; i++) {
                if(avatars.ToList()[i].Key == idOrZero) {
                    array = avatars.ToList()[i].Value;
                    break;
                }
            }
            // The first request for an id builds and caches its five names. This also happens for
            // ids 0 and -1.
            if(array == null) {
                array = new string[]
                {
                    StringCache.Get(idOrZero) + "_b",
                    StringCache.Get(idOrZero) + "_c",
                    StringCache.Get(idOrZero) + "_a",
                    StringCache.Get(idOrZero) + "_e",
                    StringCache.Get(idOrZero) + "_unaging"
                };
                avatars.Add(idOrZero, array);
            }

            // Cleared so that only the player branch below can set it again.
            playerSprite = false;

            //Special cases
            string value = null;
            ScriptSimBase currentSim = CurrentSim;
            switch (special) {
                case Specials.None:
                    break;
                case Specials.Villager:
                    if (Villagers.ContainsKey(villagerName)) {
                        value = Villagers[villagerName];
                    }
                    else if (villagerName.Contains("_")) {
                        string exactVillagerName = villagerName.Substring(0, villagerName.LastIndexOf('_'));
                        if (Villagers.ContainsKey(exactVillagerName)) {
                            value = Villagers[exactVillagerName];
                        }
                        else {
                            // A failed villager match returns "missing" at once and skips the
                            // existence check at the end.
                            return "missing";
                        }
                    }
                    else {
                        return "missing";
                    }
                    break;
                case Specials.Trader:
                    value = "special_trader";
                    break;
                case Specials.PersonInfo:
                    // BodyType 1 gives the woman frame and anything else the man frame, with the
                    // head number appended. For example, BodyType 1 with Head 2 gives "pc_woman2".
                    value = person.BodyType == 1 ? "pc_woman" : "pc_man";
                    value += person.Head;
                    // Once set, this field stays on the instance, and later SetPaletteSwap calls
                    // apply it before any other rule.
                    forcePaletteSwap = new PaletteSwapInstance("Player");
                    forcePaletteSwap.Set("Hair", person.Hair);
                    // Skin is set only when a birthdate exists, because its palette tag depends on
                    // gender and current age.
                    if(person.Birthdate != null) {
                        forcePaletteSwap.Set(PlayerEntity.PaletteSkinTag(person.BodyType == 1 ? Gender.Female : Gender.Male, person.Birthdate.GetCurrentAgeAsOfToday()), person.Skin);
                    }
                    break;
                // The LoadSave specials also land here and get the trader frame name.
                default:
                    value = "special_trader";
                    break;
            }
            if (special == Specials.None) {

                //You

                if (idOrZero == 0) {

                    // For example, a female player below AdultChange with head 3 gives "pc_girl3".
                    if (GameStatePlayGame.player.PlayerGender == Gender.Female) {
                        value = GameStatePlayGame.player.Age >= ScriptSim_NPC.AdultChange ? "pc_woman" : "pc_girl";
                    }
                    else {
                        value = GameStatePlayGame.player.Age >= ScriptSim_NPC.AdultChange ? "pc_man" : "pc_boy";
                    }
                    value += GameStatePlayGame.saveData.PlayerData.Head;
                    playerSprite = true;
                }

                //Sibling (Required special handling because we know it is Age 24, but we want to show it younger as it was during gameplay)
                else if(idOrZero == 43 || idOrZero == SIBLING_YOUNG || (currentSim is ScriptSim_NPC childSim && childSim.child != null)) {
                    // SIBLING_YOUNG always uses KidChange, so it gets the girl or boy frame and
                    // never the baby frame. Id 43 and child sims use currentSim's real age.
                    int age = idOrZero == SIBLING_YOUNG ? ScriptSim_NPC.KidChange : currentSim.GetCurrentAge();

                    //The males are shown as hardcoded babies before they are kids
                    if (age < ScriptSim_NPC.KidChange) {
                        value = "pc_baby";
                    }
                    else {
                        // For the sibling ids, currentSim is sim 43 as looked up by SetSim(int).
                        if (currentSim.SimGender == Gender.Female) {
                            value = age >= ScriptSim_NPC.AdultChange ? "pc_woman" : "pc_girl";
                        }
                        else {
                            value = age >= ScriptSim_NPC.AdultChange ? "pc_man" : "pc_boy";
                        }

                        if(idOrZero == 43 || idOrZero == SIBLING_YOUNG) {
                            //Siblings head is stored in save data
                            value += GameStatePlayGame.saveData.PlayerData.siblingHead;
                        }
                        else {
                            //Child
                            ScriptSim_NPC npc = (ScriptSim_NPC)currentSim;
                            int headType = (int)npc.child.headtype;
                            value += headType;
                        }
                    }
                }
                else {

                    //The child always looks younger than it actually is (because the child shares the return house, adult sim, for keeping track of health and stuff)
                    if (idOrZero == 44) {
                        if (GameStatePlayGame.CURRENT_DAY == 1) {
                            return "44_dark";
                        }
                        return "44_unaging";
                    }

                    //Regular handling for regular npcs (Adnaphel, Jarvis, etc)
                    //Only limited to sims that have been place in the scene using the TempSim Interface
                    if (currentSim == null) {
                        // With no CurrentSim, the first temporary sim with a matching id is used.
                        foreach (ScriptSimBase sim in SimManager.TemporarySims) {
                            if (sim.UniqueID == idOrZero) {
                                currentSim = sim;
                                break;
                            }
                        }
                    }
                    if (currentSim != null) {
                        // Age brackets map to cached names. For example, an age at or above
                        // AdultChange but below ElderChange picks array[2], the "_a" name.
                        if (currentSim.GetCurrentAge() >= ScriptSim_NPC.ElderChange) {
                            value = array[3];
                        }
                        else if (currentSim.GetCurrentAge() >= ScriptSim_NPC.AdultChange) {
                            value = array[2];
                        }
                        else if (currentSim.GetCurrentAge() >= ScriptSim_NPC.KidChange) {
                            value = array[1];
                        }
                        else {
                            value = array[0];
                        }

                    }
                    else {
                        // With no sim found, the bare cached name for the id is tried. The check
                        // below then falls back to "_unaging" or "missing".
                        value = StringCache.Get(idOrZero);
                    }
                }
            }
            string setTo = "";
            // A candidate that does not exist on the sheet never reaches the sprite.
            if (SpriteSheets.HasSpriteFrame("UI/Avatars", value)) {
                setTo = value;
            }
            else if (array != null && SpriteSheets.HasSpriteFrame("UI/Avatars", array[4])) {
                setTo = array[4];
            }
            else {
                setTo = "missing";
            }

            return setTo;
        }
        /// <summary>
        /// Chooses one palette by priority: the forced palette; a fresh palette for the sibling or
        /// a child; the sim's own animation palette, shared by reference; a fresh palette from a
        /// PersonInfo at a fixed age of 20; the player's palette when playerSprite is set;
        /// otherwise none. The first matching rule returns.
        /// </summary>
        private void SetPaletteSwap(int idOrZero, PersonInfo person = null, ScriptSimBase sim = null) {
            if(forcePaletteSwap != null) {
                UISprite.Sprite.PaletteSwap = forcePaletteSwap;
                if (UISprite2 != null) {
                    UISprite2.Sprite.PaletteSwap = forcePaletteSwap;
                }
                return;
            }

            // This rule checks the field CurrentSim for a child, not the sim parameter.
            if (idOrZero == 43 || idOrZero == SIBLING_YOUNG || (CurrentSim is ScriptSim_NPC npc && npc.child != null)) {
                //Forgive me, but we will just set up a new palette swap using local data on a child
                UISprite.Sprite.PaletteSwap = new PaletteSwapInstance("Player");
                GameSaveData data = GameStatePlayGame.saveData;
                if (idOrZero == 43 || idOrZero == SIBLING_YOUNG) {
                    // The sibling palette uses the opposite of the player's gender, the player's
                    // age, and the sibling colours stored in save data.
                    PlayerEntity.SetCustomPaletteSwap(UISprite.Sprite.PaletteSwap, GameStatePlayGame.player.PlayerGender == Gender.Female ? Gender.Male : Gender.Female,
                        GameStatePlayGame.player.Age, data.PlayerData.siblingHairColor, data.PlayerData.siblingSkinColor);
                }
                else {
                    //Child
                    PlayerChild npcChild = ((ScriptSim_NPC)CurrentSim).child;
                    // The child's palette gender is its own SimGender.
                    PlayerEntity.SetCustomPaletteSwap(UISprite.Sprite.PaletteSwap, CurrentSim.SimGender,
                        CurrentSim.GetCurrentAge(), npcChild.HairColor, npcChild.SkinColor);

                }
                if(UISprite2 != null) {
                    UISprite2.Sprite.PaletteSwap = UISprite.Sprite.PaletteSwap;
                }
                return;
            }
            if (sim != null) {
                UISprite.Sprite.PaletteSwap = sim.AnimComp.PaletteSwap;
                if(UISprite2 != null) {
                    UISprite2.Sprite.PaletteSwap = sim.AnimComp.PaletteSwap;
                }
                return;
            }
            if(person != null) {
                UISprite.Sprite.PaletteSwap = new PaletteSwapInstance("Player");
                // BodyType is cast straight to Gender. Head and body get separate but identical
                // palettes.
                PlayerEntity.SetCustomPaletteSwap(UISprite.Sprite.PaletteSwap, (Gender)person.BodyType, 20, person.Hair, person.Skin);
                if (UISprite2 != null) {
                    UISprite2.Sprite.PaletteSwap = new PaletteSwapInstance("Player");
                    PlayerEntity.SetCustomPaletteSwap(UISprite2.Sprite.PaletteSwap, (Gender)person.BodyType, 20, person.Hair, person.Skin);
                }
                return;
            }
            //Special case in which we are giving you
            if (playerSprite) {
                UISprite.Sprite.PaletteSwap = GameStatePlayGame.player.animComponent.PaletteSwap;
                if (UISprite2 != null) {
                    UISprite2.Sprite.PaletteSwap = GameStatePlayGame.player.animComponent.PaletteSwap;
                }
                return;
            }
            // Clears any palette left from an earlier build, so a rebuilt sprite with no matching
            // rule keeps none.
            UISprite.Sprite.PaletteSwap = null;
            if (UISprite2 != null) {
                UISprite2.Sprite.PaletteSwap = null;
            }
        }
        /// <summary>
        /// Greys the main sprite when forced, or when grey-out is enabled for a positive id that
        /// the player does not know the NAME of. CurrentSim's own id is checked when it exists,
        /// which matters when idOrZero holds a generation-one id. Ids of 0 or less are never greyed
        /// unless forced.
        /// </summary>
        public void GreyOutIfUnknown(int idOrZero, Microsoft.Xna.Framework.Color? overrideColor = null, bool forceGreyOut = false) {
            if (forceGreyOut || (this.greyOutIfUnknown && idOrZero > 0 && 
                    //We might not even be the player, we use this uisim to display any other sim portrait
                    !GameStatePlayGame.player.KnowsInfo(InfoType.NAME, CurrentSim != null ? CurrentSim.UniqueID : idOrZero)
                )
            ) {
                // An override colour always means solid fill, even when GreyOutAsSolidColor is
                // false.
                if (GreyOutAsSolidColor || overrideColor != null) {
                    UISprite.Sprite.SolidColor = true;
                    UISprite.SetColor((Microsoft.Xna.Framework.Color)(overrideColor == null ? new Microsoft.Xna.Framework.Color(64, 64, 64, 255) : overrideColor));
                }
                else {
                    // Without solid fill, the sprite only gets a translucent black tint.
                    UISprite.SetColor(new Microsoft.Xna.Framework.Color(0, 0, 0, 64));
                }
                GreyedOut = true;
            }
            else {
                // The colour and any SolidColor set by an earlier grey-out are reset.
                UISprite.Sprite.SolidColor = false;
                UISprite.SetColor(Microsoft.Xna.Framework.Color.White);
                GreyedOut = false;
            }
        }
        static Microsoft.Xna.Framework.Graphics.RenderTarget2D tempTarget;
        /// <summary>
        /// Draws the big-avatar render target at the scaled position, with its size multiplied by
        /// Scale. Nothing is drawn unless the type is BigAvatar and the target exists.
        /// </summary>
        protected override void DrawUnique(BaseGame game, Microsoft.Xna.Framework.Color color) {
            if(type == Types.BigAvatar && bigAvatar != null) {
                MonoProtoFramework.Renderer.StaticSpriteBatch.Draw(bigAvatar, new Microsoft.Xna.Framework.Rectangle(ScaledPosition.X, ScaledPosition.Y, bigAvatar.Width * Scale.X, bigAvatar.Height * Scale.Y), color);
            }
        }
    }
}
