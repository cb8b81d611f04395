/*
 * Runs a throwing mini-game. Activate resets the round, lays out four random targets inside
 * targetArea, moves the player, and subscribes to the player's ThrownObject event so that each
 * throw is added to thrownObjects. Each Update scores thrown objects against every ThrowingTarget
 * once they come to rest, and it replaces targets once a hit has faded them out. Once the player
 * holds nothing and no throw is in flight, Update waits 0.3 seconds and then settles the final
 * score and prizes. Round state is mostly static so ThrowingTarget can read and update it
 * directly. AwardPrizes marks prizes as given after that final check, and Deactivate clears the
 * round and unsubscribes.
 */
namespace TopDownEditor {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using MonoProtoFramework;

    public class MiniGame
    {
        public static bool Active = false;
        /// <summary>
        /// World-pixel box for target centres: x from 1600 to 2099 and y from 4550 to 4779. A
        /// target's radius can reach past the box's edges.
        /// </summary>
        public static Rectangle targetArea = new Rectangle(1600, 4550, 500, 230);
        public static int HighestScore = 0;

        /// <summary>
        /// Parallel lists indexed by a target's size index. Index 0 has radius 18 and is worth 150,
        /// and index 2 has radius 50 and is worth 45, so smaller targets pay more.
        /// </summary>
        public static List<int> targetSize = new List<int>(new int[] { 18, 30, 50 });
        public static List<int> targetPointsWorth = new List<int>(new int[] { 150, 90, 45 });
        public static int TARGET_COUNT = 4;

        /// <summary>
        /// Size indexes of the live targets. The ThrowingTarget constructor reads it to keep every
        /// size present, and target removal and GenerateTargets keep it in step with ActiveTargets.
        /// </summary>
        public static List<int> ExistingTargetValues = new List<int>();
        public static int currentScore = 0;
        /// <summary>
        /// Filled by the ThrownObject event handler and emptied in Update as each object comes to
        /// rest and is scored.
        /// </summary>
        public static List<ScriptableGameObject> thrownObjects = new List<ScriptableGameObject>();

        /// <summary>
        /// Cleared by an extra-throw bullseye so that the regenerated set has no extra-throw
        /// target. It is set true again whenever a thrown object comes to rest.
        /// </summary>
        public static bool CanExtraThrow = true;

        /// <summary>
        /// Bumped by ThrowingTarget.CheckScore (Bullseyes and Outers) and by Update (Misses). They
        /// are read by GetScoreRecap and zeroed by Deactivate.
        /// </summary>
        public static int Bullseyes = 0;
        public static int Outers = 0;
        public static int Misses = 0;

        /// <summary>
        /// Set by the final check for prizes won this round and cleared by Activate. Paired with
        /// the AwardedPrize flags, they drive the award effect and the prize lights.
        /// </summary>
        public static bool JustAwardedPrize1 = false;
        public static bool JustAwardedPrize2 = false;
        public static bool JustAwardedPrize3 = false;
        public static bool NewHighscore = false;

        List<ThrowingTarget> ActiveTargets = new List<ThrowingTarget>();
        /// <summary>
        /// Prize objects built with item ids. Activate places them at level markers, and
        /// CheckScoreForPrize adds them to the map when they are earned.
        /// </summary>
        SimplePickupableObject prize1 = new SimplePickupableObject(27);
        SimplePickupableObject prize2 = new SimplePickupableObject(76);
        SimplePickupableObject prize3 = new SimplePickupableObject(75);

        /// <summary>
        /// Deactivate does not reset the AwardedPrize flags, so each prize can be won only once per
        /// MiniGame instance.
        /// </summary>
        bool AwardedPrize1;
        int ScoreForPrize1 = 750;
        bool AwardedPrize2;
        int ScoreForPrize2 = 500;
        bool AwardedPrize3;
        int ScoreForPrize3 = 250;

        Point PrizeLocation1, PrizeLocation2, PrizeLocation3;

