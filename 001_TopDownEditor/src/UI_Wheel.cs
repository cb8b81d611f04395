/*
 * Builds a 32-segment prize wheel whose segments stand for eight result indexes, spins it through
 * a timed animation, and applies the result under the pointer to the partner NPC. Setup must run
 * first: it asks GenerateSegmentCount for eight counts (base values, then virility, location,
 * goddess offering and child-count adjustments) and creates one sprite per segment in result
 * order. Update advances the spin stages against game time and adds to the shared rotation field,
 * which CalculateResult turns into endsection and endresult and which Draw uses for the pointer.
 * When the wheel settles, GiveResult is applied, spun is set, and Draw animates a result box
 * before offering Exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI;

namespace TopDownEditor
{ 
    public class UI_Wheel : UI_ScreenBase
    {
        /// <summary>
        /// Stage durations in seconds. Stage 1 eases up to full speed over STAGE_1_TIME; stage 2
        /// runs at full speed for STAGE_2_TIME plus a random fraction added in Update; STAGE_3_TIME
        /// is the length of the ease-out curve used to slow down.
        /// </summary>
        public static double STAGE_1_TIME = .2;
        public static double STAGE_2_TIME = 9;
        public static double STAGE_3_TIME = 6;
        /// <summary>
        /// Degrees added to rotation per Update at full speed. Rotation is in degrees, since it is
        /// wrapped at 360 and divided into 11.25-degree segments (360 / 32).
        /// </summary>
        public static float MAX_VELOCITY = 5;
        /// <summary>
        /// Speed at which stage 3 hands over to stage 4. It is also the stage 4 creep speed per
        /// Update and the tolerance for snapping onto a segment centre.
        /// </summary>
        public static float ENDING_VELOCITY = .1f;

        private ScriptSim_NPC npc;
        /// <summary>
        /// Vertical origin passed when drawing the pointer sprite, so it sets the pivot about which
        /// the pointer rotates; DebugPositionAdjustments nudges it.
        /// </summary>
        private int ypos = 139;
        private float rotation = 0;
        /// <summary>
        /// Set once a spin has settled. It blocks a second spin and is required before exit input
        /// finishes the screen.
        /// </summary>
        private bool spun = false;

        /// <summary>
        /// Result index (0–7) for each of the 32 segments. Setup fills it in result order, so equal
        /// results form one contiguous arc.
        /// </summary>
        List<int> segmentType = new List<int>();
        /// <summary>
        /// Parallel to segmentType: entry i is the sprite drawn for segment i.
        /// </summary>
        List<NewSprite> segmentSprites = new List<NewSprite>(32);
        /// <summary>
        /// One sprite-sheet slice name per position within an eighth of the wheel; Setup reuses
        /// them in each quarter, reversed in alternate quarters.
        /// </summary>
        string[] spriteNames = new string[] { "seg0", "seg1", "seg2", "seg3", "seg4", "seg5", "seg6", "seg7" };


        /// <summary>
        /// 0 = idle or finished, 1 = ease-in, 2 = constant speed, 3 = ease-out, 4 = creep to the
        /// chosen segment's centre.
        /// </summary>
        private int wheelSpinStage = 0;
        private double stageStartTime;
        /// <summary>
        /// Segment index under the pointer and its result index. Both stay -1 until CalculateResult
        /// first runs.
        /// </summary>
        private int endsection = -1;
        private int endresult = -1;
        /// <summary>
        /// Frame counter for the result box animation: -1 hides the box, 0 starts it, and Draw
        /// advances it up to 30.
        /// </summary>
        private int displayResult = -1;
        /// <summary>
        /// Written by Draw and read by the next Update, so a mouse click acts on the prompt drawn
        /// in the previous frame.
        /// </summary>
        private bool mouseOverAccept;
        private double totalStageTwoTime;

        public UI_Wheel(PlayerEntity parent) : base(parent) { }

        internal void Setup(ScriptSim_NPC scriptSim_NPC)
        {
            npc = scriptSim_NPC; 
            // Clears the previous wheel so Setup can be called again for a new partner.
            this.spun = false;
            this.segmentType.Clear();
            this.segmentSprites.Clear();
            var counts = GenerateSegmentCount();

            // Expands the counts into segments. For example, counts starting {2, 4, …} give
            // segments 0–1 result 0 and segments 2–5 result 1.
            for (var resultIndex = 0; resultIndex < counts.Count; resultIndex++)
            {
                for (int i = 0; i < counts[resultIndex]; i++)
                {
                    // Caps the wheel at 32 segments. Extra counts are dropped; a shortfall leaves
                    // fewer segments and triggers the banner below.
                    if (segmentType.Count < 32)
                    {
                        segmentType.Add(resultIndex);
                        // Picks the slice by position within the current eighth. In quarters 8–15
                        // and 24–31 the order is reversed, e.g. segment 9 gives 7 - 1 = 6, so
                        // together with GetFlipForSegment the same eight shapes mirror around the
                        // wheel.
                        int spriteNameIndex = segmentSprites.Count == 0 ? 0 : segmentSprites.Count % 8;
                        if (segmentSprites.Count >= 8 && segmentSprites.Count <= 15 || segmentSprites.Count >= 24)
                        {
                            spriteNameIndex = 7 - segmentSprites.Count % 8;
                        }


                        var nSpr = new NewSprite("Wheel UI 01.png", spriteNames[spriteNameIndex], null);
                        nSpr.Slice(1, 8);
                        // Flip is chosen by the segment's position, while CurrentSliceY picks the
                        // sheet row by result index, so the art row encodes the result.
                        nSpr.SpriteEffect = GetFlipForSegment(segmentSprites.Count);
                        nSpr.CurrentSliceY = resultIndex;
                        segmentSprites.Add(nSpr);
                    }
                }
            }
            // CalculateResult and the stage 4 snap assume exactly 32 segments of 11.25 degrees, so
            // any other total is flagged on screen.
            if (segmentType.Count != 32)
            {
                BaseGame.AddBanner("Segment count not as expected", Color.Red);
            }

            // Music is faded back in when the player exits after a spin.
            GameStatePlayGame.FadeOutMusic();
        }

        /// <summary>
        /// Returns eight counts indexed by result. The order matters: the child-count fold runs
        /// last, so it also moves whatever earlier steps added to indexes 6 and 7.
        /// </summary>
        internal List<int> GenerateSegmentCount()
        {
            var results = GetBaseResults();
            // Player virility comes from the player's age and partner virility from the NPC's
            // current age. Only their sum chooses the bracket in AdjustBalanceForVirility.
            AdjustBalanceForVirility(results, GameStatePlayGame.saveData.PlayerData.characterStats.GetVirility(_parent.Age), npc.stats.GetVirility(npc.GetCurrentAge()));
            AdjustForLocation(results);
            AdjustForGoddessEffects(results);
            AdjustForBabyChance(results);

            return results;
        }

        /// <summary>
        /// Each branch moves counts without changing the total. With exactly two children, twins
        /// (7) fold into index 6, e.g. 4 and 2 become 6 and 0. With exactly three children, indexes
        /// 6 and 7 move into 4 and 5.
        /// </summary>
        private void AdjustForBabyChance(List<int> results)
        {
            if (GameStatePlayGame.saveData.PlayerData.Children.Count == 2)
            {
                results[6] += results[7];
                results[7] = 0;
            }
            if (GameStatePlayGame.saveData.PlayerData.Children.Count == 3)
            {
                results[4] += results[6];
                results[5] += results[7];
                results[6] = 0;
                results[7] = 0;
            }
        }

        /// <summary>
        /// Each adjustment adds to one index and takes the same amount from another, so the segment
        /// total is preserved. JINX1 takes precedence over BOON1 because of the else.
        /// </summary>
        private void AdjustForGoddessEffects(List<int> results)
        {
            // JINX1 adds two to index 0, taken from its opposite: 7, or 5 once the maximum number
            // of children is reached.
            if (GameStatePlayGame.saveData.PlayerData.offeringData.IsGoddessOfferingActive(Goddess.Naida, GoddessOffering.GoddessEffect.JINX1))
            {
                results[0] += 2;
                results[GetOppositeSegment(0)] -= 2;
            }
            else if (GameStatePlayGame.saveData.PlayerData.offeringData.IsGoddessOfferingActive(Goddess.Naida, GoddessOffering.GoddessEffect.BOON1))
            {
                //Move all of the failures over 
                var v = results[0];
                // BOON1 empties index 0 into index 3; for example, a count of 4 at index 0 becomes
                // 0 and adds 4 to index 3.
                results[0] -= v;
                results[3] += v;
            }
            if (GameStatePlayGame.saveData.PlayerData.offeringData.IsGoddessOfferingActive(Goddess.Naida, GoddessOffering.GoddessEffect.JINX3) && CanHaveBaby())
            {
                // JINX3 removes at most two from index 6 (fewer if it holds less) and gives them
                // to index 1. Like BOON3, it only applies while another child is possible.
                var v = Math.Min(results[6], 2);
                results[6] -= v;
                results[GetOppositeSegment(6)] += v;
            }
            if (GameStatePlayGame.saveData.PlayerData.offeringData.IsGoddessOfferingActive(Goddess.Naida, GoddessOffering.GoddessEffect.BOON3) && CanHaveBaby()) 
            {
                results[6] += 2;
                results[GetOppositeSegment(6)] -= 2;
            }
          
        }

        /// <summary>
        /// Applies every date place in the current region that is on the current map, overlaps the
        /// player's collision box and has a section set. Matching places stack.
        /// </summary>
        private void AdjustForLocation(List<int> results)
        {
            var regionId = (RegionRep)GameStatePlayGame.GetCurrentRegion();
            //Loop through all the place date things
            foreach (DatePlace place in DatePlaceManager.placesForDates[regionId])
            {
                //If we're here and the place applies, affect the wheel!
                if (place.Level == GameStatePlayGame.GetCurrentMapID() && GameStatePlayGame.player.MovementComp.ActualCollision.Intersects(place.Location) && place.SectionAffect != -1)
                {
                    var s = place.SectionAffect;
                    // With the maximum number of children, indexes 6 and 7 hold no segments, so
                    // their effect moves to 4 and 5.
                    if (s >= 6 && CannotHaveBaby()) s -= 2; //If we don't have a baby these 2 sctions will always win..
                    results[s] += place.AffectAmount;
                    // The opposite is taken from the unshifted section. For example, section 7
                    // with no more children adds to 5 and takes from GetOppositeSegment(7) = 0.
                    s = GetOppositeSegment(place.SectionAffect);
                    results[s] -= place.AffectAmount;
                }                
            }
        }

        /// <summary>
        /// Pairs indexes from opposite ends of the scale: 0↔7, 1↔6, 2↔5, 3↔4. Indexes 0 and 1 are
        /// redirected to 5 and 4 when 6 and 7 are empty. Any other value returns itself, so adding
        /// and subtracting cancel out.
        /// </summary>
        private int GetOppositeSegment(int affectArea)
        {
            switch (affectArea)
            {
                case 0:
                    if (CannotHaveBaby()) return 5;
                    else return 7;
                case 1:
                    if (CannotHaveBaby()) return 4;
                    else return 6;

                case 2: return 5;
                case 3: return 4;
                case 4: return 3;
                case 5: return 2;
                case 6: return 1;
                case 7: return 0;
                default: return affectArea;

            }

        }

        /// <summary>
        /// Both layouts total 32: 2+4+4+8+4+4+4+2, or, with the maximum number of children,
        /// 2+4+4+8+8+6+0+0.
        /// </summary>
        private List<int> GetBaseResults()
        {
            List<int> results = new List<int> { 2,4,4,8,
                4 + (CannotHaveBaby() ? 4 : 0),
                4 + (CannotHaveBaby() ? 2 : 0),
                CannotHaveBaby() ? 0 : 4,
                CannotHaveBaby() ? 0 : 2}; //Two spaces may be removed if we cannot have more kids.
            return results;
        }

        private bool CannotHaveBaby()
        {
            return GameStatePlayGame.saveData.PlayerData.HasMaxKids();
        }

        private bool CanHaveBaby()
        {
            return !CannotHaveBaby();
        }
 

        /// <summary>
        /// Builds the wheel for the given NPC and evaluates the result at every whole degree from 0
        /// to 360; 360 wraps to 0 inside CalculateResult.
        /// </summary>
        internal void TestWheel(ScriptSim_NPC npc)
        {
            Setup(npc);
            for (int i = 0; i < 361; i++)
            {
                rotation = i;
                CalculateResult();
            }
        }

        internal void TestAllVirilityCombosForWheel()
        {
            // Uses the first permanent ScriptSim_NPC, since AdjustBalanceForTraits reads the npc
            // field.
            npc = SimManager.PermanentSims.Find(s => s is ScriptSim_NPC) as ScriptSim_NPC;
            // Sweeps combined virility 2–40 with partner virility 0 and prints one tab-separated
            // row of counts per value. Only the bracket changes with j; the player's balance
            // chances come from GetVirilityStatForPlayerLevel regardless.
            for (int j = 2; j < 41; j = j + 1)
            {
                var results = GetBaseResults();
                AdjustBalanceForVirility(results, j, 0);
                AdjustBalanceForTraits(results);
                var count = 0;
                var str = $"{j}\t";
                for (int i = 0; i < results.Count; i++)
                {
                    count += results[i];
                    str += $"{results[i]}\t";
                }
                Command.Print(str);
                // Flags any row whose counts do not sum to the 32 segments the wheel expects.
                if (count != 32)
                {
                    BaseGame.AddBanner("Not 32 segments...", Color.Red);
                }
            }
        }



        private void AdjustBalanceForTraits(List<int> results)
        {
            // Net trait score: scent intensities add and stench intensities subtract, for both the
            // player and the NPC.
            var traitAmount = 0;
            if (GameStatePlayGame.player.HasActiveTrait(ItemTrait.Scent))
            {
                traitAmount += GameStatePlayGame.player.GetTraitIntensity(ItemTrait.Scent);
            }
            if (GameStatePlayGame.player.HasActiveTrait(ItemTrait.Stench))
            {
                traitAmount -= GameStatePlayGame.player.GetTraitIntensity(ItemTrait.Stench);
            }

            if (npc.saveData.HasItemTraitActive(ItemTrait.Scent))
            {
                traitAmount += npc.saveData.GetTraitIntensity(ItemTrait.Scent);
            }
            if (npc.saveData.HasItemTraitActive(ItemTrait.Stench))
            {
                traitAmount -= npc.saveData.GetTraitIntensity(ItemTrait.Stench);
            }
            // Every full 5 points moves one segment from index 2 to index 5; the int cast
            // truncates, so 12 gives 2. Math.Min keeps a positive move from exceeding index 2's
            // count.
            var highest = Math.Min((int)((float)traitAmount / 5), results[2]);
            if (highest > 0)
            {
                results[2]-= highest;
                results[5]+= highest;
            }
            else if (highest < 0)
            {
                results[2]+= highest;
                results[5]-=highest;
            }
        }
        private void CalculateResult()
        {
            // Keeps rotation within one turn before it is divided into 11.25-degree segments.
            rotation %= 360;
            endsection = (int)(rotation / 11.25f);
            // Rounds to the nearest segment. The floor is bumped up once rotation passes the
            // segment start plus half a width. For example, 20 degrees: floor 1, threshold 11.25 +
            // 5.625 = 16.875, so the segment is 2. At exactly 11.25k + 5.625 it stays k, which
            // matches the stage 4 snap target.
            if (rotation > 360 / (float)segmentType.Count * (float)endsection + 11.25f / 2f)
            {
                endsection++;
            }
            // Rotations from 354.375 up to 360 round to 32, which is the same position as segment
            // 0.
            if (endsection >= 32)
            {
                endsection = 0;
            }
            endresult = segmentType[endsection];
        }

        private void AdjustBalanceForVirility(List<int> results, int playervirility, int partnervirility)
        {
            // The combined virility chooses one of seven brackets. In each bracket the count
            // shifts plus the two chance adjustments sum to zero; for example, ≤10 gives
            // +2+2+1+1−1−1 = +4, offset by −2 and −2. The segment total therefore changes only by
            // the balance-data chances.
            var xVirility = playervirility + partnervirility;
            // Starting conception and twin amounts: the player's level entry plus the entry for
            // the partner's virility, read from the character stat balance.
            var basenPlusBabies = GameStatePlayGame.balance.characterStatBalance.GetVirilityStatForPlayerLevel().ConceptionChance + GameStatePlayGame.balance.characterStatBalance.GetVirilityStatForLevel(partnervirility).ConceptionChance;
            var basennTwins = GameStatePlayGame.balance.characterStatBalance.GetVirilityStatForPlayerLevel().TwinChance + GameStatePlayGame.balance.characterStatBalance.GetVirilityStatForLevel(partnervirility).TwinChance;
            if (xVirility <= 10)
            {
                results[0]+=2;
                results[1]+=2;
                results[2]+=1;
                results[3]+=1;
                results[4]-=1;
                results[5]-=1;
                basenPlusBabies-=2;
                basennTwins-=2;
            }
            else if (xVirility <= 15)
            {
                results[0]+=2;
                results[1]+=1;
                results[2]+=1;
                results[3]+=1;
                results[4]-=1;
                results[5]-=1;
                basenPlusBabies--;
                basennTwins-=2;
            }
            else if (xVirility <= 20)
            {
                results[0]+=1;
                results[1]+=1;
                results[2]+=1;
                results[3]+=1;
                results[4]-=1;
                results[5]-=1;
                basenPlusBabies--;
                basennTwins--;
            }
            else if (xVirility <= 25)
            {
                results[0] += 0;
                results[1] += 0;
                results[2] += 0;
                results[3]+=1;
                results[4]-=1;
                results[5] += 0;
            }
            else if (xVirility <= 30)
            {
                results[0] += 0;
                results[1] -= 1;
                results[2] -= 1;
                results[3] -= 1;
                results[4] += 1;
                results[5] += 1;
                basenPlusBabies++;
            }
            else if (xVirility <= 35)
            {
                results[0] -= 1;
                results[1] -= 2;
                results[2] -= 2;
                results[3] -= 1;
                results[4] += 1;
                results[5] += 2;
                basenPlusBabies += 2;
                basennTwins++;
            }
            else
            {
                results[0] -= 2;
                results[1] -= 2;
                results[2] -= 2;
                results[3] -= 1;
                results[4] += 1;
                results[5] += 2;
                basenPlusBabies += 2;
                basennTwins += 2;
            }

            // The conception and twin amounts go to indexes 6 and 7, or to 4 and 5 when those
            // indexes are empty because no more children are possible.
            if (CannotHaveBaby())
            {
                results[4] += basenPlusBabies;
                results[5] += basennTwins;
            }
            else
            {
                results[6] += basenPlusBabies;
                results[7] += basennTwins;
            }
        }

        internal override void ResolutionChange()
        {

        }

        internal override void Update()
        {
            // Accept starts a spin only from idle and only once per Setup. The random fraction
            // makes stage 2 last slightly differently each time, so the landing segment varies.
            if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) || BaseGame.WasButtonPressed_Old(Buttons.A) || mouseOverAccept && GameStatePlayGame.IsPrimaryMouseButtonClicked())
            {
                if (wheelSpinStage == 0 && !spun)
                {
                    SetStage(1);
                    SoundManager.PlaySound("WheelOfDelights", 1f);
                    totalStageTwoTime = STAGE_2_TIME + BaseGame.randgenerator.NextDouble();
                }
            }

            // The shared mouse condition cannot both spin and exit in one click: spinning needs
            // !spun and exiting needs spun. The mouse Exit prompt only exists after the result box
            // finishes.
            if (IsExitKeyPressed() || mouseOverAccept && GameStatePlayGame.IsPrimaryMouseButtonClicked())
            {
                if (spun)
                {
                    GameStatePlayGame.FadeInMusic();
                    // Dialogue group is "Wheel_" plus the WheelResult name of the landed result
                    // index.
                    if (endresult != -1) npc.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("Wheel_" + (WheelResult)endresult, null, true), 2);
                    Finished = true;
                }
            }

            switch (wheelSpinStage)
            {
                case 1:
                    // Speed follows a cubic ease-in from 0 to MAX_VELOCITY over STAGE_1_TIME.
                    // Rotation is added per Update call, so the degrees turned depend on how many
                    // updates occur.
                    if (stageStartTime + STAGE_1_TIME < BaseGame.gametime.TotalGameTime.TotalSeconds)
                    {
                        SetStage(2);
                    }
                    else
                    {
                        rotation += (float)PennerDoubleAnimation.CubicEaseIn(BaseGame.gametime.TotalGameTime.TotalSeconds - stageStartTime, 0, MAX_VELOCITY, STAGE_1_TIME);
                    }

                    break;
                case 2:
                    // The frame that switches to stage 3 still adds full speed.
                    if (stageStartTime + totalStageTwoTime < BaseGame.gametime.TotalGameTime.TotalSeconds)
                    {
                        SetStage(3);
                    }
                    rotation += MAX_VELOCITY;
                    break;
                case 3:
                    // Speed is MAX_VELOCITY minus a cubic ease-out toward MAX_VELOCITY, so it
                    // decays from 5. With the Penner curve, r reaches 0.1 when (1 − t/6)³ = 0.02,
                    // at about 4.4 s into stage 3.
                    var r = (float)(MAX_VELOCITY - PennerDoubleAnimation.CubicEaseOut(BaseGame.gametime.TotalGameTime.TotalSeconds - stageStartTime, 0, MAX_VELOCITY, STAGE_3_TIME));
                    rotation += r;
                    if (r <= ENDING_VELOCITY)
                    {
                        SetStage(4);
                    }

                    break;
                case 4:
                    rotation += ENDING_VELOCITY;
                    // Wraps rotation so it can be compared directly with a segment centre between
                    // 0 and 360.
                    if (rotation < 0) rotation += 360;
                    rotation %= 360;
                    // endsection is recomputed after each step, so the target is the nearest
                    // centre at or ahead of the pointer, at most 11.25 degrees (about 113 steps of
                    // 0.1) away. The tolerance equals the step, so the target is not skipped.
                    if (Math.Abs(rotation - ((360f / (float)segmentType.Count * endsection) + (11.25f / 2f))) < ENDING_VELOCITY)
                    {
                        // Snaps exactly onto the centre so the displayed result matches endresult.
                        // It then applies the result, starts the result box animation and returns
                        // to idle as spun.
                        rotation = ((360f / (float)segmentType.Count * endsection) + (11.25f / 2f));
                        GiveResult((WheelResult)endresult, npc, true);
                        displayResult = 0;
                        SetStage(0);
                        spun = true;
                    }
                    break;
            }

            // Keeps endsection and endresult current every Update while the wheel moves; stage 4
            // relies on this.
            if (wheelSpinStage > 0)
            {
                CalculateResult();
            }
        }

        /// <summary>
        /// With showPopups false, only the opinion reactions are applied, and the happiness change
        /// is printed instead of shown.
        /// </summary>
        public static void GiveResult(WheelResult result, ScriptSim_NPC nPC, bool showPopups)
        {
            // Happiness is captured before the reaction so the change can be reported below.
            var oldVal = nPC.saveData.HappinessCumulative;
            //We can soften bad results using an item
            var multiplierForBadResults = 1f;
            // The halved multiplier is passed only by the three reactions using
            // multiplierForBadResults; every other case passes its own fixed value.
            if (GameStatePlayGame.HasFairweatherItem(FairweatherItemID.JudithCharm)) multiplierForBadResults = .5f;
            switch (result)
            {
                case WheelResult.Misfire:
                    nPC.Opinion.AddReaction(OpinionType.DISGUSTED, multiplierForBadResults, false, false, -5);

                    break;
                case WheelResult.Not_Happening:
                    nPC.Opinion.AddReaction(OpinionType.SAD, multiplierForBadResults, false, false, -10);
                    break;
                case WheelResult.Bad:
                    GameStatePlayGame.player.eventsController.Add(EventType.BAD_WHEEL);
                    nPC.Opinion.AddReaction(OpinionType.SAD, multiplierForBadResults, false, false, -20);

                    break;
                case WheelResult.Average:
                    nPC.Opinion.AddReaction(OpinionType.OK, .2f, false, false, -1);
                    break;
                case WheelResult.Good:
                    nPC.Opinion.AddReaction(OpinionType.OK, 1f, false, false, -1);
                    break;
                case WheelResult.Amazing:
                    nPC.Opinion.AddReaction(OpinionType.HAPPY, 1f, false, false, -1);
                    GameStatePlayGame.player.eventsController.Add(EventType.AMAZING_WHEEL);
                    break;
                case WheelResult.Conception:
                    nPC.Opinion.AddReaction(OpinionType.HAPPY, 1.25f, false, false, -1);
                    // A child is only set up when the player can have babies and popups are shown.
                    if (GameStatePlayGame.player.CanHaveBabies() & showPopups)
                    {
                        GameStatePlayGame.saveData.PlayerData.SetupForBaby();
                        PopUpBoxPrefab.PopUpSimpleText("WheelBabyPopup");
                    }
                    break;
                case WheelResult.Twins:
                    nPC.Opinion.AddReaction(OpinionType.HAPPY, 1.5f, false, false, -1);
                    if (GameStatePlayGame.player.CanHaveBabies() & showPopups)
                    {
                        GameStatePlayGame.saveData.PlayerData.SetupForTwins();
                        PopUpBoxPrefab.PopUpSimpleText("WheelTwinsPopup");
                    }
                    break;
            }

            // Shows the friendship reward only when the reaction actually changed cumulative
            // happiness.
            if (oldVal != nPC.saveData.HappinessCumulative & showPopups) GenericReward.Create().AddFriendship(nPC, oldVal);
            if (!showPopups) Command.Print(string.Format("{0} prev {1} --> now {2} = diff {3}", result, oldVal, nPC.saveData.HappinessCumulative, nPC.saveData.HappinessCumulative - oldVal));

        }

        private void DebugPositionAdjustments()
        {
            // Moves the pointer pivot by one unit per key press.
            if (BaseGame.WasKeyPressed_Old(Keys.Down))
            {
                ypos--;
            }
            if (BaseGame.WasKeyPressed_Old(Keys.Up))
            {
                ypos++;
            }
        }

        private void SetStage(int newstage)
        {
            wheelSpinStage = newstage;
            // Every stage timer in Update measures elapsed game time from this timestamp.
            stageStartTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
        }

        internal override void Draw(BaseGame game)
        {
            // Layers are drawn back to front: background, segments, a centre layer, the rotating
            // pointer, then a top layer.
            var center = new Point(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight / 2);
            UI_Helpers.DrawCenteredSprite(game, 7511, center, Color.White);
            for (int i = 0; i < segmentSprites.Count; i++)
            {
                Point pos = center + GetPositionNew(i);
                segmentSprites[i].Draw(pos);
            }
            UI_Helpers.DrawCenteredSprite(game, 7502, center, Color.White);
            // The pointer is drawn at twice its source size, turned by rotation about the origin
            // (5.5, ypos).
            game.DrawSprite(BaseGame.allSprites.sprites[7500], new Rectangle(center, new Point(BaseGame.allSprites.sprites[7500].sourceSize.X * 2, BaseGame.allSprites.sprites[7500].sourceSize.Y * 2)), Color.White, rotation, new Vector2(5.5f, ypos));
            UI_Helpers.DrawCenteredSprite(game, 7501, center, Color.White);
            if (endresult != -1)
            {
                if (wheelSpinStage > 0 || spun)
                {
                    // Result icons are consecutive sprite ids starting at 22557, indexed by
                    // result. The icon shows while spinning and after a spin.
                    UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, endresult + 22557, center, Color.White);
                }
            }
            //Draw the pretty box result things
            var displayResultMax = 30;
            if (spun && displayResult != -1)
            {
                var yPosition = 200;

                // The box size is eased over 30 Draw calls using the start box as the beginning
                // value and the end box as the third argument, and stays centred on
                // endBoxDims.Center (window centre x, y = 275).
                var startBoxDims = new Rectangle(BaseGame.GameWindowWidth / 2 - 100, yPosition, 200, 60);
                var endBoxDims = new Rectangle(BaseGame.GameWindowWidth / 2 - 150, yPosition, 300, 150);
                var display = new UI_TileBox(new Rectangle(endBoxDims.Center.X - (int)PennerDoubleAnimation.ExpoEaseOut(displayResult, startBoxDims.Width, endBoxDims.Width, displayResultMax) / 2,
                                                            endBoxDims.Center.Y - (int)PennerDoubleAnimation.ExpoEaseOut(displayResult, startBoxDims.Height, endBoxDims.Height, displayResultMax) / 2,
                                                            (int)PennerDoubleAnimation.ExpoEaseOut(displayResult, startBoxDims.Width, endBoxDims.Width, displayResultMax),
                                                            (int)PennerDoubleAnimation.ExpoEaseOut(displayResult, startBoxDims.Height, endBoxDims.Height, displayResultMax)), GameStatePlayGame.ChatTileBoxSource);
                display.Draw(game);
                // The counter is advanced per Draw call, so the animation is frame-based. After 15
                // frames the icon, title and description appear inside the box.
                displayResult++;
                if (displayResult > displayResultMax / 2)
                {
                    //Render the wheel result in the box
                    UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, endresult + 22557, new Point(BaseGame.GameWindowWidth / 2, yPosition + 20), Color.White);
                    //Render the title
                    game.DrawStyledString(((WheelResult)endresult).ToString().Replace("_", " "), new Vector2(BaseGame.GameWindowWidth / 2, yPosition + 90), TextStyleEnum.HEADING, TextAlignment.CENTER_CENTER, GlobalFonts.HeadingsFont, 0, 1f);
                    //RESNDER the body text
                    game.DrawStyledString(GetDescription(endresult), new Vector2(BaseGame.GameWindowWidth / 2, yPosition + 130), TextStyleEnum.HEADING, TextAlignment.CENTER_CENTER, null);
                }
                // Holding the counter at 30 keeps the box drawn and lets the Exit prompt below
                // appear.
                if (displayResult > displayResultMax)
                {
                    displayResult = displayResultMax;
                }
            }
            // Reset each frame so a prompt that is no longer drawn cannot be clicked.
            mouseOverAccept = false;
            if (wheelSpinStage == 0)
            {
                if (!spun)
                {
                    // Shows the controller button label when a controller was last used, otherwise
                    // the key bound to UI_ACCEPT.
                    mouseOverAccept = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "A" : GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_ACCEPT].mappedkey.ToString(), "Spin", UIPositionManager.Wheel_Control.OnScreenPosition, 0);
                }

                else
                {
                    // The Exit prompt appears only once the result box has fully grown.
                    if (displayResult == displayResultMax)
                    {
                        mouseOverAccept = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "B" : "Esc", "Exit", UIPositionManager.Wheel_Control.OnScreenPosition, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Groups the eight result indexes into four descriptions: 0–2, 3, 4–5 and 6–7. Other
        /// values give an empty string.
        /// </summary>
        private string GetDescription(int endresult)
        {
            switch (endresult)
            {
                case 0:
                case 1:
                case 2:
                    return TextManager.Get("WheelResultDescription0");
                case 3:
                    return TextManager.Get("WheelResultDescription1");
                case 4:
                case 5:
                    return TextManager.Get("WheelResultDescription2");
                case 6:
                case 7:
                    return TextManager.Get("WheelResultDescription3");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Picks a flip per quarter: 0–7 horizontal, 8–15 both, 16–23 vertical, 24–31 none.
        /// Together with the reversed slice order in Setup, this mirrors one eighth of artwork
        /// around the wheel.
        /// </summary>
        private static SpriteEffects GetFlipForSegment(int segment)
        {
            if (segment >= 0 && segment < 8)
            {
                return SpriteEffects.FlipHorizontally;
            }
            if (segment < 16)
            {
                return SpriteEffects.FlipVertically | SpriteEffects.FlipHorizontally;
            }
            if (segment < 24)
            {
                return SpriteEffects.FlipVertically;
            }
            return SpriteEffects.None;
        }
        /// <summary>
        /// Maps segments to sprite ids from 7510 down to 7503 and back again in each quarter, e.g.
        /// segment 3 gives 7507 and segment 10 gives 7505.
        /// </summary>
        private static int GetSprite(int segment)
        {
            if (segment >= 0 && segment < 8)
            {
                return 7510 - segment;
            }
            if (segment < 16)
            {
                return 7503 + (segment - 8);
            }
            if (segment < 24)
            {
                return 7510 - (segment - 16);
            }
            return 7503 + (segment - 24);
        }


        /// <summary>
        /// Absolute positions per segment around the given centre. Out-of-range segments give the
        /// default point.
        /// </summary>
        private static Point GetPosition(Point center, int segment)
        {
            return segment switch
            {
                0 => new Point(center.X - 2, center.Y - 300),
                1 => new Point(center.X + 20, center.Y - 294),
                2 => new Point(center.X + 38, center.Y - 274),
                3 => new Point(center.X + 56, center.Y - 246),
                4 => new Point(center.X + 66, center.Y - 214),
                5 => new Point(center.X + 78, center.Y - 162),
                6 => new Point(center.X + 88, center.Y - 108),
                7 => new Point(center.X + 92, center.Y - 50),
                8 => new Point(center.X + 92, center.Y + 2),
                9 => new Point(center.X + 86, center.Y + 18),
                10 => new Point(center.X + 76, center.Y + 36),
                11 => new Point(center.X + 66, center.Y + 50),
                12 => new Point(center.X + 56, center.Y + 64),
                13 => new Point(center.X + 38, center.Y + 78),
                14 => new Point(center.X + 18, center.Y + 86),
                15 => new Point(center.X - 2, center.Y + 94),
                16 => new Point(center.X - 64, center.Y + 94),
                17 => new Point(center.X - 120, center.Y + 86),
                18 => new Point(center.X - 166, center.Y + 78),
                19 => new Point(center.X - 214, center.Y + 66),
                20 => new Point(center.X - 250, center.Y + 50),
                21 => new Point(center.X - 278, center.Y + 36),
                22 => new Point(center.X - 296, center.Y + 18),
                23 => new Point(center.X - 300, center.Y + 2),
                24 => new Point(center.X - 300, center.Y - 50),
                25 => new Point(center.X - 296, center.Y - 108),
                26 => new Point(center.X - 278, center.Y - 162),
                27 => new Point(center.X - 250, center.Y - 214),
                28 => new Point(center.X - 214, center.Y - 246),
                29 => new Point(center.X - 166, center.Y - 274),
                30 => new Point(center.X - 120, center.Y - 294),
                31 => new Point(center.X - 64, center.Y - 300),
                _ => default,
            };
        }

        /// <summary>
        /// Hand-tuned offsets added to the screen centre in Draw. In screen coordinates they run
        /// clockwise from the top: segment 0 above, 8 to the right, 15 below, 23 to the left.
        /// Out-of-range segments give (0, 0).
        /// </summary>
        private static Point GetPositionNew(int segment)
        {

            return segment switch
            {
                0 => new Point(-2, -300),
                1 => new Point(18, -292),
                2 => new Point(36, -274),
                3 => new Point(54, -248),
                4 => new Point(66, -214),
                5 => new Point(78, -162),
                6 => new Point(88, -108),
                7 => new Point(92, -52),
                8 => new Point(92, -12),
                9 => new Point(86, 16),
                10 => new Point(76, 38),
                11 => new Point(66, 52),
                12 => new Point(56, 68),
                13 => new Point(36, 70),
                14 => new Point(20, 90),
                15 => new Point(-2, 96),
                16 => new Point(-64, 98),
                17 => new Point(-120, 92),
                18 => new Point(-166, 74),
                19 => new Point(-210, 66),
                20 => new Point(-250, 52),
                21 => new Point(-278, 38),
                22 => new Point(-295, 17),
                23 => new Point(-294, -8),
                24 => new Point(-294, -58),
                25 => new Point(-296, -108),
                26 => new Point(-278, -162),
                27 => new Point(-250, -214),
                28 => new Point(-214, -254),
                29 => new Point(-166, -282),
                30 => new Point(-120, -302),
                31 => new Point(-64, -310),
                _ => default,
            };
        }

        /// <summary>
        /// One colour per result index; any other value falls back to silver.
        /// </summary>
        private Color GetSegmentColor(int v)
        {
            return v switch
            {
                0 => Color.Aqua,
                1 => Color.BlanchedAlmond,
                2 => Color.RosyBrown,
                3 => Color.SeaGreen,
                4 => Color.Purple,
                5 => Color.Red,
                6 => Color.Orange,
                7 => Color.Silver,
                _ => Color.Silver,
            };
        }

        /// <summary>
        /// Shows the pointer pivot, the current stage and, in stage 3, the current speed, using the
        /// same formula as Update.
        /// </summary>
        private void DebugDraw(BaseGame game)
        {

            //Debug stuff
            game.DrawStyledString(ypos + "y", new Vector2(10, 10), TextStyleEnum.HEADING, TextAlignment.TOP_LEFT);
            game.DrawStyledString("stage " + wheelSpinStage, new Vector2(10, 30), TextStyleEnum.HEADING, TextAlignment.TOP_LEFT);

            if (wheelSpinStage == 3)
            {
                var r = (float)(MAX_VELOCITY - PennerDoubleAnimation.CubicEaseOut(BaseGame.gametime.TotalGameTime.TotalSeconds - stageStartTime, 0, MAX_VELOCITY, STAGE_3_TIME));

                game.DrawStyledString("amount " + r, new Vector2(10, 50), TextStyleEnum.HEADING, TextAlignment.TOP_LEFT);

            }
        }


    }
}
