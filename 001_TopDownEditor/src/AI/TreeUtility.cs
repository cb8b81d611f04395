/*
 * Helpers shared by behaviours: an integer comparison chosen by CompareVariableType, and lookups
 * that find a level region or a sim either directly or through a tree variable.
 */
namespace TopDownEditor.AI
{
    using MonoProtoFramework;
    using Steamworks;
    using TopDownEditor.AIEditor;
    using TopDownEditor.Editor;
    using Rectangle = Microsoft.Xna.Framework.Rectangle;
    using Vector2 = Microsoft.Xna.Framework.Vector2;
    using Vector4 = Microsoft.Xna.Framework.Vector4;

    public static class TreeUtility
    {
        /// <summary>
        /// A comparison type not handled here leaves pass false. For example, LessThanOrEqualTo
        /// with 3 and 3 passes.
        /// </summary>
        public static bool Compare(CompareVariableType comparisonType, int val1, int val2)
		{
            var pass = false;
			switch (comparisonType)
			{
				case CompareVariableType.EqualTo:
					pass = val1 == val2;
					break;

				case CompareVariableType.LessThan:
					pass = val1 < val2;
					break;

				case CompareVariableType.LessThanOrEqualTo:
					pass = val1 <= val2;
					break;

				case CompareVariableType.GreaterThan:
					pass = val1 > val2;
					break;

				case CompareVariableType.GreaterThanOrEqualTo:
					pass = val1 >= val2;
					break;
			}

			return pass;
		}

		public static LevelRegion GetLevelRegionByNameThenByVariable(
			BehaviourTree tree,
			string regionName,
			string regionVariableName = null,
			bool regionVariableShared = false)
		{
            LevelRegion region = null;
            // A non-empty region name wins and is looked up on the current map. The variable is
            // read only when the name is empty, and both empty gives null. A missing variable
            // throws from GetVariable.
            if (!string.IsNullOrEmpty(regionName))
            {
                region = LevelRegionManager.GetRegion(GameStatePlayGame.GetCurrentMapID(), regionName);
            }
            else
            {
                if (!string.IsNullOrEmpty(regionVariableName))
                {
                    region = TreeVariableManager.GetVariable<LevelRegion>(
                        tree,
                        regionVariableName,
                        regionVariableShared
                    );
                }
            }

            return region;
		}

		public static ScriptSimBase GetSimByVariableThenByID(
			BehaviourTree tree,
			string simVariableName,
			bool simVariableShared,
			int simID
		)
		{
            ScriptSimBase sim = null;

            // Here the variable takes precedence over the ID. A named but missing variable throws
            // from GetVariable instead of falling back to simID.
            if (!string.IsNullOrEmpty(simVariableName))
            {
                sim = TreeVariableManager.GetVariable<ScriptSimBase>(
                    tree,
                    simVariableName,
                    simVariableShared
                );
            }
            else
			{
				sim = SimManager.GetSimFromPermOrTempLists(simID);
			}

            return sim;
		}
	}
}