        /// <summary>
        /// -1 means no finish countdown is running. Otherwise it holds the game-time second after
        /// which the round is scored.
        /// </summary>
        double FinishTime = -1;
        /// <summary>
        /// Stops the final check from running twice in one round. Deactivate resets it.
        /// </summary>
        public bool Finished;

        InteractableObject scoreboard;

        /// <summary>
        /// Side length in pixels of the square light drawn over a newly won prize.
        /// </summary>
        int lightRadius = 100;

        public MiniGame()
        {
            // With a debugger attached, the prize thresholds drop from 750/500/250 to 50/20/10.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                ScoreForPrize1 = 50;
                ScoreForPrize2 = 20;
                ScoreForPrize3 = 10;
            }
        }

        public void Update()
        {
            if (Active)
            {
                for (int i = 0; i < thrownObjects.Count; i++)
                {
                    // Each object is scored once, on the first Update in which it is at rest.
                    // CanExtraThrow is set before scoring so that CheckScore can clear it again if
                    // this object hits the extra-throw bullseye. The i-- makes up for Remove
                    // shifting later items down.
                    if (thrownObjects[i].AtRest)
                    {
                        CanExtraThrow = true;
                        // The score is the sum of CheckScore over all active targets, so a landing
                        // inside two overlapping targets pays for both. Passing fade true makes
                        // each hit target start fading.
                        int score = CheckScoreForItem(thrownObjects[i].Location.Center.ToVector2(), true);
                        if (score == 0)
                            Misses++;

                        currentScore += score;

                        GameStatePlayGame.currentMap.RemoveDynamicGameObject(thrownObjects[i]);
                        thrownObjects.Remove(thrownObjects[i]);
                        i--;
                    }
                }

                if (!GameStatePlayGame.player.ActionComponent.HoldingObject
                    && thrownObjects.Count == 0 && !Finished)
                {
                    if (FinishTime == -1)
                    {
                        // The first qualifying Update only sets a deadline 0.3 seconds ahead. The
                        // round is scored on a later Update once game time passes that deadline.
                        FinishTime = MonoProtoFramework.BaseGame.gametime.TotalGameTime.TotalSeconds + 0.3;
                    }
                    else if (FinishTime < MonoProtoFramework.BaseGame.gametime.TotalGameTime.TotalSeconds)
                    {
                        CheckFinalScoreAndWinnings();
                        Finished = true;
                    }
                }


                for (int i = 0; i < ActiveTargets.Count; i++)
                {
                    // Only a hit (fading) target counts down: 5 per Update from 300, so it expires
                    // after 60 updates while Alpha falls from 0.5 to 0. Targets that have not been
                    // hit emit rim particles instead.
                    if (ActiveTargets[i].Fading)
                        ActiveTargets[i].ActiveTimeRemaining -= 5;
                    else
                    {
                        GameStatePlayGame.pengine.AddParticle(new Particle(ActiveTargets[i].GetRandomCirclePosition(),
                            new Vector2(0, -1), Color.White, .001f, -1, true));

                        GameStatePlayGame.pengine.AddParticle(new Particle(ActiveTargets[i].GetRandomCirclePosition(),
                            new Vector2(0, -1), Color.White, .001f, -1, true));


                        // Next(5) returns 0 to 4, so the coloured rim and inner particles appear
                        // on about 3 in 5 updates.
                        if (MonoProtoFramework.BaseGame.randgenerator.Next(5) < 3)
                        {
                            GameStatePlayGame.pengine.AddParticle(new Particle(ActiveTargets[i].GetRandomCirclePosition(),
                                new Vector2(0, -MonoProtoFramework.BaseGame.randgenerator.Next(15, 25)),
                                ActiveTargets[i].GetColor(thrownObjects), .001f, -1, true));

                            GameStatePlayGame.pengine.AddParticle(new Particle(ActiveTargets[i].GetRandomInnerCirclePosition(),
                                new Vector2(0, -MonoProtoFramework.BaseGame.randgenerator.Next(3, 5)),
                                ActiveTargets[i].GetInnerColor(thrownObjects), .008f, -1, true));
                        }
                    }

                    if (ActiveTargets[i].ActiveTimeRemaining <= 0)
                    {
                        // An expired extra-throw target regenerates the whole set. The loop breaks
                        // because ActiveTargets was replaced mid-iteration.
                        if (ActiveTargets[i].GivesExtraThrow)
                        {
                            GenerateTargets();
                            break;
                        }
                        else
                        {
                            // List.Remove drops only the first matching value, so a duplicated
                            // size index stays listed once. The new target is appended and visited
                            // later in this same loop, but it is not fading and starts at 300.
                            ExistingTargetValues.Remove(ActiveTargets[i].target);
                            ActiveTargets.RemoveAt(i);
                            i--;
                            ActiveTargets.Add(new ThrowingTarget());
                        }
                    }
                }

                // On about 2 in 5 updates, each prize not yet awarded gives off a grass-coloured
                // particle from a random point in its box.
                if (MonoProtoFramework.BaseGame.randgenerator.Next(5) < 2)
                {
                    if (!AwardedPrize1)
                    {
                        GameStatePlayGame.pengine.AddParticle(new Particle(UtilityFunctions.GetRandomPositionInBox(prize1.Location),
                            new Vector2(0, -15), GameStatePlayGame.GRASS_COLOR, .001f, -1, true));
                    }
                    if (!AwardedPrize2)
                    {
                        GameStatePlayGame.pengine.AddParticle(new Particle(UtilityFunctions.GetRandomPositionInBox(prize2.Location),
                            new Vector2(0, -15), GameStatePlayGame.GRASS_COLOR, .001f, -1, true));
                    }
                    if (!AwardedPrize3)
                    {
                        GameStatePlayGame.pengine.AddParticle(new Particle(UtilityFunctions.GetRandomPositionInBox(prize3.Location),
                            new Vector2(0, -15), GameStatePlayGame.GRASS_COLOR, .001f, -1, true));
                    }
                }
            }
        }

