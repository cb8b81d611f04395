/*
 * Builds the three children offered for adoption. UpdateChoices replaces the list, names each
 * child, and gives one of them, picked at random, the player's skin colour. GenerateKid fills in a
 * random birthdate, head, hair, skin and traits for a target age.
 */
using System.Collections.Generic;
using MonoProtoFramework;

namespace TopDownEditor
{
	public class Orphanage
	{
		public List<PlayerChild> Choices;

		internal void UpdateChoices()
		{
			this.Choices = new List<PlayerChild>(3);
			// Next's upper bound is exclusive, so these ages run 5 to 7 and the third child's 5 to
			// 16. The first two always get opposite genders, swapping with the parity of the
			// current year.
			this.Choices.Add(GenerateKid(BaseGame.randgenerator.Next(5, 8), GameStatePlayGame.CURRENT_YEAR % 2 == 0 ? Gender.Male : Gender.Female));
			this.Choices.Add(GenerateKid(BaseGame.randgenerator.Next(5, 8), GameStatePlayGame.CURRENT_YEAR % 2 != 0 ? Gender.Male : Gender.Female));
			this.Choices.Add(GenerateKid(BaseGame.randgenerator.Next(5, 17), BaseGame.randgenerator.Next(2) == 0 ? Gender.Male : Gender.Female));

			foreach(PlayerChild child in this.Choices)
			{
				child.Name = GameStatePlayGame.GenerationsManager.GetRandomFirstName(child.gender);
			}

			this.Choices[BaseGame.randgenerator.Next(3)].SkinColor = GameStatePlayGame.saveData.PlayerData.skinColor;
		}

		internal static PlayerChild GenerateKid(int ageToSet, Gender genderToSet)
		{
			PlayerChild newChild = new PlayerChild()
			{
				DOB = new Birthdate()
				{
					day = BaseGame.randgenerator.Next(1, 14),
					season = BaseGame.randgenerator.Next(1, 4),
					year = GameStatePlayGame.CURRENT_YEAR - ageToSet
				},
				gender = genderToSet,
				headtype = (ActiveAnimation.HeadVariant)BaseGame.randgenerator.Next(ActiveAnimation.MaxHeadVariant + 1),
				HairColor = BaseGame.randgenerator.Next(8),
				SkinColor = BaseGame.randgenerator.Next(8)
			};

			newChild.GenerateTraits();

			// Check for head variant above max
			if(newChild.headtype > (ActiveAnimation.HeadVariant)ActiveAnimation.MaxHeadVariant)
			{
				newChild.headtype = ActiveAnimation.HeadVariant.Head1;
			}
			// If the age computed from the random day and season differs from ageToSet, the year
			// is shifted by the difference. For example, a result of 6 when 7 was wanted moves the
			// year back by one.
			if(newChild.DOB.GetCurrentAgeAsOfToday() != ageToSet)
			{
				newChild.DOB.year += (newChild.DOB.GetCurrentAgeAsOfToday() - ageToSet);
			}
			return newChild;
		}
	}
}
