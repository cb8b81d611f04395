using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.Debug;
using MonoProtoFramework.GUI;
using TopDownEditor;
using Xunit;
using static Tests.GameDriver;

namespace Tests.GameProgram
{
    /// <summary>
    /// The demo as Game1's menu loads it with debug on (D): Willowdown Farm, the intro, the fade-in
    /// script, the player's wake-up, the Father's intro and the days it lets pass, the debug menu's
    /// jump to the end screen and its restart.
    /// </summary>
    [Collection("Games")]
    public class DemoTests
    {
        /// <summary>
        /// No red "not found" banner or text: each sound event, the combo sprites and the lines
        /// reached so far are in the game's data.
        /// </summary>
        private static void AssertNoDataMissing()
        {
            Assert.DoesNotContain(StaticField<List<GUIControlBanner>>(typeof(BaseGame), "Banners"), banner => Field<string>(banner, "DisplayText").ToLowerInvariant().Contains("not found"));
            Assert.DoesNotContain(StaticField<List<MovingText>>(typeof(BaseGame), "temptextlist"), text => Field<string>(text, "text").ToLowerInvariant().Contains("not found"));
        }

        [Fact]
        public void DemoPlaysFromIntroToItsEndScreenAndRestarts()
        {
            using (GameDriver driver = new GameDriver(ProjectFolder("001_TopDownEditor"), true, () => new Game1()))
            {
                driver.Frames(3);
                driver.Press(Keys.D);
                GameStatePlayGame play = Assert.IsType<GameStatePlayGame>(Field<GameStateBase>(driver.Game, "currentGameState"));
                Assert.Equal("Willowdown Farm", GameStatePlayGame.currentMap.MapName);
                Assert.True(GameStatePlayGame.HousePreventionActive);
                AssertNoDataMissing();

                // The first key shows the intro text, the second starts the fade-in script.
                driver.Press(Keys.Space);
                Assert.True(Field<bool>(play, "DemoIntroTextShown"));
                driver.Press(Keys.Space);
                Assert.False(GameStatePlayGame.scriptManager.NoScriptRunning);

                // Once the script has faded in, the player wakes and walks.
                driver.Frames(240);
                Assert.True(GameStatePlayGame.scriptManager.NoScriptRunning);
                Assert.False(Field<bool>(play, "DemoScreenEntry"));
                Assert.False(GameStatePlayGame.player.sleeping);
                Point start = GameStatePlayGame.player.MovementComp.Location.Location;
                List<Keys> keys = StaticField<List<Keys>>(typeof(Keyboard), "_keys");
                keys.Add(Keys.D);
                driver.Frames(30);
                keys.Clear();
                driver.Frames(2);
                Assert.True(GameStatePlayGame.player.MovementComp.Location.X > start.X);
                AssertNoDataMissing();

                ScriptSim_NPC father = (ScriptSim_NPC)SimManager.PermanentSims.Find(sim => sim.Name == "Father");
                // Frames until the Father is ill and each morning's banner is read (E); it is day 4.
                void RunToFathersIllness()
                {
                    for (int i = 0; i < 3000 && (!Field<bool>(father, "Ill") || GameStatePlayGame.player.IsPlayerMode(PlayerMode.AnyKeyDismissRead)); i++)
                    {
                        if (GameStatePlayGame.player.IsPlayerMode(PlayerMode.AnyKeyDismissRead))
                            driver.Press(Keys.E);
                        driver.Frames(1);
                    }
                    Assert.Equal(4, GameStatePlayGame.CURRENT_DAY);
                }
                // The Father's intro: he is talked to, the rod he drops is picked up (its banner
                // dismissed), then a fish of the pond is taken in hand near him.
                void PlayFathersIntro()
                {
                    father.SetText();
                    driver.Frames(2);
                    GameStatePlayGame.player.HandleSimplePickupableObject(GameStatePlayGame.currentMap.DynamicGameObjects.OfType<SimplePickupableObject>().Single());
                    driver.Press(Keys.E);
                    Assert.True(GameStatePlayGame.player.buttonSlots.HasItem("Fishing Rod"));
                    GameStatePlayGame.player.HandlePickupObject(GameStatePlayGame.currentMap.DynamicGameObjects.OfType<GameObject_Fish>().First().ConvertToPickup());
                    Assert.True(GameStatePlayGame.player.IsHolding("Fish"));
                }

                // His intro lifts the blockage and the clock runs into day 2.
                PlayFathersIntro();
                AssertNoDataMissing();
                for (int i = 0; i < 600 && GameStatePlayGame.CURRENT_DAY == 1; i++)
                    driver.Frames(1);
                Assert.False(GameStatePlayGame.HousePreventionActive);
                Assert.Equal(2, GameStatePlayGame.CURRENT_DAY);
                // Talked to after his intro: the task reward, the day's task and his general line.
                for (int i = 0; i < 3; i++)
                    father.SetText();
                driver.Frames(1);
                AssertNoDataMissing();
                // The days run to day 4, whose morning makes him ill; the end screen then comes as
                // he wakes, as the demo's own end comes on day 8's waking.
                RunToFathersIllness();

                // The debug menu's jump to the end (F12, down to "Skips ->", Enter opens it, Enter on
                // its first item): the Enter that closes the menu does not also restart the demo.
                // Then Enter on the end screen restarts it.
                driver.Press(Keys.F12);
                int skips = Field<List<MenuItem>>(BaseGame.debugmenu, "menuItems").FindIndex(item => item.Name == "Skips ->");
                for (int i = 0; i < skips; i++)
                    driver.Press(Keys.Down);
                driver.Press(Keys.Enter);
                driver.Press(Keys.Enter);
                Assert.False(BaseGame.DebugMenuActive);
                Assert.True(GameStatePlayGame.DemoEndScreen);
                driver.Press(Keys.Enter);
                Assert.False(GameStatePlayGame.DemoEndScreen);
                Assert.True(Field<bool>(play, "DemoScreenEntry"));
                AssertNoDataMissing();
                // Back asleep on the DEMO_START marker, 50 px right of and 20 px below where he woke.
                Assert.Equal(start + new Point(50, 20), GameStatePlayGame.player.MovementComp.Location.Location);
                // Woken again, free to move (no wake-up left over from before), the pond has its
                // fish again and the clock stands still until his intro is done again.
                driver.Press(Keys.Space);
                driver.Press(Keys.Space);
                driver.Frames(240);
                Assert.False(Field<bool>(play, "DemoScreenEntry"));
                Assert.True(GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove));
                Assert.Equal(10, GameStatePlayGame.TimeOfDay);
                Assert.Contains(GameStatePlayGame.currentMap.DynamicGameObjects, gameObject => gameObject is GameObject_Fish);

                // His intro played again lets the days run, and day 4 makes him ill again.
                father = (ScriptSim_NPC)SimManager.PermanentSims.Find(sim => sim.Name == "Father");
                keys.Add(Keys.D);
                driver.Frames(30);
                keys.Clear();
                driver.Frames(2);
                PlayFathersIntro();
                RunToFathersIllness();
            }
        }

