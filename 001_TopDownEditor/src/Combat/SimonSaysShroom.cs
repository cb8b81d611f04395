/*
 * Runs a Simon Says puzzle fight with mushroom characters on the opponent nodes. Only the shroom
 * built at OpponentLeft keeps the mode and the sequences; the others sit in NotMainShroom and
 * flash and sound when the main one replays their note. Hits on any shroom add that node to the
 * main shroom's player sequence, which Update checks against the target every frame. A one-note
 * first round leads to a six-note random round. Finishing it kills every opponent, while a
 * mismatch makes all three shrooms die in turn, and FinalDeadFunction grades the correct count
 * into a prize.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;
using System.Collections.Generic;

namespace TopDownEditor.Combat
{
    class SimonSaysShroom : Character
    {
        /// <summary>
        /// NotMainShroom marks every shroom except the one at OpponentLeft.
        /// </summary>
        private enum Modes { Teach, AcceptInput, Congratulate, Win, Lose, NotMainShroom, TotalWin }
        private Modes mode;
        /// <summary>
        /// sequence is the target order. playerSequence holds the notes that hits have added, cut
        /// back to the matching prefix, so its length is the number of correct hits.
        /// </summary>
        private List<CharacterNode.Locations> sequence;
        private List<CharacterNode.Locations> playerSequence;
        /// <summary>
        /// sequencePlayback indexes the next note to replay during Teach, and sequencePlaybackWait
        /// counts down the updates until it plays.
        /// </summary>
        private int sequencePlayback, sequencePlaybackWait;
        /// <summary>
        /// Holds the note count of the active round: 1 in the first round, 6 afterwards.
        /// </summary>
        private int currentSequenceLength;
        /// <summary>
        /// Becomes true once the one-note round is passed, which switches NewSequence to random
        /// six-note rounds.
        /// </summary>
        private bool startModeComplete;

        /// <summary>
        /// Each array holds the idle, flash and hit animation names, used by index 0, 1 and 2.
        /// </summary>
        private static readonly Dictionary<CharacterNode.Locations, string[]>
            Animations = new Dictionary<CharacterNode.Locations, string[]>()
        {
            {CharacterNode.Locations.OpponentTop, new string[]{ "yellow_idle", "yellow_flash", "yellow_hit" } },
            {CharacterNode.Locations.OpponentLeft, new string[]{ "blue_idle", "blue_flash", "blue_hit" } },
            {CharacterNode.Locations.OpponentRight, new string[]{ "red_idle", "red_flash", "red_hit" } },
            {CharacterNode.Locations.OpponentBottom, new string[]{ "green_idle", "green_flash", "green_hit" } },
        };

        public SimonSaysShroom(Combat combat, CharacterNode.Locations location)
            : base(Categories.Puzzle, CombatEntityType.SimonSaysMushroom, combat, location, 48)
        {
            // --- Basic config
            config.PlayerCanMultiTargetCombo = true;
            config.CanBeMeleedAtBack = true;
            config.DeathType = DeathTypes.FastRedDissolve;
            // Every shroom sets these bans on the combat.
            combat.BanBagDrop = true;
            combat.BanStaminaBalls = true;

            // --- Sprites
            SpriteGroup = "Combat/Puzzles/SimonSaysShroom";
            Sprite = new NewSprite(2).SetOrigin(new Vector2(24, 40));
            Sprite_Hit = new NewSprite(2).SetOrigin(new Vector2(24, 40));
            Sprite.SetAnimation(SpriteGroup, Animations[location][0]);
            Sprite_Hit.SetAnimation(SpriteGroup, Animations[location][0]);

            // --- Configure sequence
            if (location == CharacterNode.Locations.OpponentLeft)
                NewSequence();
            else
                mode = Modes.NotMainShroom;

            // The player's top and bottom nodes are disabled and the right opponent node is
            // hidden, leaving the shrooms on the top, left and bottom opponent nodes.
            combat.GetNode(CharacterNode.Locations.PlayerTop).Disabled = CharacterNode.DisabledModes.Disabled;
            combat.GetNode(CharacterNode.Locations.PlayerBottom).Disabled = CharacterNode.DisabledModes.Disabled;
            combat.GetNode(CharacterNode.Locations.OpponentRight).Disabled = CharacterNode.DisabledModes.Invisible;

            combat.UI.SetTitle(TextManager.Get("UI_Combat_Minigame_Mushrooms"));
        }

        private void NewSequence()
        {
            int newLength = 6;

            // The first round is a single OpponentLeft note, with list capacity reserved for six.
            if (!startModeComplete)
            {
                sequence = new List<CharacterNode.Locations>(newLength);
                playerSequence = new List<CharacterNode.Locations>(newLength);
                sequence.Add(CharacterNode.Locations.OpponentLeft);
                newLength = 1;
            }
            else
            {
                // Later rounds reuse the lists and draw six random notes.
                sequence.Clear();
                playerSequence.Clear();

                for (int i = 0; i < newLength; i++)
                    AddRandomLocation();
            }

            currentSequenceLength = newLength;
            mode = Modes.Teach;
        }

        private void AddRandomLocation()
        {
            CharacterNode.Locations newLocation;

            // Random.Next(3) yields 0 to 2, so notes come from top, left and bottom. A draw equal
            // to both of the last two notes is redrawn, capping runs at two: after Top, Top,
            // another Top is rejected until Left or Bottom comes up.
            do
                switch (BaseGame.randgenerator.Next(3))
                {
                    case 0: newLocation = CharacterNode.Locations.OpponentTop;break;
                    case 1: newLocation = CharacterNode.Locations.OpponentLeft;break;
                    case 2: newLocation = CharacterNode.Locations.OpponentBottom;break;
                    default: newLocation = CharacterNode.Locations.OpponentRight; break;
                }
            while (sequence.Count >= 2 && 
                sequence[sequence.Count-1] == newLocation && sequence[sequence.Count-2] == newLocation);

            sequence.Add(newLocation);
        }

        public override void DoMove()
        {
        }

        /// <summary>
        /// Every requested animation resolves to this shroom's idle animation.
        /// </summary>
        protected override string GetAnimation(Animations name)
        {
            return Animations[Node.Location][0];
        }
        
        /// <summary>
        /// Index 2 plays the hit animation and index 1 the flash, followed by the note sound for
        /// this shroom's node.
        /// </summary>
        public void PlaySound(bool becauseHit)
        {
            Sprite.SetAnimation(SpriteGroup, Animations[Node.Location][becauseHit ? 2 : 1], false, true);
            switch (Node.Location)
            {
                case CharacterNode.Locations.OpponentTop: SoundManager.PlaySound("Combat_Simon1"); break;
                case CharacterNode.Locations.OpponentLeft: SoundManager.PlaySound("Combat_Simon2"); break;
                case CharacterNode.Locations.OpponentRight: SoundManager.PlaySound("Combat_Simon3"); break;
                case CharacterNode.Locations.OpponentBottom: SoundManager.PlaySound("Combat_Simon4"); break;
            }
        }

        public override void FinalDeadFunction()
        {
            // Only the main shroom grades the result.
            if (mode == Modes.NotMainShroom) return;

            // If the round length is at most half the sequence count, the player simply wins.
            // Otherwise a prize jar is added when at most two notes were missed. Example with six
            // notes: six correct gives Rare, five gives Uncommon, four gives Common, and three or
            // fewer gives nothing.
            if (currentSequenceLength <= sequence.Count * 0.5f)
                Combat.Player.SetVictory();
            else if (playerSequence.Count >= currentSequenceLength - 2)
            {
                // 0-2 missed after main sequence complete
                CombatDropRarity rarity = CombatDropRarity.Common;

                if (playerSequence.Count == currentSequenceLength)
                    rarity = CombatDropRarity.Rare;
                else if (playerSequence.Count == currentSequenceLength - 1)
                    rarity = CombatDropRarity.Uncommon;

                Combat.AddOpponent(new PrizeJar(Combat, CharacterNode.Locations.OpponentLeft, rarity));
            }
        }

        public override CombatHitTypes OverrideHit(CombatMoveData move, CombatAbilityResults result, 
            CombatWeaponTypes type, Character byChar = null, Items.Item byItem = null, HitKnockbacks knockbackType = HitKnockbacks.Normal)
        {
            PlaySound(true);
            // Any hit flashes the shroom, freezes it for 4 updates and refills the player's
            // stamina to its maximum.
            hitFreezeCounter = 4;
            Flash();
            Combat.Player.Stamina = Combat.Player.Config.MaxStamina;

            // Only hits with a character or item source count as input, and they are recorded on
            // the main shroom at OpponentLeft rather than on this one.
            if (byChar != null || byItem != null)
                ((SimonSaysShroom)Combat.GetCharacter(CharacterNode.Locations.OpponentLeft)).AddPlayerSequence(Node.Location);

            // Arrows register as a hit; every other weapon type is parried.
            return type == CombatWeaponTypes.Arrow ? CombatHitTypes.Hit : CombatHitTypes.Parry;
        }

        public void AddPlayerSequence(CharacterNode.Locations location)
        {
            playerSequence.Add(location);
        }

        protected override void Update()
        {
            // Once a flash or hit animation ends, the sprite loops idle again.
            if (Sprite.AnimationEnded())
                Sprite.SetAnimation(SpriteGroup, Animations[Node.Location][0], true, false);

            switch (mode)
            {
                case Modes.Teach:
                    // Teaching waits until the player has reached their target, then holds the
                    // fight in cutscene mode.
                    if (!Combat.Player.ReachedTarget) 
                        break;

                    Combat.CutsceneMode = true;

                    // Playback begins only once StateCounter has reached 128.
                    if (StateCounter >= 128)
                    {
                        if (sequencePlaybackWait <= 0)
                        {
                            ((SimonSaysShroom)Combat.GetCharacter(sequence[sequencePlayback]))?.PlaySound(false);
                            // A repeated note follows after 20 updates and any other note after
                            // 35, so two equal notes stay distinct. Example: Left, Left, Top plays
                            // Left, then Left 20 updates later, then Top 35 after that.
                            if (sequencePlayback < sequence.Count-1 && sequence[sequencePlayback] == sequence[sequencePlayback+1])
                                sequencePlaybackWait += 20;
                            else
                                sequencePlaybackWait += 35;

                            sequencePlayback++;
                        }

                        sequencePlaybackWait--;

                        // Once every note has played, the counters reset and input is accepted; no
                        // wait follows the last note.
                        if (sequencePlayback >= currentSequenceLength)
                        {
                            sequencePlayback = 0;
                            sequencePlaybackWait = 0;
                            StateCounter = 0;
                            mode = Modes.AcceptInput;
                        }
                    }
                    break;

                case Modes.AcceptInput:
                    // Any mismatch against the sequence so far fails at once. Hits beyond the
                    // sequence length (a multi-target combo can add two in one frame) are dropped,
                    // so indexing stops at sequence.Count.
                    if (playerSequence.Count > sequence.Count)
                        playerSequence.RemoveRange(sequence.Count, playerSequence.Count - sequence.Count);
                    // On a mismatch only the correct prefix is kept, and FinalDeadFunction grades
                    // that prefix.
                    for (int i = 0; i < playerSequence.Count;i++)
                        if (playerSequence[i] != sequence[i])
                        {
                            playerSequence.RemoveRange(i, playerSequence.Count - i);
                            StateCounter = 0;
                            mode = Modes.Lose;
                            break;
                        }

                    // A complete, correct round after the first kills every opponent with
                    // Kill(true). Passing the one-note round instead clears the input and starts
                    // the random round.
                    if (mode != Modes.Lose && playerSequence.Count >= sequence.Count)
                    {
                        if (startModeComplete)
                        {
                            foreach (Character opponent in Combat.opponents)
                                opponent.Kill(true);
                            mode = Modes.TotalWin;
                        }
                        else
                        {
                            playerSequence.Clear();
                            StateCounter = 0;
                            startModeComplete = true;
                            NewSequence();
                        }
                    }
                    break;
                case Modes.Congratulate:

                    Combat.CutsceneMode = true;

                    // All three shrooms sound together at 60, and teaching resumes at 120.
                    if (StateCounter == 60)
                    {
                        ((SimonSaysShroom)Combat.GetNode(CharacterNode.Locations.OpponentLeft).GetCharacterAtNode()).PlaySound(false);
                        ((SimonSaysShroom)Combat.GetNode(CharacterNode.Locations.OpponentTop).GetCharacterAtNode()).PlaySound(false);
                        ((SimonSaysShroom)Combat.GetNode(CharacterNode.Locations.OpponentBottom).GetCharacterAtNode()).PlaySound(false);
                    }
                    if (StateCounter == 120)
                    {
                        StateCounter = 0;
                        mode = Modes.Teach;
                    }
                    break;

                case Modes.Lose:
                    Combat.CutsceneMode = true;
                    // The shroom shakes sideways: rounding the sine of the counter gives -1, 0 or
                    // 1, so it moves by -2, 0 or 2 pixels each update.
                    Position += new Vector2((int)Math.Round(Math.Sin(StateCounter)) * 2, 0);

                    // The bottom shroom dies at 10, the top at 20 and the main left shroom at 30,
                    // after which the mode becomes TotalWin.
                    if (StateCounter == 10)
                        ((SimonSaysShroom)Combat.GetNode(CharacterNode.Locations.OpponentBottom).GetCharacterAtNode()).Kill();

                    if (StateCounter == 20)
                        ((SimonSaysShroom)Combat.GetNode(CharacterNode.Locations.OpponentTop).GetCharacterAtNode()).Kill();

                    if (StateCounter == 30)
                    {
                        ((SimonSaysShroom)Combat.GetNode(CharacterNode.Locations.OpponentLeft).GetCharacterAtNode()).Kill();
                        mode = Modes.TotalWin;
                    }
                    break;
                case Modes.Win:
                    break;
            }
        }
    }
}
