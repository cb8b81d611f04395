/*
 * Loads behaviour tree definitions from JSON and turns them into runtime trees. The static
 * constructor fills BehaviourTrees, keyed by tree name, from the .json files in the behaviour tree
 * folder, and Build can look a tree up by that name. Both Build overloads and BuildScriptedEvent
 * build the root chain and the unconnected nodes through BuildBehaviour, then register the tree
 * with BehaviourTreeManager. BuildBehaviour recurses through Next and Children, creating each
 * behaviour from the class that declares its data type.
 */
namespace TopDownEditor.AI
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using MonoProtoFramework;
    using Newtonsoft.Json;
    using Vector2 = Microsoft.Xna.Framework.Vector2;

    public static class BehaviourTreeBuilder
    {
        public static Dictionary<string,BehaviourTreeData>
            BehaviourTrees = new Dictionary<string, BehaviourTreeData>();

        static BehaviourTreeBuilder()
        {
            Load();
        }

        public static void Load()
        {
            // Clearing first lets Load run again as a reload. Two files with the same tree name
            // make Dictionary.Add throw.
            BehaviourTrees.Clear();

            // Auto type handling reads the type names stored for polymorphic nodes, and the binder
            // resolves and checks them.
            var serializer = new JsonSerializer()
            {
                TypeNameHandling = TypeNameHandling.Auto,
                SerializationBinder = new BehaviourTreeSerializationBinder()
            };
            var directory = new DirectoryInfo(BehaviourTreeUtility.BehaviourTreeFolder);
            var fileInfos = directory.GetFiles();
            var jsonFiles = new List<FileInfo>();
            for (int i = 0; i < fileInfos.Length; i++)
            {
                var fileInfo = fileInfos[i];
                // The uppercase comparison accepts .json in any letter case.
                if (fileInfo.Extension.ToUpper() == ".JSON")
                    jsonFiles.Add(fileInfo);
            }

            for (int i = 0; i < jsonFiles.Count; i++)
            {
                var jsonFile = jsonFiles[i];
                using (FileStream stream = jsonFile.OpenRead())
                    using (var streamReader = new StreamReader(stream))
                        using (var jsonReader = new JsonTextReader(streamReader))
                {
                    var treeData = serializer.Deserialize<BehaviourTreeData>(jsonReader);
                    BehaviourTrees.Add(treeData.Name, treeData);
                }
            }
        }

        public static BehaviourTree Build(string name, ScriptSimBase sim)
        {
            // Only names loaded by Load are found; any other name throws.
            if (!BehaviourTrees.TryGetValue(name, out var treeData))
                throw new Exception("No data found for behaviour tree " + name);

            var tree = Build(treeData, sim);
            return tree;
        }

        public static BehaviourTree Build(BehaviourTreeData treeData, ScriptSimBase sim)
        {
            var tree = new BehaviourTree(treeData, sim);
            var root = BuildBehaviour(treeData.Root, tree);
            tree.AddRoot(root);

            // Unconnected nodes are not linked to the root, but building them registers any event
            // listeners or functions among them on the tree.
            foreach (var data in treeData.UnconnectedBehaviours)
            {
                var behaviour = BuildBehaviour(data, tree);
            }

            BehaviourTreeManager.AddTree(tree);

            return tree;
        }

        public static ScriptedEventTree BuildScriptedEvent(BehaviourTreeData treeData)
        {
            var tree = new ScriptedEventTree(treeData);
            var root = BuildBehaviour(treeData.Root, tree);
            tree.AddRoot(root);

            if (
                root is EventListener rootEventListener &&
                tree.EventListeners.Contains(rootEventListener)
            )
            {
                // Remove as we do not want the root event listener
                // to get triggered when starting tree.
                tree.EventListeners.Remove(rootEventListener);
            }

            if (
                root is Function rootFunction &&
                tree.Functions.Contains(rootFunction)
            )
            {
                // Remove as we do not want the root function
                // to get called when starting tree.
                tree.Functions.Remove(rootFunction);
            }

            foreach (var data in treeData.UnconnectedBehaviours)
            {
                var behaviour = BuildBehaviour(data, tree);
            }

            BehaviourTreeManager.AddTree(tree);

            return tree;
        }

        public static Behaviour BuildBehaviour(BaseBehaviourData baseData, BehaviourTree tree)
        {
            // The runtime class is the one that declares the nested data class, for example
            // Chooser.BehaviourData yields Chooser. It is constructed with (tree, data), so every
            // data class must be nested in a behaviour with that constructor.
            var dataType = baseData.GetType();
            var type = dataType.DeclaringType;
            var behaviour = (Behaviour)Activator.CreateInstance(type, new object[]{ tree, baseData });

            if (behaviour is EventListener eventListener)
            {
                tree.EventListeners.Add(eventListener);
            }
            else if (behaviour is Function function)
            {
                tree.Functions.Add(function);
            }

            // Next is built before the children, depth first. Data reached through two links
            // yields two separate behaviour instances.
            var nextBehaviour =
                baseData.Next != null ? BuildBehaviour(baseData.Next, tree) : null;

            behaviour.AddNext(nextBehaviour);

            foreach (var child in baseData.Children)
            {
                behaviour.AddChild(BuildBehaviour(child, tree));
            }

            return behaviour;
        }
    }
}