        /// <summary>
        /// Orders given to the Father as the game gives them (pushed on top, then initialised):
        /// a walk to a region starts walking him to its centre, and he cannot be stopped until it
        /// ends, by him or by a state of it that cannot go on; the baby's awake order takes a free bed of his home and gives it back when it
        /// ends.
        /// </summary>
        [Fact]
        public void OrdersGivenToTheFatherStartAndGiveBackWhatTheyHold()
        {
            using (GameDriver driver = new GameDriver(ProjectFolder("001_TopDownEditor"), true, () => new Game1()))
            {
                StartDemoAwake(driver);
                ScriptSim_NPC father = (ScriptSim_NPC)SimManager.PermanentSims.Find(sim => sim.Name == "Father");

                LevelRegion region = new LevelRegion { LevelID = GameStatePlayGame.GetCurrentMapID(), Bounds = new Rectangle(father.moveComp.Location.Location + new Point(300, 0), new Point(200)) };
                SimOrder_GoToRegion walk = new SimOrder_GoToRegion(region);
                father.BrainOrders.PushTopOrder(walk);
                Assert.Same(walk, father.BrainOrders.GetTop());
                Assert.Equal(region.Bounds.Center, father.Destination);
                Assert.False(father.StopByPlayerTarget);
                walk.Cancel();
                Assert.True(father.StopByPlayerTarget);
                // A state that cannot go on cancels its order, as one with no free tile does.
                walk = new SimOrder_GoToRegion(region);
                father.BrainOrders.PushTopOrder(walk);
                ((SimpleSimOrderStateBase)walk.StateMachine.CurrentState).Cancel();
                Assert.NotSame(walk, father.BrainOrders.GetTop());

                // A bed of his home, put down beside him.
                InteractableObject bed = new InteractableObject { type = InteractType.Bed, HomeID = father.AssociatedHome, Location = new Rectangle(father.moveComp.Location.Location + new Point(0, 200), new Point(128)) };
                GameStatePlayGame.currentMap.GameObjects.Add(bed);
                SimOrder_BabyAwake awake = new SimOrder_BabyAwake();
                father.BrainOrders.PushTopOrder(awake);
                driver.Frames(1);
                Assert.True(bed.IsSimOccupying(father));
                awake.Cancel();
                GameStatePlayGame.currentMap.GameObjects.Remove(bed);
                Assert.False(bed.Occupied);
            }
        }

