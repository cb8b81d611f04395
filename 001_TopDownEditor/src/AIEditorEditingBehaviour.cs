/*
 * Wraps one behaviour's data so the editor can refer to it while editing.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using TopDownEditor.AI;

namespace TopDownEditor
{
    internal class AIEditorEditingBehaviour
    {
        public BaseBehaviourData Data;
        public AIEditorEditingBehaviour(BaseBehaviourData data)
        {
            Data = data;
        }
    }
}
