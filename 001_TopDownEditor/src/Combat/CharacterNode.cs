/*
 * Models one fixed combat spot where a player, pet, opponent or obstacle stands, and works out
 * where a character should appear on or near it. ResetBasePosition lays out each location from the
 * row and column constants plus the combat's CombatLocationV. It stores a base point and separate
 * player-side and opponent-side standing points, then refreshes the node sprite through
 * SetSprites. Position chooses among those points by the character's side and the node's location.
 * Hit passes damage first to the settled occupant and then to any blocking item, and occupancy
 * queries go through Combat lookups keyed by Location.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using TopDownEditor.Combat.Items;
using static TopDownEditor.Combat.CharacterNode;

namespace TopDownEditor.Combat
{
    class CharacterNode : IDraw, IHittable
    {
        /// <summary>
        /// When non-null, GetCharacterAtNode returns this character directly, skipping the combat
        /// lookup and its arrival and alive checks.
        /// </summary>
        public Character TempCharacter;
        /// <summary>
        /// Added to every standing point and to the sprite's draw point, so changing it shifts all
        /// of them together.
        /// </summary>
        private static Vector2 NodeOffset = new Vector2(0f, 0);

        #region 行常量

        // 中间行
        const int MidRowY = 432;

        // 相邻行间距
        const int RowYSpacing = 128;

        /// <summary>
        /// The outer rows sit one RowYSpacing from the middle: 432 - 128 = 304 and 432 + 128 = 560.
        /// </summary>
        private static int TopRowY => 304;
        private static int BotRowY => 560;

        // 敌方左列
        private static int OppLeftColX => 768;

        // 敌方右列
        private static int OppRightColX => 1056;

        // 玩家列 
        const int PlayerColX = 448;

        // 敌方列
        const int OppColX = 912;

        // 相邻列间距
        const int ColXSpacing = 144;
        #endregion
        /// <summary>
        /// Draw only draws the sprite in Normal, so both Invisible and Disabled hide the node here.
        /// </summary>
        public enum DisabledModes
        {
            Normal,
            Invisible,
            Disabled,
        }
        /// <summary>
        /// None has no case in ResetBasePosition, so a node built with it keeps zero positions.
        /// </summary>
        public enum Locations
        {
            PlayerTop, PlayerMiddle, PlayerBottom,
            PetTop, PetBottom,
            OpponentTop, OpponentBottom,
            OpponentLeft, OpponentRight,
            ObstacleTop, ObstacleMiddle, ObstacleBottom,
            None
        }

        /// <summary>
        /// Both flags are worked out on each read by comparing references with the combat's current
        /// nodes; the node stores no hover or selection state.
        /// </summary>
        public bool MouseOver { get { return this.combat.MouseOverNode == this; } }
        public bool Selected { get { return this.combat.SelectedNode == this; } }
        public DisabledModes Disabled { get; set; }
        public Locations Location { get; private set; }
        private Vector2 basePosition;
        public Vector2 BasePosition { get { return basePosition; } }

        /// <summary>
        /// The spots where a player-side or an opponent-side character stands when on or visiting
        /// this node, both set by ResetBasePosition.
        /// </summary>
        private Vector2 playerPosition;
        private Vector2 opponentPosition;
        private Combat combat;
        private NewSprite sprite;

        /// <summary>
        /// Horizontal gap in pixels between a node's base point and the spot a character from the
        /// other side takes when it visits.
        /// </summary>
        private const int OpposingNodeOffset = 80;

        /// <summary>
        /// Pet nodes always return 16 above the base, whatever the character or flag. With
        /// landOnMiddleOfNode, obstacle and player nodes return fixed points, and every other case
        /// falls through to the side-based spot. There, player locations add the character's config
        /// PlayerNodeOffset, and a Jabberwock has its X replaced.
        /// </summary>
        public Vector2 Position(Character character, bool landOnMiddleOfNode = false)
        {
            if (this.Location == Locations.PetTop || this.Location == Locations.PetBottom)
            {
                return this.BasePosition + new Vector2(0, -16);
            }

            if (landOnMiddleOfNode)
            {
                if (this.Location == Locations.ObstacleTop || this.Location == Locations.ObstacleMiddle || this.Location == Locations.ObstacleBottom)
                {
                    // For obstacles the two standing points are 80 either side of the base, so
                    // their average is the base: ObstacleMiddle at X 608 gives (528 + 688) / 2 =
                    // 608.
                    return ((this.playerPosition + this.opponentPosition) / 2) + NodeOffset;
                }
                else if (this.Location == Locations.PlayerTop || this.Location == Locations.PlayerMiddle || this.Location == Locations.PlayerBottom)
                {
                    return (this.playerPosition) + NodeOffset;
                }
            }
            var charOffset = this.Location == Locations.PlayerTop || this.Location == Locations.PlayerMiddle || this.Location == Locations.PlayerBottom ? character.config.PlayerNodeOffset : Vector2.Zero;
            var n = (character.Player ? this.playerPosition : this.opponentPosition) + NodeOffset + charOffset;
            if (character is Jabberwock)
            {
                // X becomes the midpoint of the OpponentTop and OpponentLeft base points; with no
                // combat offset that is (912 + 768) / 2 = 840.
                n.X = (this.combat.GetNode(Locations.OpponentTop).basePosition.X + this.combat.GetNode(Locations.OpponentLeft).basePosition.X) / 2;
            }
            return n;
        }

        public bool IsPlayerLocation()
        {
            return this.Location == Locations.PlayerTop || this.Location == Locations.PlayerMiddle || this.Location == Locations.PlayerBottom;
        }

        public bool IsObstacleLocation()
        {
            return this.Location == Locations.ObstacleTop || this.Location == Locations.ObstacleMiddle || this.Location == Locations.ObstacleBottom;
        }
        
        /// <summary>
        /// Rescans the global Item.Items on every read and returns the first item that is active in
        /// game, sits on this node and blocks it, or null.
        /// </summary>
        public Item Item
        {
            get
            {
                foreach (var itm in Item.Items)
                {
                    if (itm.ActiveInGame && itm.Node == this && itm.BlocksNode)
                    {
                        return itm;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// All three branches build the same Pixel sprite with a centred origin. The real frame is
        /// set afterwards by SetSprites, through ResetBasePosition.
        /// </summary>
        public CharacterNode(Locations location, Combat combat)
        {
            this.Location = location;
            this.combat = combat;
            switch(location)
            {
                case Locations.PetBottom:
                case Locations.PetTop:
                    this.sprite = new NewSprite("Pixel", "Pixel", 2).SetOrigin(NewSprite.Origins.MiddleCenter);
                    break;
                case Locations.ObstacleBottom:
                case Locations.ObstacleMiddle:
                case Locations.ObstacleTop:
                    this.sprite = new NewSprite("Pixel", "Pixel", 2).SetOrigin(NewSprite.Origins.MiddleCenter);
                    break;

                default:
                    this.sprite = new NewSprite("Pixel", "Pixel", 2).SetOrigin(NewSprite.Origins.MiddleCenter);
                    break;
            }
            // Must come after combat and sprite are assigned, because ResetBasePosition reads
            // combat.CombatLocationV and updates the sprite.
            ResetBasePosition(Vector2.Zero);
        }

        /// <summary>
        /// The offset is relative to combat.CombatLocationV, and every point is rebuilt from the
        /// constants, so repeated calls do not add up. For example, PlayerMiddle with both offsets
        /// zero gives a base and player spot of (448, 432) and an opponent spot of (528, 432).
        /// </summary>
        public void ResetBasePosition(Vector2 offset)
        {
            offset += this.combat.CombatLocationV;
            switch (this.Location)
            {
                case Locations.PlayerTop:
                    this.basePosition = new Vector2(PlayerColX, TopRowY) + offset;
                    this.playerPosition = this.basePosition;
                    this.opponentPosition = this.basePosition + new Vector2(OpposingNodeOffset, 0);
                    break;
                case Locations.PlayerMiddle:
                    this.basePosition = new Vector2(PlayerColX, MidRowY) + offset;
                    this.playerPosition = this.basePosition;
                    this.opponentPosition = this.basePosition + new Vector2(OpposingNodeOffset, 0);
                    break;
                case Locations.PlayerBottom:
                    this.basePosition = new Vector2(PlayerColX, BotRowY) + offset;
                    this.playerPosition = this.basePosition;
                    this.opponentPosition = this.basePosition + new Vector2(OpposingNodeOffset, 0);
                    break;
                case Locations.PetTop:
                    // Pet nodes sit at X 320, 24 above their row, so PetTop is (320, 280); both
                    // sides stand on the same point.
                    this.basePosition = new Vector2(320, TopRowY - 24) + offset;
                    this.playerPosition = this.basePosition;
                    this.opponentPosition = this.basePosition;
                    break;
                case Locations.PetBottom:
                    this.basePosition = new Vector2(320, BotRowY - 24) + offset;
                    this.playerPosition = this.basePosition;
                    this.opponentPosition = this.basePosition;
                    break;
                // An opponent stands on the base, while a visiting player stops 80 to the left of
                // it.
                case Locations.OpponentTop:
                    this.basePosition = new Vector2(OppColX, TopRowY) + offset;
                    this.opponentPosition = this.basePosition;
                    this.playerPosition = this.basePosition + new Vector2(-OpposingNodeOffset, 0);
                    break;
                case Locations.OpponentBottom:
                    this.basePosition = new Vector2(OppColX, BotRowY) + offset;
                    this.opponentPosition = this.basePosition;
                    this.playerPosition = this.basePosition + new Vector2(-OpposingNodeOffset, 0);
                    break;
                case Locations.OpponentLeft:
                    this.basePosition = new Vector2(OppLeftColX, MidRowY) + offset;
                    this.opponentPosition = this.basePosition;
                    this.playerPosition = this.basePosition + new Vector2(-OpposingNodeOffset, 0);
                    break;
                case Locations.OpponentRight:
                    this.basePosition = new Vector2(OppRightColX, MidRowY) + offset;
                    this.opponentPosition = this.basePosition;
                    this.playerPosition = this.basePosition + new Vector2(-OpposingNodeOffset, 0);
                    break;
                case Locations.ObstacleTop:
                    // The obstacle column lies midway between the player column and the left
                    // opponent column: (768 + 448) / 2 = 608.
                    this.basePosition = new Vector2((OppLeftColX + PlayerColX) / 2, TopRowY) + offset;
                    this.opponentPosition = this.basePosition + new Vector2(OpposingNodeOffset, 0);
                    this.playerPosition = this.basePosition + new Vector2(-OpposingNodeOffset, 0);
                    break;
                case Locations.ObstacleMiddle:
                    this.basePosition = new Vector2((OppLeftColX + PlayerColX) / 2, MidRowY) + offset;
                    this.opponentPosition = this.basePosition + new Vector2(OpposingNodeOffset, 0);
                    this.playerPosition = this.basePosition + new Vector2(-OpposingNodeOffset, 0);
                    break;
                case Locations.ObstacleBottom:
                    this.basePosition = new Vector2((OppLeftColX + PlayerColX) / 2, BotRowY) + offset;
                    this.opponentPosition = this.basePosition + new Vector2(OpposingNodeOffset, 0);
                    this.playerPosition = this.basePosition + new Vector2(-OpposingNodeOffset, 0);
                    break;
            }
            // Repositioning also reloads the sprite frame and moves the sprite to the new base.
            SetSprites();
            this.sprite.Update(this.basePosition + NodeOffset);
            // In a Jabberwock dungeon, pet and opponent node sprites are tinted transparent rather
            // than disabled, so Draw still runs for them.
            if (this.combat.DungeonType == CombatDungeonType.Jabberwock)
            {
                if (this.Location == Locations.PetTop || this.Location == Locations.PetBottom ||
                    this.Location == Locations.OpponentTop || this.Location == Locations.OpponentLeft || this.Location == Locations.OpponentRight || this.Location == Locations.OpponentBottom)
                {
                    this.sprite.Color = Color.Transparent;
                }

            }

        }

        /// <summary>
        /// In a tutorial the frame is cleared and the method returns before reapplying the origin.
        /// Otherwise the frame is picked from the background's sprite group by location, and the
        /// origin is set again after the frame changes.
        /// </summary>
        public void SetSprites()
        {
            if (this.combat.Tutorial != null)
            {
                this.sprite.SpriteFrame = null;
                return;
            }
            var bg = Background.GetSpriteGroup(combat);
            switch (this.Location)
            {
                case Locations.PetTop:
                case Locations.PetBottom:
                    this.sprite.SpriteFrame = SpriteSheets.GetSpriteFrame(bg, "node_pet");
                    break;
                case Locations.ObstacleTop:
                case Locations.ObstacleMiddle:
                case Locations.ObstacleBottom:
                    this.sprite.SpriteFrame = SpriteSheets.GetSpriteFrame(bg, "node_obstacle");
                    break;

                default:
                    // A null CurrentRoom makes this test false, so those nodes get the puzzle
                    // frame.
                    if (this.combat.CurrentRoom?.RoomType == CombatRoomType.Combat)
                    {
                        this.sprite.SpriteFrame = SpriteSheets.GetSpriteFrame(bg, "node_character");
                    }
                    else
                    {
                        this.sprite.SpriteFrame = SpriteSheets.GetSpriteFrame(bg, "node_puzzle");
                    }
                    break;
            }
            this.sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
        }

        /// <summary>
        /// Maps this location to its obstacle location through Combat.CharacterNodeToObstacleNode
        /// and returns that node.
        /// </summary>
        public CharacterNode GetObstacleNode()
        {
            return this.combat.GetNode(Combat.CharacterNodeToObstacleNode(Location));
        }

        /// <summary>
        /// Wraps a bare damage number in a CombatAbilityResults, borrows the move data of Hob's S
        /// move, and always asks for hit stop.
        /// </summary>
        public CombatHitTypes MovelessHit(int damage, CombatWeaponTypes type, Character byChar = null, Item byItem = null, HitKnockbacks knockbackType = HitKnockbacks.Normal, float hitPitch = 0, float knockbackMultiplier = 1, bool ignoreDistance = false)
        {
            return this.Hit(CombatData.GetMoveData(CombatEntityType.Hob, CombatMoves.S), new CombatAbilityResults() { Damage = damage }, type, byChar, byItem, knockbackType, hitPitch, knockbackMultiplier, ignoreDistance, true);
        }

        /// <summary>
        /// If the occupant is the attacker itself and the player is targeting this node, the hit
        /// goes to the opponent closest to the attacker instead. A Miss from the character falls
        /// through to any blocking item. The item always gets knockbackMultiplier 0, ignoreDistance
        /// false and hitStop true, whatever was passed, and with neither target the result is Miss.
        /// </summary>
        public CombatHitTypes Hit(CombatMoveData move, CombatAbilityResults result, CombatWeaponTypes type, Character byChar = null, Item byItem = null, HitKnockbacks knockbackType = HitKnockbacks.Normal, float hitPitch = 0, float knockbackMultiplier = 1, bool ignoreDistance = false, bool hitStop = true)
        {
            var getChar = GetCharacterAtNode();
            if (getChar != null && getChar == byChar && this.combat.Player.TargetNode == this)
            {
                getChar = this.combat.GetClosestOpponent(getChar.Position);
            }
            if (getChar != null)
            {
                var gcHit = getChar.Hit(move, result, type, byChar, byItem, knockbackType, hitPitch, knockbackMultiplier, ignoreDistance, hitStop);
                if (gcHit != CombatHitTypes.Miss)
                {
                    return gcHit;
                }
            }
            if (this.Item != null)
            {
                return this.Item.Hit(move, result, type, byChar, byItem, knockbackType, hitPitch, 0, false, true);
            }
            return CombatHitTypes.Miss;
        }

        /// <summary>
        /// Groups locations into top, bottom and middle rows, with OpponentLeft and OpponentRight
        /// counted in the middle row. Pet and None locations match nothing.
        /// </summary>
        internal bool VerticallyMatches(CharacterNode goToNode)
        {
            switch (Location)
            {
                case Locations.PlayerTop:
                case Locations.OpponentTop:
                case Locations.ObstacleTop:
                    return (goToNode.Location == Locations.PlayerTop || goToNode.Location == Locations.ObstacleTop || goToNode.Location == Locations.OpponentTop);

                case Locations.PlayerBottom:
                case Locations.OpponentBottom:
                case Locations.ObstacleBottom:
                    return (goToNode.Location == Locations.PlayerBottom || goToNode.Location == Locations.ObstacleBottom || goToNode.Location == Locations.OpponentBottom);

                case Locations.PlayerMiddle:
                case Locations.OpponentLeft:
                case Locations.OpponentRight:
                case Locations.ObstacleMiddle:
                    return (goToNode.Location == Locations.PlayerMiddle || goToNode.Location == Locations.ObstacleMiddle || goToNode.Location == Locations.OpponentLeft || goToNode.Location == Locations.OpponentRight);

                default:
                    return false;
            }

        }

        /// <summary>
        /// A character listed at this location counts only once it has settled, meaning its
        /// GoToNode equals its Node and it has leniently reached its target. TempCharacter is
        /// returned even when mustBeAlive is set.
        /// </summary>
        public Character GetCharacterAtNode(bool mustBeAlive = true)
        {
            if (this.TempCharacter != null)
                return this.TempCharacter;

            var charac = this.combat.GetCharacter(this.Location);
            if (charac != null && charac.GoToNode == charac.Node && charac.ReachedTargetLenient)
            {
                if (!mustBeAlive || !charac.Dead)
                {
                    return charac;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds a character that has this location as its target and has actually reached this
        /// node. Here, being alive is judged by HP above zero rather than by Dead.
        /// </summary>
        public Character GetVisitingCharactertAtNode(bool mustBeAlive = true)
        {
            var charac = this.combat.GetCharacterAtTarget(this.Location);
            if (charac != null && charac.TargetNode == this && charac.ReachedNode(this))
            {
                if(!mustBeAlive || charac.HP > 0)
                return charac;
            }
            return null;
        }

        /// <summary>
        /// Any character listed at this location makes the node non-vacant, even one still moving
        /// or dead; TempCharacter is not considered.
        /// </summary>
        public bool IsNodeVacant()
        {
            return this.combat.GetCharacter(this.Location) == null;
        }
        /// <summary>
        /// Node sprites share the palette swap of the combat background.
        /// </summary>
        PaletteSwapInstance IDraw.PaletteSwapInstance()
        {
            return this.combat.Background.PaletteSwap;
        }

        public int GetAddress()
        {
            return -1000;
        }

        public int GetMaxHeight()
        {
            return 0;
        }

        /// <summary>
        /// Pet nodes report layer 1 and all others layer 0.
        /// </summary>
        public int GetLayer()
        {
            if (this.Location == Locations.PetBottom || this.Location == Locations.PetTop)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Relies on ResetBasePosition having already placed the sprite.
        /// </summary>
        public void Draw(BaseGame game)
        {
            if (this.Disabled == DisabledModes.Normal)
                this.sprite.Draw();
        }

        public bool IsOnScreen()
        {
            return true;
        }

        public void DrawPartial(BaseGame game, int mistHeight)
        {
        }
    }
}