        /// <summary>
        /// The player walks into the map's bottom edge and into a wall: put on the bottom edge with
        /// S held, his step down looks at no tile row past the map (it threw
        /// IndexOutOfRangeException) and he stays on the map's last row; put 3 px right of a fully
        /// blocked cell with A held, he ends flush against it and never moves back right.
        /// </summary>
        [Fact]
        public void PlayerWalksIntoTheMapsBottomEdgeAndFlushAgainstAWall()
        {
            using (GameDriver driver = new GameDriver(ProjectFolder("001_TopDownEditor"), true, () => new Game1()))
            {
                StartDemoAwake(driver);
                TopDownMap map = GameStatePlayGame.currentMap;
                MovementComponent movement = GameStatePlayGame.player.MovementComp;
                int size = map.actualTileSize;
                List<Keys> keys = StaticField<List<Keys>>(typeof(Keyboard), "_keys");

                movement.SetPosition(movement.Location.X, map.MapHeight * size - movement.Location.Height);
                keys.Add(Keys.S);
                driver.Frames(10);
                keys.Clear();
                driver.Frames(2);
                Assert.Equal(map.MapHeight * size, movement.Location.Bottom);

                // A free cell with a fully blocked one left of it and no object's collision
                // near; the footprint is put in the middle of its row, 3 px right of the wall.
                int depth = movement.playerLayerDepth;
                Point cell = (from y in Enumerable.Range(0, map.MapHeight)
                              from x in Enumerable.Range(1, map.MapWidth - 1)
                              where map.layerDepthCollision[y, x - 1, depth] == 0 && map.layerDepthCollision[y, x, depth] == -1
                                  && !map.GameObjects.Any(obj => obj.collisionComp != null && obj.collisionComp.collision.Intersects(new Rectangle((x - 1) * size, y * size, 2 * size, size)))
                              select new Point(x, y)).First();
                Rectangle foot = movement.RelativeCollision;
                movement.SetPosition(cell.X * size + 3 - foot.X, cell.Y * size + (size - foot.Height) / 2 - foot.Y);
                int left = movement.Collision.Left;
                keys.Add(Keys.A);
                for (int i = 0; i < 20; i++)
                {
                    driver.Frames(1);
                    Assert.True(movement.Collision.Left <= left, $"stepped back right from {left} to {movement.Collision.Left}");
                    left = movement.Collision.Left;
                }
                keys.Clear();
                driver.Frames(2);
                Assert.Equal(cell.X * size, movement.Collision.Left);
            }
        }

