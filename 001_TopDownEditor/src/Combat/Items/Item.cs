/*
 * Base for pooled combat projectiles and objects placed on nodes: each kind has its own reuse
 * list, and each instance Get creates is added to the static Items list that is updated and drawn
 * every frame. Get either reuses an inactive instance of the requested kind or builds the matching
 * subclass, then BaseInit resets its per-use state and aims it at a node. Once BaseThrow records
 * the start point, BaseUpdate moves the item each frame according to its throw type and calls
 * ReachDestination when it arrives at or passes its target, while a landed lob bounces on its
 * node. Deactivate frees the item for reuse, and its trail keeps fading for up to TrailLength
 * frames before DrawObjects drops it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;
using System.Collections.Generic;

namespace TopDownEditor.Combat.Items
{
	internal abstract class Item : IDraw, IHittable
	{
		/// <summary>
		/// Margin in pixels added on every side of the camera rectangle before a flying item counts
		/// as out of bounds.
		/// </summary>
		protected const int LobbedItemHeight = 128;
		protected const int LobbedItemSpeed = 8;
		/// <summary>Frames in one second of combat.</summary>
		protected const int SECOND_SPEED = BaseGame.TargetFps;

		protected const string SpriteGroup = "Combat/Items";

		/// <summary>
		/// Every item Get constructs is appended here; StaticUpdate and DrawObjects walk this list,
		/// including items that are no longer alive.
		/// </summary>
		public static List<Item> Items = new List<Item>(64);
		/// <summary>
		/// Dictionary of combat item pools
		/// </summary>
		private static Dictionary<CombatItems, List<Item>> pool_combat = new Dictionary<CombatItems, List<Item>>(32);

		/// <summary>
		/// Reused buffer returned by DrawObjects; it is cleared on each call, so its contents hold
		/// only until the next call.
		/// </summary>
		private static List<IDraw> iDraws;

		/// <summary>
		/// Capacity of the trail, and the number of frames after Deactivate during which
		/// DrawObjects still returns the item so its trail can fade.
		/// </summary>
		private const int TrailLength = 16;

		public enum Animations
		{
			Idle,
			Throw,
			Thrown,
		}

		public enum Locations
		{
			/// <summary>
			/// Anywhere is default - character-hit via node locations
			/// </summary>
			Anywhere,

			/// <summary>
			/// Forcibly locks the item to the player node's middle(ish) during reflection
			/// </summary>
			Player,

			/// <summary>
			/// The node in combat, so +1 and -1 by the obstacle node
			/// </summary>
			Obstacle,

			/// <summary>
			/// Forcibly locks the item to the opponent node's middle(ish) during reflection
			/// </summary>
			Opponent,
		}

		public enum GroundTypes
		{
			None,
			Ground,
			Tall
		}

		/// <summary>
		/// Height within a node that this item "collides" with
		/// </summary>
		public enum CollisionZones
		{
			/// <summary>
			/// The item can only collide with characters & obstacles in the middle row
			/// </summary>
			Middle,

			/// <summary>
			/// The item can collide with characters in the side rows, as well obstacles & characters in the middle row
			/// </summary>
			Side,
		}

		public enum CombatItems
		{
			None,
			PickupableObject,
			DrainingPhial,
			LobStone,
			LobPoison,
			Bomb,
			FlameSlash,
			Arrow,
			FireStatueBall,
			ForestHagTurretAttackSeed,
			Bramble,
			CreepingVines,
			StickyBlob,
			TutorialBlock,
			CroakerSlime,
			SprigganBomb,
			LotteryTricket,
			RemnantSword,
			OgyrRock,
			OgyrStonewall,
			BarghestFireball,
			CircleOfTerror,
			EliteCircleOfTerror,
			BansheeOrb,
			EliteBansheeOrb,
			UserYum,
			UserStinkBomb,
			UserSpectralFlame,
			UserToughSkin,
			UserHealingCream,
			UserCleansingWater,
			UserBlesssedWater,
			UserBeeJar,
			FireArrowFlame,
			IceArrowIce,
			MoonArrow,
			PlayerTornado,
		}
		/// <summary>
		/// BaseUpdate moves Lob, ThrowPast and Fly items; Manual has no case there, so such an item
		/// only moves through its own Update.
		/// </summary>
		public enum ThrowTypes
		{
			Lob,
			ThrowPast,
			Fly,
			Manual,
		}

		public enum StepOnResults
		{
			Continue,
			Cancel,
			ForceMelee,
			HaltMovement,
		}

		public bool CanStepOnWhenPassed { get; protected set; }

		/// <summary>
		/// Creates one pool list per CombatItems value, so pool_combat[item] in Get finds a list
		/// for any enum value.
		/// </summary>
		static Item()
		{
			foreach (CombatItems item in Enum.GetValues(typeof(CombatItems)))
			{
				pool_combat.Add(item, new List<Item>(8));
			}

			iDraws = new List<IDraw>(8);
		}

		/// <summary>
		/// Deactivates every item in Items whether or not it is in use; nothing is removed from
		/// Items or from the pools.
		/// </summary>
		public static void ClearAll()
		{
			foreach (Item item in Items)
			{
				item.Deactivate();
			}
		}


		/// <summary> Retrieves an item from the pool of items not in use, or creates a new one if needed, and assigns it to the owning node. If an item pool_combat is assigned to an owner it will be locked and not returned again until the item has deactivated by reaching its target or otherwise. </summary>
		public static Item Get(Character owner, CombatMoveData move, CharacterNode node, CombatItems item, PickupableObject pickupableObject = null)
		{
			if (node == null) throw new Exception("Items must target a node");

			Item newItem = null;

			// Reuse needs an inactive instance whose PickupableObject is the same reference; since
			// Deactivate sets that reference to null, a request with no pickup matches any
			// inactive instance.
			foreach (Item poolItem in pool_combat[item])
			{
				if (!poolItem.ActiveInGame)
				{
					if (poolItem.PickupableObject == pickupableObject)
					{
						newItem = poolItem;
						break;
					}
				}
			}

			// No reusable instance, so the subclass for this kind is built and registered both in
			// its pool and in Items.
			if (newItem == null)
			{
				switch (item)
				{
					case CombatItems.Bomb: newItem = new Bomb(); break;
					case CombatItems.RemnantSword: newItem = new RemnantSword(); break;
					case CombatItems.OgyrStonewall: newItem = new OgyrStonewall(); break;
					case CombatItems.LobStone: newItem = new LobStone(); break;
					case CombatItems.OgyrRock: newItem = new OgyrRock(); break;
					case CombatItems.FlameSlash: newItem = new FlameSlash(); break;
					case CombatItems.PlayerTornado: newItem = new PlayerTornado(); break;
					// The red and green phials share the LobPhial class and differ only in the
					// colour passed in.
					case CombatItems.DrainingPhial: newItem = new LobPhial(LobPhial.PhialColors.Red); break;
					case CombatItems.LobPoison: newItem = new LobPhial(LobPhial.PhialColors.Green); break;
					case CombatItems.Arrow: newItem = new Arrow(); break;
					case CombatItems.MoonArrow: newItem = new Arrow(); break;
					case CombatItems.FireStatueBall: newItem = new FireStatueBall(); break;
					case CombatItems.ForestHagTurretAttackSeed: newItem = new ForestHagTurretSeed(); break;
					case CombatItems.Bramble: newItem = new Bramble(); break;
					case CombatItems.CreepingVines: newItem = new CreepingVines(); break;
					case CombatItems.StickyBlob: newItem = new StickyBlob(); break;
					case CombatItems.TutorialBlock: newItem = new TutorialBlock(); break;
					case CombatItems.CroakerSlime: newItem = new CroakerSlime(); break;
					case CombatItems.SprigganBomb: newItem = new SprigganBomb(); break;
					case CombatItems.LotteryTricket: newItem = new LotteryTricket(); break;
					case CombatItems.BarghestFireball: newItem = new BarghestFireball(); break;
					case CombatItems.CircleOfTerror: newItem = new CircleOfTerror(false); break;
					case CombatItems.EliteCircleOfTerror: newItem = new CircleOfTerror(true); break;
					case CombatItems.BansheeOrb: newItem = new BansheeOrb(false); break;
					case CombatItems.EliteBansheeOrb: newItem = new BansheeOrb(true); break;
					case CombatItems.FireArrowFlame: newItem = new FireArrowFlame(); break;
					case CombatItems.IceArrowIce: newItem = new IceArrowIce(); break;
					// Player items are chosen by the pickup's UniqueID read as an ItemLookup, so
					// pickupableObject must be non-null here; lookups not listed fall back to a
					// SelfUseItem wrapping a new PickupableObject built from the given one.
					case CombatItems.PickupableObject:
						switch ((ItemLookup)pickupableObject.UniqueID)
						{
							case ItemLookup.Yum: newItem = new User_Yum(); break;
							case ItemLookup.Stink_Bomb: newItem = new User_StinkBomb(); break;
							case ItemLookup.Flame_Phial: newItem = new User_SpectralFlame(); break;
							case ItemLookup.Bee_Jar: newItem = new User_JarBees(); break;
							case ItemLookup.Blessed_Water: newItem = new User_BlessedWater(); break;
							default: newItem = new SelfUseItem(item, new PickupableObject(pickupableObject)); break;
						}
						break;
				}
				pool_combat[item].Add(newItem);

				Items.Add(newItem);
			}

			// Assigned before BaseInit so that Init overrides can see the pickup for this use.
			newItem.PickupableObject = pickupableObject;
			newItem.BaseInit(owner, move, node);

			return newItem;
		}

		#region Update & Draw
		/// <summary>
		/// Returns alive items, whose framesDead stays 0, and dead ones still inside their
		/// TrailLength fade, each followed by any extra drawables it adds.
		/// </summary>
		internal static List<IDraw> DrawObjects()
		{
			iDraws.Clear();

			foreach (Item item in Items)
			{
				if (item.framesDead < TrailLength)
				{
					iDraws.Add(item);
					item.AdditionalDrawObjects(iDraws);

				}
			}

			return iDraws;
		}

		internal static void StaticUpdate()
		{
			// The indexed loop re-reads Count on each pass, so an item that Get adds during an
			// update is still updated this frame and no enumerator is broken by the change.
			for (int i = 0; i < Items.Count; i++)
			{
				Items[i].BaseUpdate();
			}
		}
		#endregion
		#region Common item fields
		private CombatWeaponTypes weaponType;
		private bool renderTrail;
		#endregion

		protected CombatAbilityResults ApplyAbility()
		{
			return CombatStatsManager.ApplyAbility(Move, Owner, Node);
		}

		protected void ApplyPlayerItem()
		{
			CombatStatsManager.ApplyPlayerItem(Node, PickupableObject);
		}

		/// <summary>
		/// framesDead is reset to 0 in BaseInit and only grows while the item is not alive, so this
		/// is true exactly while alive; a deactivated item can be reused by Get straight away, even
		/// in the middle of its fade.
		/// </summary>
		public bool ActiveInGame => alive && framesDead <= TrailLength;
		protected CombatMoveData Move { get; set; }
		public CollisionZones CollisionZone { get; private set; }
		public bool Thrown { get; private set; }
		protected int Frames { get; private set; }
		protected int FramesLanded { get; private set; }

		public NewSprite Sprite { get; protected set; }

		public Vector2 Position { get; set; }
		/// <summary>
		/// Set by LandOnNode; a landed Lob item is pinned to its node and runs the bounce physics,
		/// and CharacterStepOnBase forwards step-ons only once this is true.
		/// </summary>
		protected bool landed;
		protected bool alive;
		public bool Visible { get; set; }
		/// <summary> How this item should react to ground. Tall moves past the ground target location up an amount regardless of distance </summary>
		public GroundTypes GroundType { get; private set; }
		public CharacterNode Node { get; set; }
		public Character Owner { get; private set; }
		/// <summary>
		/// Added to the node's BasePosition each frame to give the point the item travels toward or
		/// rests on.
		/// </summary>
		protected Vector2 NodeOffset;
		public CombatItems CombatItem { get; private set; }
		/// <summary>
		/// Frames since deactivation; it drives the trail fade in Draw and the cutoffs in
		/// DrawObjects and AddTrail.
		/// </summary>
		private int framesDead;
		/// <summary>
		/// Distance moved along the throw, capped at the path length the branch uses so that the
		/// arc ratio stays within 0 to 1.
		/// </summary>
		private float distanceTravelled;
		protected float speed;
		protected bool DrawPickupableObject { get; set; }
		public PickupableObject PickupableObject { get; protected set; }
		public Locations ForcedLocation { get; protected set; }
		protected string bounceSound;
		/// <summary>
		/// Travel direction for ThrowPast and Fly, fixed in BaseThrow and recomputed in Reflect.
		/// </summary>
		private float angle;
		/// <summary>
		/// Peak of the sine arc in pixels; height reaches -maxHeight, which is upward, at the
		/// middle of the path.
		/// </summary>
		private int maxHeight;
		/// <summary>
		/// Height returned to the item by offset, lets us start <startOffset> lower
		/// </summary>
		protected int startHeightOffset;
		/// <summary>
		/// The start and end height offsets of a ThrowPast path, interpolated linearly; Reflect
		/// swaps them so a returned item travels back between the same heights.
		/// </summary>
		protected int endHeightOffset;
		protected float targetLocationHeightOffset;
		/// <summary>
		/// Vertical draw offset added to Position; negative values lift the sprite above its ground
		/// position.
		/// </summary>
		protected float height;
		protected Vector2 throwFromPosition;
		private Vector2 bounceOffset;
		private Vector2 bounceVelocity;
		/// <summary>
		/// Allocated only when renderTrail is set; Draw and BaseUpdate touch it only under that
		/// flag.
		/// </summary>
		private List<Vector2> trail;

		private ThrowTypes throwType;
		public bool BlocksNode { get; protected set; } = true;
		public int StepOnCollisionRadius { get; protected set; } = 24;
		protected DrawLayer DrawLayer = TopDownEditor.DrawLayer.PLAYER;
		/// <summary>
		/// Will the item arch over its height for throws
		/// </summary>
		protected bool archHeight = true;

		/// <summary>
		/// A target that holds a character counts as reached this many pixels early, and a flying
		/// item counts as past its target this far before it.
		/// </summary>
		protected float ownCollisionRadius = 16;
		protected bool ReachedDestination;
		protected bool PassedTarget;

		protected abstract void ResetForPool();
		protected virtual void Throw() { }
		protected virtual void Update() { }
		public virtual void AdditionalDrawObjects(List<IDraw> iDraws) { }
		/// <summary>
		/// Default arrival: does nothing without a Move or when the node is empty; otherwise it
		/// hits the character there with this item's weapon type, leaves the item alive on a miss,
		/// reflects it on a parry with the parrying character as the new owner, and deactivates it
		/// on any other result.
		/// </summary>
		protected virtual void ReachDestination()
		{
			if (Move != null)
			{
				Character hitChar = Node.GetCharacterAtNode(true);
				if (hitChar != null)
				{
					CombatHitTypes value = hitChar.Hit(Move, ApplyAbility(), weaponType, null, this, HitKnockbacks.Normal, 0f, 1f, false, true);
					switch(value)
					{
						case CombatHitTypes.Miss: break;
						case CombatHitTypes.Parry: Reflect(Node.GetCharacterAtNode(true)); break;
						default: Deactivate(); break;
					}
				}
			}
		}

		protected virtual void Init() { }

		public abstract void SetAnimation(Animations animation, int? frame = null, bool loop = false);

		/// <summary>
		/// Items still in the air let characters pass; only landed items get a say through
		/// CharacterStepOn.
		/// </summary>
		public StepOnResults CharacterStepOnBase(Character character) { return landed ? CharacterStepOn(character) : StepOnResults.Continue; }

		protected virtual StepOnResults CharacterStepOn(Character character) { return StepOnResults.Continue; }

		public virtual CombatHitTypes Hit(
			CombatMoveData move,
			CombatAbilityResults result,
			CombatWeaponTypes type,
			Character byChar = null,
			Item byItem = null,
			HitKnockbacks knockbackType = HitKnockbacks.Normal,
			float hitPitch = 0f,
			float knockbackMultiplier = 0f,
			bool ignoreDistance = false,
			bool hitStop = true)
		{

			// Items (rocks etc) can now be hit, but nothing happens to them for now
			return CombatHitTypes.Miss;

		}

		/// <summary>
		/// height is the arc peak and speed the pixels moved per frame; the sprite is drawn at
		/// double scale around its centre.
		/// </summary>
		protected Item(CombatItems item, int height, int speed, bool renderTrail, GroundTypes groundType, ThrowTypes throwType, CombatWeaponTypes weaponType, CollisionZones collisionZone = CollisionZones.Middle)
		{
			CombatItem = item;
			this.throwType = throwType;
			GroundType = groundType;
			this.weaponType = weaponType;
			CollisionZone = collisionZone;
			Sprite = new NewSprite(2f).SetOrigin(NewSprite.Origins.MiddleCenter);
			this.maxHeight = height;
			this.speed = speed;
			this.renderTrail = renderTrail;
			if (renderTrail)
			{
				trail = new List<Vector2>(TrailLength);
			}
		}

		/// <summary>
		/// Resets every per-use field so a pooled instance starts like a new one; Position is
		/// parked off-screen at (-32, -32) until the caller places it, and Init runs last so
		/// overrides see the reset state.
		/// </summary>
		public void BaseInit(Character owner, CombatMoveData move, CharacterNode node)
		{
			Owner = owner;
			Move = move;
			alive = true;
			Thrown = false;
			landed = false;
			SetNode(node);
			bounceOffset = Vector2.Zero;
			bounceVelocity = Vector2.Zero;
			framesDead = 0;
			distanceTravelled = 0;
			Frames = 0;
			FramesLanded = 0;
			if (trail != null)
			{
				trail.Clear();
			}
			height = 0;
			Visible = true;
			PassedTarget = false;
			ReachedDestination = false;
			Position = new Vector2(-32);
			Init();
		}

		/// <summary>
		/// OpponentRight is redirected to OpponentLeft unless allowed, then ForcedLocation remaps
		/// the node: with Player forced, ObstacleMiddle or OpponentLeft becomes PlayerMiddle, and
		/// with Opponent forced, PlayerBottom becomes OpponentBottom. ForcedLocation must already
		/// be set when BaseInit calls this.
		/// </summary>
		public void SetNode(CharacterNode node, bool canBeOpponentRight = false)
		{
			if (node.Location == CharacterNode.Locations.OpponentRight && !canBeOpponentRight)
			{
				node = Combat.Instance.GetNode(CharacterNode.Locations.OpponentLeft);
			}

			switch (ForcedLocation)
			{
				case Locations.Player:

					// If flat node over characters
					if (node.Location == CharacterNode.Locations.ObstacleTop || node.Location == CharacterNode.Locations.OpponentTop)
					{
						Node = Combat.Instance.GetNode(CharacterNode.Locations.PlayerTop);
					}

					// If flat node over characters
					else if (node.Location == CharacterNode.Locations.ObstacleMiddle || node.Location == CharacterNode.Locations.OpponentLeft || node.Location == CharacterNode.Locations.OpponentRight)
					{
						Node = Combat.Instance.GetNode(CharacterNode.Locations.PlayerMiddle);
					}

					// If flat node over characters
					else if (node.Location == CharacterNode.Locations.ObstacleBottom || node.Location == CharacterNode.Locations.OpponentBottom)
					{
						Node = Combat.Instance.GetNode(CharacterNode.Locations.PlayerBottom);
					}

					// If proper node
					else
					{
						Node = node;
					}
					break;

				case Locations.Obstacle:
					// Obstacle forcing uses the obstacle node that the given node reports.
					Node = node.GetObstacleNode();
					break;

				case Locations.Opponent:

					if (node.Location == CharacterNode.Locations.ObstacleTop || node.Location == CharacterNode.Locations.PlayerTop)
					{
						Node = Combat.Instance.GetNode(CharacterNode.Locations.OpponentTop);
					}

					// If flat node over characters
					else if (node.Location == CharacterNode.Locations.ObstacleMiddle || node.Location == CharacterNode.Locations.PlayerMiddle)
					{
						Node = Combat.Instance.GetNode(CharacterNode.Locations.OpponentLeft);
					}

					// If flat node over characters
					else if (node.Location == CharacterNode.Locations.ObstacleBottom || node.Location == CharacterNode.Locations.PlayerBottom)
					{
						Node = Combat.Instance.GetNode(CharacterNode.Locations.OpponentBottom);
					}

					// If proper node
					else
					{
						Node = node;
					}
					break;

				default:
					Node = node;
					break;
			}
		}

		public void SetAnimationFrame(int frame) { Sprite.Animation.SetFrame(frame, Sprite); }

		public void SetDefaultAnimation() { SetAnimation(Animations.Thrown, null, true); }

		/// <summary> Sets the item into the state to thrown back to the node it came from with the previous node becoming the target </summary>
		public void Reflect(Character newOwner)
		{
			CharacterNode targetNode = Node;
			// The old owner's node becomes the new target, so it has to be read before Owner is
			// replaced.
			Node = Owner.Node;
			Owner = newOwner;

			// Travel restarts from the current position with a fresh angle toward the new target,
			// so the item heads back and can reach or pass its target again.
			throwFromPosition = Position;
			distanceTravelled = 0;
			PassedTarget = false;
			ReachedDestination = false;
			angle = VectorMath.AngleBetween(Position, Node.BasePosition);
			int y = startHeightOffset;
			startHeightOffset = endHeightOffset;
			endHeightOffset = y;
		}

		/// <summary>
		/// Clears the node, owner and pickup references and calls the subclass reset; from the next
		/// BaseUpdate framesDead starts counting so the trail can fade.
		/// </summary>
		public void Deactivate()
		{
			alive = false;
			Node = null;
			Owner = null;
			this.PickupableObject = null;
			ResetForPool();
		}

		/// <summary>
		/// Only the first call after BaseInit applies the offset, records the start point and aims;
		/// later calls just run the Throw hook again. The aim point is raised by the current height
		/// plus targetLocationHeightOffset, since negative Y is up.
		/// </summary>
		public void BaseThrow(Vector2? throwFromOffset = null)
		{
			if (!Thrown)
			{
				if (throwFromOffset.HasValue)
					Position += throwFromOffset.Value;

				throwFromPosition = Position;
				angle = VectorMath.AngleBetween(Position, Node.BasePosition + new Vector2(0, (-height - targetLocationHeightOffset)));
				Thrown = true;
			}

			Throw();
		}


		public void BaseUpdate()
		{
			if (alive)
			{
				Vector2 nodePosition = Node.BasePosition + NodeOffset;
				switch (throwType)
				{
					case ThrowTypes.Lob:
						if (landed)
						{
							// A landed lob rides its node and bounces: gravity adds 0.4 to the
							// vertical speed each frame, and on touching the ground a fall faster
							// than 2 bounces back at a third of its speed, so 6 becomes -1.98 with
							// sound volume 0.99; slower falls stop.
							Position = nodePosition;

							bounceOffset += bounceVelocity;
							bounceVelocity.Y += 0.4f;

							// Hit ground
							if (bounceOffset.Y > 0f)
							{
								bounceOffset.Y = 0;
								// Bounce again
								if (bounceVelocity.Y > 2f)
								{
									bounceVelocity.Y *= -0.33f;
									if (bounceSound != null)
									{
										SoundManager.PlayTracked(bounceSound, Position, MathHelper.Clamp(Math.Abs(bounceVelocity.Y / 2f), 0f, 1f), 0f, false, null);
									}
								}
								// Stop bouncing
								else
								{
									bounceVelocity.Y = 0;
								}
							}
						}
						else if (Thrown)
						{
							// Straight-line travel toward the node with a sine arc, on the line at
							// ratio 0 and 1 and maxHeight up at 0.5. A 200 pixel path at speed 18
							// arrives in 12 frames: 11 steps reach 198 and the 12th is capped at
							// 200.
							float distance = Vector2.Distance(throwFromPosition, nodePosition);

							distanceTravelled = Math.Min(distanceTravelled + speed, distance);
							float ratio = distanceTravelled / distance;
							Position = throwFromPosition + VectorMath.Move(VectorMath.AngleBetween(throwFromPosition, nodePosition), distanceTravelled);
							height = ((float)Math.Sin(ratio * (float)Math.PI)) * -maxHeight;

							if (!ReachedDestination)
							{
								// With a character on the node the arrival fires
								// ownCollisionRadius pixels early so the item meets the body;
								// ReachedDestination makes it fire only once.
								Character character = Node.GetCharacterAtNode(true);

								// Hit passthrough character or reached target with no character
								if ((character == null && distanceTravelled >= distance) || (character != null && distanceTravelled >= distance - ownCollisionRadius))
								{
									ReachedDestination = true;
									ReachDestination();
								}
							}
						}
						break;

					case ThrowTypes.ThrowPast:
					case ThrowTypes.Fly:
						// Moving
						if (Thrown)
						{
							// Fly and ThrowPast keep moving along the fixed angle after the
							// target, so they pass through it.
							Position += VectorMath.Move(angle, speed);

							// Has passed target
							if (!PassedTarget && Vector2.Distance(Position, Owner.Node.BasePosition) > Vector2.Distance(Owner.Node.BasePosition, nodePosition) - ownCollisionRadius)
							{
								PassedTarget = true;
								ReachDestination();
								// If not alive, reachdestination has de-activated this item
								if (!alive) break;
							}

							// Out of bounds
							Rectangle rect = BaseGame.CameraWindowRect;
							rect.Inflate(LobbedItemHeight, LobbedItemHeight);
							if (!rect.Contains(Position))
							{
								Deactivate();
							}
							
							// alive is checked again because the bounds test may have just
							// deactivated the item and cleared Owner.
							if (alive && throwType == ThrowTypes.ThrowPast)
							{
								// The arc spans twice the start-to-target distance so its peak
								// falls over the target: with 150 pixels to the target the ratio
								// there is 0.5, and height is -maxHeight plus the midpoint of
								// -startHeightOffset and -endHeightOffset.
								float distance = Vector2.Distance(throwFromPosition, nodePosition)*2;

								distanceTravelled = Math.Min(distanceTravelled + speed, distance);
								float ratio = distanceTravelled / distance;

								if (archHeight)
								{
									height = ((float)Math.Sin(ratio * (float)Math.PI)) * -maxHeight + MathHelper.Lerp(-startHeightOffset, -endHeightOffset, ratio);
								}
								else
								{
									height = MathHelper.Lerp(-startHeightOffset, -endHeightOffset, ratio);
								}

								// Is it outside of bounds
								if (PassedTarget)
								{
									// Past the target, the item is dropped once it is more than
									// twice the owner-to-target distance from the owner's node.
									if (Vector2.Distance(Position, Owner.Node.BasePosition) > (Vector2.Distance(Owner.Node.BasePosition, nodePosition)) * 2)
									{
										Deactivate();
									}
								}
							}
						}
						break;
				}
			}
			else
			{
				framesDead++;
			}

			// Deactivate leaves Thrown set, so dead items keep calling AddTrail, which itself
			// stops after TrailLength frames dead.
			if (Thrown && renderTrail && framesDead < 60)
			{
				AddTrail();
			}

			if (alive)
			{
				// The subclass Update runs before the sprite is moved, so changes it makes to
				// Position or height show this frame.
				Update();
				Sprite.Update(Position + bounceOffset + new Vector2(0f, height));
				Frames++;
				if (landed)
				{
					FramesLanded++;
				}
			}
		}

		/// <summary> Add a position to the fake trail list </summary>
		protected void AddTrail(bool valid = true, int additionalFramesDead = 0)
		{
			if (framesDead >= TrailLength)
			{
				return;
			}

			if (trail.Count >= TrailLength)
			{
				trail.RemoveAt(0);
			}
			trail.Add((alive && valid) ? (Position + bounceOffset + new Vector2(0f, height)) : new Vector2(-128f - (framesDead + additionalFramesDead) * speed));
		}


		/// <summary>
		/// Sets the landed bounce velocity; it only takes effect through the Lob branch of
		/// BaseUpdate once the item has landed.
		/// </summary>
		public void Bounce(Vector2 bounce)
		{
			bounceVelocity = bounce;
		}

		/// <summary>
		/// A node holds one item: if another is already there this one deactivates and reports
		/// false; otherwise it is marked thrown and landed, which switches the Lob branch to bounce
		/// physics, and the bounce sound plays at full volume.
		/// </summary>
		public bool LandOnNode()
		{
			if (Node?.Item != null && Node.Item != this)
			{
				Deactivate();
				return false;
			}

			Thrown = true;
			landed = true;
			if (bounceSound != null)
			{
				SoundManager.PlayTracked(this.bounceSound, this.Position, 1f, 0f, false, null);
			}

			return true;
		}

		protected void Miss()
		{
		}

		PaletteSwapInstance IDraw.PaletteSwapInstance()
		{
			return null;
		}

		public int GetAddress()
		{
			return 0;
		}
		public virtual int GetMaxHeight()
		{
			return (int)Position.Y + (int)height - (int)bounceOffset.Y;
		}

		public int GetLayer()
		{
			return (int)DrawLayer;
		}

		protected virtual void DrawChild(BaseGame game) { }

		public void Draw(BaseGame game)
		{
			if (!Visible) return;
			// Trail drawing overwrites the sprite's rotation, colour and scale, so rotation is
			// saved here and the live draw below resets scale and, when there is a trail, colour.
			float rotation = Sprite.Rotation;

			if (renderTrail && trail.Count > 0)
			{
				Renderer.RestartSpriteBatch_SolidColor();

				float lastAlpha = 1;
				// Fake trail
				for (int i = trail.Count - 1 + framesDead; i > 0 && lastAlpha > 0; i--)
				{
					if (i >= trail.Count)
					{
						lastAlpha -= 1f / TrailLength;
					}
					else
					{
						Vector2 start = trail[i];
						Vector2 end = trail[i - 1];
						float distance = Vector2.Distance(start, end);
						float dif = distance;

						// Each segment is stamped every 2 pixels from the newer point toward the
						// older one, losing 1/(TrailLength × speed) alpha per stamp; segments of 2
						// pixels or less, or 128 or more, draw nothing.
						while (dif > (2f) && dif < 128)
						{
							float angle = VectorMath.AngleBetween(start, end);
							start += VectorMath.Move(angle, 2f);
							dif = Vector2.Distance(start, end);

							lastAlpha -= 1f / TrailLength / speed;
							if (lastAlpha < 0)
							{
								break;
							}

							Sprite.Rotation = angle;
							Sprite.Color = Color.White * lastAlpha * lastAlpha * 0.05f;
							Sprite.SetScale(new Vector2(lastAlpha * 1.75f));
							Sprite.SetPosition(start);
							Sprite.Draw();
						}
					}
				}
				Renderer.RestartSpriteBatch(true, null, null, true);
			}

			Sprite.Rotation = rotation;
			if (alive)
			{
				Sprite.SetScale(new Vector2(2f));
				if (renderTrail)
					Sprite.Color = Color.White;
				Sprite.SetPosition(Position + bounceOffset + new Vector2(0f, height));
				Sprite.Draw();
				// The carried pickup is drawn centred on the sprite by moving its rectangle back
				// by half its size.
				if (DrawPickupableObject && PickupableObject != null)
				{
					PickupableObject.Location.Location = Sprite.drawPosition.ToPoint();
					PickupableObject.Location.Location -= PickupableObject.Location.Size / new Point(2);
					PickupableObject?.Draw(game);
				}
			}
			DrawChild(game);
		}

		public bool IsOnScreen()
		{
			return Visible;
		}

		public void DrawPartial(BaseGame game, int mistHeight)
		{

		}
	}
}
