/*
 * Serializable data for one behaviour node. The node type, Next link, children, GUID and editor
 * position are written to JSON. Editor bounds, hover state, fields, the conditional flag and the
 * Parent link are JsonIgnore and are not saved.
 */
namespace TopDownEditor.AI
{
    using System;
    using System.Collections.Generic;
    using MonoProtoFramework;
    using Newtonsoft.Json;
    using TopDownEditor.AIEditor;
    using Point = Microsoft.Xna.Framework.Point;
    using Rectangle = Microsoft.Xna.Framework.Rectangle;

    public abstract class BaseBehaviourData
    {
        public BehaviourType Type;
        public BaseBehaviourData Next;
        public List<BaseBehaviourData> Children = new List<BaseBehaviourData>();
        /// <summary>
        /// Each new instance gets its own GUID; BehaviourTreeData.NewBehaviourGUIDs replaces it on
        /// every node.
        /// </summary>
        public string GUID = Guid.NewGuid().ToString();
        public Point EditorPosition;
        [JsonIgnore] public Rectangle EditorBounds;
        [JsonIgnore] public bool EditorIsHovered;
        [JsonIgnore] internal List<BehaviourTreeEditorField> EditorFields;

        [JsonIgnore] public bool IsConditional;
        [JsonIgnore] public BaseBehaviourData Parent;

        public BaseBehaviourData(
            BehaviourType type)
        {
            Type = type;
        }
    }
}