        /// <summary>
        /// A fish in a pond in the map's top-left corner (3 by 3 water tiles) looks for a nearby
        /// water tile as it does when it swims off: tries that land off the map find no water (they
        /// threw IndexOutOfRangeException), so it always goes to a place in the pond.
        /// </summary>
        [Fact]
        public void FishInAPondInTheMapsCornerSwimsToAPlaceInThePond()
        {
            using (GameDriver driver = new GameDriver(ProjectFolder("001_TopDownEditor"), true, () => new Game1()))
            {
                driver.Frames(3);
                driver.Press(Keys.D);
                TopDownMap map = GameStatePlayGame.currentMap;
                int size = map.actualTileSize;
                for (int y = 0; y < 3; y++)
                    for (int x = 0; x < 3; x++)
                        map.grid[y, x, 0].tileID = StaticField<int>(typeof(TopDownMap), "WATER_TILE");
                for (int i = 0; i < 20; i++)
                {
                    Point destination = map.GetNearbyWaterTileLocationToGoTo(new Point(size / 2, size / 2));
                    Assert.InRange(destination.X, 0, 3 * size - 1);
                    Assert.InRange(destination.Y, 0, 3 * size - 1);
                }
            }
        }

        /// <summary>
        /// The combat banner's task rows, one for each of the player's three combo tasks in the
        /// dungeon: each row (58 px high) starts 4 px below the one above it.
        /// </summary>
        [Fact]
        public void CombatTaskRowsStackOneBelowAnother()
        {
            using (GameDriver driver = new GameDriver(ProjectFolder("001_TopDownEditor"), true, () => new Game1()))
            {
                driver.Frames(3);
                driver.Press(Keys.D);
                for (int i = 0; i < 3; i++)
                    GameStatePlayGame.player.ptm.GameTasks.Add(new GameTask(new NoticeboardCombatComboTask { DungeonType = TopDownEditor.Combat.CombatDungeonType.Simplewood, CombosNeeded = 3 }));
                TopDownEditor.Combat.Combat combat = new TopDownEditor.Combat.Combat { DungeonType = TopDownEditor.Combat.CombatDungeonType.Simplewood };
                combat.UI.Create();

                MonoProtoFramework.NewUI.UIElementBase root = Field<MonoProtoFramework.NewUI.UIElementBase>(combat.UI, "overlayRoot");
                Assert.Equal(new[] { 54, 116, 178 }, root.children.OfType<TopDownEditor.Combat.UI.Task>().Select(row => row.Offset.Y));
            }
        }

        /// <summary>
        /// A footprint 3 px right of, or 3 px below, a collision object that moves 5 px
        /// left, or up, into it moves only the 3 px that bring it flush; it is not pushed back.
        /// </summary>
        [Fact]
        public void FootprintMovingLeftOrUpIntoAnObjectStopsFlushAgainstIt()
        {
            TopDownMap map = new TopDownMap();
            map.GameObjects.Add(new CollisionObject { collisionComp = new Component_Collision { collision = new Rectangle(100, 100, 50, 50) } });
            float xChange = -5, yChange = 0;
            map.AdjustForGameObjectCollision(new Rectangle(153, 110, 20, 10), Vector2.Zero, ref xChange, ref yChange, 0);
            Assert.Equal(-3, xChange);
            xChange = 0;
            yChange = -5;
            map.AdjustForGameObjectCollision(new Rectangle(110, 153, 20, 10), Vector2.Zero, ref xChange, ref yChange, 0);
            Assert.Equal(-3, yChange);
        }