        public static bool HasJustAwardedPrize
        {
            get
            {
                return JustAwardedPrize1 || JustAwardedPrize2 || JustAwardedPrize3;
            }
        }

        /// <summary>
        /// Checks prizes from the lowest threshold (250) to the highest (750). Each unawarded prize
        /// whose threshold currentScore meets is added to the map and flagged JustAwarded;
        /// AwardedPrize is set later by AwardPrizes. For example, a score of 600 wins prizes 3 and
        /// 2. The high score moves only on a strictly greater score.
        /// </summary>
        private void CheckFinalScoreAndWinnings()
        {
            if (!AwardedPrize3)
            {
                bool AwardedThird = CheckScoreForPrize(ScoreForPrize3, prize3);
                if (AwardedThird)
                {
                    JustAwardedPrize3 = true;
                }
            }
            if (!AwardedPrize2)
            {
                bool AwardedFirst = CheckScoreForPrize(ScoreForPrize2, prize2);
                if (AwardedFirst)
                {
                    JustAwardedPrize2 = true;
                }
            }

            if (!AwardedPrize1)
            {
                bool AwardedSecond = CheckScoreForPrize(ScoreForPrize1, prize1);
                if (AwardedSecond)
                {
                    JustAwardedPrize1 = true;
                }
            }

            if (currentScore > HighestScore)
            {
                HighestScore = currentScore;
                NewHighscore = true;
            }
        }

        /// <summary>
        /// Fires a white particle emitter once per newly won prize and marks it awarded. Being
        /// awarded stops the prize's silhouette and particles and lets Draw light it.
        /// </summary>
        public void AwardPrizes()
        {
            if (JustAwardedPrize3 && !AwardedPrize3)
            {
                GameStatePlayGame.pengine.AddEmitter(new ParticleEmitter(prize3.Location.Center.ToVector2(),
                    new Vector2(0, -1), .5f, 20, 90, 90, 10, Color.White, 200, true, false));
                AwardedPrize3 = true;
            }
            if (JustAwardedPrize2 && !AwardedPrize2)
            {
                GameStatePlayGame.pengine.AddEmitter(new ParticleEmitter(prize2.Location.Center.ToVector2(),
                    new Vector2(0, -1), .5f, 20, 90, 90, 10, Color.White, 200, true, false));
                AwardedPrize2 = true;
            }
            if (JustAwardedPrize1 && !AwardedPrize1)
            {
                GameStatePlayGame.pengine.AddEmitter(new ParticleEmitter(prize1.Location.Center.ToVector2(),
                    new Vector2(0, -1), .5f, 20, 90, 90, 10, Color.White, 200, true, false));
                AwardedPrize1 = true;
            }
        }

