/*
 * Keeps a global registry of behaviour trees with no duplicates and broadcasts AI events to them.
 * Load clears both the registry and the shared tree variables. TriggerEvent adds a new AIEvent,
 * with optional data, to the state of every registered tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor;

namespace TopDownEditor
{
    public static class BehaviourTreeManager
    {
        public static List<AI.BehaviourTree> BehaviourTrees = new List<AI.BehaviourTree>();

        public static void Load()
        {
            AI.TreeVariableManager.SharedVariables.Clear();
            BehaviourTrees.Clear();
        }

        public static void AddTree(AI.BehaviourTree tree)
        {
            if (!BehaviourTrees.Contains(tree))
                BehaviourTrees.Add(tree);
        }

        public static void TriggerEvent(AI.AIEventType eventType, object data = null)
        {
            foreach (AI.BehaviourTree tree in BehaviourTrees)
            {
                // Each tree gets its own AIEvent instance, but every instance refers to the same
                // data object.
                tree.State.Events.Add(new AI.AIEvent() { Type = eventType, Data = data });
            }
        }
    }
}