        /// <summary>
        /// A combat gauge's fill, drawn as HealthBar and StaminaBar draw it: the width given as the
        /// 9th argument (the missing share) is cut off the fill's right end, so a 16 px fill with 4
        /// px missing draws its left 12 px.
        /// </summary>
        [Fact]
        public void GaugeFillHasItsMissingShareCutOffItsRightEnd()
        {
            using (GameDriver driver = new GameDriver(ProjectFolder("001_TopDownEditor"), true, () => new Game1()))
            {
                driver.Frames(3);
                Microsoft.Xna.Framework.Graphics.GraphicsDevice device = driver.Game.GraphicsDevice;
                Microsoft.Xna.Framework.Graphics.Texture2D texture = new Microsoft.Xna.Framework.Graphics.Texture2D(device, 16, 1);
                texture.SetData(Enumerable.Repeat(Color.White, 16).ToArray());
                MonoProtoFramework.NewSprites.SpriteFrame fill = new MonoProtoFramework.NewSprites.SpriteFrame { Frame = new Rectangle(0, 0, 16, 1), SourceSize = new Point(16, 1), OverrideTexture = texture };
                Microsoft.Xna.Framework.Graphics.RenderTarget2D target = new Microsoft.Xna.Framework.Graphics.RenderTarget2D(device, 16, 1);
                device.SetRenderTarget(target);
                device.Clear(Color.Transparent);
                Renderer.StaticSpriteBatch.Begin();
                fill.Draw(Vector2.Zero, Color.White, 0f, null, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, true, null, false, new Rectangle?(new Rectangle(0, 0, 4, 0)), Vector2.One, false, false);
                Renderer.StaticSpriteBatch.End();
                device.SetRenderTarget(null);
                Color[] pixels = new Color[16];
                target.GetData(pixels);
                Assert.Equal(Enumerable.Range(0, 16).Select(x => x < 12), pixels.Select(pixel => pixel.A == 255));
            }
        }

        /// <summary>
        /// Game1's menu loads the demo (D) and the player is woken (two keys, then its fade-in).
        /// </summary>
        private static void StartDemoAwake(GameDriver driver)
        {
            driver.Frames(3);
            driver.Press(Keys.D);
            driver.Press(Keys.Space);
            driver.Press(Keys.Space);
            driver.Frames(240);
            Assert.False(GameStatePlayGame.player.sleeping);
        }

        /// <summary>
        /// The menu around the Father (gift above, talk left, his third slot right, cancel below):
        /// each arrow key picks the option on its side.
        /// </summary>
        [Fact]
        public void InteractMenuArrowKeysPickTheOptionOnThatSide()
        {
            using (GameDriver driver = new GameDriver(ProjectFolder("001_TopDownEditor"), true, () => new Game1()))
            {
                StartDemoAwake(driver);
                ScriptSim_NPC father = (ScriptSim_NPC)SimManager.PermanentSims.Find(sim => sim.Name == "Father");
                TopDownEditor.NewUI.Screens.NPCInteract.SetSim(father, false, true, true, false, false);
                driver.Frames(30);
                TopDownEditor.NewUI.Screens.NPCInteract menu = TopDownEditor.NewUI.Screens.NPCInteract.npcInteract;
                // The first key puts the cursor on the menu.
                driver.Press(Keys.Up);
                driver.Press(Keys.Down);
                Assert.Equal(TopDownEditor.NewUI.Screens.NPCInteract.Option.Modes.Close, menu.Selected.Mode);
                driver.Press(Keys.Left);
                Assert.Equal(TopDownEditor.NewUI.Screens.NPCInteract.Option.Modes.Talk, menu.Selected.Mode);
                driver.Press(Keys.Up);
                Assert.Equal(TopDownEditor.NewUI.Screens.NPCInteract.Option.Modes.Gift, menu.Selected.Mode);
            }
        }

