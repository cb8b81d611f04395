/*
 * Wraps a behaviour node as a named entry point whose name is the node's type, followed by the
 * event type for an event listener or the function name for a function.
 */
using System;
using MonoProtoFramework;
using TopDownEditor.AI;
using Newtonsoft.Json;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TopDownEditor.Editor;
using TopDownEditor.AIEditor;

namespace TopDownEditor
{
	internal class EditorEntryPoint
    {
        public string Name;
        public BaseBehaviourData BehaviourData;

        public EditorEntryPoint(BaseBehaviourData behaviourData)
        {
            BehaviourData = behaviourData;
            UpdateName();
		}
        /// <summary>
        /// Name is computed only here and in the constructor, so it must be called again after the
        /// node's event type or function name changes.
        /// </summary>
        public void UpdateName()
        {
            Name = BehaviourData.Type.ToString();
            if (BehaviourData is EventListener.BehaviourData ed)
            {
                Name += string.Format(": {0}", ed.EventType);
            }
            else if(BehaviourData is Function.BehaviourData fd)
            {
                Name += ": " + fd.Name;
            }

        }
    }
}