        /// <summary>
        /// A score equal to the threshold wins. On a win the reward is added to the current map as
        /// a dynamic object.
        /// </summary>
        private bool CheckScoreForPrize(int scoreToGet, SimplePickupableObject reward)
        {
            bool awarded = false;
            if (currentScore >= scoreToGet)
            {
                GameStatePlayGame.currentMap.AddDynamicGameObject(reward);
                awarded = true;
            }
            return awarded;
        }

        /// <summary>
        /// With fade false this only computes a score and changes nothing, which the debug readout
        /// in Draw relies on. With no active targets it returns 0.
        /// </summary>
        private int CheckScoreForItem(Vector2 location, bool fade)
        {
            int score = 0;

            foreach(ThrowingTarget target in ActiveTargets)
            {
                score += target.CheckScore(location, fade);
            }

            return score;
        }

        internal void Draw(BaseGame game)
        {
            if (Active)
            {
                if (GameStatePlayGame.DrawDebug)
                game.DrawRectOutline(Color.White, targetArea, 1);

                // scoreboard is fetched in Activate, and this runs only while Active, so the score
                // is drawn 10 pixels above the scoreboard's centre.
                game.DrawNumberString(currentScore.ToString(),
                    scoreboard.Location.Center.ToVector2() + new Vector2(0, -10), Color.White, true);

                // Debug readout: 30 points from the player's centre straight up, 10 pixels apart
                // (0 to 290), each showing what a landing there would score.
                if (GameStatePlayGame.DrawDebug)
                    for (int i = 0; i < 30; i++)
                    {
                        Vector2 pos = new Vector2(GameStatePlayGame.player.MovementComp.Centre.X,
                            GameStatePlayGame.player.MovementComp.Centre.Y - (i * 10));

                        int score = CheckScoreForItem(pos, false);
                        game.DrawNumberString(score.ToString(), pos,
                            Color.White, true);
                    }

                foreach (ThrowingTarget target in ActiveTargets)
                {
                    target.Draw(game);
                }
            }


            // Prizes not yet awarded are drawn as half-transparent black silhouettes whether or
            // not the game is active. The sprite comes from LootManager's item list indexed by
            // StandinForObjectID.
            if (!AwardedPrize1)
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(LootManager.FullItemList[prize1.StandinForObjectID].spriteIdx),
                    prize1.Location, Color.Black * .5f);

