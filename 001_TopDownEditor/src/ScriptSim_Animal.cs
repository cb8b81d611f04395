/*
 * Scripted animal characters. The type value sets each animal's size, shadow, food tastes and
 * personality in Init, and drives a small per-type state machine in UpdateScript that pushes brain
 * orders once or in stages. Every constructor assigns the type, routine or scripted behaviour
 * first and only then calls Init, because Init's switch reads animalType. Shearing drops a pickup
 * onto the current map. Loot tables and bottling depend on the type, and character aging setups
 * together with saved data decide species and life stage.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor
{
	public class ScriptSim_Animal : ScriptSimBase
	{
		/// <summary>
		/// Step counter for UpdateScript. Each type's script acts only while the counter holds the
		/// value it expects and then increments it, so an action fires once rather than every
		/// frame.
		/// </summary>
		int scriptState = 0;
		/// <summary>
		/// The two constructors that take no type never assign this, so animals built through them
		/// are dogs.
		/// </summary>
		public AnimalType animalType = AnimalType.Dog;

		public bool HasWool = true;

		internal override bool IsType(string simType)
		{
			return simType == animalType.ToString();
		}

		internal static string[] GetTypes()
		{
			// Names are built by casting each index 0 to 4 to AnimalType, so the list follows the
			// enum's numeric values.
			string [] types = new string[5];

			for (int count = 0; count < types.Length; count++)
			{
				types[count] = ((AnimalType)count).ToString();
			}

			return types;
		}

		protected override int GetTypeID()
		{
			return (int)animalType;
		}

		internal override bool IsShearable()
		{
			return (animalType == AnimalType.Sheep);
		}

		public override void Shear()
		{
			// HasWool turns false after the first shear, so later calls on the same sheep do
			// nothing until something sets it back to true.
			if ((animalType == AnimalType.Sheep) && (HasWool))
			{
				GameStatePlayGame.player.eventsController.Add(EventType.SHEARED, 0);

				HasWool = false;

				PickupableObject wool = LootManager.GetNewPickupableBasedOnID(6);

				// The pickup starts at the animal's own location at 16 by 16. BounceAround then
				// moves it before it is added to the map as a dynamic object.
				wool.Location.X = moveComp.Location.X;
				wool.Location.Y = moveComp.Location.Y;
				wool.Location.Width = 16;
				wool.Location.Height = 16;

				wool.BounceAround();
				GameStatePlayGame.currentMap.AddDynamicGameObject(wool);
			}
		}

		protected override int GetLootTable()
		{
			// Only pigs and sheep have loot tables; every other type returns -1.
			if (animalType == AnimalType.Pig)
			{
				return 1;
			}
			else if (animalType == AnimalType.Sheep)
			{
				return 5;
			}

			return -1;
		}

		public ScriptSim_Animal(CharacterInfo inAnimInfo) : base()
		{
			ColorCoding = Color.Yellow;
			Init(0, 0, inAnimInfo);
		}

		protected internal override void UpdateScript()
		{
			// Sheep has no case here, so a sheep's script never advances.
			switch (animalType)
			{
				case AnimalType.Cat:
				{
					// Runs once: random talk is switched off and Idle goes on top of the brain
					// orders.
					if (scriptState == 0)
					{
						talkComponent.AllowRandomLines = false;

						BrainOrders.PushToTop<SimOrder_Idle>(null);

						scriptState++;
					}

					break;
				}
				case AnimalType.Dog:
				{
					// The dog steps through states 0 to 4. It sleeps idle, wakes and follows once
					// the player moves, fetches when the map holds any dynamic object, and then
					// plays ball once the fetch order is off the top. State 4 has no branch, so
					// ball play is where the script ends.
					if (scriptState == 0)
					{
						Sleeping = true;

						BrainOrders.PushToTop<SimOrder_Idle>(null);

						scriptState++;
					}
					else if (scriptState == 1)
					{
						if (GameStatePlayGame.player.MovementComp.MovedThisFrame)
						{
							Sleeping = false;
							talkComponent.ClearDialogue();

							scriptState++;
							BrainOrders.PushToTop<SimOrder_FollowPlayer>(null);
						}
					}

					else if (scriptState == 2)
					{
						// Any dynamic object on the map triggers the fetch, whatever it is.
						if (GameStatePlayGame.currentMap.DynamicGameObjects.Count > 0)
						{
							scriptState++;

							BrainOrders.PushToTop<SimOrder_GrabItemAndReturnToPlayer>(null);
						}
					}
					else if (scriptState == 3)
					{
						// Only the top order is checked, so this also passes if another order has
						// been pushed above the fetch.
						if (!BrainOrders.IsTop<SimOrder_GrabItemAndReturnToPlayer>())
						{
							BrainOrders.PushToTop<SimOrder_DogPlayBall>(null);
							scriptState++;
						}
					}

					break;
				}
				case AnimalType.Pig:
				{
					if (scriptState == 0)
					{
						talkComponent.AllowRandomLines = false;

						BrainOrders.PushToTop<SimOrder_ChaseFood>(null);
						// Get reads back the order just pushed, so the range of 80 applies to this
						// pig's chase.
						BrainOrders.Get<SimOrder_ChaseFood>().Range = 80;

						scriptState++;
					}

					break;
				}
				case AnimalType.Cow:
				{
					if (scriptState == 0)
					{
						talkComponent.AllowRandomLines = true;

						BrainOrders.PushToTop<SimOrder_Idle>(null);
						// Init sets the cow's speed to 0, so this fixed right-hand facing is the
						// one it keeps.
						moveComp.FacingDirection = new Vector2(1.0f, 0.0f);
						scriptState++;
					}

					break;
				}
			}
		}

		internal override void ReactToFollow()
		{

			Opinion.AddReaction(OpinionType.FOLLOW);
		}

		public override string ToString()
		{
			return "A " + animalType.ToString() + " Name:" + Name + "|" + CommonInternalSavedInfo();
		}

		internal override SpriteFont GetFont()
		{
			return MonoProtoFramework.GlobalFonts.FrightenedFont;
		}

		internal override bool CanPutInBottle(bool Enclosed)
		{
			if (animalType == AnimalType.Cow)
			{
				return true;
			}

			return false;
		}

		public ScriptSim_Animal(int x, int y, AnimalType type, CharacterInfo info) : base()
		{
			animalType = type;
			Init(x, y, info);
		}

		protected override void Init(int x, int y, CharacterInfo inAnimInfo)
		{
			// Base Init runs first so the components exist before the per-type settings below
			// change them.
			base.Init(x, y, inAnimInfo);

			Personality.AttacksPlayer = false;
			Personality.ChasesFood = true;

			// Speed 2 is the default; the pig branch lowers it to 1 and the cow branch to 0.
			moveComp.NormalSpeed = 2;

			switch (animalType)
			{
				case AnimalType.Cat:
				{
					moveComp.ChangeSize(64, 64, 50, 50);

					ShadowSize = new Point(42);
					ShadowOffset = new Point(12, 12);

					talkComponent.relativePosition = new Point(60, 30);

					FavouredFoodType = PickupType.MEAT;
					FavouredSpillType = SpillType.MILK;
					AttractedToBottleContent = BottleContent.MILK;

					ShowShadowAsleep = false;
					IsKillable = false;
					break;
				}
				case AnimalType.Dog:
				{
					moveComp.ChangeSize(64, 64, 50, 50);

					ShadowSize = new Point(48);
					ShadowOffset = new Point(10, 7);

					talkComponent.relativePosition = new Point(60, 30);

					FavouredFoodType = PickupType.MEAT;
					FavouredSpillType = SpillType.JAM;
					AttractedToBottleContent = BottleContent.JAM;

					IsKillable = false;
					break;
				}
				case AnimalType.Pig:
				{
					moveComp.ChangeSize(64, 64, 50, 50);

					FavouredSpillType = SpillType.JAM;

					ShadowSize = new Point(56);
					ShadowOffset = new Point(4, 6);

					talkComponent.relativePosition = new Point(60, 30);
					AttractedToBottleContent = BottleContent.JAM;

					// A new personality object replaces the one configured before the switch, so
					// the AttacksPlayer and ChasesFood values set above were applied to the old
					// object.
					Personality = new PigPersonality();
					moveComp.NormalSpeed = 1;
					break;
				}
				case AnimalType.Cow:
				{
					// The cow uses 128 and 100 where the other types use 64 and 50.
					moveComp.ChangeSize(128, 128, 100, 100);

					ShadowSize = new Point(128);
					ShadowOffset = new Point(-4, 5);

					talkComponent.relativePosition = new Point(80, 20);

					CanFloat = false;
					IsKillable = false;
					CanFollow = false;
					CanHitReact = false;

					Personality.ChasesFood = false;

					moveComp.NormalSpeed = 0;

					break;
				}
			}

			// This runs after the switch, so it receives the final personality object, including
			// the pig's replacement.
			Personality.Init(this);

			Name = "Animal" + animalType.ToString();
			SummaryInfo = "Hungry";
		}

		internal override string GetSuitableDialogue()
		{
			if (Sleeping)
			{
				return "ZzzzZzzz";
			}

			// With a positive count, Next(5) yields 0 to 4 and only 3 or 4 pass, so the
			// replacement text is used about two times in five. Otherwise the type's normal sound
			// follows.
			if (TourettesCount > 0)
			{
				if (MonoProtoFramework.BaseGame.randgenerator.Next(5) > 2)
				{
					return TextManager.GiveMeText("AnimalTourettes", true);
				}
			}

			switch(animalType)
			{
				case AnimalType.Cat:
				{
					return "Meow";
				}
				case AnimalType.Dog:
				{
					return "Woof";
				}
				case AnimalType.Pig:
				{
					return "Oink";
				}
				case AnimalType.Cow:
				{
					return "Moo";
				}
				case AnimalType.Sheep:
				{
					return "Baaa";
				}
				default:
				{
					return "I'm not a normal animal type";
				}
			}
		}

		internal void ReactToPet()
		{
			Opinion.AddReaction(OpinionType.HAPPY);
			// Only a left facing picks the left excited state; every other direction, up and down
			// included, uses the right one.
			if (MonoProtoFramework.BaseGame.GetDirectionFromVector(moveComp.FacingDirection) == MonoProtoFramework.StickDirection.LEFT)
			{
				TemporaryOverrideAnimState = AnimationState.LEFT_EXCITED;
			}
			else
			{
				TemporaryOverrideAnimState = AnimationState.RIGHT_EXCITED;
			}
		}

		/// <summary>
		/// Sets routine and scripted behaviour before Init.
		/// </summary>
		public ScriptSim_Animal(int x, int y, AnimalType type, CharacterInfo info, SimRoutine inRoutine, ScriptedBehaviours behaviour) : base()
		{
			animalType = type;
			routine = inRoutine;
			CurrentScriptedBehaviour = behaviour;
			Init(x, y, info);
		}

		public ScriptSim_Animal(CharacterInfo inAnimInfo, SimRoutine inRoutine) : base()
		{
			ColorCoding = Color.Yellow;
			routine = inRoutine;
			Init(0, 0, inAnimInfo);
		}

		/// <summary>
		/// On sale at a stall or auction; it is not the player's pet meanwhile.
		/// </summary>
		public bool ForSale;
		/// <summary>
		/// Ratings of 1 to 5 stars shown when it is sold.
		/// </summary>
		public int QualityRating = 1;
		public int SpeedRating = 1;

		internal void SetForSale()
		{
			ForSale = true;
			// Following stops as soon as the animal goes on sale; UnsetForSale does not restart
			// it.
			Personality.StopFollowing();
		}

		internal void UnsetForSale()
		{
			ForSale = false;
		}

		internal override string GetTypeName()
		{
			return animalType.ToString();
		}

		/// <summary>
		/// Species are character IDs; a young or old animal counts as its adult species.
		/// </summary>
		internal AnimalSpecies GetAnimalSpecies()
		{
			// When character info exists, it is looked up for an aging setup. An AdultID other
			// than -1 maps a young or old form to its adult; otherwise the current character ID is
			// cast directly. For example, a young form whose AdultID is 12 reports species 12.
			CharacterInfo info = AnimComp.GetFirstCharacterInfo();
			AgingSetup aging = info != null ? CharacterManager.GetAgingCharacter(info) : null;
			return (AnimalSpecies)(aging != null && aging.AdultID != -1 ? aging.AdultID : AnimComp.GetCharacterID());
		}

		/// <summary>
		/// Drawn with its young or old character rather than the adult one.
		/// </summary>
		internal bool IsOldOrYoung()
		{
			return GetSpriteLifeStage() != LifeStages.Adult;
		}

		/// <summary>
		/// Animals are young in their first year and old in the last two years of their
		/// lifespan.
		/// </summary>
		internal override LifeStages GetSpriteLifeStage()
		{
			int age = GetCurrentAge();
			// With no save data loaded, or no saved record for this ID, saved is null and the
			// Elder stage cannot be reached.
			SavedAnimalInfo saved = GameStatePlayGame.saveData?.PlayerData.GetAnimal(UniqueID);
			if (age < 1)
				return LifeStages.Baby;
			// For example, a maximum of 10 years makes ages 8 and above Elder. An age below 1
			// gives Baby whatever the saved data says.
			return saved != null && age >= saved.GetMaxYearsOld() - 2 ? LifeStages.Elder : LifeStages.Adult;
		}

		internal static AnimalSpecies GetRandomCat()
		{
			AnimalSpecies[] cats = { AnimalSpecies.OrangeCat, AnimalSpecies.BlackCat, AnimalSpecies.GreyCat, AnimalSpecies.WhiteCat };
			return cats[MonoProtoFramework.BaseGame.randgenerator.Next(cats.Length)];
		}

		internal static AnimalSpecies GetRandomDog()
		{
			AnimalSpecies[] dogs = { AnimalSpecies.Dog, AnimalSpecies.Pug };
			return dogs[MonoProtoFramework.BaseGame.randgenerator.Next(dogs.Length)];
		}

		internal static AnimalSpecies GetRandomSpeciesFromType(AnimalType type)
		{
			AnimalSpecies[] choices;
			switch (type)
			{
				case AnimalType.Cat: return GetRandomCat();
				case AnimalType.Dog: return GetRandomDog();
				case AnimalType.Pig: choices = new[] { AnimalSpecies.BrownPig, AnimalSpecies.BluePig, AnimalSpecies.PinkPig, AnimalSpecies.WhitePig }; break;
				case AnimalType.Sheep: choices = new[] { AnimalSpecies.Ram, AnimalSpecies.Ewe }; break;
				// Chickens have one species, taken as the index of the Chicken character in the
				// character list.
				case AnimalType.Chicken: return (AnimalSpecies)CharacterManager.Characters.IndexOf(CharacterManager.GetCharacter("Chicken"));
				// Cow and any other type fall back to Unknown.
				default: return AnimalSpecies.Unknown;
			}
			return choices[MonoProtoFramework.BaseGame.randgenerator.Next(choices.Length)];
		}

		/// <summary>
		/// A spot beside the animal for the sim to stand at, for example to pet it; it stays the
		/// sim's until ClearNearbyPosition.
		/// </summary>
		internal Point GetNearbyPosition(ScriptSimBase sim)
		{
			SetupNearbyController();
			// A spot this sim already holds is reused before a new one is assigned, so repeated
			// calls give the same offset. With no spot, the animal's own collision position is
			// returned.
			FollowPoint spot = nearbyController.GetFollowSpotForSim(sim) ?? nearbyController.AssignFollowSpot(sim);
			return moveComp.Collision.Location + (spot != null ? spot.RelativeOffset : Point.Zero);
		}

		internal void ClearNearbyPosition(ScriptSimBase sim)
		{
			// Does nothing while no spot controller exists.
			nearbyController?.RemoveFollowerFromSpot(sim);
		}

		internal void ReviveAndReturnHome()

		{
			Dead = false;
			floating = false;
			Health = 3;
			UseStartPosition();
		}
	}
}
