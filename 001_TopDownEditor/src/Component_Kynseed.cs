/*
 * Builds and animates a tree whose shape grows with the number of recorded years, taken from the
 * save's KynseedTree record or from a static list of random debug years. Update picks the year
 * source. Whenever the shown year count differs from its target, Update calls Create, which clears
 * and rebuilds every sprite list: branch tiers, base, trunks, crown, one Fore Foliage per year,
 * roots and friendship flowers. All randomness in a build comes from one stored seed, so a rebuild
 * gives the same layout. Each Foliage takes its art, fruit, shop signs and combat tags from one
 * year's data and sways on its own spring. Collapse starts a sequence in UpdateCollapse that
 * shakes the tree, drops its fruit one at a time, then lowers the year limit step by step, so each
 * Update rebuilds a smaller tree until none is left.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;
using System.Collections.Generic;
using TopDownEditor.NewUI.Overlays;

namespace TopDownEditor
{
    public class Component_Kynseed
    {
        /// <summary>
        /// Every 8 combat wins in a year adds one combat tag to that year's clump, capped at 3
        /// tags, so 20 wins gives 2 tags.
        /// </summary>
        private const int COMBAT_THRESHHOLD = 8;
        /// <summary>
        /// Brass gained in a year (EndBrass minus StartBrass) at or above this value marks the
        /// clump SmallProfit. It is checked only after the bigger threshold fails.
        /// </summary>
        private const int SMALL_PROFIT_THRESHHOLD = 3_000;
        private const int BIG_PROFIT_THRESHHOLD = 10_000;

        /// <summary>
        /// Stages of the tree's removal: None while the tree stands, InitialShake after Collapse is
        /// called, and CollapseYears once no fruit is left to drop.
        /// </summary>
        private enum CollapseState
        {
            None,
            InitialShake,
            CollapseYears,
        }

        /// <summary>
        /// Sprite names within SpriteGroup. Each array is indexed by a year-derived count computed
        /// in Create, and the Math.Min calls there keep every index inside its array.
        /// </summary>
        private static readonly string[] SpriteBases = new string[] { "base_0", "base_1", "base_2", "base_3", "base_4", "base_5" };
        private static readonly string[] SpriteTopSides = new string[] { "top_side_0", "top_side_1", "top_side_2", "top_side_3", "top_side_4", "top_side_5" };
        private static readonly string[] SpriteTops = new string[] { "top_0", "top_1", "top_2" };
        private static readonly string[] SpriteTopExtensions = new string[] { "top_extension_0", "top_extension_1", "top_extension_2" };
        private static readonly string[] SpriteBranchesLeft = new string[] { "branch_0_left", "branch_1_left", "branch_2_left" };
        private static readonly string[] SpriteBranchesRight = new string[] { "branch_0_right", "branch_1_right", "branch_2_right" };
        private static readonly string[] SpriteCombatTags = new string[] { "combat_0", "combat_1", "combat_2", "combat_3" };
        private static readonly string[] SpriteShopApoths = new string[] { "shop_buy_a", "shop_rank1_a", "shop_rank2_a" };
        private static readonly string[] SpriteShopBlacks = new string[] { "shop_buy_c", "shop_rank1_c", "shop_rank2_c" };
        private static readonly string[] SpriteShopGoods = new string[] { "shop_buy_b", "shop_rank1_b", "shop_rank2_b" };
        private static readonly string[] SpriteRoots = new string[] { "roots_0", "roots_1", "roots_2", "roots_3", "roots_4" };

        /// <summary>
        /// Fixed origins passed to SetOrigin for the base, top extension, trunk, top side and crown
        /// sprites placed in Create.
        /// </summary>
        private static readonly Vector2 BaseOrigin = new Vector2(64, 96);
        private static readonly Vector2 TopExtensionOrigin = new Vector2(128, 88 * 2);
        private static readonly Vector2 TrunkOrigin = new Vector2(16, 24 * 2);
        private static readonly Vector2 TopSideOrigin = new Vector2(64 + 16, 64 + 64 + 32);
        private static readonly Vector2 TopOrigin = new Vector2(16, 128);

        /// <summary>
        /// One origin per branch sprite. Both arrays are indexed by the same 0 or 1 that Create
        /// chooses for the left and right branch of each tier.
        /// </summary>
        private static readonly Vector2[] BranchesLeftOrigin = new Vector2[] { new Vector2(16 + 32 + 16, 64 + 64 + 32), new Vector2(64 + 64 + 32, 32 + 16 + 32), new Vector2(64 + 64 + 32, 16) };
        private static readonly Vector2[] BranchesRightOrigin = new Vector2[] { new Vector2(0 + 16, 64 + 64 + 32), new Vector2(0 + 16, 32 + 16 + 32), new Vector2(0 + 16, 0 + 16) };

        /// <summary>
        /// Number of years the built tree shows. It starts at -1, so the first Update always
        /// differs from its target and calls Create.
        /// </summary>
        internal int Year { get; private set; } = -1;

        /// <summary>
        /// Every clump, Fore and Back. Create fills this list, and each Fore Foliage constructor
        /// appends its Back children ahead of itself.
        /// </summary>
        internal List<Foliage> Foliages { get; private set; }

        /// <summary>
        /// One clump of leaves tied to one year. A Fore clump carries that year's tags and fruit
        /// and owns up to six Back clumps behind it that share its type.
        /// </summary>
        internal class Foliage
        {
            private static readonly string[] SpriteSides = new string[] { "foliage_side_0", "foliage_side_1", "foliage_side_2", "foliage_side_3" };
            private static readonly string[] SpriteTops = new string[] { "foliage_top_0", "foliage_top_1", "foliage_top_2", "foliage_top_3" };
            private static readonly string[] SpriteBacks = new string[] { "foliage_back_0", "foliage_back_1", "foliage_back_2", "foliage_back_3" };

            private Types type;
            /// <summary>
            /// Seeded from the tree seed plus the count of same-layer clumps already listed, so a
            /// rebuild with the same seed jitters positions and picks sprites the same way.
            /// </summary>
            private Random random;
            private NewSprite sprite;
            private List<NewSprite> extraSprites;

            public Layers Layer { get; private set; }
            private Vector2 position;

            /// <summary>
            /// Back clumps created by a Fore clump. This stays null on Back clumps, which ends the
            /// recursion in SetType.
            /// </summary>
            private List<Foliage> backChildren;

            /// <summary>
            /// Tokens hanging on a Fore clump. It is null when no fruit was made, and DropFruit
            /// empties it one token at a time.
            /// </summary>
            private List<PickupableObject> fruit;

            /// <summary>
            /// Each clump owns its own spring, so clumps sway independently. The spring's EndPos
            /// offsets every drawn piece.
            /// </summary>
            private FoliageSpring spring;

            /// <summary>
            /// Places the clump near position with seeded jitter scaled by tree age, and builds the
            /// Back clumps for Fore clumps. kynseed.Year must already be set, and Foliages must
            /// hold only the clumps built earlier in this pass.
            /// </summary>
            public Foliage(Vector2 position, Heights height, Layers layer, Sides side, Component_Kynseed kynseed)
            {
                int year = kynseed.Year;
                // Young trees pack clumps tighter: jitter and back-clump spread scale by Year / 10
                // and reach full size at 10 years. For example, Year 4 gives 0.4.
                float baseMult = Math.Min(1, year / 10f);

                // Counting clumps of this layer already in the list gives each clump a different
                // seed offset within a build.
                int offset = 0;
                foreach (var foliage in kynseed.Foliages)
                {
                    if (foliage.Layer == layer)
                        offset++;
                }
                random = new Random(kynseed.seed + offset);
                this.Layer = layer;
                // Jitter moves in steps of 2 pixels before scaling. A Fore clump moves -16 to +46
                // in X and -4 to +10 in Y; a Back clump moves -4 to +10 on both axes.
                if (layer == Layers.Fore)
                    this.position = position + (new Vector2(-16, -4) + new Vector2(random.Next(16 * 2), random.Next(4 * 2)) * 2) * baseMult;
                else
                    this.position = position + (new Vector2(-4, -4) + new Vector2(random.Next(4 * 2), random.Next(4 * 2)) * 2) * baseMult;

                if (layer == Layers.Fore)
                {
                    this.backChildren = new List<Foliage>(6);
                    // Back clumps spread away from the trunk: leftwards for Right-side clumps and
                    // rightwards for Left-side ones. On Top-height clumps the spread is halved and
                    // the rows drop 32 pixels.
                    float offsetX = side == Sides.Right ? -1 : 1;
                    int offsetY = height == Heights.Top ? 64 / 2 : 0;
                    if (height == Heights.Top)
                        offsetX *= .5f;
                    
                    // Each year past the first adds one more back clump, so at 7 or more years
                    // every Fore clump has all six. The count uses the tree's total Year, so all
                    // Fore clumps in a build get the same number.
                    if (year > 1)
                        this.backChildren.Add(new Foliage(position + new Vector2(24 * offsetX, -64 / 2 + offsetY) * baseMult, height, Layers.Back, side, kynseed));
                    if (year > 2)
                        this.backChildren.Add(new Foliage(position + new Vector2(24 * offsetX, 0 + offsetY) * baseMult, height, Layers.Back, side, kynseed));
                    if (year > 3)
                        this.backChildren.Add(new Foliage(position + new Vector2(48 * offsetX, -48 / 2 + offsetY) * baseMult, height, Layers.Back, side, kynseed));
                    if (year > 4)
                        this.backChildren.Add(new Foliage(position + new Vector2(48 * offsetX, 0 + offsetY) * baseMult, height, Layers.Back, side, kynseed));
                    if (year > 5)
                        this.backChildren.Add(new Foliage(position + new Vector2(96 * offsetX, -40 / 2 + offsetY) * baseMult, height, Layers.Back, side, kynseed));
                    if (year > 6)
                        this.backChildren.Add(new Foliage(position + new Vector2(96 * offsetX, 0 + offsetY) * baseMult, height, Layers.Back, side, kynseed));

                    // The Back clumps land in the shared list before the Fore clump itself, which
                    // Create adds after this constructor returns.
                    kynseed.Foliages.AddRange(backChildren);
                }

                spring = new FoliageSpring();
            }

            /// <summary>
            /// Chooses the clump's art variant from one year's data. On Fore clumps it also builds
            /// that year's fruit and extra sprites. It then passes the same data to its Back clumps
            /// without fruit.
            /// </summary>
            public void SetType(KynseedTree.YearData data, bool createFruit)
            {
                // Checks run in priority order, so a taxed year shows as LifeTax even with love or
                // profit. With StartBrass 0 and EndBrass 12000, the gain of 12000 reaches
                // BIG_PROFIT_THRESHHOLD and gives BigProfit.
                type = Types.Normal;
                if (data.Taxed) // Make life tax year obvious
                    type = Types.LifeTax;
                else if (data.Love)
                    type = Types.WeddingBirth;
                else if (data.EndBrass - data.StartBrass >= BIG_PROFIT_THRESHHOLD)
                    type = Types.BigProfit;
                else if (data.EndBrass - data.StartBrass >= SMALL_PROFIT_THRESHHOLD)
                    type = Types.SmallProfit;

                // Fruit is made only when requested and only on Fore clumps. Create requests it
                // except while years are collapsing.
                if (createFruit && Layer == Layers.Fore)
                {
                    if (data.Children.Count > 0 || data.CompleteChallenges.Count > 0)
                    {
                        fruit = new List<PickupableObject>();

                        // Each child recorded in the year becomes a good or bad token, depending
                        // on whether that sim is happy with the player. The id is indexed straight
                        // into PermanentSimLookup.
                        foreach (var childID in data.Children)
                        {
                            if (SimManager.PermanentSimLookup[childID].Opinion.IsHappyWithPlayer())
                                fruit.Add(new PickupableObject(ItemLookup.Good_Token));
                            else
                                fruit.Add(new PickupableObject(ItemLookup.Bad_Token));
                        }

                        // Each completed challenge adds one token. The stored value is cast to
                        // ChallengeTypes, and values matching no case add nothing.
                        foreach (var challenge in data.CompleteChallenges)
                        {
                            switch ((KynseedTree.YearData.ChallengeTypes)challenge)
                            {
                                case KynseedTree.YearData.ChallengeTypes.Fairweather:
                                    fruit.Add(new PickupableObject(ItemLookup.Fairweather_Token));
                                    break;
                                case KynseedTree.YearData.ChallengeTypes.Stamina:
                                    // Below 3 extra stamina orbs the player gets a stamina token.
                                    // From 3 on, a 50 percent roll gives one of two other items
                                    // instead.
                                    if (GameStatePlayGame.saveData.PlayerData.ExtraStaminaOrbCount < 3)
                                        fruit.Add(new PickupableObject(ItemLookup.Stamina_Token));
                                    else
                                        fruit.Add(new PickupableObject(BaseGame.randgenerator.Next(100) < 50 ? ItemLookup.headphones : ItemLookup.Uncommon_Specialty));
                                    break;
                                case KynseedTree.YearData.ChallengeTypes.Stat:
                                    fruit.Add(new PickupableObject(ItemLookup.Stat_Token));
                                    break;
                            }
                        }
                    }
                }

                if (backChildren != null)
                {
                    foreach (var back in backChildren)
                    {
                        back.SetType(data, false);
                    }
                }

                // Extra sprites are rebuilt on every call, so Back clumps end up with an empty
                // list rather than null.
                extraSprites = new List<NewSprite>();

                if (Layer == Layers.Fore)
                {
                    // Shop ranks 1 to 3 pick entries 0 to 2 of the matching sprite array, and a
                    // rank of 0 adds no sign.
                    if (data.ShopApoth > 0)
                        extraSprites.Add(new NewSprite(SpriteGroup, SpriteShopApoths[data.ShopApoth - 1], 2).SetOrigin(NewSprite.Origins.TopCenter));
                    if (data.ShopBlack > 0)
                        extraSprites.Add(new NewSprite(SpriteGroup, SpriteShopBlacks[data.ShopBlack - 1], 2).SetOrigin(NewSprite.Origins.TopCenter));
                    if (data.ShopGood > 0)
                        extraSprites.Add(new NewSprite(SpriteGroup, SpriteShopGoods[data.ShopGood - 1], 2).SetOrigin(NewSprite.Origins.TopCenter));

                    // A random start index rotates which combat tag art comes first.
                    int cycle = random.Next(100);
                    // Example: 25 wins gives 25 / 8 = 3 tags at X offsets -28, -10 and 8. With
                    // three tags the middle one sits 4 pixels lower.
                    int combatCount = Math.Min(data.CombatWins / COMBAT_THRESHHOLD, 3);
                    for (int i = 0; i < combatCount; i++)
                    {
                        int offsetY = 0;
                        if (combatCount >= 3 && i == 1)
                            offsetY = 4;
                        if (combatCount >= 4 && i == 2)
                            offsetY = 4;
                        extraSprites.Add(new NewSprite(SpriteGroup, SpriteCombatTags[(i + cycle) % SpriteCombatTags.Length], 2).SetOrigin(NewSprite.Origins.TopCenter).SetPosition(new Vector2(i * 18 - 28, -4 + offsetY)));
                    }
                }
            }

            /// <summary>
            /// Picks the clump's sprite after types are set. baseX is the trunk's X, and foliage is
            /// the full list, so Fore clumps far from the trunk can look for neighbours above them.
            /// </summary>
            public void SetSprite(float baseX, List<Foliage> foliage)
            {
                bool isTop = true, isSide = true;
                // Only Fore clumps more than 48 pixels sideways from the trunk run this check. Any
                // clump within 32 pixels of the point 96 right and 140 up clears isSide; any clump
                // within 32 pixels of the point 96 left and 140 up clears isTop.
                if (Layer == Layers.Fore && Math.Abs(position.X - baseX) > 48)
                {
                    foreach (var other in foliage)
                    {
                        if (Vector2.Distance(position + new Vector2(96, -140), other.position) < 32)
                            isSide = false;
                        if (Vector2.Distance(position + new Vector2(-96, -140), other.position) < 32)
                            isTop = false;
                    }
                }

                // Back clumps always use back art. A Fore clump uses top art unless both checks
                // found a neighbour, in which case it uses side art.
                string[] options;
                if (Layer == Layers.Back)
                    options = SpriteBacks;
                else if (isTop || isSide)
                    options = SpriteTops;
                else
                    options = SpriteSides;

                // The variant suffix is appended to the chosen base name, so each base name needs
                // a matching sprite for every variant. Normal adds no suffix.
                string sprite = options[random.Next(options.Length)];
                switch (type)
                {
                    case Types.WeddingBirth:
                        sprite += "_wedding";
                        break;
                    case Types.LifeTax:
                        sprite += "_tax";
                        break;
                    case Types.SmallProfit:
                        sprite += "_smallprofit";
                        break;
                    case Types.BigProfit:
                        sprite += "_bigprofit";
                        break;
                }

                this.sprite = new NewSprite(SpriteGroup, sprite, 2).SetOrigin(NewSprite.Origins.MiddleCenter);
            }

            /// <summary>
            /// Runs every frame. Wind pushes only when allowed, but the spring always steps, so it
            /// settles after the wind stops.
            /// </summary>
            public void Update()
            {
                if (BaseGame.AllowWindSim())
                    spring.Push(GameStatePlayGame.WindPowerStatic(position));
                spring.Update();
            }

            /// <summary>
            /// Moves this clump's first fruit into the map during the collapse shake. At most one
            /// fruit drops per call, and the return value tells whether one did.
            /// </summary>
            public bool DropFruit(Rectangle treeLocation)
            {
                // Refreshing positions first starts the fruit where it was last drawn, before its
                // location is changed.
                SetFruitPosition();

                if (fruit != null && fruit.Count > 0)
                {
                    GameStatePlayGame.currentMap.DynamicGameObjects.Add(fruit[0]);
                    //Move it down a little bit so that it lands visually inside the ground instead of in front of the player as the tree falls
                    int offset = treeLocation.Bottom - fruit[0].Location.Y + BaseGame.randgenerator.Next(3 * 16);
                    // The fruit is shifted to the tree rectangle's bottom plus 0 to 47 random
                    // pixels, and the same offset is passed to Drop.
                    fruit[0].Location.Location += new Point(0, offset);

                    fruit[0].Drop(0, offset);
                    // The fruit's id is recorded in the save's FruitOnTheGround list before the
                    // fruit leaves this clump's list.
                    GameStatePlayGame.saveData.PlayerData.KynseedTree.FruitOnTheGround.Add(fruit[0].UniqueID);
                    fruit.RemoveAt(0);

                    SoundManager.Play("Treeshake");

                    return true;
                }
                return false;
            }

            /// <summary>
            /// Draws only when called for this clump's layer. This lets the tree draw all Back
            /// clumps, then the trunk, then all Fore clumps.
            /// </summary>
            public void Draw(Layers layer, BaseGame game)
            {
                if (Layer == layer)
                {
                    if (extraSprites != null)
                    {
                        foreach (var extra in extraSprites)
                        {
                            // Extra sprites move with half the spring offset, the leaves with the
                            // full offset, and the fruit with one and a half times it, so each
                            // layer sways by a different amount.
                            extra.Draw((extra.drawPosition + position + spring.EndPos / 2).ToPoint());
                        }
                    }

                    // SetSprite must run before drawing, since sprite is only assigned there;
                    // Create always calls it on every clump.
                    sprite.Update(position + spring.EndPos, null);
                    sprite.Draw();

                    SetFruitPosition();

                    if (fruit != null)
                    {
                        for (int i = 0; i < fruit.Count; i++)
                        {
                            var toDraw = fruit[i];
                            toDraw.Draw(game);
                        }
                    }
                }
            }

            private void SetFruitPosition()
            {
                if (fruit != null)
                {
                    for (int i = 0; i < fruit.Count; i++)
                    {
                        var toDraw = fruit[i];
                        // A single fruit hangs at the clump's centre. Several fruit are spaced
                        // evenly on a circle of radius 24, so three fruit sit at 0, one third and
                        // two thirds of a full turn.
                        var offset = fruit.Count == 1 ? Vector2.Zero : VectorMath.Move(i / (float)fruit.Count * MathHelper.TwoPi, 24);
                        toDraw.Location.Location = (position + spring.EndPos * 1.5f + offset).ToPoint();
                    }
                }
            }

            /// <summary>
            /// Top is used for crown clumps and for a switched side of the top-most tier; it halves
            /// the back spread and lowers the back rows.
            /// </summary>
            public enum Heights
            {
                Normal,
                Top,
            }

            public enum Layers
            {
                Fore,
                Back,
            }

            public enum Sides
            {
                Left,
                Right,
            }

            /// <summary>
            /// Art variant of a clump. Every value except Normal maps to a sprite-name suffix in
            /// SetSprite.
            /// </summary>
            public enum Types
            {
                Normal,
                SmallProfit,
                BigProfit,
                WeddingBirth,
                LifeTax,
            }
        }

        private const string SpriteGroup = "KynseedTree";
        private const string SpriteTrunk = "trunk";

        /// <summary>
        /// Save record the tree is built from. Update refreshes it from the save only while no
        /// collapse runs, so the collapse works on a fixed record.
        /// </summary>
        private KynseedTree currentTree;

        /// <summary>
        /// collapseFrames counts frames within the current stage. limitYears caps the years shown
        /// and shrinks during the collapse, and yearsCollapsed sets how soon the next year goes.
        /// </summary>
        private CollapseState collapseState;
        private int collapseFrames;
        private int limitYears;
        private int yearsCollapsed;

        /// <summary>
        /// Trunk, branch, base, top and crown sprites, drawn between the Back and Fore clumps.
        /// </summary>
        private List<NewSprite> sprites;
        /// <summary>
        /// Flower and root pieces are handed to the game's extra draw list in each Update rather
        /// than drawn in Draw.
        /// </summary>
        private List<IDraw> flowers;
        private List<IDraw> roots;
        /// <summary>
        /// Seeds every Random used in a build, so the same seed rebuilds the same layout.
        /// </summary>
        private int seed;

        /// <summary>
        /// Static, so when set it replaces the save's years for every instance. SetDebugTree sets
        /// or clears it.
        /// </summary>
        private static List<KynseedTree.YearData> OverrideYearDatas;
        public Component_Kynseed()
        {
            Init(0);
        }
        public Component_Kynseed(int seed)
        {
            Init(seed);
        }
        /// <summary>
        /// Allocates the lists that every rebuild clears and refills, and stores the seed.
        /// </summary>
        private void Init(int seed)
        {
            sprites = new List<NewSprite>(64);
            Foliages = new List<Foliage>(64);

            this.seed = seed;
            flowers = new List<IDraw>(128);
            roots = new List<IDraw>(32);
        }

        /// <summary>
        /// Replaces the tree's data with the given number of random years, or restores the save's
        /// data when years is 0. A negative count throws in the List constructor.
        /// </summary>
        public static void SetDebugTree(int years)
        {
            if (years == 0)
                OverrideYearDatas = null;
            else
            {
                OverrideYearDatas = new List<KynseedTree.YearData>(years);
                // Capacity equals years here, so the loop adds exactly that many entries.
                for (int i = 0; i < OverrideYearDatas.Capacity; i++)
                {
                    int apoth = 0, black = 0, good = 0;
                    Foliage.Types type = Foliage.Types.Normal;
                    switch (BaseGame.randgenerator.Next(10))
                    {
                        case 0:
                            type = Foliage.Types.WeddingBirth;
                            break;
                        case 1:
                            type = Foliage.Types.LifeTax;
                            break;
                        case 2:
                        case 3:
                            type = Foliage.Types.SmallProfit;
                            break;
                        case 4:
                            type = Foliage.Types.BigProfit;
                            break;
                    }

                    // One year in five gets a shop sign of one random kind, and Next(1, 3) gives
                    // rank 1 or 2.
                    if (BaseGame.randgenerator.Next(5) == 0)
                    {
                        switch (BaseGame.randgenerator.Next(3))
                        {
                            case 0:
                                apoth = BaseGame.randgenerator.Next(1, 3);
                                break;
                            case 1:
                                black = BaseGame.randgenerator.Next(1, 3);
                                break;
                            case 2:
                                good = BaseGame.randgenerator.Next(1, 3);
                                break;
                        }
                    }

                    // About one year in ten is a love year, and about one in ten gains exactly the
                    // big-profit amount. The rest gain 0 to 5999 brass, and combat wins run from 0
                    // to 21.
                    bool love = BaseGame.randgenerator.Next(10) == 0;
                    int money = BaseGame.randgenerator.Next(10) == 0 ? BIG_PROFIT_THRESHHOLD : BaseGame.randgenerator.Next(6000);
                    OverrideYearDatas.Add(new KynseedTree.YearData() { Love = love, CombatWins = BaseGame.randgenerator.Next(22), ShopApoth = apoth, ShopBlack = black, ShopGood = good, StartBrass = 0, EndBrass = money });
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole tree for the current year count. It places one branch tier per full
        /// ten years, then a base, trunks and crown, then one Fore clump per year with its data,
        /// then roots and flowers.
        /// </summary>
        private void Create(Rectangle location)
        {
            // One Random from the seed drives tier heights, so a rebuild repeats the same heights.
            var random = new Random(seed);

            var yearData = OverrideYearDatas ?? currentTree.Years;
            // Shown years are capped by limitYears, the data count and 128, and never drop below
            // 0. limitYears applies to debug data too.
            Year = Math.Max(0, Math.Min(limitYears, Math.Min(yearData.Count, 128)));

            sprites.Clear();
            Foliages.Clear();
            flowers.Clear();
            roots.Clear();

            // Five clump offsets per list, doubled. A tier side uses branchesLeft normally and
            // branchesRight when switched on the top-most tier; right-side offsets are mirrored in
            // X.
            var branchesLeft = new List<Vector2>() { new Vector2(-24, -32) * 2, new Vector2(-64, -5) * 2, new Vector2(-130, -20) * 2, new Vector2(-120, -54) * 2, new Vector2(-80, -64) * 2 };
            var branchesRight = new List<Vector2>() { new Vector2(-12, -64) * 2, new Vector2(-40, -32) * 2, new Vector2(-64, -82) * 2, new Vector2(-48, -120) * 2, new Vector2(-24, -130) * 2 };

            var origin = location.Center.ToVector2();
            // A tree of 10 or more years grows branch tiers. The trunk top rises above the centre
            // by 0 pixels for Years 0 to 2, 96 at Year 3, 128 for Years 4 to 9 and 160 from Year
            // 10.
            bool special = Year >= 10;

            int special10Offset = 0;
            if (special)
                special10Offset = 160;
            else if (Year == 3)
                special10Offset = 96;
            else if (Year >= 4)
                special10Offset = 128;
            
            // Example: Year 23 gives specialPart 2, so two tiers, and normalPart 3 for the crown.
            int normalPart = Year % 10;
            int specialPart = Year / 10;

            // Each tier adds one left and one right branch sprite and five Fore clumps per side,
            // which makes ten clumps per ten years.
            for (int i = 0; i < specialPart; i++)
            {
                int left = 1;
                int right = 1;
                int rightOffset = 0;
                int leftOffset = -32;

                int heightOffset = 32 + random.Next(8) * 2;
                int heightOffset2 = 8 + random.Next(8) * 2;

                Foliage.Heights heightLeft = Foliage.Heights.Normal, heightRight = Foliage.Heights.Normal;

                // Lower tiers keep both sides as they are. The top-most tier switches a side to
                // branch art 0, Top-height clumps and the crown offsets, and shifts that side's
                // clumps 24 pixels. The right side is switched while normalPart is below 3 and the
                // left while it is below 7, so Year 23 switches only the left.
                if (i < specialPart - 1) // Not the top most 
                {
                    left = 1;
                    right = 1;
                }
                else
                {
                    if (normalPart < 3)
                    {
                        right--;
                        leftOffset = 24;
                    }
                    if (normalPart < 7)
                    {
                        left--;
                        rightOffset = -24;
                    }
                }

                // A switched side also sits at a fixed height of 48 instead of a random one.
                if (right == 0)
                {
                    heightOffset2 = 24 * 2;
                    heightRight = Foliage.Heights.Top;
                }
                if (left == 0)
                {
                    heightOffset = 24 * 2;
                    heightLeft = Foliage.Heights.Top;
                }

                var foliageLeft = left == 0 ? branchesRight : branchesLeft;
                var foliageRight = right == 0 ? branchesRight : branchesLeft;

                // Each tier sits 96 pixels above the one below it, starting special10Offset above
                // the tree centre.
                var left1 = origin + new Vector2(-16, heightOffset - 96 * i - special10Offset);
                sprites.Add(new NewSprite(SpriteGroup, SpriteBranchesLeft[left], 2).SetOrigin(BranchesLeftOrigin[left]).SetPosition(left1));

                var right1 = origin + new Vector2(16, heightOffset2 - 96 * i - special10Offset);
                sprites.Add(new NewSprite(SpriteGroup, SpriteBranchesRight[right], 2).SetOrigin(BranchesRightOrigin[right]).SetPosition(right1));

                for (int j = 0; j < foliageRight.Count; j++)
                {
                    Foliages.Add(new Foliage(right1 + foliageRight[j] * new Vector2(-1, 1) + new Vector2(leftOffset, 0), heightRight, Foliage.Layers.Fore, Foliage.Sides.Right, this));
                }

                for (int j = 0; j < foliageLeft.Count; j++)
                {
                    Foliages.Add(new Foliage(left1 + foliageLeft[j] + new Vector2(rightOffset, -16), heightLeft, Foliage.Layers.Fore, Foliage.Sides.Left, this));
                }
            }

            // Base year1
            sprites.Add(new NewSprite(SpriteGroup, SpriteBases[special ? 5 : Math.Min(4, Year)], 2).SetOrigin(BaseOrigin).SetPosition(origin));
            // The base art follows Year, capped at index 4, and uses index 5 from ten years on.
            // origin then moves up to the trunk top, and the pieces that follow stack from there.
            origin.Y -= special10Offset;

            //Trunks year10+
            for (int i = 1; i < specialPart; i++)
            {
                // One trunk per tier above the first, each 96 pixels tall, so Year 23 adds one
                // trunk.
                sprites.Add(new NewSprite(SpriteGroup, SpriteTrunk, 2).SetOrigin(TrunkOrigin).SetPosition(origin));
                origin.Y -= 96;
            }

            // Tops year10+
            if (Year >= 10)
            {
                // Crown art index follows normalPart, capped at 2.
                int sheen = Math.Min(normalPart, 2);
                sprites.Add(new NewSprite(SpriteGroup, SpriteTops[sheen], 2).SetOrigin(TopOrigin).SetPosition(origin));
                origin.Y -= 64;
            }

            bool is10Up = Year >= 10;
            // itemStart and the threshold pick the top extension. Under ten years, Years 3, 4 and
            // 5 or more give indices 0, 1 and 2. From ten, normalPart 2, 3 and 4 or more give 0, 1
            // and 2.
            int itemStart = Math.Min(normalPart, is10Up ? 4 : 5);
            int extraTopThreshhold = is10Up ? 2 : 3;
            var topOrigin = origin + new Vector2(0, -48);
            // From normalPart 4 a top side piece is added, with index normalPart minus 4, which
            // runs 0 to 5 for normalPart 4 to 9.
            if (normalPart >= 4)
            {
                int extraNum = Math.Min(5, normalPart - 4);
                sprites.Add(new NewSprite(SpriteGroup, SpriteTopSides[extraNum], 2).SetOrigin(TopSideOrigin).SetPosition(topOrigin));
            }

            //Branches regular up to 5
            if (itemStart >= extraTopThreshhold)
            {
                sprites.Add(new NewSprite(SpriteGroup, SpriteTopExtensions[itemStart - extraTopThreshhold], 2).SetOrigin(TopExtensionOrigin).SetPosition(origin));
            }

            int normalNonSpecialCount = normalPart;
            // Under five years, crown clumps are pulled toward the trunk in X by Year / 5. At Year
            // 2 they are also raised 40 pixels.
            float offsetAdjust = Math.Min(1, Year / 5f);
            float offsetY = 0;
            if (Year == 2)
                offsetY = -40;
            //Normal foliage up to 5
            for (int i = 0; i < Math.Min(branchesRight.Count, normalNonSpecialCount); i++)
            {
                // Up to five crown clumps, one per unit of normalPart.
                Foliages.Add(new Foliage(origin + branchesRight[i] * new Vector2(-1 * offsetAdjust, 1) + new Vector2(0, offsetY), Foliage.Heights.Top, Foliage.Layers.Fore, Foliage.Sides.Right, this));
            }

            // Normal 10+ foliage 
            if (normalPart >= 4)
            {
                // Only normalPart 6 to 9 adds clumps here, normalPart minus 5 of them. With the
                // five above, the crown holds exactly normalPart Fore clumps, and the whole tree
                // exactly Year Fore clumps.
                int normalSpecialItemCount = normalPart - 5;
                for (int i = 0; i < Math.Min(branchesRight.Count, normalSpecialItemCount); i++)
                {
                    Foliages.Add(new Foliage(topOrigin + branchesRight[i], Foliage.Heights.Top, Foliage.Layers.Fore, Foliage.Sides.Left, this));
                }
            }

            // Fore clumps equal Year, and Year is at most the data count, so index stays within
            // yearData. Clumps take years in the order they were added: tiers first, then the
            // crown.
            int index = 0;
            foreach (var foliage in Foliages)
            {
                if (foliage.Layer == Foliage.Layers.Fore)
                {
                    // Fruit is not rebuilt while years are collapsing, since each collapsed year
                    // triggers another rebuild.
                    foliage.SetType(yearData[index], collapseState != CollapseState.CollapseYears);
                    index++;
                }
            }

            // Sprites are chosen in a second pass, after every type is set, because the sprite
            // name depends on the type. The full list is passed for the neighbour check, and
            // origin.X is the trunk's X here.
            foreach (var foliage in Foliages)
            {
                foliage.SetSprite(origin.X, Foliages);
            }

            AddRoots(location.Location);
            AddFlowers(location.Location);
        }

        /// <summary>
        /// Lays out five chains of roots fanning from the base, longer as the tree ages. Each chain
        /// has its own Random, so one chain's length does not change another's layout.
        /// </summary>
        private void AddRoots(Point location)
        {
            // Not capped, so roots keep growing with Year up to each chain's max.
            float offsetAdjust = Year / 5f;

            for (int i = 0; i < 5; i++)
            {
                var random = new Random(seed * (i + 1));
                float radianOffset = 0;
                Vector2 pointOffset = Vector2.Zero;
                int max = 10;
                float divider = 1;

                switch (i)
                {
                    case 0:
                        radianOffset = MathHelper.PiOver2 + 0.2f;
                        pointOffset = new Vector2(-32 * 1.5f, -16);
                        break;
                    case 1:
                        radianOffset = MathHelper.PiOver2;
                        pointOffset = new Vector2(0 * 1.5f, -16);
                        max = 4;
                        divider = 2;
                        break;
                    case 2:
                        radianOffset = 1f;
                        pointOffset = new Vector2(32 * 1.5f, -16);
                        break;
                    case 3:
                        radianOffset = 0.5f;
                        pointOffset = new Vector2(40, -32);
                        max = 4;
                        divider = 3;
                        break;
                    case 4:
                        radianOffset = MathHelper.PiOver2 + 0.75f;
                        pointOffset = new Vector2(-64, -16);
                        max = 4;
                        divider = 3;
                        break;
                }

                // Example: Year 20 gives 4. Chains 0 and 2 get 4 roots, chain 1 gets 2 (4 / 2),
                // and chains 3 and 4 get 2, since j 0 and 1 are below 1.33.
                for (int j = 0; j < Math.Min(max, offsetAdjust / divider); j++)
                {
                    // The first root of a chain follows the chain angle exactly. Later roots bend
                    // by up to 0.6 radians divided by their index, so the chain straightens
                    // further out.
                    var randomOff = -1 + random.Next(200) / 100f;
                    randomOff = j == 0 ? 0 : randomOff / j * .6f;

                    var offset = new Vector2(-8 + random.Next(8) * 2, 0);

                    var toAdd = new SpriteIDraw("KynseedTree/RootsSummer", SpriteRoots[random.Next(SpriteRoots.Length)], 2f);

                    toAdd.sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
                    toAdd.layer = DrawLayer.PLAYER;
                    // Roots step 34 pixels apart along the chain angle, plus a small random
                    // sideways jitter.
                    toAdd.sprite.SetPosition(location.ToVector2() + pointOffset + offset + VectorMath.Move(radianOffset + randomOff, j * (17 * 2)));
                    roots.Add(toAdd);
                }
            }
        }

        /// <summary>
        /// Places friendship flowers in widening rings around the base, one flower for up to three
        /// loved NPCs from the same region, using the seeded Random.
        /// </summary>
        private void AddFlowers(Point location)
        {
            int extraFlower = 0;
            int placed = 0;
            int count = 0;
            float threshhold = 3 + 2;
            float extraAngle = 0;
            Random random = new Random(seed);

            float offset = 0;
            float scale = 1;

            // year is only used to centre the last ring, capped at 74.
            int year = Math.Min(74, Year);

            // One bucket per RegionRep value, keyed by its integer.
            var regions = new List<KeyValuePair<int, List<ScriptSim_NPC>>>();
            foreach (RegionRep region in Enum.GetValues(typeof(RegionRep)))
            {
                regions.Add(new KeyValuePair<int, List<ScriptSim_NPC>>((int)region, new List<ScriptSim_NPC>(16)));
            }

            foreach (var kvp in SimManager.PermanentSimLookup)
            {
                // Living NPCs the player is at Love with join their region's bucket, except the
                // one excluded id.
                if (kvp.Value is ScriptSim_NPC npc && npc.Opinion.CurrentRating == FriendshipRating.Love && !npc.IsDead() && npc.UniqueID != (int)NPCLookup.TalkingHeads)
                {
                    foreach (var region in regions)
                    {
                        if (region.Key == npc.GetAssociatedRegion())
                        {
                            region.Value.Add(npc);
                            break;
                        }
                    }
                }
            }

            // Shuffling, then drawing random buckets with the seeded Random, fixes the flower
            // order for a given seed and set of NPCs.
            regions.Shuffle(random);

            // Each pass takes up to three NPCs from a random bucket, and empty buckets are
            // removed, so the loop ends.
            while (regions.Count > 0)
            {
                int index = random.Next(regions.Count);
                var region = regions[index];

                if (region.Value.Count > 0)
                {
                    // count / (threshhold - 1) spreads a ring evenly. With threshhold 5, counts 0
                    // to 4 give 0, 0.25 up to 1, mapped from -scale to scale around a half-pi
                    // angle with a small jitter.
                    float theta = MathHelper.Lerp(-scale, scale, count / (threshhold - 1) + offset) + MathHelper.PiOver2 + extraAngle;
                    theta -= 0.3f; // Limit it a bit
                    var npcIndex = new SpriteIDraw(SpriteGroup, "friendship_1", 2f);
                    npcIndex.sprite.SliceBordered(3, 18);
                    // Row in the friendship sheet: each region owns three rows starting at key % 6
                    // * 3, and the row moves back one per extra NPC. Region key 1 with two NPCs
                    // gives 1 * 3 + 2 - 1 = 4.
                    int i = region.Key % 6 * 3 + 2;
                    int regionSize = Math.Min(region.Value.Count, 3);
                    i -= regionSize - 1;
                    //Region list itself doesn't match friendship bar texture offsets. Remove amount per region that won't appear
                    for (int j = 0; j < regionSize; j++)
                    {
                        region.Value.RemoveAt(region.Value.Count - 1);
                    }
                    npcIndex.sprite.CurrentSliceY = i;
                    npcIndex.sprite.SetOrigin(9, 7);
                    var randomOffset = new Vector2(-8 + random.Next(8) * 2, -4 + random.Next(8) * 2);
                    // Ring radius is 32 plus 32 per finished ring, stretched three times wider
                    // than tall.
                    npcIndex.sprite.SetPosition(location.ToVector2() + VectorMath.Move(theta, 32 + (extraFlower * 16 * 2)) * new Vector2(3, 1) + randomOffset);
                    npcIndex.layer = DrawLayer.PLAYER;
                    flowers.Add(npcIndex);

                    placed++;
                    count++;

                    // A full ring starts the next one. The next ring holds 1.5 more flowers, spans
                    // 0.8 of the previous arc but never below 0.3, and gets a new small angle
                    // jitter.
                    if (count >= threshhold)
                    {
                        count = 0;
                        threshhold += 1.5f;
                        extraFlower++;
                        extraAngle = -0.05f + random.Next(100) / 1000f;
                        scale *= 0.8f;
                        if (scale < 0.3f)
                            scale = 0.3f;

                        // When fewer flowers than a full ring remain under the year cap, offset
                        // shifts the start to centre the partial ring. With threshhold 6.5 and
                        // 3.25 left, offset is 0.25.
                        if (year - placed < threshhold)
                        {
                            offset = (1 - (year - placed) / threshhold) / 2;
                        }
                    }
                }

                if (region.Value.Count == 0)
                    regions.RemoveAt(index);
            }
        }

        /// <summary>
        /// Runs every frame. It picks the data, steps the collapse, rebuilds when the shown year
        /// count is off, steers the camera, moves clumps and hands roots and flowers to the game's
        /// draw list.
        /// </summary>
        internal void Update(Rectangle location, InteractableObject parent)
        {
            parent.AdditionalTargetArrowOffset = -88;

            // While collapsing, or during either of the two fairweather states, currentTree is
            // left as it was, so the tree being removed is not swapped for the save's current
            // record.
            if (collapseState == CollapseState.None && GameStatePlayGame.fairweatherPurpose != FairweatherState.SUCCESSOR_UPROOT && GameStatePlayGame.fairweatherPurpose != FairweatherState.TREE_COLLAPSE)
            {
                currentTree = GameStatePlayGame.saveData.PlayerData.KynseedTree;
            }

            if (currentTree == null)
                return;

            UpdateCollapse(parent);

            // Debug data rebuilds until Year matches its count. Save data rebuilds until Year
            // matches the smaller of limitYears and the year count, which is how each collapsed
            // year shrinks the tree.
            if (OverrideYearDatas != null)
            {
                if (Year != OverrideYearDatas.Count)
                    Create(location);
            }
            else if (Year != Math.Min(limitYears, currentTree.Years.Count))
            {
                Create(location);
            }


            if (collapseState != CollapseState.None ||
                (Year > 1 && GameStatePlayGame.player.MovementComp.Location.Center.Y < location.Center.Y + 110 &&
                GameStatePlayGame.player.MovementComp.Location.Center.X < location.Center.X + 200))
            {
                GameStatePlayGame.player.cameraAdjust.SmoothAway(location.Center + new Point(0, (int)MathHelper.Lerp(-100, -270, Math.Min(1, Year / 20f))));
                MainOverlay.HideForThisFrame();
            }

            foreach (var foliage in Foliages)
            {
                foliage.Update();
            }

            GameStatePlayGame.AddExtraDrawObject(roots);
            GameStatePlayGame.AddExtraDrawObject(flowers);
            // Root art follows the season each frame: season value 3 uses the autumn group, 4 the
            // winter group, and any other the summer group.
            foreach (SpriteIDraw root in roots)
            {
                switch (GameStatePlayGame.CURRENT_SEASON)
                {
                    case 3:
                        root.sprite.SetSpriteGroup("KynseedTree/RootsAutumn");
                        break;
                    case 4:
                        root.sprite.SetSpriteGroup("KynseedTree/RootsWinter");
                        break;
                    default:
                        root.sprite.SetSpriteGroup("KynseedTree/RootsSummer");
                        break;
                }
            }
        }

        /// <summary>
        /// Advances one frame of the collapse. In None it keeps limitYears at the full count and
        /// resets the counters, so a later collapse starts fresh.
        /// </summary>
        private void UpdateCollapse(InteractableObject parent)
        {
            switch (collapseState)
            {
                case CollapseState.None:
                    {
                        limitYears = currentTree.Years.Count;
                        collapseFrames = 0;
                        yearsCollapsed = 0;
                        break;
                    }
                case CollapseState.InitialShake:
                    {
                        GameStatePlayGame.player.SetPlayerMode(PlayerMode.StuckOnSpot);
                        limitYears = currentTree.Years.Count;
                        collapseFrames++;
                        BaseGame.camera.Shake(1);

                        // After 180 frames of shaking, one fruit drops per pass. Taking 40 frames
                        // off the count makes the next drop wait 40 frames.
                        if (collapseFrames >= 180)
                        {
                            bool dropped = false;
                            foreach (var foliage in Foliages)
                            {
                                if (foliage.DropFruit(parent.Location))
                                {
                                    dropped = true;
                                    GameStatePlayGame.saveData.PlayerData.KynseedTree.DroppedFruit = true;
                                    collapseFrames -= 40;
                                    break;
                                }
                            }

                            // The tree starts losing years only when no clump has fruit left.
                            if (!dropped)
                            {
                                collapseState = CollapseState.CollapseYears;
                                collapseFrames = 0;
                            }
                        }

                        break;
                    }
                case CollapseState.CollapseYears:
                    {
                        GameStatePlayGame.player.SetPlayerMode(PlayerMode.StuckOnSpot);
                        collapseFrames++;
                        // Each lost year takes fewer frames: 32 for the first, 4 fewer for each
                        // after that, then 5 frames from the eighth year on.
                        int framesNeeded = 5;
                        if (yearsCollapsed == 0)
                            framesNeeded = 32;
                        else if (yearsCollapsed == 1)
                            framesNeeded = 28;
                        else if (yearsCollapsed == 2)
                            framesNeeded = 24;
                        else if (yearsCollapsed == 3)
                            framesNeeded = 20;
                        else if (yearsCollapsed == 4)
                            framesNeeded = 16;
                        else if (yearsCollapsed == 5)
                            framesNeeded = 12;
                        else if (yearsCollapsed == 6)
                            framesNeeded = 8;

                        if (collapseFrames >= framesNeeded)
                        {
                            SoundManager.Play("Kynseed_Collapse");
                            // Lowering limitYears makes the next Update rebuild the tree one year
                            // shorter.
                            limitYears--;
                            yearsCollapsed++;
                            BaseGame.camera.Shake(2);
                            collapseFrames = 0;

                            // At zero years the tree removes itself from its parent, marks the
                            // save as having no planted tree, frees the player and grants the
                            // achievement.
                            if (limitYears <= 0)
                            {
                                parent.kynseed = null;
                                GameStatePlayGame.saveData.PlayerData.KynseedPlanted = false;
                                GameStatePlayGame.player.SetPlayerMode(PlayerMode.FreeMove);

                                AchievementManager.CompleteAchievement(AchievementType.CombYourHeir);
                            }
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Draw order gives depth: Back clumps first, then trunk and branch sprites, then Fore
        /// clumps with their tags and fruit.
        /// </summary>
        internal void Draw(BaseGame game)
        {
            foreach (var foliage in Foliages)
            {
                foliage.Draw(Foliage.Layers.Back, game);
            }

            foreach (var sprite in sprites)
            {
                sprite.Draw();
            }

            foreach (var foliage in Foliages)
            {
                foliage.Draw(Foliage.Layers.Fore, game);
            }

            // Fore clumps are counted only for the debug readout.
            int count = 0;
            foreach (var foliage in Foliages)
            {
                if (foliage.Layer == Foliage.Layers.Fore)
                {
                    count++;
                }
            }
            if (BaseGame.IsDebugEnabled && GameStatePlayGame.DrawDebug)
            {
                game.DrawStringInBox($"{Year} years", BaseGame.CameraWindowRect.Location.ToVector2() + new Vector2(64), Color.White, Color.Black);
                game.DrawStringInBox($"{count} foliage", BaseGame.CameraWindowRect.Location.ToVector2() + new Vector2(64, 96), Color.White, Color.Black);
            }
        }

        /// <summary>
        /// Starts the collapse by calling NewYear on the tree record, then begins the shake. The
        /// call is ignored while the shake is already running.
        /// </summary>
        internal void Collapse()
        {
            if (collapseState != CollapseState.InitialShake)
            {
                currentTree.NewYear();
                collapseState = CollapseState.InitialShake;
                SoundManager.Play("ThunderDeepest");
            }
        }
    }
}
