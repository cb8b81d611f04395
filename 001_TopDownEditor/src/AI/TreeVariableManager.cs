/*
 * Reads and writes behaviour tree variables by name, either in one tree's State.Variables or in
 * the static SharedVariables seen by every tree. Each method chooses the dictionary with the
 * shared flag, then checks, removes, reads or writes the named entry. The readers differ in how
 * they treat a missing or mistyped value.
 */
namespace TopDownEditor.AI
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using MonoProtoFramework;

    public static class TreeVariableManager
    {
        public static Dictionary<string, object> SharedVariables = new Dictionary<string, object>();

        public static bool HasVariable(BehaviourTree tree, string variableName, bool shared)
        {
            if (shared)
            {
                return SharedVariables.ContainsKey(variableName);
            }

            return tree.State.Variables.ContainsKey(variableName);
        }

        public static void RemoveVariable(BehaviourTree tree, string variableName, bool shared)
        {
            if (shared)
            {
                SharedVariables.Remove(variableName);
            }
            else
            {
                tree.State.Variables.Remove(variableName);
            }
        }

        /// <summary>
        /// A missing name is stored as default(T), so later calls see it; for example, an unknown
        /// int name stores and returns 0. An entry of another type is converted with ConvertTo and
        /// not replaced.
        /// </summary>
        public static T GetOrAddVariable<T>(BehaviourTree tree, string variableName, bool shared)
        {
            var variables = tree.State.Variables;

            if (shared)
            {
                variables = SharedVariables;
            }

            if (!variables.TryGetValue(variableName, out var variable))
            {
                variable = default(T);

                variables[variableName] = variable;
            }

            switch (variable)
            {
                case T t: return t;
                default: return variable.ConvertTo<T>(true);
            }
        }

        /// <summary>
        /// Throws when the name is missing or the value does not implement IList. An existing empty
        /// list returns true.
        /// </summary>
        public static bool ListEmpty(BehaviourTree tree, string variableName, bool shared)
        {
            var variables = tree.State.Variables;

            if (shared)
            {
                variables = SharedVariables;
            }

            if (!variables.TryGetValue(variableName, out var variable))
            {
                throw new ArgumentException("Tree state variable doesn't exist " + variableName, nameof(variable));
            }

            switch (variable)
            {
                case IList list: return list.Count == 0;
                default: throw new ArgumentException("Tree state variable is not a list " + variableName, nameof(variable));
            }
        }

        /// <summary>
        /// By default both a missing name and a value of another type throw, and the two flags turn
        /// each case into default(T). A stored null never matches case T, so it counts as the wrong
        /// type.
        /// </summary>
        public static T GetVariable<T>(BehaviourTree tree, string variableName, bool shared, bool defaultWhenNotFound = false, bool defaultWhenNotType = false)
        {
            var variables = tree.State.Variables;

            if (shared)
            {
                variables = SharedVariables;
            }

            if (!variables.TryGetValue(variableName, out var variable))
            {
                if (defaultWhenNotFound)
                {
                    return default(T);
                }
                else
                {
                    throw new ArgumentException("Tree state variable doesn't exist " + variableName, nameof(variable));
                }
            }

            switch (variable)
            {
                case T t: return t;
                default:
                {
                    if (defaultWhenNotType)
                    {
                        return default(T);
                    }
                    else
                    {
                        throw new Exception("Tree state variable " + variableName + " is not a " + typeof(T).Name);
                    }
                }
            }
        }

        /// <summary>
        /// Creates or overwrites the entry with no check against the type of any existing value.
        /// </summary>
        public static void SetVariable<T>(T obj, BehaviourTree tree, string variableName, bool shared)
        {
            var variables = tree.State.Variables;

            if (shared)
            {
                variables = SharedVariables;
            }
            variables[variableName] = obj;
        }
    }
}
