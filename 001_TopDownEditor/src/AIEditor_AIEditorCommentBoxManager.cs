/*
 * Comment boxes group behaviours in the tree editor and draw a padded rectangle around them. A box
 * stores its behaviours by GUID, and only those strings and the comment are serialised. Draw
 * resolves them lazily through Reload the first time a box has no references.
 * CommentBoxContainsBehaviour finds the box listing a given behaviour.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.AI;

namespace TopDownEditor
{
    public class AIEditorCommentBox
    {
        /// <summary>
        /// Each new box gets a fresh GUID string.
        /// </summary>
        public string GUID = System.Guid.NewGuid().ToString();
        public string Comment;
        public List<string> Behaviours = new List<string>();

        /// <summary>
        /// Resolves stored GUIDs to behaviours and throws when any GUID is unknown. It then unions
        /// their editor bounds, starting from the first behaviour's position, and pads the result
        /// by 25 on each side. With no behaviours the result is (-25,-25,50,50).
        /// </summary>
        internal void Reload(AIEditorStateEditTree parent)
        {
            BehaviourReferences = new List<BaseBehaviourData>();
            foreach (var b in Behaviours)
            {
                var actualRef = parent.GetBehaviourByGUID(b);
                if (actualRef == null)
                    throw new Exception("NULL behaviour in comment box.");

                BehaviourReferences.Add(actualRef);
            }

            var rect = new Rectangle();
            bool first = true;
            foreach (var behaviour in BehaviourReferences)
            {
                if (first)
                    rect.Location = behaviour.EditorPosition;
                rect = Rectangle.Union(rect, behaviour.EditorBounds);
                first = false;
            }
            rect.X -= AIEditorCommentBoxManager.CommentBoxPadding;
            rect.Y -= AIEditorCommentBoxManager.CommentBoxPadding;
            rect.Width += AIEditorCommentBoxManager.CommentBoxPadding * 2;
            rect.Height += AIEditorCommentBoxManager.CommentBoxPadding * 2;
            EditorBounds = rect;
        }

        [Newtonsoft.Json.JsonIgnore]
        public List<BaseBehaviourData> BehaviourReferences;

        [Newtonsoft.Json.JsonIgnore]
        public Rectangle EditorBounds;
    }

    internal class AIEditorCommentBoxManager
    {
        public readonly static int CommentBoxPadding = 25;

        public AIEditorStateEditTree Parent;

        public readonly Color CommentBoxBGColor = new Color(120, 120, 120, 120);
        public readonly Color CommentBoxOutlineColor = new Color(255, 255, 255, 255);

        internal AIEditorCommentBoxManager(AIEditorStateEditTree parent)
        {
            Parent = parent;
        }

        public void Update()
        {

        }

        public void Draw(BaseGame game)
        {
            foreach(var box in Parent.EditingTreeData.CommentBoxes)
            {
                // A box is reloaded only while its references are null. After that, its stored
                // bounds are reused on every frame.
                if (box.BehaviourReferences == null)
                    box.Reload(Parent);

                var screenRect = Parent.Camera.ToScreen(box.EditorBounds);
                game.DrawColoredRectangleWithOutline(screenRect, CommentBoxOutlineColor, CommentBoxBGColor, 2);
            }
        }

        /// <summary>
        /// Returns the first box whose GUID list holds the behaviour's GUID, or null.
        /// </summary>
        public AIEditorCommentBox CommentBoxContainsBehaviour(BaseBehaviourData behaviour)
        {
            foreach (var box in Parent.EditingTreeData.CommentBoxes)
            {
                foreach (var b in box.Behaviours)
                {
                    if (b == behaviour.GUID)
                        return box;
                }
            }

            return null;
        }
    }
}
