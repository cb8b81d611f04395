/*
 * Helpers for behaviour tree code: data folder paths built under BaseGame.DataPath, queries over
 * the current map's objects, and typed access to a tree's state variables. Each map query walks
 * one object list of GameStatePlayGame.currentMap once and fills a list taken from
 * GlobalObjectPool rather than one built with new. The variable accessors only read or replace
 * entries that already exist in tree.State.Variables and never add one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MonoProtoFramework;

namespace TopDownEditor.AI
{
    public static class BehaviourTreeUtility
    {
        #region Utility properties & methods

        /// <summary>
        /// Each folder below is rebuilt from BaseGame.DataPath on every read, so it follows any
        /// change to that path.
        /// </summary>
        public static string AIFolder { get => Path.Combine(BaseGame.DataPath, "AI"); }

        public static string BehaviourTreeFolder { get => Path.Combine(AIFolder, "BehaviourTrees"); }

        public static string ScriptedEventsFolder { get => Path.Combine(BaseGame.DataPath, "ScriptedEvents"); }

        public static string TreeTemplatesFolder { get => Path.Combine(BaseGame.DataPath, "EditorTree", "Templates"); }

        /// <summary>
        /// Returns the pickupable objects among the map's dynamic objects whose item lookup equals
        /// lookup, or an empty list when none match.
        /// </summary>
        public static List<PickupableObject> GetPickupableObjectsOnCurrentMap(ItemLookup lookup)
        {
            List<PickupableObject> list = GlobalObjectPool<List<PickupableObject>>.Rent();
            // A rented list may still hold entries from an earlier use, so it is emptied before
            // filling.
            list.Clear();
            using (List<ScriptableGameObject>.Enumerator enumerator = GameStatePlayGame.currentMap.DynamicGameObjects.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current is PickupableObject pickupableObject && pickupableObject.GetItemLookup() == lookup)
                    {
                        list.Add(pickupableObject);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Same walk as above, but the caller's predicate decides on each object's typeOfPickup.
        /// </summary>
        public static List<PickupableObject> GetPickupableObjectsOnCurrentMap(GameStatePlayGame.PreferredTypeCheck preferredTypeCheck)
        {
            List<PickupableObject> list = GlobalObjectPool<List<PickupableObject>>.Rent();
            list.Clear();
            using (List<ScriptableGameObject>.Enumerator enumerator = GameStatePlayGame.currentMap.DynamicGameObjects.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current is PickupableObject pickupableObject && preferredTypeCheck(pickupableObject.typeOfPickup))
                    {
                        list.Add(pickupableObject);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Same walk, keeping the objects that Component_Inventory.MatchesFilter accepts for
        /// filter.
        /// </summary>
        public static List<PickupableObject> GetPickupableObjectsOnCurrentMap(FilterForItems filter)
        {
            List<PickupableObject> list = GlobalObjectPool<List<PickupableObject>>.Rent();
            list.Clear();
            using (List<ScriptableGameObject>.Enumerator enumerator = GameStatePlayGame.currentMap.DynamicGameObjects.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current is PickupableObject pickupableObject && Component_Inventory.MatchesFilter(pickupableObject, filter, false))
                    {
                        list.Add(pickupableObject);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Unlike the pickup queries this walks GameObjects, not DynamicGameObjects, and both the
        /// marker type and the Active flag must match; for example (type, false) returns only the
        /// inactive markers of that type.
        /// </summary>
        public static List<ScriptObject_LevelMarker> GetLevelMarkersOnCurrentMap(MarkerType type, bool isActive)
        {
            List<ScriptObject_LevelMarker> list = GlobalObjectPool<List<ScriptObject_LevelMarker>>.Rent();
            list.Clear();
            using (List<ScriptableGameObject>.Enumerator enumerator = GameStatePlayGame.currentMap.GameObjects.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current is ScriptObject_LevelMarker levelMarker && levelMarker.typeOfMarker == type && levelMarker.Active == isActive)
                    {
                        list.Add(levelMarker);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Throws ArgumentException when the name is missing and a plain Exception when the stored
        /// value is not a T.
        /// </summary>
        public static T GetTreeVariable<T>(string variableName, BehaviourTree tree)
        {
            if (!tree.State.Variables.TryGetValue(variableName, out object storedValue))
            {
                throw new ArgumentException("Tree state variable doesn't exist " + variableName, "variable");
            }
            // A stored null fails this test for any T, so a variable holding null cannot be read
            // through this method.
            if (storedValue is T)
            {
                return (T)storedValue;
            }
            throw new Exception("Tree state variable " + variableName + " is not a " + typeof(T).Name);
        }

        /// <summary>
        /// Only replaces a variable that already exists, and only when its current value is already
        /// a T; one currently holding null fails the is-T check and so can never be set here.
        /// </summary>
        public static void SetTreeVariable<T>(string variableName, BehaviourTree tree, T newValue)
        {
            if (!tree.State.Variables.ContainsKey(variableName))
            {
                throw new ArgumentException("Tree state variable doesn't exist " + variableName, "variable");
            }
            object currentValue = tree.State.Variables[variableName];
            if (!(currentValue is T))
            {
                throw new Exception("Tree state variable " + variableName + " is not a " + typeof(T).Name);
            }
            tree.State.Variables[variableName] = newValue;
        }

        #endregion
    }
}
