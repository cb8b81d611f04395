/*
 * Keeps saved details of an animal and finds its live sim through UniqueID in the permanent sim
 * lookup. It sets a passing date from the animal type and birthdate, and derives the maximum age
 * from the two dates.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
	public class SavedAnimalInfo
	{
		public int UniqueID = -1;
		public int HappinessCumulative;
		public string Name;
		public Birthdate DOB;
		public Birthdate PassingDate;
		public int DaysHappy;
		public string RecreateString;

		internal void SetupPassingDate(AnimalType animalType)
		{
			// Stays -1 for types not listed, which leaves PassingDate unset. Since Next's upper
			// bound is exclusive, a cat, for example, gets 16 or 17 years.
			int yearsFromDOBtoPassingDate = -1;
			switch (animalType)
			{
				case AnimalType.Cat:
					yearsFromDOBtoPassingDate = BaseGame.randgenerator.Next(16, 18);
					break;
				case AnimalType.Dog:
					yearsFromDOBtoPassingDate = BaseGame.randgenerator.Next(16, 18);
					break;
				case AnimalType.Pig:
					yearsFromDOBtoPassingDate = BaseGame.randgenerator.Next(16, 18);
					break;
				case AnimalType.Sheep:
					yearsFromDOBtoPassingDate = BaseGame.randgenerator.Next(13, 15);
					break;
				case AnimalType.Chicken:
					yearsFromDOBtoPassingDate = BaseGame.randgenerator.Next(11, 13);
					break;
			}

			if(yearsFromDOBtoPassingDate != -1 && this.DOB != null)
			{
				// The passing date keeps the birth season and picks a random day from 1 to 13.
				this.PassingDate = new Birthdate(BaseGame.randgenerator.Next(1, 14), this.DOB.season, this.DOB.year + yearsFromDOBtoPassingDate);
			}
		}

		internal ScriptSim_Animal GetAnimal()
		{
			ScriptSim_Animal animalSim = SimManager.PermanentSimLookup.ContainsKey(this.UniqueID) ? SimManager.PermanentSimLookup[this.UniqueID] as ScriptSim_Animal : null;
			return animalSim;
		}

		/// <summary>
		/// Returns 999 when either date is missing. Otherwise it returns the difference in years;
		/// for example, birth year 3 and passing year 20 give 17.
		/// </summary>
		internal int GetMaxYearsOld()
		{
			if(this.PassingDate == null || this.DOB == null)
			{
				return 999;
			}
			return this.PassingDate.year - this.DOB.year;
		}
	}
}
