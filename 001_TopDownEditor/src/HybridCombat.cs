/*
 * Runs a lane-based combat encounter. The player stands in one of three lanes (0 to 2) on the left
 * and faces enemy positions Y, X and A. Position B holds a reserve creature that moves into a
 * front position left empty. Each tick, Update reads input, advances timers, projectiles and the
 * attack setup, then drives a small state machine over CombatState and PlayerStance. Draw renders
 * the scene and also records which enemy box the mouse is over, which the next Update uses for
 * clicks. The MidNode an attack crosses can block it, damage the player or grant stamina; stamina
 * lives on the shared player object and is spent on moving lanes, blocking and aiming.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    /// <summary>
    /// Holds all encounter state; one instance is ticked by Update and rendered by Draw, and each
    /// CombatPosition receives it in its constructor.
    /// </summary>
    class HybridCombat
    {
        /// <summary>
        /// Lane index of the player, 0 at the top to 2 at the bottom; MoveLaneCheck keeps it in
        /// that range, and each lane is 150 pixels lower on screen than the one before.
        /// </summary>
        public int playerLane = 1;

        /// <summary>
        /// Neutral means nothing is in progress, PlayerAttacking is set by SetAttacking and cleared
        /// in Update, and EnemyAttacking is recomputed each tick by UpdateCombatPositions.
        /// </summary>
        CombatState currentState = CombatState.Neutral;
        /// <summary>
        /// What the player is doing within the current state; attacking requires Neutral here, see
        /// CanAttack.
        /// </summary>
        PlayerStance playerStance = PlayerStance.Neutral;
        /// <summary>
        /// Y, X and A are the front positions the player can target; B is the reserve that refills
        /// an empty front slot.
        /// </summary>
        public CombatPosition YCombatPosition;
        public CombatPosition ACombatPosition;
        public CombatPosition XCombatPosition;
        public CombatPosition BCombatPosition;
        /// <summary>
        /// Node the player stands on after a vine or trap stopped an attack; it is only set while
        /// playerStance is Node, and GetPlayerPos reads it then.
        /// </summary>
        MidNode playeronnode;
        /// <summary>
        /// Routes every read and write to the shared player's stamina, so spending here is what the
        /// HUD orbs show.
        /// </summary>
        int playerStamina { 
            get 
            { 
                return GameStatePlayGame.player.stamina; 
            } 
            set 
            {
                GameStatePlayGame.player.stamina = value; 
            } 
        }
        /// <summary>
        /// Block timer in ticks: -1 means not blocking, 100 is a freshly paid block, and it drops
        /// by one per held tick. EnemyAttack treats only values 1 to 99 as defended.
        /// </summary>
        int blockDuration = 100;
        /// <summary>
        /// Runs the melee attack once SetAttacking calls InitAttack; Update polls HasAttackEnded to
        /// leave PlayerAttacking.
        /// </summary>
        PlayerAttackSetup playerAttackSetup = new PlayerAttackSetup();
        public List<MidNode> MidNodes = new List<MidNode>();
        /// <summary>
        /// Enemy box under the mouse, recomputed during Draw, so a click handled in Update acts on
        /// what the previous frame showed.
        /// </summary>
        CombatButtonPosition mouseover = CombatButtonPosition.None;
        List<RangedProjectile> activeprojectiles = new List<RangedProjectile>();
        /// <summary>
        /// When true, the player may attack only in Neutral, not while an enemy attack is in
        /// progress.
        /// </summary>
        public static bool LimitPlayerAttackConditions = false;
        /// <summary>
        /// Ticks until the next attempt to place a stamina pickup on a node.
        /// </summary>
        int StaminaNodeGenerate = 500;
        /// <summary>
        /// Ticks the player stays parked on a vine or trap node; reset to 50 after each use.
        /// </summary>
        int nodetime = 50;
        /// <summary>
        /// Draw overwrites the player column anchor with 390 and 190 every frame, so these initial
        /// values only apply before the first Draw.
        /// </summary>
        int playerStart = 180;
        int playerStartY = 100;
        /// <summary>
        /// Builds the encounter first, then selects the player character by the id given.
        /// </summary>
        public HybridCombat()
        {
            ResetEncounter();

            GameStatePlayGame.SetPlayerCharacter(117);
        }

        /// <summary>
        /// Rebuilds all four enemy positions and the five mid nodes with fresh random creatures and
        /// contents, restarts the stamina-node timer, promotes the reserve into an empty front slot
        /// and restores player health. Lane, state, stance, block timer and in-flight projectiles
        /// keep their current values.
        /// </summary>
        private void ResetEncounter()
        {
            // Each front position attacks one player lane: Y lane 0, X lane 1, A lane 2; the
            // reserve B also lists lane 2. actionTick differs per position, from 300 to 450.
            YCombatPosition = new CombatPosition(new Point(860, 230), this) { lane = CombatButtonPosition.YPos, creature = ChooseRandomCreature(), AttackCallback = EnemyAttack, actionTick = 300, lanesForAttack = new List<int> { 0 } };
            XCombatPosition = new CombatPosition(new Point(720, 355), this) { lane = CombatButtonPosition.XPos, creature = ChooseRandomCreature(), AttackCallback = EnemyAttack, actionTick = 350, lanesForAttack = new List<int> { 1 } };
            ACombatPosition = new CombatPosition(new Point(860, 480), this) { lane = CombatButtonPosition.APos, creature = ChooseRandomCreature(), AttackCallback = EnemyAttack, actionTick = 400, lanesForAttack = new List<int> { 2 } };
            BCombatPosition = new CombatPosition(new Point(980, 355), this) { lane = CombatButtonPosition.BPos, creature = ChooseRandomCreature(), AttackCallback = EnemyAttack, actionTick = 450, lanesForAttack = new List<int> { 2 } };

            // Clearing first keeps a reset by the R key from appending a second set of nodes.
            MidNodes.Clear();

            // Each node lists the (player lane, target) pairs whose attack path passes through it.
            // Across the five nodes every reachable pair appears exactly once: lane 0 to Y or X,
            // lane 1 to Y, X or A, lane 2 to X or A. Content is the enum value for a random
            // integer from 0 to 3.
            MidNodes.Add(new MidNode()
            {
                LocCenter = new Point(600, 225), content = (CombatNodeContent)BaseGame.randgenerator.Next(4), pairings = new List<CombatPairing>
                {
                    new CombatPairing() { lane = CombatButtonPosition.YPos, playerLane = 0 },

                }
            });
            MidNodes.Add(new MidNode()
            {
                LocCenter = new Point(600, 300), content = (CombatNodeContent)BaseGame.randgenerator.Next(4), pairings = new List<CombatPairing>
                {
                    new CombatPairing() { lane = CombatButtonPosition.XPos, playerLane = 0 },
                    new CombatPairing() { lane = CombatButtonPosition.YPos, playerLane = 1 },
                }
            });
            MidNodes.Add(new MidNode()
            {
                LocCenter = new Point(600, 375), content = (CombatNodeContent)BaseGame.randgenerator.Next(4), pairings = new List<CombatPairing>
                {
                    new CombatPairing() { lane = CombatButtonPosition.XPos, playerLane = 1 },

                }
            });
            MidNodes.Add(new MidNode()
            {
                LocCenter = new Point(600, 450), content = (CombatNodeContent)BaseGame.randgenerator.Next(4), pairings = new List<CombatPairing>
                {
                    new CombatPairing() { lane = CombatButtonPosition.APos, playerLane = 1 },
                    new CombatPairing() { lane = CombatButtonPosition.XPos, playerLane = 2 },
                }
            });
            MidNodes.Add(new MidNode()
            {
                LocCenter = new Point(600, 525), content = (CombatNodeContent)BaseGame.randgenerator.Next(4), pairings = new List<CombatPairing>
                {
                    new CombatPairing() { lane = CombatButtonPosition.APos, playerLane = 2 },
                }
            });

            StaminaNodeGenerate = 500;

            // Needed because ChooseRandomCreature can leave a front slot empty; the reserve fills
            // the first empty slot in Y, X, A order.
            CheckPositionToMoveForward();

            GameStatePlayGame.player.ResetHealth();
        }

        /// <summary>
        /// Returns a new creature when Next(100) yields 21 to 99, that is 79 times in 100, and null
        /// otherwise, which leaves the slot empty.
        /// </summary>
        private static ScriptSim_Creature ChooseRandomCreature()
        {
            if (BaseGame.randgenerator.Next(100) > 20)
            {
                return SimManager.CreateSim("C Wolf Name:Firefly|0,0|None|18|-1|79|30|M|0|0") as ScriptSim_Creature;
            }

            return null;
        }

        /// <summary>
        /// Called once per tick. Projectiles and the attack setup advance before the state machine,
        /// so a finished attack is noticed in the same tick. Enemy positions are not updated at all
        /// while the player is attacking.
        /// </summary>
        internal void Update()
        {
            ScreenBannerManager.Update();

            // R rebuilds the encounter in place.
            if ((BaseGame.WasKeyPressed(Keys.R, false)))
            {
                ResetEncounter();
            }

            // Jitters the camera around a fixed midpoint by a random offset from -Shake up to
            // Shake-1 on each axis for ScreenshakeDuration ticks, then snaps back exactly on the
            // last tick.
            if (GameStatePlayGame.player.ScreenshakeDuration > 0)
            {
                Point midPoint = new Point(640, 360);
                BaseGame.camera.SetNewMidPoint(midPoint.X + BaseGame.randgenerator.Next(-GameStatePlayGame.player.Shake, GameStatePlayGame.player.Shake), midPoint.Y + BaseGame.randgenerator.Next(-GameStatePlayGame.player.Shake, GameStatePlayGame.player.Shake));

                GameStatePlayGame.player.ScreenshakeDuration--;
                if (GameStatePlayGame.player.ScreenshakeDuration == 0)
                {
                    BaseGame.camera.SetNewMidPoint(midPoint.X, midPoint.Y);
                }
            }
            // Every 500 ticks one random node is checked. It becomes a stamina pickup only if
            // currently Empty, so a roll landing on a vine, trap or existing pickup yields nothing
            // that cycle. Example: with two of five nodes empty, a cycle adds a pickup 2 times in
            // 5.
            StaminaNodeGenerate--;
            if (StaminaNodeGenerate <= 0)
            {
                int rand = BaseGame.randgenerator.Next(MidNodes.Count);
                if (MidNodes[rand].content == CombatNodeContent.Empty)
                {
                    MidNodes[rand].content = CombatNodeContent.Stamina;
                }

                StaminaNodeGenerate = 500;
            }

            GameStatePlayGame.player.animComponent.Update(GameStatePlayGame.player);

            SetPlayerAnimState();

            // Aiming ends only when both the secondary mouse button and the right trigger are
            // released; the shot fires on release, not on press.
            if (playerStance == PlayerStance.Ranged && !GameStatePlayGame.IsSecondaryMouseButtonPressed())
            {
                if (BaseGame.currentGamePadState.Triggers.Right < BaseGame.MINIMUM_TRIGGER_SENSITIVITY)
                {
                    FireProjectile();
                    playerStance = PlayerStance.Neutral;
                }
            }

            // The cursor is hidden while aiming; the aim line drawn in Draw shows the direction
            // instead.
            BaseGame.ForceHideCursor = (playerStance == PlayerStance.Ranged);

            // A projectile is dropped once it has stopped or passed the right window edge, and the
            // reserve is then checked against empty front slots. The i-- keeps the loop from
            // skipping the entry that shifts into index i.
            for (int i = 0; i < activeprojectiles.Count; i++)
            {
                activeprojectiles[i].Update(this);
                if (activeprojectiles[i].projectilevelocity == Vector2.Zero || activeprojectiles[i].projectile.X > BaseGame.GameWindowWidth)
                {
                    
                    CheckPositionToMoveForward();
                    activeprojectiles.RemoveAt(i);
                    i--;
                }
            }

            playerAttackSetup.Update();

            switch (currentState)
            {
                case CombatState.Neutral:
                case CombatState.EnemyAttacking:
                    MoveLaneCheck();

                    DefendCheck();

                    PlayerAttackCheck();

                    // SetAttacking may have switched to PlayerAttacking during this tick. In that
                    // case enemies are not advanced, because UpdateCombatPositions would overwrite
                    // the state with Neutral or EnemyAttacking.
                    if (currentState != CombatState.PlayerAttacking)
                    {
                        UpdateCombatPositions();
                    }
                    break;
                case CombatState.PlayerAttacking:
                    // A vine or trap has parked the player on a node. After 50 ticks the node is
                    // cleared to Empty, so each such hazard triggers once, and the player returns
                    // to neutral.
                    if (playerStance == PlayerStance.Node)
                    {

                        nodetime -= 1;

                        if (nodetime <= 0)
                        {
                            playeronnode.content = CombatNodeContent.Empty;
                            playeronnode = null;

                            currentState = CombatState.Neutral;
                            playerStance = PlayerStance.Neutral;
                            nodetime = 50;
                        }

                        return;
                    }

                    // When the melee attack finishes, the reserve creature moves into the attacked
                    // position if that position's creature is gone.
                    if (playerAttackSetup.HasAttackEnded())
                    {
                        currentState = CombatState.Neutral;
                        playerStance = PlayerStance.Neutral;

                        SwitchInReserveCreatureIfEmpty(playerAttackSetup.attackingPosition);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A mouse click uses the hovered box from the last Draw, and each mapped button targets a
        /// fixed position; no input targets the reserve B.
        /// </summary>
        private void PlayerAttackCheck()
        {
            if (CanAttack())
            {

                if (mouseover != CombatButtonPosition.None && BaseGame.mouseInput.mouseLeftClickedOnScreen)
                {
                    SetAttacking(mouseover);
                }

                if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.GAME_ALT_USE))
                {
                    SetAttacking(CombatButtonPosition.YPos);
                }

                if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.GAME_DISCARD_NOT_USED))
                {
                    SetAttacking(CombatButtonPosition.XPos);
                }

                if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.GAME_INTERACT))
                {
                    SetAttacking(CombatButtonPosition.APos);
                }



                // Aiming starts on the press edge of the secondary mouse button, or when the right
                // trigger crosses the sensitivity threshold between the last tick and this one. It
                // costs one stamina up front.
                if (GameStatePlayGame.IsSecondaryMouseButtonJustPressed() ||
                ((BaseGame.oldGamePadState.Triggers.Right < BaseGame.MINIMUM_TRIGGER_SENSITIVITY
                        && BaseGame.currentGamePadState.Triggers.Right >= BaseGame.MINIMUM_TRIGGER_SENSITIVITY)))
                {
                    playerStance = PlayerStance.Ranged;
                    playerStamina--;
                }
            }
        }

        /// <summary>
        /// Moves the reserve's creature and health into the given position when that position is
        /// empty and the reserve has one. The reserve is then emptied, so further calls do nothing
        /// until B holds a creature again.
        /// </summary>
        private void SwitchInReserveCreatureIfEmpty(CombatPosition position)
        {
            if (position.creature == null && BCombatPosition.creature != null)
            {
                position.SetCreature(BCombatPosition.creature);
                position.Health = BCombatPosition.Health;
                BCombatPosition.creature = null;
            }
        }

        /// <summary>
        /// Checks front slots in Y, X, A order; because the first swap empties B, at most one slot
        /// is refilled per call.
        /// </summary>
        private void CheckPositionToMoveForward()
        {
            if(BCombatPosition.creature == null)
            {
                return;// do nothing if there is no second creature
            }

            SwitchInReserveCreatureIfEmpty(YCombatPosition);
            SwitchInReserveCreatureIfEmpty(XCombatPosition);
            SwitchInReserveCreatureIfEmpty(ACombatPosition);
        }

        /// <summary>
        /// Spawns the shot at the player sprite offset by (30, 50), with velocity taken from the
        /// aim angle. Example: in lane 1 after Draw has run, GetPlayerPos is (390, 276), so the
        /// shot starts at (420, 326).
        /// </summary>
        void FireProjectile()
        {
            RangedProjectile rangedproj = new RangedProjectile();
            rangedproj.projectile.Location = GetPlayerPos() + new Point(30, 50);// offset so that the projectile starts on the current lane the player is on

            rangedproj.projectileloc = rangedproj.projectile.Location.ToVector2();
            rangedproj.projectilevelocity = VectorMath.GetVectorForAngleInDegreesAndLength(10, GetProjectileAngle(rangedproj));

            activeprojectiles.Add(rangedproj);
        }

        /// <summary>
        /// With a controller, the right stick gives the direction, its Y flipped because stick up
        /// is positive while screen Y grows downward. Otherwise the angle points from the shot's
        /// start toward the mouse.
        /// </summary>
        private float GetProjectileAngle(RangedProjectile rangedproj)
        {
            if (BaseGame.LastUsedController)
            return VectorMath.GetAngleForVectorInDegrees((BaseGame.currentGamePadState.ThumbSticks.Right * GetGamepadAxisConversion()), false);
            
            return VectorMath.GetAngleForVectorInDegrees(BaseGame.mouseInput.MousePosition.Location.ToVector2() - rangedproj.projectileloc, false);
        }

        /// <summary>
        /// The override is set only when the wanted state differs from the current one.
        /// </summary>
        private void SetPlayerAnimState()
        {
            AnimationState state = DeterminePlayerAnimState();
            if (GameStatePlayGame.player.animComponent.PermanentOverrideAnimState != state)
            {
                GameStatePlayGame.player.animComponent.SetPermanentOverrideState(state, playerStance == PlayerStance.Neutral, playerStance != PlayerStance.Neutral, false);
            }
        }

        /// <summary>
        /// Priority is melee attack (not while on a node), then block, then aim, else idle.
        /// </summary>
        private AnimationState DeterminePlayerAnimState()
        {
            if (currentState == CombatState.PlayerAttacking 
                && playerStance != PlayerStance.Node)
            { 
                return AnimationState.SWORD_SWEEP_RIGHT; 
            }
            if (playerStance == PlayerStance.Defending)
            {
                return AnimationState.BLOCK_RIGHT;
            }

            if (playerStance == PlayerStance.Ranged)
            {
                return AnimationState.SLING_RIGHT;
            }
            
            return AnimationState.SWORD_IDLE_RIGHT;
        }

        /// <summary>
        /// Top-level phase of the encounter, driven by Update.
        /// </summary>
        enum CombatState
        {
            Neutral,
            PlayerAttacking,
            EnemyAttacking
        }

        /// <summary>
        /// Sub-state of the player; Node means parked on a vine or trap node.
        /// </summary>
        enum PlayerStance
        {
            Neutral,
            Defending,
            Ranged,
            Node
        }

        /// <summary>
        /// Callback given to each CombatPosition; it has an effect only if the player's lane is
        /// among the attacked lanes. Defence depends on blockDuration alone: 1 to 99 defends, while
        /// -1 (no block), 0 and 100 (the tick of a renewal) let the hit through for one health and
        /// a screen shake.
        /// </summary>
        void EnemyAttack(List<int> lanesAttacked)
        {
            if (lanesAttacked.Contains(playerLane))
            {
                if (blockDuration < 100 && blockDuration > 0)
                {
                    BaseGame.AddBanner("Defended");
                    return;
                }

                BaseGame.AddBanner("Got hit!");
                GameStatePlayGame.player.health -= 1;
                GameStatePlayGame.player.Screenshake(GameStatePlayGame.DEFENCE_SHAKE_DURATION, GameStatePlayGame.DEFENCE_SHAKE_DURATION);

            }
        }

        /// <summary>
        /// Holding the left trigger past 0.2, or Shift, keeps a block up. Example: a block starts
        /// at 100 and the same call lowers it to 99. After 100 more held ticks it drops below zero,
        /// and another stamina point renews it at 100; without stamina the stance returns to
        /// neutral. Releasing resets the timer to -1.
        /// </summary>
        void DefendCheck()
        {
            if (BaseGame.currentGamePadState.Triggers.Left > .2 || 
                BaseGame.IsShiftDown())
            {
                // Only a timer at -1 may start a block. Holding the button with no stamina
                // therefore moves the timer from -1 to -2 and back to -1 each tick without
                // defending.
                if (blockDuration == -1 && HasEnoughStamina())
                {
                    SetBlocking();
                }

                blockDuration -= 1;

                if (blockDuration < 0)
                {
                    if (HasEnoughStamina())
                    {
                        playerStamina--;
                        blockDuration = 100;
                    }
                    else
                    {
                        playerStance = PlayerStance.Neutral;
                        blockDuration = -1;
                    }
                }
            }
            else
            {
                if (blockDuration != -1)
                {
                    playerStance = PlayerStance.Neutral;
                    blockDuration = -1;
                }
            }
        }

        void SetBlocking()
        {
            playerStamina--;
            blockDuration = 100;
            playerStance = PlayerStance.Defending;
        }

        /// <summary>
        /// Starts from Neutral and lets each position update; any position attacking afterwards
        /// switches the state to EnemyAttacking. The flag passed to each position is true on every
        /// call from here.
        /// </summary>
        void UpdateCombatPositions()
        {
            currentState = CombatState.Neutral;

            UpdateCombatPosition(XCombatPosition);
            UpdateCombatPosition(ACombatPosition);
            UpdateCombatPosition(YCombatPosition);
            UpdateCombatPosition(BCombatPosition);
        }

        /// <summary>
        /// True in Neutral, or in EnemyAttacking unless LimitPlayerAttackConditions is set. It also
        /// requires stamina above zero and no block, aim or node stance.
        /// </summary>
        bool CanAttack()
        {
            return (currentState == CombatState.Neutral || (!LimitPlayerAttackConditions && currentState == CombatState.EnemyAttacking))
                && HasEnoughStamina()
                && playerStance == PlayerStance.Neutral;
        }

        /// <summary>
        /// Validates the target, then resolves the node on the path before starting the melee
        /// attack. A is out of reach from lane 0 and Y from lane 2, while X is reachable from every
        /// lane. An empty slot, or a position already attacking, ignores the request.
        /// </summary>
        void SetAttacking(CombatButtonPosition toattack)
        {
            CombatPosition tocombatposition = null;

            MappingLookup mappinglookup = MappingLookup.NONE;
            switch (toattack)
            {
                case CombatButtonPosition.APos:
                    if (ACombatPosition.creature == null || playerLane == 0)
                    {
                        return;
                    }

                    tocombatposition = ACombatPosition;
                    mappinglookup = MappingLookup.GAME_INTERACT;
                    break;
                case CombatButtonPosition.XPos:
                    if (XCombatPosition.creature == null)
                    {
                        return;
                    }

                    tocombatposition = XCombatPosition;
                    mappinglookup = MappingLookup.GAME_DISCARD_NOT_USED;
                    break;
                case CombatButtonPosition.YPos:
                    if (YCombatPosition.creature == null || playerLane == 2)
                    {
                        return;
                    }

                    tocombatposition = YCombatPosition;
                    mappinglookup = MappingLookup.GAME_ALT_USE;
                    break;

                default:
                    return;
            }

            if (tocombatposition.IsAttacking)
            {
                return;
            }

            // A vine or trap stops the attack and parks the player on the node for nodetime ticks.
            // It uses PlayerAttacking with the Node stance, so Update counts down instead of
            // waiting on the attack setup. A stamina pickup is consumed and the attack goes ahead.
            MidNode crossingnode = CheckCrossingNode(playerLane, tocombatposition.lane);

            if (crossingnode != null)
            {
                switch (crossingnode.content)
                {
                    case CombatNodeContent.Empty:
                        break;
                    case CombatNodeContent.Vine:
                        BaseGame.AddBanner("Attack failed, vine blocked");

                        playeronnode = crossingnode;
                        currentState = CombatState.PlayerAttacking;
                        playerStance = PlayerStance.Node;

                        return;
                    case CombatNodeContent.Stamina:

                        playerAttackSetup.IncreaseStamina();
                        crossingnode.content = CombatNodeContent.Empty;
                        break;
                    case CombatNodeContent.Trap:
                        
                        GameStatePlayGame.player.health--;

                        BaseGame.AddBanner("Trap triggered, damage taken");

                        playeronnode = crossingnode;
                        currentState = CombatState.PlayerAttacking;
                        playerStance = PlayerStance.Node;

                        return;
                }
            }

            // The attack setup receives the mapping bound to this target along with the position.
            currentState = CombatState.PlayerAttacking;

            playerAttackSetup.InitAttack(tocombatposition, mappinglookup);
        }

        /// <summary>
        /// Returns the first node whose pairings contain this lane and target, or null. With the
        /// pairings built in ResetEncounter, each reachable pair matches exactly one node.
        /// </summary>
        public MidNode CheckCrossingNode(int playerLane, CombatButtonPosition lane)
        {
            for (int i = 0; i < MidNodes.Count; i++)
            {
                if (MidNodes[i].HasMatch(playerLane, lane))
                {
                    return MidNodes[i];
                }
            }

            return null;
        }

        void UpdateCombatPosition(CombatPosition CombatPosition)
        {
            CombatPosition.Update(currentState != CombatState.PlayerAttacking);
            if (CombatPosition.IsAttacking)
            {
                currentState = CombatState.EnemyAttacking;
            }
        }

        /// <summary>
        /// Each step up or down costs one stamina and stays within lanes 0 to 2. Both can fire in
        /// one tick, so pressing both from lane 1 ends in lane 1 again for two stamina.
        /// </summary>
        void MoveLaneCheck()
        {
            if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.GAME_UP) && playerLane > 0 && HasEnoughStamina())
            {
                playerLane--;
                playerStamina--;
            }

            if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.GAME_DOWN) && playerLane < 2 && HasEnoughStamina())
            {
                playerLane++;
                playerStamina--;
            }
        }

        private bool HasEnoughStamina()
        {
            return playerStamina > 0;
        }

        /// <summary>
        /// Renders the scene back to front and also performs the mouse hit test for enemy boxes, so
        /// click handling in Update depends on Draw having run.
        /// </summary>
        internal void Draw(BaseGame game)
        {
            int texindex = BaseGame.GetBackgroundTextureIndex("combat_layout", true, false);

            game.renderer.SpriteBatch.Draw(BaseGame.GetBackgroundTexture(
                texindex
                ), BaseGame.GameWindowRect, Color.White);

            // Sets the player column to 32 * 3 * 4 + 6 = 390 on X and 190 on Y. Lanes sit 150
            // pixels apart, so lane rows start at 190, 340 and 490.
            playerStart = 32 * 3 * 4 + 6;
            playerStartY = 190;

            GameStatePlayGame.player.DrawOrbs(game, GameStatePlayGame.player.health, GameStatePlayGame.player.MAX_HEALTH, BaseGame.GetBackgroundTextureIndex("Heart_EMPTY"), BaseGame.GetBackgroundTextureIndex("Heart_FULL"), new Point(50, 15));

            GameStatePlayGame.player.DrawOrbs(game, playerStamina, GameStatePlayGame.player.MAX_STAMINA, BaseGame.GetBackgroundTextureIndex("Stamina_Icon_Empty"), BaseGame.GetBackgroundTextureIndex("Stamina_Icon"), new Point(50, BaseGame.GameWindowHeight - 90));

            // The block timer is shown only while a block is active.
            if (blockDuration != -1)
            {
                game.DrawString("Defend tick " + blockDuration, new Vector2(10, 160), Color.White);
            }

            // Boxes are 100 by 50 at each front position; B has no box, so it can never be
            // clicked. If boxes overlap, the later test wins: A over X over Y.
            mouseover = CombatButtonPosition.None;

            Rectangle YPosRect = new Rectangle(YCombatPosition.position, new Point(100, 50));
            Rectangle XPosRect = new Rectangle(XCombatPosition.position, new Point(100, 50));
            Rectangle APosRect = new Rectangle(ACombatPosition.position, new Point(100, 50));

            if (YPosRect.Intersects(BaseGame.mouseInput.MousePosition))
            {
                mouseover = CombatButtonPosition.YPos;
            }
            if(XPosRect.Intersects(BaseGame.mouseInput.MousePosition))
            {
                mouseover = CombatButtonPosition.XPos;
            }
            if (APosRect.Intersects(BaseGame.mouseInput.MousePosition))
            {
                mouseover = CombatButtonPosition.APos;
            }

            // The guide line runs from the player's lane to the box center, offset (50, 25), only
            // when an attack there is allowed.
            if (mouseover != CombatButtonPosition.None)
            {
                if (CanAttack() && CanReachLane(mouseover))
                {
                    game.DrawLine(Color.White * 0.6f, new Vector2(playerStart + 64, playerStartY + 25 + playerLane * 150), GetEnemyPosition(mouseover).ToVector2() + new Vector2(50, 25), 2);
                }
            }

            // The hover highlight uses half-transparent white; the other colors are multiplied by
            // zero, so unhovered boxes draw fully transparent.
            game.DrawColoredRectangle(YPosRect, CanAttack() && YPosRect.Intersects(BaseGame.mouseInput.MousePosition) && playerLane != 2 ? Color.White * .5f : Color.Yellow * 0);
            game.DrawColoredRectangle(XPosRect, CanAttack() && XPosRect.Intersects(BaseGame.mouseInput.MousePosition) ? Color.White * .5f : Color.Blue * 0);
            game.DrawColoredRectangle(APosRect, CanAttack() && APosRect.Intersects(BaseGame.mouseInput.MousePosition) && playerLane != 0 ? Color.White * .5f : Color.Green * 0);

            YCombatPosition.Draw(game);
            ACombatPosition.Draw(game);
            XCombatPosition.Draw(game);
            BCombatPosition.Draw(game);

            playerAttackSetup.DrawStaminaBar(game);

            // While a melee attack is under way, the attack setup draws the player instead. On a
            // node, the normal sprite is drawn at the node via GetPlayerPos.
            if (currentState != CombatState.PlayerAttacking || playerStance == PlayerStance.Node)
            {
                GameStatePlayGame.player.animComponent.activeAnim.Draw(game, new Rectangle(GetPlayerPos(), GameStatePlayGame.player.MovementComp.Location.Size), Color.White, null, true);
            }
            else
            {
                playerAttackSetup.Draw(game);
            }


            // The aim guide runs 160 pixels from the player's lane along the normalized aim
            // direction, using the same stick flip as GetProjectileAngle.
            if (playerStance == PlayerStance.Ranged)
            {
                Vector2 pos = new Vector2(playerStart + 64, playerStartY + playerLane * 150);
                Vector2 dir;

                if (BaseGame.LastUsedController)
                {
                    dir = (BaseGame.currentGamePadState.ThumbSticks.Right * GetGamepadAxisConversion());
                }
                else
                {
                    dir = (BaseGame.mouseInput.MousePosition.Location.ToVector2() - pos);
                }

                dir.Normalize();

                game.DrawLine(Color.White, pos, pos + dir * 160, 2);
            }

            for (int i = 0; i < activeprojectiles.Count; i++)
            {
                activeprojectiles[i].Draw(game);
            }

            // Nodes are drawn after projectiles and the player, so they appear on top.
            for (int i = 0; i < MidNodes.Count; i++)
            {
                MidNodes[i].Draw(game);
            }

            ScreenBannerManager.Draw(game);
        }

        /// <summary>
        /// Matches the reach rules in SetAttacking: A not from lane 0, Y not from lane 2, and B or
        /// none never.
        /// </summary>
        private bool CanReachLane(CombatButtonPosition mouseover)
        {
            switch (mouseover)
            {
                case CombatButtonPosition.APos:
                    return playerLane != 0;
                case CombatButtonPosition.XPos:
                    return true;
                case CombatButtonPosition.YPos:
                    return playerLane != 2;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Top-left of the target's box, or Point.Zero for B or none.
        /// </summary>
        Point GetEnemyPosition(CombatButtonPosition mouseover)
        {
            switch (mouseover)
            {
                case CombatButtonPosition.APos:
                    return ACombatPosition.position;
                case CombatButtonPosition.XPos:
                    return XCombatPosition.position;
                case CombatButtonPosition.YPos:
                    return YCombatPosition.position;
                default:
                    return Point.Zero;
            }
        }

        /// <summary>
        /// Flips the stick's Y so that up on the stick points up on screen.
        /// </summary>
        private static Vector2 GetGamepadAxisConversion()
        {
            return new Vector2(1, -1);
        }

        /// <summary>
        /// Top-left of the player sprite. On a node it is 64 left of and 80 above the node center;
        /// otherwise it is the lane row shifted up 64. Example: lane 2 gives (390, 426) after Draw
        /// has run.
        /// </summary>
        private Point GetPlayerPos()
        {
            if(playerStance == PlayerStance.Node)
            {
                return playeronnode.LocCenter - new Point(64, 80);
            }

            return new Point(playerStart, playerStartY + playerLane * 150 - 64);
        }

        /// <summary>
        /// Target point 110 pixels right of the player column on the given lane's row, for callers
        /// outside this class; lanes outside 0 to 2 give Point.Zero. Example: lane 1 gives (500,
        /// 340) after Draw has run.
        /// </summary>
        internal Point GetPositionForLaneAttack(int lane)
        {
            switch (lane)
            {
                case 0:
                    return new Point(playerStart + 110, playerStartY);
                case 1:
                    return new Point(playerStart + 110, playerStartY + 150);
                case 2:
                    return new Point(playerStart + 110, playerStartY + 300);
                default:
                    return Point.Zero;
            }
        }
    }
    /// <summary>
    /// One hazard or pickup point between the player lanes and enemy targets; SetAttacking reacts
    /// to its content, and Update may turn it into a stamina pickup.
    /// </summary>
    public class MidNode
    {
        public CombatNodeContent content = CombatNodeContent.Empty;
        public int HitsTillRemoved = 1;
        /// <summary>
        /// Lane and target pairs whose attack path crosses this node; HasMatch scans them in order.
        /// </summary>
        public List<CombatPairing> pairings;
        public Point LocCenter;

        /// <summary>
        /// Draws a 32 by 32 box centered on LocCenter in the content's color, with the content name
        /// on top.
        /// </summary>
        internal void Draw(BaseGame game)
        {
            game.DrawColoredRectangle(new Rectangle(LocCenter - new Point(16, 16), new Point(32, 32)), GetDebugColor());
           
            game.DrawStyledString(content.ToString(), LocCenter.ToVector2(), TextStyleEnum.TrueBlackOnWhiteShadow, TextAlignment.CENTER);
        }

        internal bool HasMatch(int playerLane, CombatButtonPosition lane)
        {
            for (int i = 0; i < pairings.Count; i++)
            {
                if (pairings[i].playerLane == playerLane && pairings[i].lane == lane)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unknown values fall back to white, the same as Empty.
        /// </summary>
        Color GetDebugColor()
        {
            switch (content)
            {
                case CombatNodeContent.Empty:
                    return Color.White;
                case CombatNodeContent.Vine:
                    return Color.Orange;
                case CombatNodeContent.Stamina:
                    return Color.Green;
                case CombatNodeContent.Trap:
                    return Color.Red;
                default:
                    return Color.White;
            }
        }
    }
    /// <summary>
    /// One (player lane, enemy position) path through a MidNode.
    /// </summary>
    public class CombatPairing
    {
        public int playerLane = 0;
        public CombatButtonPosition lane;
    }

}