        /// <summary>
        /// A game controller plugged in through SDL's virtual joysticks (in the SDL library
        /// MonoGame has loaded), so the game reads its left stick as a player's pad.
        /// </summary>
        private sealed class VirtualPad : System.IDisposable
        {
            [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
            private delegate int SdlAttachVirtual(int type, int axes, int buttons, int hats);
            [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
            private delegate System.IntPtr SdlJoystickOpen(int index);
            [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
            private delegate int SdlSetVirtualAxis(System.IntPtr joystick, int axis, short value);
            [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
            private delegate void SdlJoystickClose(System.IntPtr joystick);
            [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
            private delegate int SdlDetachVirtual(int index);

            private readonly GameDriver driver;
            private readonly int index;
            private readonly System.IntPtr joystick;

            private static T Sdl<T>(string name)
            {
                System.IntPtr library = System.Runtime.InteropServices.NativeLibrary.Load("libSDL2-2.0.so.0");
                return System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer<T>(System.Runtime.InteropServices.NativeLibrary.GetExport(library, name));
            }

            public VirtualPad(GameDriver driver)
            {
                this.driver = driver;
                // Type 1 is a game controller: six axes, fifteen buttons, no hats.
                index = Sdl<SdlAttachVirtual>("SDL_JoystickAttachVirtual")(1, 6, 15, 0);
                joystick = Sdl<SdlJoystickOpen>("SDL_JoystickOpen")(index);
                driver.Frames(2);
                Assert.True(BaseGame.currentGamePadState.IsConnected);
            }

            /// <summary>
            /// Pushes the left stick (x, y from -1 to 1, y up as the game reads it) for a frame.
            /// </summary>
            public void LeftStick(float x, float y)
            {
                SdlSetVirtualAxis set = Sdl<SdlSetVirtualAxis>("SDL_JoystickSetVirtualAxis");
                set(joystick, 0, (short)(x * short.MaxValue));
                set(joystick, 1, (short)(-y * short.MaxValue));
                driver.Frames(1);
            }

            public void Dispose()
            {
                Sdl<SdlJoystickClose>("SDL_JoystickClose")(joystick);
                Sdl<SdlDetachVirtual>("SDL_JoystickDetachVirtual")(index);
                driver.Frames(2);
            }
        }

        /// <summary>
        /// On a pad, the left stick pushed right moves the skill talk's highlight right and left
        /// moves it back, and at the stove pushed up it raises the heat and down lowers it.
        /// </summary>
        [Fact]
        public void LeftStickMovesTheSkillTalkHighlightAndTheStoveHeatTheWayItIsPushed()
        {
            using (GameDriver driver = new GameDriver(ProjectFolder("001_TopDownEditor"), true, () => new Game1()))
            {
                try
                {
                    StartDemoAwake(driver);
                    using (VirtualPad pad = new VirtualPad(driver))
                    {
                        // A master's next skill asks for an apple and a carrot.
                        SkillTree tree = new SkillTree();
                        tree.AddSkillLine("1:1:1|4:1:1|Skil=900|p");
                        SkillTreeManager.SkillTreesLookup[900] = tree;
                        UI_SkillTalk talk = new UI_SkillTalk(GameStatePlayGame.player);
                        Assert.True(talk.Prep(900));
                        Assert.True(GameStatePlayGame.player.OpenScreen(talk));
                        driver.Frames(2);
                        pad.LeftStick(1, 0);
                        pad.LeftStick(0, 0);
                        Assert.Equal(1, Field<int>(talk, "currentHighlight"));
                        pad.LeftStick(-1, 0);
                        pad.LeftStick(0, 0);
                        Assert.Equal(0, Field<int>(talk, "currentHighlight"));
                        talk.Finished = true;
                        driver.Frames(2);

                        // The stove cooking: its art is not in this build, so it is not opened
                        // and drawn; its update runs after a frame has read the pad.
                        UI_Stove stove = new UI_Stove(GameStatePlayGame.player);
                        Assert.True(stove.InitForUse());
                        System.Reflection.FieldInfo state = typeof(UI_CookingBase).GetField("state", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                        state.SetValue(stove, System.Enum.Parse(state.FieldType, "COOKING"));
                        pad.LeftStick(0, 1);
                        stove.Update();
                        Assert.Equal(1, Field<int>(stove, "HeatLevel"));
                        pad.LeftStick(0, 0);
                        pad.LeftStick(0, -1);
                        stove.Update();
                        Assert.Equal(0, Field<int>(stove, "HeatLevel"));
                        pad.LeftStick(0, 0);
                        stove.Cleanup();
                    }
                    Assert.False(BaseGame.currentGamePadState.IsConnected);
                }
                finally
                {
                    SkillTreeManager.SkillTreesLookup.Remove(900);
                }
            }
        }

        /// <summary>
        /// The apothecary's customer chat on a shop serving no order (the customer has gone):
        /// taking the placebo or sending the customer away leaves the shop as it was.
        /// </summary>
        [Fact]
        public void ApothecaryChatWithNoOrderBeingServedTakesPlaceboAndDismiss()
        {
            using (GameDriver driver = new GameDriver(ProjectFolder("001_TopDownEditor"), true, () => new Game1()))
            {
                StartDemoAwake(driver);
                Shop shop = new Shop { typeOfShop = ShopType.Apothecary, LevelID = GameStatePlayGame.GetCurrentMapID(), HomeID = 900 };
                GameStatePlayGame.currentMap.shopsInLevel.Add(new ShopLevelData { ShopID = 900 });
                GameStatePlayGame.saveData.SavedShops.Add(shop);
                TopDownEditor.NewUI.Apothecary.CustomerChat chat = new TopDownEditor.NewUI.Apothecary.CustomerChat(
                    MonoProtoFramework.NewUI.UIManagerBase.Instance.AddNewRoot(), shop, new CustomerOrder { patientType = PatientType.SHELF }, null);
                chat.Placebo();
                typeof(TopDownEditor.NewUI.Apothecary.CustomerChat).GetMethod("Dismiss", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(chat, null);
                Assert.Null(shop.ShopData.currentlyServingOrder);
            }
        }

        /// <summary>
        /// Cooking starts with the first ingredient slot left empty and a carrot in the second: the
        /// carrot alone is taken from the inventory and cooked.
        /// </summary>
        [Fact]
        public void CookingSkipsAnEmptyIngredientSlot()
        {
            using (GameDriver driver = new GameDriver(ProjectFolder("001_TopDownEditor"), true, () => new Game1()))
            {
                StartDemoAwake(driver);
                PickupableObject carrot = LootManager.GetNewPickupableBasedOnID(ItemLookup.Carrot, 1);
                GameStatePlayGame.player.Inventory.Add(carrot, true);
                int carrots = GameStatePlayGame.player.Inventory.GetItemIDCount(ItemLookup.Carrot);
                MonoProtoFramework.NewUI.UIRoot root = MonoProtoFramework.NewUI.UIManagerBase.Instance.AddNewRoot();
                TopDownEditor.NewUI.Inventory.SelectedItem empty = new TopDownEditor.NewUI.Inventory.SelectedItem(root, new Rectangle(0, 0, 32, 32), 0, null, false);
                TopDownEditor.NewUI.Inventory.SelectedItem filled = new TopDownEditor.NewUI.Inventory.SelectedItem(root, new Rectangle(32, 0, 32, 32), 1, null, false);
                filled.SetPickupableObject(carrot, false);
                TopDownEditor.NewUI.Cooking.CookingManager.SetIngredients(new List<TopDownEditor.NewUI.Inventory.SelectedItem> { empty, filled }, new TopDownEditor.NewUI.Inventory.SelectedItem[0], 0);
                Assert.Equal((int)ItemLookup.Carrot, Assert.Single(TopDownEditor.NewUI.Cooking.CookingManager.Ingredients).UniqueID);
                Assert.Equal(carrots - 1, GameStatePlayGame.player.Inventory.GetItemIDCount(ItemLookup.Carrot));
            }
        }

        /// <summary>
        /// The inventory's star filter over an item grid: clicking its third star filters the grid
        /// to three stars.
        /// </summary>
        [Fact]
        public void RatingFilterStarSetsTheGridsFilter()
        {
            using (GameDriver driver = new GameDriver(ProjectFolder("001_TopDownEditor"), true, () => new Game1()))
            {
                StartDemoAwake(driver);
                MonoProtoFramework.NewUI.UIRoot root = MonoProtoFramework.NewUI.UIManagerBase.Instance.AddNewRoot();
                TopDownEditor.NewUI.UI_ObjectGrid grid = new TopDownEditor.NewUI.UI_ObjectGrid(root, new Point(156), new Point(5, 5), TopDownEditor.NewUI.UIPickupableObject.Features.None, null, new List<PickupableObject>());
                TopDownEditor.NewUI.Inventory.RatingFilter filter = new TopDownEditor.NewUI.Inventory.RatingFilter(root, Point.Zero, grid);
                driver.Frames(2);
                Field<MonoProtoFramework.NewUI.UIFeature_Pressable[]>(filter, "starHovers")[3].InvokeClicked();
                Assert.Equal(TopDownEditor.NewUI.UI_ObjectGrid.StarFilters.Three, grid.StarFilter);
            }
        }
    }
}
