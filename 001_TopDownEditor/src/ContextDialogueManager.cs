/*
 * Chooses contextual dialogue lines for NPCs and shows them, throttled by layered cooldowns. Load
 * fills the per-type config (weights and flags) and must run before TriggerDialogue, which reads
 * that config. TriggerDialogue applies its gates, then GetSimContextData tries context types in
 * turn. Each type becomes a text key built from relationship, game state and an optional
 * friendship rating, and GetDialogueContextData caches the lines found under that key. One
 * DialogueContextData per key is shared by all sims in ContextData, while each sim keeps its own
 * wrapper with a per-sim daily flag; Update counts every cooldown down toward zero, and NewDay
 * clears the daily-use flags.
 */
using MonoProtoFramework;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class ContextDialogueManager
    {
        /// <summary>
        /// A scratch list reused by GetSimContextData. It is cleared at the start of every call and
        /// holds the candidate types in the order they will be tried.
        /// </summary>
        protected List<DialogueContextType> RandomContextTypes = new List<DialogueContextType>();

        /// <summary>
        /// Per-NPC state keyed by sim: its own cooldown, its relationship type and the context
        /// wrappers it has used.
        /// </summary>
        public Dictionary<ScriptSimBase, SimDialogueData> SimData = new Dictionary<ScriptSimBase, SimDialogueData>();

        public Dictionary<DialogueContextType, ContextTypeConfig> ContextTypeConfig { get; set; }

        /// <summary>
        /// Shared context entries keyed by text key. Their cooldown and daily flag apply to every
        /// sim that uses that key.
        /// </summary>
        public Dictionary<string, DialogueContextData> ContextData = new Dictionary<string, DialogueContextData>();

        /// <summary>
        /// The global gap between any two lines; while it is above zero, TriggerDialogue refuses
        /// every request.
        /// </summary>
        public float DialogueCooldownTimer { get; set; }     

        /// <summary>
        /// Clears all per-sim state and rebuilds the type table. Weight is how many times a type
        /// enters the random pool, so WEATHER at 4 is four times as likely to head the shuffled
        /// list as a weight-1 type. Flags not set here keep the ContextTypeConfig defaults.
        /// ContextData is not cleared, so shared entries and their timers survive a reload.
        /// </summary>
        public void Load()
        {
            SimData.Clear();
            ContextTypeConfig = new Dictionary<DialogueContextType, ContextTypeConfig>()
            {
                { DialogueContextType.WEATHER, new ContextTypeConfig()
                {
                    Type = DialogueContextType.WEATHER,
                    Weight = 4
                } },
                { DialogueContextType.WEALTH, new ContextTypeConfig()
                {
                    Type = DialogueContextType.WEALTH,
                    Weight = 3
                } },
                { DialogueContextType.ACTIVITY, new ContextTypeConfig()
                {
                    Type = DialogueContextType.ACTIVITY,
                    Weight = 2
                } },
                { DialogueContextType.JUST_MARRIED, new ContextTypeConfig()
                {
                    Type = DialogueContextType.JUST_MARRIED,
                    Weight = 1,
                    IsGlobalDailyUnique = true
                } },
                { DialogueContextType.MARRIED, new ContextTypeConfig()
                {
                    Type = DialogueContextType.MARRIED,
                    Weight = 1,
                    IsGlobalDailyUnique = true
                } },
                { DialogueContextType.ANIMAL_RIDING, new ContextTypeConfig()
                {
                    Type = DialogueContextType.ANIMAL_RIDING,
                    Weight = 1,
                } },
                { DialogueContextType.ANIMAL_FOLLOWING, new ContextTypeConfig()
                {
                    Type = DialogueContextType.ANIMAL_FOLLOWING,
                    Weight = 1,
                } },
                { DialogueContextType.PLAYER_FISHING, new ContextTypeConfig()
                {
                    Type = DialogueContextType.PLAYER_FISHING,
                    Weight = 1,
                } },
                { DialogueContextType.SHOP_OWNED, new ContextTypeConfig()
                {
                    Type = DialogueContextType.SHOP_OWNED,
                    Weight = 1,
                } },
                { DialogueContextType.GREETING, new ContextTypeConfig()
                {
                    Type = DialogueContextType.GREETING,
                    Weight = 1,
                    CanTriggerRandomly = false,
                    OverrideContextCooldown = GameStatePlayGame.balance.GreetingContextCooldownTimer,
                    IgnoreSimCooldown = true,
                    IsSimDailyUnique = false,
                } },
                { DialogueContextType.TOILET_OCCUPIED_NPC, new ContextTypeConfig()
                {
                    Type = DialogueContextType.TOILET_OCCUPIED_NPC,
                    Weight = 1,
                    IsSimDailyUnique = false,
                    CanTriggerRandomly = false,
                    IgnoreContextCooldown = true,
                } },
                { DialogueContextType.GENERAL, new ContextTypeConfig()
                {
                    Type = DialogueContextType.GENERAL,
                    Weight = 1
                } },
                { DialogueContextType.TURN_LIGHT_ON, new ContextTypeConfig()
                {
                    Type = DialogueContextType.TURN_LIGHT_ON,
                    Weight = 1,
                    CanTriggerRandomly = false,
                    IgnoreContextCooldown = true,
                    IgnoreSimCooldown = true,
                    IsSimDailyUnique = false,
                } },
                {
                    DialogueContextType.SPECIAL_TREE_DIALOGUE, new ContextTypeConfig()
                    {
                        Type = DialogueContextType.SPECIAL_TREE_DIALOGUE,
                        Weight = 1
                    }
                },
                {
                    DialogueContextType.STORY_PROGRESS, new ContextTypeConfig()
                    {
                        Type = DialogueContextType.STORY_PROGRESS,
                        Weight = 1,
                        IsGlobalDailyUnique = true
                    }
                },
            };
        }

        /// <summary>
        /// Counts every timer down by the frame's elapsed milliseconds and clamps it at zero, so an
        /// expired timer reads 0 rather than going negative. For example, with 16 ms elapsed, a sim
        /// cooldown at 10 becomes 0, not -6.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            float elapsedMs = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            //Global cooldowns
            SimOrder_Conversation.GlobalCooldownTimer -= elapsedMs;
            if (SimOrder_Conversation.GlobalCooldownTimer < 0)
            {
                SimOrder_Conversation.GlobalCooldownTimer = 0;
            }

            DialogueCooldownTimer -= elapsedMs;
            if (DialogueCooldownTimer < 0)
            {
                DialogueCooldownTimer = 0;
            }

            //Individual sim cooldowns
            foreach (KeyValuePair<ScriptSimBase, SimDialogueData> simData in SimData)
            {
                SimDialogueData data = simData.Value;
                data.CooldownTimer -= elapsedMs;
                if (data.CooldownTimer < 0)
                {
                    data.CooldownTimer = 0;
                }

                foreach (KeyValuePair<string, SimDialogueContextData> contextDataSim in data.ContextData)
                {
                    SimDialogueContextData contextSimData = contextDataSim.Value;
                    // Only wrappers flagged ContextDataUnique tick their entry here. Wrappers
                    // built by GetDialogueContextData pass false and point at a shared ContextData
                    // entry, which the loop below already ticks; ticking it here as well would
                    // count the time once more for each sim using it.
                    if (contextSimData.ContextDataUnique)
                    {
                        contextSimData.ContextData.ContextCooldownTimer -= elapsedMs;
                        if (contextSimData.ContextData.ContextCooldownTimer < 0)
                        {
                            contextSimData.ContextData.ContextCooldownTimer = 0;
                        }
                    }
                }
            }

            //Context data cooldowns
            foreach (KeyValuePair<string, DialogueContextData> contextData in ContextData)
            {
                DialogueContextData data = contextData.Value;
                data.ContextCooldownTimer -= elapsedMs;
                if (data.ContextCooldownTimer < 0)
                {
                    data.ContextCooldownTimer = 0;
                }
            }
        }

        /// <summary>
        /// Resets the daily-use flags at the start of a day: on every per-sim wrapper, on any entry
        /// owned by a unique wrapper, and on every shared entry. Cooldown timers keep running.
        /// </summary>
        public void NewDay()
        {
            //Context data usage and sim daily usage
            foreach (KeyValuePair<ScriptSimBase, SimDialogueData> simData in SimData)
            {
                SimDialogueData data = simData.Value;
                foreach (KeyValuePair<string, SimDialogueContextData> contextDataSim in data.ContextData)
                {
                    SimDialogueContextData contextSimData = contextDataSim.Value;
                    contextSimData.UsedToday = false;
                    if (contextSimData.ContextDataUnique)
                    {
                        contextSimData.ContextData.UsedToday = false;
                    }
                }
            }

            foreach (KeyValuePair<string, DialogueContextData> contextData in ContextData)
            {
                DialogueContextData data = contextData.Value;
                data.UsedToday = false;
            }
        }

        /// <summary>
        /// Tries to make an NPC speak one context line and returns whether it did. The gates run in
        /// order: NPCs only, the sim must be able to converse, it must not already be in a
        /// conversation, the global dialogue cooldown must be over, then the sim's own cooldown,
        /// then line of sight. A passed type forces that context; null picks at random from the
        /// weighted pool. On success every layer of cooldown is restarted.
        /// </summary>
        public bool TriggerDialogue(ScriptSimBase sim, DialogueContextType? type = null, ScriptSimBase target = null, bool checkLineOfSight = true)
        {
            if (!(sim is ScriptSim_NPC))
            {
                return false;
            }

            if (!sim.CanConverse)
            {
                return false;
            }

            if (sim.BrainOrders.IsTop<SimOrder_Conversation>())
            {
                return false;
            }

            if (DialogueCooldownTimer > 0)
            {
                return false;
            }

            // The first contact with a sim creates its state here, recording its current
            // relationship type.
            if (!SimData.ContainsKey(sim))
            {
                AddSimData(sim);
            }

            //Sim cooldown check
            SimDialogueData simData = SimData[sim];
            // A sim on cooldown can still speak only for an explicitly passed type whose config
            // sets IgnoreSimCooldown, such as GREETING or TURN_LIGHT_ON. Random picks never bypass
            // it.
            if (simData.CooldownTimer > 0)
            {
                //Check if we can skip using what type was passed
                if (!type.HasValue || (type.HasValue && !ContextTypeConfig[type.Value].IgnoreSimCooldown))
                {
                    return false;
                }
            }

            if (checkLineOfSight)
            {
                // With no target, line of sight is checked against the player's centre.
                Point point = target == null? GameStatePlayGame.player.MovementComp.Location.Center : target.moveComp.Location.Center;
                if (!sim.InLineOfSight(point))
                {
                    return false;
                }
            }

            // If the relationship changed (for example, the sim now has a spouse personality), the
            // sim's cached state is discarded and rebuilt, because every cached key embeds the old
            // relationship type. This also drops that sim's per-sim daily flags.
            if (GetRelationshipTypeBySim(sim) != simData.RelationshipType)
            {
                SimData.Remove(sim);
                AddSimData(sim);
                simData = SimData[sim];
            }

            //Get relevant context data to this NPC
            SimDialogueContextData contextData = GetSimContextData(simData, type, target);

            if (contextData == null)
            {
                return false;
            }

            string lineString = contextData.NextLine();
            sim.talkComponent.AddDialogue(lineString);
            simData.MostRecentContextText = lineString;
            TextManager.AddRecentLookup(contextData.ContextData.Key, contextData.LastLine);

            // A type's OverrideContextCooldown, when set, replaces the base context cooldown.
            // GREETING sets one; types that leave it null fall back to BaseContextCooldownTimer.
            float? finalContextCooldownTimer = ContextTypeConfig[contextData.ContextData.Type].OverrideContextCooldown;

            //Update cooldowns for sim and context
            contextData.UsedToday = true;
            contextData.ContextData.UsedToday = true;
            // The sim cooldown restarts even for types that ignored it, so a greeting still delays
            // that sim's next random line.
            simData.CooldownTimer = GameStatePlayGame.balance.BaseSimCooldownTimer;
            contextData.ContextData.ContextCooldownTimer = finalContextCooldownTimer
                ?? GameStatePlayGame.balance.BaseContextCooldownTimer;

            DialogueCooldownTimer = GameStatePlayGame.balance.BaseDialogueCooldownTimer;
            return true;
        }

        /// <summary>
        /// Returns the first usable context wrapper for the sim, or null. With no type, the pool
        /// holds each randomly triggerable type Weight times and is shuffled, so GREETING,
        /// TOILET_OCCUPIED_NPC and TURN_LIGHT_ON never appear. A passed type is tried alone and
        /// skips the CanTriggerRandomly test. Because a type can appear several times in the pool,
        /// a type that fails is tried again at each of its later slots.
        /// </summary>
        public SimDialogueContextData GetSimContextData(SimDialogueData simData, DialogueContextType? type = null, ScriptSimBase target = null)
        {
            RandomContextTypes.Clear();
            if (!type.HasValue)
            {
                foreach (KeyValuePair<DialogueContextType, ContextTypeConfig> config in ContextTypeConfig)
                {
                    for (int i = 0; i < config.Value.Weight; i++)
                    {
                        if (ContextTypeConfig[config.Value.Type].CanTriggerRandomly)
                        {
                            RandomContextTypes.Add(config.Value.Type);
                        }
                    }
                }
                RandomContextTypes.Shuffle();
            }
            else
            {
                RandomContextTypes.Add(type.Value);
            }

            foreach (DialogueContextType contextType in RandomContextTypes)
            {
                // The key with the sim's current friendship rating is tried first, and the key
                // without a rating only when that yields no data. A rated entry that exists but is
                // on cooldown does not fall back to the unrated key.
                SimDialogueContextData contextData = GetDialogueContextData(simData, contextType,
                    simData.Sim.Opinion.CurrentRating, target);
                if (contextData == null)
                {
                    contextData = GetDialogueContextData(simData, contextType, null, target);
                }

                // A candidate passes when three things hold. The sim hasn't used it today, if the
                // type is sim-daily-unique. Its shared cooldown is over or ignored. And, for
                // globally daily-unique types, no sim has used the shared entry today.
                ContextTypeConfig config = ContextTypeConfig[contextType];
                if (contextData != null)
                {
                    //Daily unique for Sim?
                    if ((config.IsSimDailyUnique && !contextData.UsedToday) || !config.IsSimDailyUnique)
                    {
                        if (config.IgnoreContextCooldown || contextData.ContextData.ContextCooldownTimer <= 0)
                        {
                            //Item is already unique - can't use anymore
                            if (!config.IsGlobalDailyUnique || !contextData.ContextData.UsedToday)
                            {
                                return contextData;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the text key CONTEXTDIALOGUE_&lt;relationship&gt;_&lt;type&gt;, adds a suffix
        /// from the current game state for some types, then the rating if one is given, and
        /// uppercases the result. For example, a general NPC asked for WEATHER in rain with rating
        /// Love gives CONTEXTDIALOGUE_GENERAL_WEATHER_RAINING_LOVE. A null return means the context
        /// doesn't apply right now. GENERAL, TOILET_OCCUPIED_NPC and TURN_LIGHT_ON get no suffix.
        /// </summary>
        public string GetDialogueContextDataKey(SimDialogueData simData, DialogueContextType contextType, FriendshipRating? friendshipRating = null, ScriptSimBase target = null)
        {
            string actualKey = $"CONTEXTDIALOGUE_{simData.RelationshipType.ToString()}_{contextType.ToString()}";
            switch (contextType)
            {
                case DialogueContextType.WEALTH:
                    actualKey += $"_{GameStatePlayGame.balance.GetPlayerWealthLevel().ToString()}";
                    break;
                case DialogueContextType.WEATHER:
                    // The checks run in priority order, so a storm wins over rain and the
                    // thick-fog event wins over ordinary fog. The suffix is _SUN only when none of
                    // them applies.
                    if (GameStatePlayGame.Weather.StormOrBlizzard)
                    {
                        actualKey += "_STORM";
                    }
                    else if (GameStatePlayGame.Weather.Rainy)
                    {
                        actualKey += "_RAINING";
                    }
                    else if (GameStatePlayGame.Weather.Snowy)
                    {
                        actualKey += "_SNOWING";
                    }
                    else if (EventWeatherManager.ThickFog.IsActive())
                    {
                        actualKey += "_THICKFOG";
                    }
                    else if (GameStatePlayGame.Weather.Foggy)
                    {
                        actualKey += "_MIST";
                    }
                    else
                    {
                        actualKey += "_SUN";
                    }
                    break;
                case DialogueContextType.ACTIVITY:
                    SimActivity activity = simData.Sim.routine.GetActivityForHour();
                    // An override routine, when present, supplies the activity instead of the
                    // normal routine.
                    if (simData.Sim.OverrideRoutine != null)
                    {
                        activity = simData.Sim.OverrideRoutine.GetActivityForHour();
                    }

                    actualKey += $"_{activity.ToString()}";
                    break;
                case DialogueContextType.JUST_MARRIED:
                    // JUST_MARRIED and MARRIED split at two seasons since the wedding: under 2
                    // only the first applies, at 2 or more only the second. Both also need a
                    // spouse relationship and a current partner.
                    if (simData.RelationshipType == DialogueRelationshipType.SPOUSE && GameStatePlayGame.HasPartner()
                        && GameStatePlayGame.saveData.PlayerData.WeddingDate.GetSeasonsSinceDate() < 2)
                    {
                        actualKey += $"_{simData.Sim.Opinion.GetSimpleContext()}";
                    }
                    else
                    {
                        return null;
                    }
                    break;
                case DialogueContextType.MARRIED:
                    if (simData.RelationshipType == DialogueRelationshipType.SPOUSE && GameStatePlayGame.HasPartner()
                        && GameStatePlayGame.saveData.PlayerData.WeddingDate.GetSeasonsSinceDate() >= 2)
                    {
                        actualKey += $"_{GetMarriageStateContext()}_{simData.Sim.Opinion.GetSimpleRatingContext()}";
                    }
                    else
                    {
                        return null;
                    }
                    break;
                case DialogueContextType.ANIMAL_RIDING:
                    if (!GameStatePlayGame.player.IsRiding())
                    {
                        return null;
                    }
                    // Riding something that isn't an animal sim yields no key.
                    if (GameStatePlayGame.player.RidingThis is ScriptSim_Animal riddenAnimal)
                    {
                        actualKey += $"_{riddenAnimal.animalType.ToString()}";
                    }
                    else
                    {
                        return null;
                    }
                    break;
                case DialogueContextType.PLAYER_FISHING:
                    if (!GameStatePlayGame.player.IsFishing())
                    {
                        return null;
                    }
                    break;
                case DialogueContextType.ANIMAL_FOLLOWING:
                    List<ScriptSimBase> followers = GameStatePlayGame.player.followPointController.GetFollowers().ToList();
                    if (followers.Count == 0)
                    {
                        return null;
                    }
                    // At or above the balance's army count the suffix is _ARMY. Below it, the type
                    // of one randomly chosen follower is used, so the key can differ between
                    // calls.
                    if (followers.Count >= GameStatePlayGame.balance.FollowerArmyCount)
                    {
                        actualKey += $"_ARMY";
                    }
                    else
                    {
                        ScriptSimBase sim = followers.GetRandomItem();
                        actualKey += $"_{sim.GetTypeName()}";
                    }
                    break;
                case DialogueContextType.SHOP_OWNED:
                    if (GameStatePlayGame.player.OwnedShops.Count == 0)
                    {
                        return null;
                    }
                    break;
                case DialogueContextType.GREETING:
                    if (target == null)
                    {
                        return null;
                    }
                    if (target is ScriptSim_Animal animalTarget)
                    {
                        bool friendlyToAnimals = simData.Sim.LikesAnimal(animalTarget.animalType);
                        // Animal greetings split by animal type and by whether this NPC likes that
                        // animal. Greetings to other NPCs always use _FRIENDLY.
                        actualKey += $"_ANIMAL_{animalTarget.animalType.ToString()}_{(friendlyToAnimals ? "LIKE" : "DISLIKE")}";
                    }
                    else if (target is ScriptSim_NPC npcTarget)
                    {
                        actualKey += $"_FRIENDLY";
                    }
                    else
                    {
                        return null;
                    }
                    break;
                case DialogueContextType.SPECIAL_TREE_DIALOGUE:
                    // Only sims whose personality is TestBehaviourTreePersonality have this
                    // context, keyed by its tree's SpecialDialogueKey.
                    if (simData.Sim.Personality is TestBehaviourTreePersonality btree)
                    {
                        actualKey += $"_{btree.Tree.SpecialDialogueKey}";
                    }
                    else
                    {
                        return null;
                    }
                    break;
                case DialogueContextType.STORY_PROGRESS:
                    // There is no story key while the story progress is invalid.
                    if (!GameStatePlayGame.saveData.PlayerData.StoryProgress.IsValid)
                    {
                        return null;
                    }
                    actualKey += $"_{GameStatePlayGame.saveData.PlayerData.StoryProgress.StoryKey}";
                    break;
            }

            // The rating goes last, after any state suffix, so the rated and unrated keys for one
            // context differ only in that ending.
            if (friendshipRating != null)
            {
                actualKey += $"_{friendshipRating.ToString()}";
            }

            return actualKey.ToUpper();
        }

        /// <summary>
        /// Gives BAD when the partner's current rating is below Love and GOOD otherwise. Returns
        /// null when the partner isn't in the permanent sim lookup.
        /// </summary>
        private string GetMarriageStateContext()
        {
            if (SimManager.PermanentSimLookup.ContainsKey(GameStatePlayGame.saveData.PlayerData.Partner))
            {
                var partner = SimManager.PermanentSimLookup[GameStatePlayGame.saveData.PlayerData.Partner];
                return partner.Opinion.CurrentRating < FriendshipRating.Love ? "BAD" : "GOOD";
            }

            return null;
        }

        /// <summary>
        /// Resolves a key to the sim's wrapper, creating and caching it on first use. When
        /// TextManager has no lines for the key, null is returned and nothing is cached, so the
        /// lookup repeats on later calls. The shared DialogueContextData is made once per key and
        /// reused by every sim. Each new wrapper passes false for ContextDataUnique, so it shares
        /// that entry's cooldown and global daily flag.
        /// </summary>
        public SimDialogueContextData GetDialogueContextData(SimDialogueData simData, DialogueContextType contextType, FriendshipRating? friendshipRating = null, ScriptSimBase target = null)
        {
            string actualKey = GetDialogueContextDataKey(simData, contextType, friendshipRating, target);
            if (string.IsNullOrWhiteSpace(actualKey))
            {
                return null;
            }

            if (!simData.ContextData.ContainsKey(actualKey))
            {
                List<Text> lines = TextManager.GetLinesByKey(actualKey);
                if (lines == null)
                {
                    return null;
                }

                if (!ContextData.ContainsKey(actualKey))
                {
                    ContextData.Add(actualKey, new DialogueContextData(actualKey, lines, contextType));
                }

                simData.ContextData.Add(actualKey, new SimDialogueContextData(actualKey, ContextData[actualKey], false));
            }

            return simData.ContextData[actualKey];
        }

        /// <summary>
        /// Adding a sim that is already present does nothing, so an existing sim's cooldowns and
        /// flags are not reset here.
        /// </summary>
        public void AddSimData(ScriptSimBase sim)
        {
            if (SimData.ContainsKey(sim))
            {
                return;
            }

            SimData.Add(sim, new SimDialogueData()
            {
                RelationshipType = GetRelationshipTypeBySim(sim),
                Sim = sim
            });
        }

        /// <summary>
        /// A spouse personality gives SPOUSE and every other sim gets GENERAL. TriggerDialogue
        /// compares this result with the stored one to decide when to rebuild a sim's data.
        /// </summary>
        public DialogueRelationshipType GetRelationshipTypeBySim(ScriptSimBase sim)
        {
            if (sim.Personality is SpousePersonality)
            {
                return DialogueRelationshipType.SPOUSE;
            }
            return DialogueRelationshipType.GENERAL;
        }
    }
}
