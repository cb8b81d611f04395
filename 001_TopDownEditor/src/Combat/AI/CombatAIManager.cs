/*
 * Chooses moves and target nodes for computer-controlled combatants. The constructor indexes every
 * node of the Combat by location and groups the opponent-side, spawn and obstacle nodes. GetMove
 * builds a weighted pool from CombatData.MoveData and filters it through CanMoveTrigger and a few
 * repetition and buff rules. It then picks one move at random and resolves its targets with
 * GetTargetNodes. The target helpers all fill and return one static scratch list, so a returned
 * list is only valid until the next helper call, and lists from GetLivingOpponents are rented from
 * GlobalObjectPool and must be handed back.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace TopDownEditor.Combat.AI
{
	internal class CombatAIManager
	{
		/// <summary>
		/// Reused by DebugDraw on each call, so the text is rebuilt without allocating a new
		/// builder.
		/// </summary>
		private static StringBuilder _combatAIDebugSB = new StringBuilder();

		/// <summary>
		/// Static switch read by DebugDraw; while it is false nothing is drawn, even in DEBUG
		/// builds.
		/// </summary>
		public static bool CombatAIDebug;

		public Combat Combat;

		/// <summary>
		/// Holds one entry per node location, filled in the constructor; indexing it with a
		/// location that combat.allNodes did not supply throws KeyNotFoundException.
		/// </summary>
		public readonly Dictionary<CharacterNode.Locations, CharacterNode> NodeLocationMapping;

		/// <summary>
		/// The four opponent-side nodes where the AI's own team stands; CanMoveTrigger scans them
		/// to count and identify the caller's teammates.
		/// </summary>
		public readonly List<CharacterNode> AllyNodes;

		/// <summary>
		/// Nodes a SpawnAlly move may fill, checked top first, then bottom, by
		/// GetEmptySpawnAllyNode.
		/// </summary>
		public readonly List<CharacterNode> SpawnAllyNodes;

		public readonly List<CharacterNode> ObstacleNodes;

		/// <summary>
		/// Static scratch pool for GetMove, shared by all instances and cleared at the start of
		/// each call, so GetMove is not re-entrant.
		/// </summary>
		private static List<CombatMoveData> _tempMoveList = new List<CombatMoveData>();

		/// <summary>
		/// Static scratch list filled and returned by GetPossibleTargetNodesForEnemy,
		/// GetPossibleTargetNodesForEnemyItem and GetTargetNodes. Each of them clears it first, so
		/// a caller that needs the contents after another helper call must copy them.
		/// </summary>
		private static List<CharacterNode> _tempNodeList = new List<CharacterNode>();

		public CombatAIManager(Combat combat)
		{
			this.Combat = combat;
			this.NodeLocationMapping = new Dictionary<CharacterNode.Locations, CharacterNode>();
			foreach (CharacterNode allNode in combat.allNodes)
			{
				// Dictionary.Add throws if two nodes share a Location, so each location must
				// appear only once in allNodes.
				this.NodeLocationMapping.Add(allNode.Location, allNode);
			}
			// These lookups also require every listed location to be present in allNodes, or
			// construction throws.
			this.AllyNodes = new List<CharacterNode>
			{
				this.NodeLocationMapping[CharacterNode.Locations.OpponentLeft],
				this.NodeLocationMapping[CharacterNode.Locations.OpponentRight],
				this.NodeLocationMapping[CharacterNode.Locations.OpponentTop],
				this.NodeLocationMapping[CharacterNode.Locations.OpponentBottom]
			};
			this.SpawnAllyNodes = new List<CharacterNode>
			{
				this.NodeLocationMapping[CharacterNode.Locations.OpponentTop],
				this.NodeLocationMapping[CharacterNode.Locations.OpponentBottom]
			};
			this.ObstacleNodes = new List<CharacterNode>
			{
				this.NodeLocationMapping[CharacterNode.Locations.ObstacleTop],
				this.NodeLocationMapping[CharacterNode.Locations.ObstacleMiddle],
				this.NodeLocationMapping[CharacterNode.Locations.ObstacleBottom]
			};
		}

		/// <summary>
		/// Returns a move for the character and, when mustProvideTarget is true, copies its targets
		/// into targetNodeList, which is cleared first and in that case must be non-null. Returns
		/// null when there is no character, no usable move or no target. forceMove indexes straight
		/// into the character's move list and skips CanMoveTrigger and weighting. The chosen move
		/// is stored as LastUsedMove so the next call can avoid repeating it.
		/// </summary>
		public CombatMoveData GetMove(Character character, List<CharacterNode> targetNodeList, int? forceMove = null, bool mustProvideTarget = true)
		{
			if (targetNodeList != null)
			{
				targetNodeList.Clear();
			}
			CombatAIManager._tempMoveList.Clear();
			if (character == null)
			{
				return null;
			}
			if (forceMove.HasValue)
			{
				if (CombatData.MoveData.ContainsKey(character.EntityType))
				{
					CombatAIManager._tempMoveList.Add(CombatData.MoveData[character.EntityType][forceMove.Value]);
				}
			}
			else if (CombatData.MoveData.ContainsKey(character.EntityType))
			{
				// Each move passing CanMoveTrigger is added Weighting times, so the random pick is
				// proportional to weight: with A weighted 3 and B weighted 1 the pool holds four
				// entries and A is drawn three times in four. A move with Weighting 0 never enters
				// the pool.
				foreach (CombatMoveData candidateMove in CombatData.MoveData[character.EntityType])
				{
					if (this.CanMoveTrigger(candidateMove, character))
					{
						for (int i = 0; i < candidateMove.Weighting; i++)
						{
							CombatAIManager._tempMoveList.Add(candidateMove);
						}
					}
				}
			}
			if (CombatAIManager._tempMoveList.Count == 0)
			{
				return null;
			}
			// A non-repeatable last move is dropped only when something else is left, and
			// List.Remove takes out a single copy: with A weighted 3, B weighted 1 and A used
			// last, A still holds two of the three entries.
			if (character.LastUsedMove != null && !character.LastUsedMove.CanRepeat && CombatAIManager._tempMoveList.Count > 1 && CombatAIManager._tempMoveList.Contains(character.LastUsedMove))
			{
				CombatAIManager._tempMoveList.Remove(character.LastUsedMove);
			}
			List<Character> livingOpponents = this.GetLivingOpponents(null);
			// Walking backwards keeps the indices valid after RemoveAt, and Count > 1 is checked
			// again on each step, so at least one entry survives even if every entry is a buff.
			for (int j = CombatAIManager._tempMoveList.Count - 1; j >= 0; j--)
			{
				CombatMoveData combatMoveData = CombatAIManager._tempMoveList[j];
				// Buff moves are dropped for the character at OpponentLeft, or whenever exactly
				// one opponent is alive.
				if (combatMoveData.IsBuff() && CombatAIManager._tempMoveList.Count > 1 && (character.Node.Location == CharacterNode.Locations.OpponentLeft || livingOpponents.Count == 1))
				{
					CombatAIManager._tempMoveList.RemoveAt(j);
				}
			}
			CombatMoveData chosenMove = CombatAIManager._tempMoveList.GetRandomItem<CombatMoveData>();
			// GetTargetNodes returns the shared scratch list, so its contents are copied into
			// targetNodeList with AddRange before anything else can clear it.
			List<CharacterNode> targetNodes = this.GetTargetNodes(chosenMove, character);
			if (mustProvideTarget)
			{
				if (targetNodes == null || targetNodes.Count == 0)
				{
					return null;
				}
				targetNodeList.AddRange(targetNodes);
			}
			character.LastUsedMove = chosenMove;
			GlobalObjectPool.Return<List<Character>>(livingOpponents);
			return chosenMove;
		}

		/// <summary>
		/// Maps an opponent slot to the player slot facing it: top to top, bottom to bottom, and
		/// both left and right to PlayerMiddle. Any other location gives null, which EnemyOpposite
		/// moves treat as having no target.
		/// </summary>
		public CharacterNode.Locations? GetEnemyOppositeLocation(Character character)
		{
			switch (character.Node.Location)
			{
			case CharacterNode.Locations.OpponentTop:
				return new CharacterNode.Locations?(CharacterNode.Locations.PlayerTop);
			case CharacterNode.Locations.OpponentBottom:
				return new CharacterNode.Locations?(CharacterNode.Locations.PlayerBottom);
			case CharacterNode.Locations.OpponentLeft:
				return new CharacterNode.Locations?(CharacterNode.Locations.PlayerMiddle);
			case CharacterNode.Locations.OpponentRight:
				return new CharacterNode.Locations?(CharacterNode.Locations.PlayerMiddle);
			default:
				return null;
			}
		}

		/// <summary>
		/// Decides whether a move is usable by the character right now, returning false at the
		/// first failed check. Target checks come first, then every entry of TriggerTypes, all of
		/// which must hold; a null TriggerTypes list adds no conditions.
		/// </summary>
		public bool CanMoveTrigger(CombatMoveData move, Character character)
		{
			// Counts occupied opponent-side nodes other than the character's own; with no
			// teammates, only damaging moves are allowed.
			int occupiedAllies = 0;
			using (List<CharacterNode>.Enumerator allyEnumerator = this.AllyNodes.GetEnumerator())
			{
				while (allyEnumerator.MoveNext())
				{
					CharacterNode allyNode = allyEnumerator.Current;
					if (allyNode != character.Node && !allyNode.IsNodeVacant())
					{
						occupiedAllies++;
					}
				}
			}
			if (occupiedAllies == 0 && !move.DoesDamage())
			{
				return false;
			}
			// For the Enemy, EnemyOpposite, SpawnAlly and Item types, these checks use the same
			// helpers and conditions that GetTargetNodes uses to resolve targets.
			if (move.TargetType == CombatTargetType.Enemy && this.GetPossibleTargetNodesForEnemy(character, false).Count == 0)
			{
				return false;
			}
			if (move.TargetType == CombatTargetType.EnemyOpposite)
			{
				CharacterNode.Locations? enemyOppositeLocation = this.GetEnemyOppositeLocation(character);
				if (!enemyOppositeLocation.HasValue)
				{
					return false;
				}
				CharacterNode characterNode = this.NodeLocationMapping[enemyOppositeLocation.Value];
				if (characterNode.IsNodeVacant())
				{
					return false;
				}
			}
			else
			{
				if (move.TargetType == CombatTargetType.SpawnAlly && this.GetEmptySpawnAllyNode() == null)
				{
					return false;
				}
				if (move.TargetType == CombatTargetType.Item && this.GetPossibleTargetNodesForEnemyItem(character).Count == 0)
				{
					return false;
				}
			}
			if (move.TriggerTypes == null)
			{
				return true;
			}
			using (List<CombatMoveTriggerType>.Enumerator triggerEnumerator = move.TriggerTypes.GetEnumerator())
			{
				while (triggerEnumerator.MoveNext())
				{
					switch (triggerEnumerator.Current)
					{
					// Fails only when HP is above TriggerValue, so HP equal to the threshold still
					// passes: with TriggerValue 5, HP 5 qualifies and HP 6 does not.
					case CombatMoveTriggerType.SelfHealthBelow:
						if (character.HP > move.TriggerValue.Value)
						{
							return false;
						}
						continue;
					// Passes when any opponent-side node holds a character other than the caller.
					case CombatMoveTriggerType.AlliesAlive:
					{
						bool allyAlive = false;
						using (List<CharacterNode>.Enumerator allyEnumerator = this.AllyNodes.GetEnumerator())
						{
							while (allyEnumerator.MoveNext())
							{
								Character ally = this.Combat.GetCharacter(allyEnumerator.Current.Location);
								if (ally != null && ally != character)
								{
									allyAlive = true;
								}
							}
						}
						if (!allyAlive)
						{
							return false;
						}
						continue;
					}
					case CombatMoveTriggerType.BarghestsAlive:
					{
						bool barghestAlive = false;
						using (List<CharacterNode>.Enumerator allyEnumerator = this.AllyNodes.GetEnumerator())
						{
							while (allyEnumerator.MoveNext())
							{
								Character ally = this.Combat.GetCharacter(allyEnumerator.Current.Location);
								if (ally != null && ally != character && ally.EntityType == CombatEntityType.Barghest)
								{
									barghestAlive = true;
								}
							}
						}
						if (!barghestAlive)
						{
							return false;
						}
						continue;
					}
					// Fails if a ForestHagTurret stands on any opponent-side node, so the move can
					// trigger only while none is present.
					case CombatMoveTriggerType.OnlyOneHagTurret:
					{
						int turretCount = 0;
						using (List<CharacterNode>.Enumerator allyEnumerator = this.AllyNodes.GetEnumerator())
						{
							while (allyEnumerator.MoveNext())
							{
								Character characterAtNode = allyEnumerator.Current.GetCharacterAtNode(true);
								if (characterAtNode != null && characterAtNode.EntityType == CombatEntityType.ForestHagTurret)
								{
									turretCount++;
								}
							}
						}
						if (turretCount > 0)
						{
							return false;
						}
						continue;
					}
					// Applies the same rule as above to Remnant characters.
					case CombatMoveTriggerType.OnlyOneRemnant:
					{
						int remnantCount = 0;
						using (List<CharacterNode>.Enumerator allyEnumerator = this.AllyNodes.GetEnumerator())
						{
							while (allyEnumerator.MoveNext())
							{
								Character characterAtNode = allyEnumerator.Current.GetCharacterAtNode(true);
								if (characterAtNode != null && characterAtNode.EntityType == CombatEntityType.Remnant)
								{
									remnantCount++;
								}
							}
						}
						if (remnantCount > 0)
						{
							return false;
						}
						continue;
					}
					// Passes only while the player's node holds no item.
					case CombatMoveTriggerType.PlayerNodeNoItem:
						if (this.Combat.Player.Node.Item != null)
						{
							return false;
						}
						continue;
					// Passes while the character has SummonAmmo left.
					case CombatMoveTriggerType.OnlyOneSummon:
						if (character.SummonAmmo <= 0)
						{
							return false;
						}
						continue;
					}
					// Handled cases end in continue, so only a trigger type missing from the
					// switch reaches this throw.
					throw new Exception(string.Format("Unhandled ability trigger type {0}", triggerEnumerator.Current));
				}
			}
			return true;
		}

		/// <summary>
		/// Adds the node at the location when a character occupies it; used to collect player-side
		/// targets.
		/// </summary>
		private void AddNodeIfOccupied(List<CharacterNode> list, CharacterNode.Locations location)
		{
			CharacterNode characterNode = this.NodeLocationMapping[location];
			if (!characterNode.IsNodeVacant())
			{
				list.Add(characterNode);
			}
		}

		/// <summary>
		/// Adds an obstacle node only if it holds no item and no other living opponent has it as
		/// TargetNode or GoToNode, so two opponents do not aim at the same node. The source
		/// character's own claim does not block it.
		/// </summary>
		private void AddNodeIfNoItem(List<CharacterNode> list, CharacterNode.Locations location, Character sourceCharacter)
		{
			CharacterNode characterNode = this.NodeLocationMapping[location];
			List<Character> livingOpponents = this.GetLivingOpponents(null);
			bool targeted = false;
			foreach (Character opponent in livingOpponents)
			{
				if ((opponent.TargetNode == characterNode || opponent.GoToNode == characterNode) && opponent != sourceCharacter)
				{
					targeted = true;
				}
			}
			if (characterNode.Item == null && !targeted)
			{
				list.Add(characterNode);
			}
			GlobalObjectPool.Return<List<Character>>(livingOpponents);
		}

		/// <summary>
		/// Returns the first vacant spawn node, top before bottom, or null when both are occupied.
		/// </summary>
		public CharacterNode GetEmptySpawnAllyNode()
		{
			foreach (CharacterNode spawnNode in this.SpawnAllyNodes)
			{
				if (spawnNode.IsNodeVacant())
				{
					return spawnNode;
				}
			}
			return null;
		}

		/// <summary>
		/// Lists the occupied player nodes the character can reach from its slot. Left reaches all
		/// three rows, top reaches top and middle, and bottom reaches middle and bottom; right
		/// reaches all three only for support attacks and none otherwise. Any other location
		/// throws, and the result is the shared scratch list.
		/// </summary>
		public List<CharacterNode> GetPossibleTargetNodesForEnemy(Character character, bool supportAttack = false)
		{
			CombatAIManager._tempNodeList.Clear();
			switch (character.Node.Location)
			{
			case CharacterNode.Locations.OpponentLeft:
				this.AddNodeIfOccupied(CombatAIManager._tempNodeList, CharacterNode.Locations.PlayerTop);
				this.AddNodeIfOccupied(CombatAIManager._tempNodeList, CharacterNode.Locations.PlayerMiddle);
				this.AddNodeIfOccupied(CombatAIManager._tempNodeList, CharacterNode.Locations.PlayerBottom);
				break;
			case CharacterNode.Locations.OpponentRight:
				if (supportAttack)
				{
					this.AddNodeIfOccupied(CombatAIManager._tempNodeList, CharacterNode.Locations.PlayerTop);
					this.AddNodeIfOccupied(CombatAIManager._tempNodeList, CharacterNode.Locations.PlayerMiddle);
					this.AddNodeIfOccupied(CombatAIManager._tempNodeList, CharacterNode.Locations.PlayerBottom);
				}
				break;
			case CharacterNode.Locations.OpponentTop:
				this.AddNodeIfOccupied(CombatAIManager._tempNodeList, CharacterNode.Locations.PlayerTop);
				this.AddNodeIfOccupied(CombatAIManager._tempNodeList, CharacterNode.Locations.PlayerMiddle);
				break;
			case CharacterNode.Locations.OpponentBottom:
				this.AddNodeIfOccupied(CombatAIManager._tempNodeList, CharacterNode.Locations.PlayerMiddle);
				this.AddNodeIfOccupied(CombatAIManager._tempNodeList, CharacterNode.Locations.PlayerBottom);
				break;
			default:
				throw new Exception(string.Format("Invalid character node location {0} for character {1}", character.Node.Location, character.EntityType));
			}
			return CombatAIManager._tempNodeList;
		}

		/// <summary>
		/// Lists obstacle nodes free for an item, using the same row reach as
		/// GetPossibleTargetNodesForEnemy except that OpponentRight always reaches all three; the
		/// result is the shared scratch list.
		/// </summary>
		public List<CharacterNode> GetPossibleTargetNodesForEnemyItem(Character character)
		{
			CombatAIManager._tempNodeList.Clear();
			switch (character.Node.Location)
			{
			case CharacterNode.Locations.OpponentLeft:
				this.AddNodeIfNoItem(CombatAIManager._tempNodeList, CharacterNode.Locations.ObstacleTop, character);
				this.AddNodeIfNoItem(CombatAIManager._tempNodeList, CharacterNode.Locations.ObstacleMiddle, character);
				this.AddNodeIfNoItem(CombatAIManager._tempNodeList, CharacterNode.Locations.ObstacleBottom, character);
				break;
			case CharacterNode.Locations.OpponentRight:
				this.AddNodeIfNoItem(CombatAIManager._tempNodeList, CharacterNode.Locations.ObstacleTop, character);
				this.AddNodeIfNoItem(CombatAIManager._tempNodeList, CharacterNode.Locations.ObstacleMiddle, character);
				this.AddNodeIfNoItem(CombatAIManager._tempNodeList, CharacterNode.Locations.ObstacleBottom, character);
				break;
			case CharacterNode.Locations.OpponentTop:
				this.AddNodeIfNoItem(CombatAIManager._tempNodeList, CharacterNode.Locations.ObstacleTop, character);
				this.AddNodeIfNoItem(CombatAIManager._tempNodeList, CharacterNode.Locations.ObstacleMiddle, character);
				break;
			case CharacterNode.Locations.OpponentBottom:
				this.AddNodeIfNoItem(CombatAIManager._tempNodeList, CharacterNode.Locations.ObstacleMiddle, character);
				this.AddNodeIfNoItem(CombatAIManager._tempNodeList, CharacterNode.Locations.ObstacleBottom, character);
				break;
			default:
				throw new Exception(string.Format("Invalid character node location {0} for character {1}", character.Node.Location, character.EntityType));
			}
			return CombatAIManager._tempNodeList;
		}

		/// <summary>
		/// Returns a pooled list of opponents that are not Dead and are not exclude; the caller
		/// must hand it back with GlobalObjectPool.Return.
		/// </summary>
		public List<Character> GetLivingOpponents(Character exclude = null)
		{
			List<Character> list = GlobalObjectPool<List<Character>>.Rent();
			// A rented list may still hold entries from its last use.
			list.Clear();
			using (List<Character>.Enumerator opponentEnumerator = this.Combat.opponents.GetEnumerator())
			{
				while (opponentEnumerator.MoveNext())
				{
					Character opponent = opponentEnumerator.Current;
					if (opponent != exclude && !opponent.Dead)
					{
						list.Add(opponent);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Resolves the targets for a move and returns them in the shared scratch list, which may
		/// be empty; single-target types reduce the candidates to one random node.
		/// </summary>
		public List<CharacterNode> GetTargetNodes(CombatMoveData move, Character character)
		{
			CombatAIManager._tempNodeList.Clear();
			CombatTargetType targetType = move.TargetType;
			switch (targetType)
			{
			case CombatTargetType.Enemy:
			case CombatTargetType.EnemySupportAttack:
			{
				List<CharacterNode> possibleTargetNodesForEnemy = this.GetPossibleTargetNodesForEnemy(character, move.TargetType == CombatTargetType.EnemySupportAttack);
				if (possibleTargetNodesForEnemy.Count > 0)
				{
					// The random pick is taken before the list is cleared, because the candidate
					// list and this result are the same scratch list.
					CharacterNode targetNode = possibleTargetNodesForEnemy.GetRandomItem<CharacterNode>();
					CombatAIManager._tempNodeList.Clear();
					CombatAIManager._tempNodeList.Add(targetNode);
				}
				break;
			}
			case CombatTargetType.EnemyOpposite:
			{
				CharacterNode.Locations? enemyOppositeLocation = this.GetEnemyOppositeLocation(character);
				if (enemyOppositeLocation.HasValue)
				{
					CharacterNode characterNode = this.NodeLocationMapping[enemyOppositeLocation.Value];
					if (!characterNode.IsNodeVacant())
					{
						CombatAIManager._tempNodeList.Add(characterNode);
					}
				}
				break;
			}
			case CombatTargetType.Item:
			{
				List<CharacterNode> possibleTargetNodesForEnemyItem = this.GetPossibleTargetNodesForEnemyItem(character);
				if (possibleTargetNodesForEnemyItem.Count > 0)
				{
					CharacterNode targetNode = possibleTargetNodesForEnemyItem.GetRandomItem<CharacterNode>();
					CombatAIManager._tempNodeList.Clear();
					CombatAIManager._tempNodeList.Add(targetNode);
				}
				break;
			}
			case CombatTargetType.AllItems:
			{
				// Copied first, because the helper returns the scratch list that is cleared on the
				// next line.
				List<CharacterNode> possibleTargetNodesForEnemyItem2 = new List<CharacterNode>(this.GetPossibleTargetNodesForEnemyItem(character));
				CombatAIManager._tempNodeList.Clear();
				// Only the full set of three obstacle nodes counts, and only OpponentLeft and
				// OpponentRight can reach all three; from top or bottom at most two come back, so
				// the result is empty.
				if (possibleTargetNodesForEnemyItem2.Count == 3)
				{
					CombatAIManager._tempNodeList.AddRange(possibleTargetNodesForEnemyItem2);
				}
				break;
			}
			case CombatTargetType.Self:
				CombatAIManager._tempNodeList.Add(character.Node);
				break;
			case CombatTargetType.Ally:
			{
				// Candidates are the nodes of every other entry in Combat.opponents.
				using (List<Character>.Enumerator opponentEnumerator = this.Combat.opponents.GetEnumerator())
				{
					while (opponentEnumerator.MoveNext())
					{
						Character opponent = opponentEnumerator.Current;
						if (opponent != character)
						{
							CombatAIManager._tempNodeList.Add(opponent.Node);
						}
					}
				}
				if (CombatAIManager._tempNodeList.Count > 0)
				{
					CharacterNode targetNode = CombatAIManager._tempNodeList.GetRandomItem<CharacterNode>();
					CombatAIManager._tempNodeList.Clear();
					CombatAIManager._tempNodeList.Add(targetNode);
				}
				break;
			}
			// Includes the caller's own node.
			case CombatTargetType.AllAllies:
			{
				using (List<Character>.Enumerator opponentEnumerator = this.Combat.opponents.GetEnumerator())
				{
					while (opponentEnumerator.MoveNext())
					{
						Character opponent = opponentEnumerator.Current;
						CombatAIManager._tempNodeList.Add(opponent.Node);
					}
				}
				break;
			}
			case CombatTargetType.SpawnAlly:
			{
				CharacterNode emptySpawnAllyNode = this.GetEmptySpawnAllyNode();
				if (emptySpawnAllyNode != null)
				{
					CombatAIManager._tempNodeList.Add(emptySpawnAllyNode);
				}
				break;
			}
			// Collects all opponent nodes plus every occupied player node.
			case CombatTargetType.All:
			{
				using (List<Character>.Enumerator opponentEnumerator = this.Combat.opponents.GetEnumerator())
				{
					while (opponentEnumerator.MoveNext())
					{
						Character opponent = opponentEnumerator.Current;
						CombatAIManager._tempNodeList.Add(opponent.Node);
					}
				}
				this.AddNodeIfOccupied(CombatAIManager._tempNodeList, CharacterNode.Locations.PlayerTop);
				this.AddNodeIfOccupied(CombatAIManager._tempNodeList, CharacterNode.Locations.PlayerMiddle);
				this.AddNodeIfOccupied(CombatAIManager._tempNodeList, CharacterNode.Locations.PlayerBottom);
				break;
			}
			default:
				// Reached for target types that have no case above.
				throw new Exception(string.Format("GetTargetNode couldn't find target node for {0}", move.CharacterMoveType));
			}
			return CombatAIManager._tempNodeList;
		}

		/// <summary>
		/// ConditionalAttribute removes calls to this method from builds without the DEBUG symbol.
		/// </summary>
		[Conditional("DEBUG")]
		public void DebugDraw(Combat combat, BaseGame game)
		{
			if (!CombatAIManager.CombatAIDebug)
			{
				return;
			}
			CombatAIManager._combatAIDebugSB.Clear();
			// Writes one line per node location, showing the occupant's EntityType or EMPTY.
			foreach (KeyValuePair<CharacterNode.Locations, CharacterNode> nodeEntry in this.NodeLocationMapping)
			{
				Character character = combat.GetCharacter(nodeEntry.Key);
				CombatAIManager._combatAIDebugSB.AppendLine(string.Format("{0}: {1}", nodeEntry.Key, (character == null) ? "EMPTY" : character.EntityType.ToString()));
			}
			game.DrawString(CombatAIManager._combatAIDebugSB.ToString(), new Vector2(25f, 200f), Color.White);
		}
	}
}
