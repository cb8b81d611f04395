/*
 * Serializable definition of one behaviour tree as edited and saved: name, enabled flag, root
 * chain, unconnected nodes, initial variables, tags and editor comment boxes. GetFilePath picks
 * the save location from the editor mode, and NewBehaviourGUIDs gives every node a fresh GUID.
 */
namespace TopDownEditor.AI
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using MonoProtoFramework;
    using TopDownEditor.AIEditor;
    using Vector2 = Microsoft.Xna.Framework.Vector2;
    using Point = Microsoft.Xna.Framework.Point;
    using Rectangle = Microsoft.Xna.Framework.Rectangle;

    public class BehaviourTreeData
    {
        public string Name;
        public bool IsEnabled = true;
        public int LegacyMappingID;
        public string GUID = Guid.NewGuid().ToString();
        public BaseBehaviourData Root;
        public List<BaseBehaviourData> UnconnectedBehaviours = new List<BaseBehaviourData>();
        public Dictionary<string,object> InitialVariables = new Dictionary<string, object>();
        public List<string> Tags = new List<string>();
        public List<AIEditorCommentBox> CommentBoxes = new List<AIEditorCommentBox>();

        /// <summary>
        /// The file name is the tree name plus .json, placed in the AI or scripted events folder.
        /// Any other mode returns an empty string.
        /// </summary>
        public string GetFilePath(AIEditorMode mode)
        {
            if (mode == AIEditorMode.AI)
            {
                return Path.Combine(
                    BehaviourTreeUtility.BehaviourTreeFolder,
                    this.Name + ".json"
                );
            }
            else if (mode == AIEditorMode.ScriptedEvents)
            {
                return Path.Combine(
                    BehaviourTreeUtility.ScriptedEventsFolder,
                    this.Name + ".json"
                );
            }
            else
            {
                return "";
            }
        }

        public void NewBehaviourGUIDs()
        {
            // Recurses through Next and Children, and a null link stops the walk. A node reachable
            // twice is simply given a new GUID twice.
            void UpdateGUID(BaseBehaviourData data)
            {
                if (data == null)
                {
                    return;
                }

                data.GUID = Guid.NewGuid().ToString();

                UpdateGUID(data.Next);

                foreach (var child in data.Children)
                {
                    UpdateGUID(child);
                }
            }

            UpdateGUID(this.Root);

            foreach (var data in this.UnconnectedBehaviours)
            {
                UpdateGUID(data);
            }
        }
    }
}