            if (!AwardedPrize2)
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(LootManager.FullItemList[prize2.StandinForObjectID].spriteIdx),
                    prize2.Location, Color.Black * .5f);

            if (!AwardedPrize3)
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(LootManager.FullItemList[prize3.StandinForObjectID].spriteIdx),
                    prize3.Location, Color.Black * .5f);

            // Square light centred on the prize. A centre of (400,300) gives the rectangle
            // (350,250,100,100).
            if (JustAwardedPrize1 && AwardedPrize1)
                GameStatePlayGame.AddLightSource(new Rectangle(prize1.Location.Center.X - lightRadius / 2,
                    prize1.Location.Center.Y - lightRadius / 2, lightRadius, lightRadius), Color.White);
            if (JustAwardedPrize2 && AwardedPrize2)
                GameStatePlayGame.AddLightSource(new Rectangle(prize2.Location.Center.X - lightRadius / 2,
                    prize2.Location.Center.Y - lightRadius / 2, lightRadius, lightRadius), Color.White);
            if (JustAwardedPrize3 && AwardedPrize3)
                GameStatePlayGame.AddLightSource(new Rectangle(prize3.Location.Center.X - lightRadius / 2,
                    prize3.Location.Center.Y - lightRadius / 2, lightRadius, lightRadius), Color.White);
        }

        /// <summary>
        /// Handler for the player's ThrownObject event, attached in Activate.
        /// </summary>
        private void ThrownObject(ScriptableGameObject obj)
        {
            thrownObjects.Add(obj);
        }

        /// <summary>
        /// Clears both lists so the ThrowingTarget constructor's size choice starts fresh. With
        /// four targets the sizes come out as 2, 1, 0 and then a random one. One random index gets
        /// the extra throw, but only while CanExtraThrow is true.
        /// </summary>
        private void GenerateTargets()
        {
            ActiveTargets.Clear();

            ExistingTargetValues.Clear();

            int extraThrow = MonoProtoFramework.BaseGame.randgenerator.Next(TARGET_COUNT);
            for (int i = 0; i < TARGET_COUNT; i++)
            {
                ActiveTargets.Add(new ThrowingTarget());
                if (extraThrow == i && CanExtraThrow)
                    ActiveTargets[i].GivesExtraThrow = true;
            }
        }

        internal void Activate()
        {
            Active = true;
            GameStatePlayGame.FixedTimeOfDay = true;

            CanExtraThrow = true;
            JustAwardedPrize3 = false;
            JustAwardedPrize2 = false;
            JustAwardedPrize1 = false;
            NewHighscore = false;

            GenerateTargets();

            // Shifts the camera 200 pixels up and puts the player at (1750,4830), below
            // targetArea.
            GameStatePlayGame.player.MovementComp.CameraOffset.X = 0;
            GameStatePlayGame.player.MovementComp.CameraOffset.Y = -200;
            GameStatePlayGame.player.MovementComp.SetPosition(1750, 4830);

            // Deactivate unsubscribes with a new delegate for the same method on the same
            // instance, which C# delegate equality treats as a match.
            GameStatePlayGame.player.ThrownObject += new System.Action<ScriptableGameObject>(ThrownObject);

            scoreboard = GameStatePlayGame.currentMap.GetScoreboard();

            List<ScriptObject_LevelMarker> Markers = GameStatePlayGame.currentMap.GetPrizeLocations();
            // Prizes are initialised and moved only when the map returns at least three markers.
            // Markers 0, 1 and 2 go to prizes 1, 2 and 3.
            if (Markers.Count >= 3)
            {
                prize1.Init();
                prize2.Init();
                prize3.Init();

                prize1.drawLayer = DrawLayer.PICKUP;
                prize2.drawLayer = DrawLayer.PICKUP;
                prize3.drawLayer = DrawLayer.PICKUP;

                PrizeLocation1 = new Point(Markers[0].Location.X, Markers[0].Location.Y);
                prize1.UpdateLocation(PrizeLocation1);
                PrizeLocation2 = new Point(Markers[1].Location.X, Markers[1].Location.Y);
                prize2.UpdateLocation(PrizeLocation2);
                PrizeLocation3 = new Point(Markers[2].Location.X, Markers[2].Location.Y);
                prize3.UpdateLocation(PrizeLocation3);
            }
        }

        /// <summary>
        /// Clears the round but keeps HighestScore and the prize flags; the JustAwarded flags stay
        /// set until the next Activate. The player is moved 100 pixels below the start position
        /// only if the game was active.
        /// </summary>
        internal void Deactivate()
        {
            Finished = false;
            ActiveTargets.Clear();
            thrownObjects.Clear();
            currentScore = 0;

            Bullseyes = 0;
            Outers = 0;
            Misses = 0;

            FinishTime = -1;

            ExistingTargetValues.Clear();

            GameStatePlayGame.FixedTimeOfDay = false;

            GameStatePlayGame.player.MovementComp.CameraOffset.X = 0;
            GameStatePlayGame.player.MovementComp.CameraOffset.Y = 0;

            if (Active)
            {
                GameStatePlayGame.player.MovementComp.SetPosition(1750, 4930);
                Active = false;
            }
            GameStatePlayGame.player.ThrownObject -= new System.Action<ScriptableGameObject>(ThrownObject);
        }

        /// <summary>
        /// Reads the counters and score that Deactivate zeroes, so the recap reflects the round
        /// only before Deactivate runs. Prize lines are listed from 3 down to 1.
        /// </summary>
        internal string GetScoreRecap()
        {
            string text = "You got:\n" + Bullseyes + " Bullseyes\n" + Outers + " Outers\n" + Misses
                + " Misses\nFor a score of " + currentScore + "!";

            if (JustAwardedPrize3)
                text += "\nYou unlocked prize 3!";
            if (JustAwardedPrize2)
                text += "\nYou unlocked prize 2!";
            if (JustAwardedPrize1)
                text += "\nYou unlocked prize 1!";
            return text;
        }

        internal static string GetRulesText()
        {
            return "How to play\n"
                + "You have 5 objects to throw\n"
                + "Hit targets for points\n"
                + "Hitting the centre and smaller targets are worth more\n"
                + "A green centre gives an extra throw\n"
                + "Score high to win prizes!";
        }
    } // end class

    /// <summary>
    /// A circular target with an outer ring and a bullseye one third of the radius, placed at
    /// random in MiniGame.targetArea.
    /// </summary>
    public class ThrowingTarget
    {
        public bool GivesExtraThrow;
        public Point Centre;
        public int Radius;
        public int ActiveTimeRemaining;
        public int PointsWorth;
        public bool Fading;

        /// <summary>
        /// Size index into MiniGame.targetSize and targetPointsWorth.
        /// </summary>
        public int target;

        /// <summary>
        /// Equals 0.5 at the starting 300 and reaches 0 when a fading target expires.
        /// </summary>
        public float Alpha
        {
            get
            {
                return ActiveTimeRemaining / 600f;
            }
        }

        public int InnerRadius = 5;

        public ThrowingTarget()
        {
            Centre = new Point(MiniGame.targetArea.X + MonoProtoFramework.BaseGame.randgenerator.Next(MiniGame.targetArea.Width),
                MiniGame.targetArea.Y + MonoProtoFramework.BaseGame.randgenerator.Next(MiniGame.targetArea.Height));

            // The random pick is overridden by the highest size index missing from
            // ExistingTargetValues. With the list empty the checks end on 2; with {2} they end on
            // 1; with {2,1} they give 0. Only when all three are present does the random pick
            // stand.
            target = MonoProtoFramework.BaseGame.randgenerator.Next(MiniGame.targetSize.Count);
            
            if (!MiniGame.ExistingTargetValues.Contains(0))
                target = 0;
            if (!MiniGame.ExistingTargetValues.Contains(1))
                target = 1;
            if (!MiniGame.ExistingTargetValues.Contains(2))
                target = 2;

            MiniGame.ExistingTargetValues.Add(target);

            Radius = MiniGame.targetSize[target];
            // Integer third of the radius: 50 gives 16, 30 gives 10, 18 gives 6.
            InnerRadius = Radius / 3;
            PointsWorth = MiniGame.targetPointsWorth[target];

            ActiveTimeRemaining = 300;
        }

        /// <summary>
        /// A distance strictly below InnerRadius is a bullseye worth PointsWorth. Otherwise a
        /// distance strictly below Radius pays PointsWorth/5 in integer division (150 gives 30, 90
        /// gives 18, 45 gives 9), and anything else scores 0. Only with fade true does it show
        /// text, effects and sound, start fading and bump the counters.
        /// </summary>
        internal int CheckScore(Vector2 centre, bool fade)
        {
            float dist = Vector2.Distance(centre, Centre.ToVector2());
            if (dist < InnerRadius)
            {
                if (fade)
                {
                    // Subtracting the window's location turns the world centre into screen
                    // coordinates for the floating text.
                    BaseGame.AddTempText(PointsWorth + "pts", Color.Gold, (Centre - BaseGame.PixelWindowRect.Location).ToVector2(), 3);

                    ParticleEmitter e = new ParticleEmitter(Centre.ToVector2(), new Vector2(0, -1), .5f, 50, -90, 0, 30, Color.Gold,
                        MonoProtoFramework.BaseGame.randgenerator.Next(100, 300), true, false);
                    e.SetRadius(InnerRadius);
                    GameStatePlayGame.pengine.AddEmitter(e);
                    MonoProtoFramework.SoundManager.PlaySound("BullseyeMinigameBing");


                    Fading = fade;
                    MiniGame.Bullseyes++;

                    // Clearing CanExtraThrow keeps an extra-throw target out of the set that
                    // GenerateTargets builds when this target expires.
                    if (GivesExtraThrow)
                    {
                        GameStatePlayGame.player.ActionComponent.GiveExtraMinigameThrow();
                        MiniGame.CanExtraThrow = false;
                    }
                }
                return PointsWorth;
            }
            if (dist < Radius)
            {
                if (fade)
                {
                    BaseGame.AddTempText(((int)(PointsWorth / 5)) + "pts", Color.Blue, (Centre - BaseGame.PixelWindowRect.Location).ToVector2(), 3);

                    ParticleEmitter e = new ParticleEmitter(Centre.ToVector2(), new Vector2(0, -1), .5f, 50, -90, 0, 20, Color.White,
                        MonoProtoFramework.BaseGame.randgenerator.Next(80, 200), true, false);
                    e.SetRadius(Radius);
                    GameStatePlayGame.pengine.AddEmitter(e);
                    MonoProtoFramework.SoundManager.PlaySound("OuterMinigameBing");

                    Fading = fade;
                    MiniGame.Outers++;
                }
                return PointsWorth / 5;
            }
            return 0;
        }

        /// <summary>
        /// Purple if any thrown object's centre is within the outer radius, dark green otherwise,
        /// scaled by Alpha.
        /// </summary>
        internal Color GetColor(List<ScriptableGameObject> thrownObjects)
        {
            bool Close = false;
            foreach(ScriptableGameObject obj in thrownObjects)
            {
                if (Vector2.Distance(obj.Location.Center.ToVector2(), Centre.ToVector2())
                    < Radius)
                {
                    Close = true;
                    break;
                }
            }

            if (Close)
            {
                return Color.Purple * Alpha;
            }
            else
            {
                return Color.DarkGreen * Alpha;
            }
        }

        internal Color GetInnerColor(List<ScriptableGameObject> thrownObjects)
        {
            bool Close = false;
            foreach (ScriptableGameObject obj in thrownObjects)
            {
                if (Vector2.Distance(obj.Location.Center.ToVector2(), Centre.ToVector2())
                    < InnerRadius)
                {
                    Close = true;
                    break;
                }
            }

            // The extra-throw green takes precedence over the gold shown when a thrown object sits
            // inside the bullseye.
            if (GivesExtraThrow)
                return Color.Green * Alpha ;
            else if (Close)
            {
                return Color.Gold * Alpha;
            }
            else
            {
                return Color.Purple * Alpha;
            }
        }

        /// <summary>
        /// Only extra-throw targets draw a sprite, a 40% white fill over the circle's bounding
        /// square. Other targets show only through the particles from Update.
        /// </summary>
        internal void Draw(BaseGame game)
        {
            if (GivesExtraThrow)
            {
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25164), new Rectangle(Centre.X - Radius, Centre.Y - Radius,
                    Radius * 2, Radius * 2), Color.White * 0.4f);
            }
        }

        /// <summary>
        /// The random angle is an integer from 0 to 359, and the point lies on the outer rim.
        /// </summary>
        internal Vector2 GetRandomCirclePosition()
        {
            return VectorMath.GetPositionOnCircle(Centre.ToVector2(),
                BaseGame.randgenerator.Next(360), Radius);
        }

        internal Vector2 GetRandomInnerCirclePosition()
        {
            return VectorMath.GetPositionOnCircle(Centre.ToVector2(),
                BaseGame.randgenerator.Next(360), InnerRadius);
        }
    }
} // end namespace
