/*
 * An item rating condition that is met when the player currently has a follower of the selected
 * kind. IsActive checks each follower from the player's follow-point controller against the stored
 * type and stops at the first match. Most kinds match on the follower's type name string, and a
 * few also check state: a date, a ride, illness, or the partner ID. The other overrides let the
 * type be set or stepped as an integer of the FollowerType enum, and they produce display text
 * from TextManager, falling back to the enum name.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using MonoProtoFramework;
using System.Xml.Serialization;

namespace TopDownEditor
{
    public class ItemRatingFollower : ItemRatingConditionBase
    {
        /// <summary>
        /// Serialized as an XML attribute, so a saved condition stores the enum member name; it
        /// picks which switch case IsActive runs.
        /// </summary>
        [XmlAttribute] public FollowerType type;

        /// <summary>
        /// Tells callers which enum the integers given to SetValue and Change refer to.
        /// </summary>
        internal override Type GetEnumToSet()
        {
            return typeof(FollowerType);
        }

        internal override bool HasTextForCondition()
        {
            // The text key is "Condition" followed by the enum name, e.g. FollowerType.Dog gives
            // "ConditionDog".
            return TextManager.DoesTextExist("Condition" + type);
        }

        internal override string GetTextForCondition()
        {
            // The key is checked before lookup so a missing entry yields the bare enum name
            // instead of a text lookup.
            if (TextManager.DoesTextExist("Condition" + type))
            {
                return TextManager.GiveMeTextFromSingleLineGroup("Condition" + type, null, true);
            }
            else
            {
                return type.ToString();
            }
        }

        internal override void SetValue(int newVal)
        {
            // Any integer is cast without a range check; a value outside the enum matches no case
            // below, so IsActive then returns false.
            type = (FollowerType)(newVal);
        }

        public override bool IsActive(Component_Growable growable = null)
        {
            // The followers are copied into a list and scanned in order; each case only breaks out
            // of the switch, so a non-matching follower moves on to the next one.
            List<ScriptSimBase> followers = GameStatePlayGame.player.followPointController.GetFollowers().ToList();

            foreach (ScriptSimBase follower in followers)
            {
                switch (type)
                {
                    case FollowerType.Dog:
                        {
                            if (follower.GetTypeName() == "Dog")
                            {
                                return true;
                            }
                            break;
                        }
                    case FollowerType.Pig:
                        {
                            if (follower.GetTypeName() == "Pig")
                            {
                                return true;
                            }
                            break;
                        }
                    case FollowerType.Cat:
                        {
                            if (follower.GetTypeName() == "Cat")
                            {
                                return true;
                            }
                            break;
                        }
                    case FollowerType.Bumpa:
                        {
                            if (follower.GetTypeName() == "Bumpa")
                            {
                                return true;
                            }
                            break;
                        }
                    case FollowerType.Sheep:
                        {
                            if (follower.GetTypeName() == "Sheep")
                            {
                                return true;
                            }
                            break;
                        }
                    case FollowerType.Npc:
                        {
                            // The Npc kind compares against the upper-case name "NPC", not the
                            // enum spelling.
                            if (follower.GetTypeName() == "NPC")
                            {
                                return true;
                            }
                            break;
                        }
                    case FollowerType.Date:
                        {
                            // Date needs both an NPC follower and that follower's scripted
                            // behaviour currently being OnDate.
                            if (follower.GetTypeName() == "NPC" && follower.CurrentScriptedBehaviour == ScriptedBehaviours.OnDate)
                            {
                                return true;
                            }
                            break;
                        }
                    case FollowerType.Spouse:
                        {
                            // Matches by ID against the saved partner; the -1 guard keeps a
                            // follower without an ID from matching when Partner is also -1, the
                            // value the married check elsewhere treats as no partner.
                            if (follower.UniqueID != -1 && follower.UniqueID == GameStatePlayGame.saveData.PlayerData.Partner)
                            {
                                return true;
                            }
                            break;
                        }
                    case FollowerType.RidingPig:
                        {
                            // Only a pig that is currently being ridden counts; a pig merely
                            // following does not.
                            if (follower.GetTypeName() == "Pig" && follower.IsBeingRidden)
                            {
                                return true;
                            }
                            break;
                        }
                    case FollowerType.FollowerWithGreens:
                        {
                            // Any follower that is ill counts here, whatever its type name.
                            if (follower.saveData.Ill)
                            {
                                return true;
                            }
                            break;
                        }
                    case FollowerType.Fillifryth:
                        {
                            // This kind is matched by the type name "Owl".
                            if (follower.GetTypeName() == "Owl")
                            {
                                return true;
                            }
                            break;
                        }
                    case FollowerType.AnyAnimal:
                        {
                            // Uses a runtime type test instead of a name, so any follower deriving
                            // from ScriptSim_Animal matches.
                            if (follower is ScriptSim_Animal)
                            {
                                return true;
                            }
                            break;
                        }
                }
            }
            // Reached with no followers or when none satisfied the case.
            return false;
        }

        internal override bool IsImplemented()
        {
            return true;
        }

        public override string ToString()
        {
            // This short name is what the debug condition panel draws.
            return type.ToString();
        }

        internal override void Change(int amount)
        {
            // Steps through enum values and clamps at the ends instead of wrapping: with N values,
            // stepping +1 from N-1 gives N, so it stays at N-1, and stepping -3 from 1 gives -2,
            // so it becomes 0. This assumes the values run 0 to N-1 without gaps.
            int newVal = amount + (int)type;
            int max = UtilityFunctions.GetEnumValues(typeof(FollowerType)).Length;
            if (newVal >= max)
            {
                type = (FollowerType)(max - 1);
            }
            else if (newVal < 0)
            {
                type = (FollowerType)(0);
            }
            else
            {
                type = (FollowerType)newVal;
            }
        }
    }
}
