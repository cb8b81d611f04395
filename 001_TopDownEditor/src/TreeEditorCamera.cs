/*
 * Tree editor camera that centres on a behaviour node's editor position; a null node, such as a
 * tree with no root, sets the position back to the origin.
 */
using Microsoft.Xna.Framework;

using MonoProtoFramework;
using TopDownEditor.AI;

namespace TopDownEditor
{
    class TreeEditorCamera : EditorCamera
    {
        public AIEditorStateEditTree State;

        public TreeEditorCamera(AIEditorStateEditTree state)
        {
            State = state;
        }

        public void CenterOnRoot()
        {
            CenterOn(State.EditingTreeData.Root);
        }

        public void CenterOn(BaseBehaviourData data)
        {
            if(data == null)
            {
                Position = Point.Zero;
                return;
            }

            base.CenterOn(data.EditorPosition);
        }
    }
}
