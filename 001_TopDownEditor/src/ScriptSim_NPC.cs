using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    class ScriptSim_NPC : ScriptSimBase
    {
        internal override bool IsType(string simType)
        {
            return simType == Name;
        }

        private static Rectangle HookableRelativePosition = new Rectangle(15, 10, 15, 15);
        public bool HasWig = true;
        public bool SellingStuff;
        /// <summary>
        /// An absolute position for the NPC. Calculated everytime the NPC updates.
        /// </summary>
        public Rectangle HookableAbsolutePosition;
        private static bool BoughtBucket = false;
        public static bool FinishedFatherIntro = false;

        private List<PickupableObject> list = new List<PickupableObject>();
        private int TRADER_APPEAR_TIME = 12;
        private int TRADER_DISAPPEAR_TIME = 18;

        private int scriptState = 0;
        private double StartTalkingTime = -1;
        private bool FirstWaitingLinePlayed = false;
        private double WaitedForTaskReadingStart = -1;
        private bool MentionedReward = false;
        private HashSet<string> queryInfo;
        protected HashSet<string> queriedItems = new HashSet<string>();

        public ScriptSim_NPC(CharacterInfo inAnimInfo) {
            Setup();
            Init(0, 0, inAnimInfo);
        }

        public ScriptSim_NPC(int x, int y, CharacterInfo inAnimInfo) {
            Setup();
            Init(x, y, inAnimInfo);
        }

        public override string ToString() 
        {
            return "N Name:" + Name + "|" + CommonInternalSavedInfo();
        }

        private void Setup() 
        {
            IsRideable = false;
            FavouredFoodType = PickupType.MADE_FOOD;
            CanFloat = false;
        }

        public override void Update() 
        {         
            base.Update();
            HookableAbsolutePosition.X = moveComp.Location.X + HookableRelativePosition.X;
            HookableAbsolutePosition.Y = moveComp.Location.Y + HookableRelativePosition.Y;
            HookableAbsolutePosition.Width = HookableRelativePosition.Width;
            HookableAbsolutePosition.Height = HookableRelativePosition.Height;
        }

        public override void DrawDebug(BaseGame game)
        {
            base.DrawDebug(game);
            game.DrawColoredRectangle(HookableAbsolutePosition, Color.Pink);
        }

        protected internal override void UpdateScript() 

        {     
            if (this.Script == "ScriptedTrader") 
            {
                UpdateTraderScript();
            }       
            else {
                UpdateFatherScript();
            }
        }

        protected override void OnHitDialogue() 
        {
            if (this.Script == "ScriptedTrader") {
                talkComponent.AddDialogue("Ow", 2);
            }
            else
            {
                talkComponent.AddDialogue("Son, what are you doing?!", 2);
            }
        }

        internal override List<PickupableObject> GetSellingList()
        {
            return list;
        }

        public static void ResetNPCStates() 
        {
            BoughtBucket = false;
            FinishedFatherIntro = false;
        }

        private void UpdateTraderScript() 
        {
            // The set of hintable items is built lazily, on the first script update. HasQueryInfo
            // and CanQuery read it without a null check, so they must not be called before that.
            if (queryInfo == null) {
                queryInfo = new HashSet<string>();
                for (int i = 0; i < LootManager.FullItemList.Count; i++) {
                    // An item is hintable only when a TraderHint text exists for it. GiveMeText is
                    // called with false and the result is compared with an empty string.
                    if (TextManager.GiveMeText("TraderHint" + LootManager.FullItemList[i].Name, false) != "")
                    {
                        queryInfo.Add(LootManager.FullItemList[i].Name);
                    }
                }              
            }

            // Outside the open window the trader is parked at -10,-10, so the X check makes this
            // run only once per departure. Example: with appear 12 and disappear 18, an hour of 18
            // counts as gone and 11.5 as not yet here.
            if (GameStatePlayGame.TimeOfDay < TRADER_APPEAR_TIME || GameStatePlayGame.TimeOfDay >= TRADER_DISAPPEAR_TIME) {
                if (moveComp.Location.X != -10)
                {
                    moveComp.SetPosition(-10, -10, false);
                    InteractableObject sign = GameStatePlayGame.currentMap.FindGameObject("IO_Trader_Sign") as InteractableObject;
                    if (sign != null)
                    {
                        // While the trader is away the sign goes to his start position, and while
                        // he is present it moves off to 10,10.
                        sign.UpdateLocation(StartPosition);
                    }
                }
            }else
            {
                //this means the trader just appeared
                if (moveComp.Location.X != StartPosition.X)
                {
                    moveComp.SetPosition(StartPosition.X, StartPosition.Y, false);
                    InteractableObject sign = GameStatePlayGame.currentMap.FindGameObject("IO_Trader_Sign") as InteractableObject;
                    if (sign != null)
                    {
                        sign.UpdateLocation(new Point(10, 10));
                    }
                    // The stock is rebuilt on every appearance, so items bought on an earlier
                    // visit come back, except the bucket once BoughtBucket is set.
                    list.Clear();
                    CreateLootList();
                } else
                {
                    //this means the trader has already appeared
                    if (!BoughtBucket)
                    {
                        // A bucket is counted as bought only when it is missing from the list
                        // while the trader is on the map. The list is cleared and refilled in the
                        // same update that places him, so the refill hides that moment.
                        if (!list.Exists(x => x.Name == "Bucket"))
                        {
                            BoughtBucket = true;
                        }
                    }
                }
            }
            
            // State 0 runs after the appearance check above, so on the first update the list has
            // already been filled once there. Adding again here without a Clear gives a second
            // copy of each item.
            if (scriptState == 0)
            {
                // This forces the bucket back on sale on the first scripted update, even if the
                // static flag was set by an earlier trader.
                BoughtBucket = false;
                CreateLootList();
                this.CanHitReact = false;
                this.CanFollow = false;
                this.talkComponent.AllowRandomLines = false;
                this.Opinion.OpinionCanChange = false;
                this.SellingStuff = true;
                this.BrainOrders.PushToTop<SimOrder_Idle>(null);
                this.scriptState = 1;
            }
            else if (scriptState == 1)
            {
                // State 2 has no branch, so the bucket call is spoken at most once, the first time
                // the player comes within 350.
                if (IsPlayerVisible(350))
                {
                    scriptState = 2;
                    if (BoughtBucket == false) {
                        talkComponent.AddDialogue("Get yer buckets here!", 5);
                    }
                }
            }
        }

        private void CreateLootList() {
            if (BoughtBucket == false) {
                list.Add(LootManager.GetNewPickupableBasedOnName("Bucket"));
            }
            list.Add(LootManager.GetNewPickupableBasedOnName("Lute"));
            list.Add(LootManager.GetNewPickupableBasedOnName("Wheat Seed [pack of 4]"));
            list.Add(LootManager.GetNewPickupableBasedOnName("Carrot Seed [pack of 4]"));
            list.Add(LootManager.GetNewPickupableBasedOnName("Cabbage Seed [pack of 4]"));
        }

        private void UpdateFatherScript() 
        {
            if (queryInfo == null)
            {
                queryInfo = new HashSet<string>();
                for (int i = 0; i < LootManager.FullItemList.Count; i++)
                {
                    if (TextManager.GiveMeText("FatherHint" + LootManager.FullItemList[i].Name, false) != "")
                    {
                        queryInfo.Add(LootManager.FullItemList[i].Name);
                    }
                }
            }
            if (scriptState == 0)
            {
                // Each day the father gives at most three hints. NewDay resets the count to 3, and
                // QueryItem lowers it only for items not asked about before.
                this.QueriesForDay = 3;
                // Outside demo mode, or once the intro has finished, the father skips the
                // tutorial. He drops his script and uses the fixed home position.
                if (GameStatePlayGame.DemoMode == false || FinishedFatherIntro)
                {
                    this.Script = "None";
                    this.Home.Position = new Point(5150, 1630);
                }
                else {
                    this.talkComponent.AllowRandomLines = false;
                    this.CanHitReact = false;
                    this.Opinion.OpinionCanChange = false;
                    this.BrainOrders.PushToTop<SimOrder_Idle>(null);
                    this.scriptState = 1;
                }
            }
            else if (scriptState == 1)  //Father just popped up in the world
            {
                // The player must both move and be within 200. This stops a player standing still
                // at spawn from starting the intro.
                if (GameStatePlayGame.player.MovementComp.MovedThisFrame && IsPlayerVisible(200))
                {  
                    //This means that the player got close enough to make the NPC say something
                    this.Sleeping = false;
                    this.scriptState = 2;
                    // StartTalkingTime is the shared timer for the repeat lines in the later
                    // states. Each state resets it when it speaks, so a reminder repeats every 15,
                    // 10 or 30 seconds.
                    this.StartTalkingTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
                    this.talkComponent.AddDialogue(TextManager.GiveMeText("FatherOnApproach"), 7);
                }
            }
            else if (scriptState == 2) 
            {
                //This means that father has said his first line and waits for player to read it
                if (BaseGame.gametime.TotalGameTime.TotalSeconds - StartTalkingTime > 15) 
                {
                    this.talkComponent.AddDialogue(TextManager.GiveMeText("FatherWaitNoTalk"), 7);
                    this.StartTalkingTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
                }
            }
            else if (scriptState == 3) 
            {              
                //Player pressed the task button and he saw it. Now father will talk about other stuff
                if (FirstWaitingLinePlayed == false && BaseGame.gametime.TotalGameTime.TotalSeconds - WaitedForTaskReadingStart > 10)
                {
                    this.talkComponent.AddDialogue(TextManager.GiveMeText("FatherWaitNotReadTasks"), 7);
                    FirstWaitingLinePlayed = true;
                }
                // The rod appears once the player has turned task highlighting off and is back in
                // free move.
                if (GameStatePlayGame.player.HighlightTasks == false && GameStatePlayGame.player.playerMode == PlayerMode.FreeMove) 
                {
                    this.talkComponent.AddDialogue(TextManager.GiveMeText("FatherPickupFishingRod"), 7);
                    this.StartTalkingTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
                    //Add a fishing rod pickupable
                    SimplePickupableObject pickup = new SimplePickupableObject(LootManager.GetIDFromName("Fishing Rod"));
                    pickup.Init();
                    // The rod is placed 32 pixels right of the father, bottom-aligned with him.
                    // Because the state moves to 4 in the same update, only one rod is spawned.
                    pickup.Location.Location = new Point(moveComp.Location.Right + 32, moveComp.Location.Bottom - pickup.Location.Height);
                    GameStatePlayGame.currentMap.AddDynamicGameObject(pickup);
                    this.scriptState = 4;
                }
            }else if (scriptState == 4) {
                if (BaseGame.gametime.TotalGameTime.TotalSeconds - StartTalkingTime > 10) {
                    this.StartTalkingTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
                    this.talkComponent.AddDialogue(TextManager.GiveMeText("FatherPickupFishingRodWait"), 6);
                }
                //Check if player picked up fishing rod
                if (GameStatePlayGame.player.buttonSlots.HasItem("Fishing Rod")) {
                    this.StartTalkingTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
                    this.talkComponent.AddDialogue(TextManager.GiveMeText("FatherGoFish"), 13);
                    this.scriptState = 5;
                }
            }
            else if (scriptState == 5)
            {
                if (BaseGame.gametime.TotalGameTime.TotalSeconds - StartTalkingTime > 30) {
                    this.StartTalkingTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
                    this.talkComponent.AddDialogue(TextManager.GiveMeText("FatherGoFishWait"), 6);
                }
                //Check if player came back with a fish in his hands
                if (IsPlayerVisible(200) && GameStatePlayGame.player.IsHolding("Fish")) {                   
                    this.scriptState = 6;
                }
            }
            else if (scriptState == 6)
            {
                //Wait 1 second and remove blockage from trader
                if (BaseGame.gametime.TotalGameTime.TotalSeconds - StartTalkingTime > 1) {
                    GameStatePlayGame.ToggleBlockage(false);
                    this.talkComponent.OverrideDialogue(TextManager.GiveMeText("FatherGotFish"), 7);
                    this.talkComponent.AddDialogue(TextManager.GiveMeText("FatherMoneyForBucket"), 7);
                    this.scriptState = 7;
                }               
            }
            else if (scriptState == 7) 
            {
                // This waits until at most one queued line is left, so the fish and money lines
                // have played before the reward.
                if (this.talkComponent.QueueCount <= 1) 
                {
                    // The player is paid 2 brass, matching the trader's one-brass price per hint.
                    GameStatePlayGame.player.ChangeBrass(2);
                    //If the whole dialogue went well, go into normal script stuff    
                    this.talkComponent.AllowRandomLines = true;
                    this.Script = "None";
                    this.Home.Position = new Point(5150, 1630);
                    FinishedFatherIntro = true;
                    // The toilet timer restarts at the current hour so the normal routine does not
                    // begin with an overdue toilet trip.
                    Personality.lastToiletHour = GameStatePlayGame.TimeOfDay;
                }
            }
        }

        protected override void Init(int x, int y, CharacterInfo inAnimInfo)
        {
            base.Init(x, y, inAnimInfo);

            AddAudioKeyframesForWalk(inAnimInfo, AnimationState.LEFT_WALK);
            AddAudioKeyframesForWalk(inAnimInfo, AnimationState.RIGHT_WALK);
            AddAudioKeyframesForWalk(inAnimInfo, AnimationState.UP_WALK);
            AddAudioKeyframesForWalk(inAnimInfo, AnimationState.DOWN_WALK);

            // The shadow offset below uses the size set here, so the resize must come first.
            this.moveComp.ChangeSize(64, 64, 32, 32);
            this.ShadowSize = new Point(40, 64);
            ShadowOffset = new Point(moveComp.Location.Width / 2 - ShadowSize.X / 2, 5);
            this.Name = "NPC";
            this.SummaryInfo = "Ambivalent";
        }

        private void AddAudioKeyframesForWalk(CharacterInfo inAnimInfo, AnimationState animState) {
            if (inAnimInfo.animationStates.ContainsKey(animState))
            {
                // Footstep sounds are added on frames 2 and 5 of each walk animation. The sounds
                // go onto the shared CharacterInfo, so another NPC built from the same info adds
                // more keyframes.
                inAnimInfo.animationStates[animState].AddKeyframe(2, "Footstep");
                inAnimInfo.animationStates[animState].AddKeyframe(5, "Footstep");
            }
        }

        protected override string GetContextID() 
        {
            // Queued lines are cleared before each talk, so the chosen context replaces any
            // reminder still waiting.
            this.talkComponent.ClearDialogue();

            if (this.Script == "ScriptedTrader") {
                if (BoughtBucket)
                {
                    //This means that you bought the bucket from the trader
                    return "TraderAfterBucketBought";
                }
                else
                {
                    return "TraderBucketNotBought";
                }
            }
            else 
            {
                //This means he's ill
                if (Ill) {
                    GameStatePlayGame.player.AddFatherIllTask();
                    return "FatherIll";
                }
                // Random lines are re-enabled only at the end of the intro, so this branch stays
                // shut until then. The else branch below moves the intro forward instead.
                if (this.talkComponent.AllowRandomLines && GameStatePlayGame.player.ptm.GameTasks.Count > 0)
                {
                    if (MentionedReward == false) 
                    {
                        // The reward line is given once per NPC instance. Every later talk uses
                        // the branch below.
                        MentionedReward = true;
                        return "TaskRewardMention";
                    }

                    // About 2 in 5 talks give a general line. The same happens when no uncompleted
                    // task exists, even though task 0 is the one named otherwise.
                    if (BaseGame.randgenerator.Next(5) < 2 || GameStatePlayGame.player.ptm.GetRandomUncompletedTask() == -1)
                    {
                        return "FatherGeneral";
                    }
                    else 
                    {
                        return "FatherTask" + GameStatePlayGame.player.ptm.GameTasks[0].taskType;
                    }
                }
                else 
                {
                    // Talking to the father in state 2 is what moves the intro to state 3 and
                    // starts the 10-second task-reading timer.
                    if (scriptState == 2)
                    {
                        this.scriptState = 3;
                        this.WaitedForTaskReadingStart = BaseGame.gametime.TotalGameTime.TotalSeconds;
                        return "FatherNotEatenIntro";
                    }
                    else if (scriptState == 3) 
                    {
                        return "FatherNotEatenIntro";
                    }
                    else if (scriptState == 4)
                    {
                        return "FatherPickupFishingRod";
                    }
                    else if (scriptState == 5) //going to get fish
                    {
                        return "FatherGoFish";
                    }
                    else 
                    {
                        return "FatherGeneral";
                    }
                }
            }
        }

        protected override void ReactToTrait(ItemTraitType trait) {
            base.ReactToTrait(trait);
            //Father is ill still and didn't get the medicine
            if (this.Ill && trait != ItemTraitType.HEALING)
            {
                talkComponent.AddDialogue(TextManager.GiveMeText("FatherIllNoHeal"), 2);
            }
            else if (this.Ill && trait == ItemTraitType.HEALING)
            {
                talkComponent.AddDialogue(TextManager.GiveMeText("FatherHealed"), 2);
            }
        }

        public int QueriesForDay { get; private set; }

        internal override void QueryItem(string name) {
            // A hint is charged only the first time an item is asked about. After that CanShowHint
            // keeps it visible at no cost.
            if (this.queriedItems.Contains(name) == false) {
                this.queriedItems.Add(name);   
                if (this.Script == "ScriptedTrader")
                {
                    // The trader charges one brass per new hint. CanQuery allows this only while
                    // BrassCount is above 0.
                    GameStatePlayGame.player.ChangeBrass(-1);
                }
                else {
                    QueriesForDay--;
                }
            }
        }

        internal void PulledWigOff() {
            talkComponent.AddDialogue("Hey! My hair!", 2);
        }

        internal void NewDay() {
            if (this.Script != "ScriptedTrader")
            {
                QueriesForDay = 3;
            }
        }

        internal override bool CanShowHint(string name) {
            return queriedItems.Contains(name);
        }

        internal override bool CanQuery(string name)
        {
            if (queriedItems.Contains(name) == false && queryInfo.Contains(name))
            {
                if (this.Script == "ScriptedTrader" && GameStatePlayGame.player.BrassCount > 0)
                {
                    return true;
                }
                if (this.Script != "ScriptedTrader" && QueriesForDay > 0) {
                    return true;
                }
            }
            return false;
        }

        internal override bool HasQueryInfo(string name) {
            return queryInfo.Contains(name);
        }

        internal override string GetSuitableDialogue() 
        {
            // When the player is holding something, a matching father hint comes before any state
            // line, even while he is asleep or ill.
            if (this.Script != "ScriptedTrader" && GameStatePlayGame.player.ActionComponent.objInHands != null)
            {
                string text = TextManager.GiveMeText("FatherHint" + GameStatePlayGame.player.ActionComponent.objInHands.Name, false);
                if (text != "") 
                {
                    return text;
                }
            }

            if (Sleeping)
            {
                return "ZzzzZzzz";
            }
            if (Ill)
            {
                return "(Cough)";
            }
            if (Working)
            {
                return "Workin";
            }
            if (Eating)
            {
                return "Eatin";
            }
            // Only about 1 time in 3 does a pooping NPC make a noise. Otherwise the checks go on
            // to the riding and whistle lines.
            if (Pooping && BaseGame.randgenerator.Next(3) == 1)
            {
                return TextManager.GiveMeText("ToiletNoise");
            }
            if (GameStatePlayGame.player.IsRiding())
            {
                return TextManager.GiveMeText("NPCRidingPigReaction");
            }

            return "<Whistles>";
        }
    }
}
