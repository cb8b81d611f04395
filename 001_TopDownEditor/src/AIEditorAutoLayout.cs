/*
 * Lays out the behaviour graph reachable from each entry point of the edited tree as a top-down
 * tree. It does this in two passes per entry point. The first pass, CalculateRect, works bottom-up
 * and gives every reachable node the padded size of its whole subtree. The second pass,
 * PositionNodes, works top-down: it places each subtree rectangle and then centres the node, its
 * Children row and its Next node inside it. Entry points are laid out side by side, left to right,
 * starting at the origin. The parent refreshes editor bounds both before the sizes are read and
 * after the positions are written.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.AI;

namespace TopDownEditor
{
    public class AIEditorAutoLayout
    {
        /// <summary>
        /// Owning edit state; it supplies the behaviours, entry points and bounds refresh.
        /// </summary>
        internal readonly AIEditorStateEditTree Parent;
        public BehaviourTreeData EditingTreeData => Parent.EditingTreeData;

        internal AIEditorAutoLayout(AIEditorStateEditTree parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// Layout rectangle for one node's whole subtree. Rect is its padded size, and later its
        /// location. TotalChildWidth is the width of the children row alone, used to centre that
        /// row under the node.
        /// </summary>
        protected class AutoLayoutRectData
        {
            public Rectangle Rect;
            public int TotalChildWidth;
        }

        public void AutoLayout()
        {
            // X is the gap between siblings and the side margin. Y is the vertical gap and the top
            // and bottom margin.
            Point padding = new Point(15, 25);
            int entryPointSpacing = 25;

            foreach (BaseBehaviourData behaviour in Parent.Behaviours)
                Parent.UpdateEditorBounds(behaviour);

            var entryPointStart = Point.Zero;
            // rectDictionary is rebuilt for each entry point, so a node reachable from two entry
            // points is sized and placed once per entry point; the later placement wins.
            foreach(var entryPoint in Parent.EntryPoints)
            {
                Dictionary<BaseBehaviourData, AutoLayoutRectData> rectDictionary = new Dictionary<BaseBehaviourData, AutoLayoutRectData>();

                // Bottom-up size of node's subtree: own box, then a row of children, then the Next
                // chain below. Example: a 100x40 node with two children of 130x90 gets height
                // 40+25+90=155 and width max(100, 130+15+130)=275, then 305x205 after padding.
                void CalculateRect(BaseBehaviourData node)
                {
                    // Can happen when there are multiple paths to one node
                    if (rectDictionary.ContainsKey(node))
                        return;

                    var data = new AutoLayoutRectData();
                    data.Rect = new Rectangle(Point.Zero, node.EditorBounds.Size);

                    if (node.Children.Count > 0)
                    {
                        data.Rect.Height += padding.Y;
                        int totalChildWidth = 0;
                        int totalChildHeight = 0;
                        foreach (var child in node.Children)
                        {
                            if (!rectDictionary.ContainsKey(child))
                                CalculateRect(child);

                            var childData = rectDictionary[child];
                            totalChildWidth += childData.Rect.Width;

                            // The sibling gap goes only between children, not after the last one.
                            if (child != node.Children.Last())
                                totalChildWidth += padding.X;

                            if (childData.Rect.Height > totalChildHeight)
                                totalChildHeight = childData.Rect.Height;
                        }
                        data.Rect.Height += totalChildHeight;
                        data.TotalChildWidth = totalChildWidth;
                        if (data.Rect.Width < totalChildWidth)
                        {
                            data.Rect.Width = totalChildWidth;
                        }
                    }

                    if (node.Next != null)
                    {
                        if (!rectDictionary.ContainsKey(node.Next))
                            CalculateRect(node.Next);

                        var nextdata = rectDictionary[node.Next];
                        // The Next subtree is stacked below everything else, and the width grows
                        // to fit it.
                        data.Rect.Height += padding.Y;
                        data.Rect.Height += nextdata.Rect.Height;

                        if (data.Rect.Width < nextdata.Rect.Width)
                        {
                            data.Rect.Width = nextdata.Rect.Width;
                        }
                    }

                    // A margin of padding is added on every side, so each axis grows by twice the
                    // padding.
                    data.Rect.Size += padding + padding;
                    rectDictionary.Add(node, data);
                }

                // Top-down placement. Each call positions node inside its already-located rect,
                // then sets the locations of its children's and Next's rects before recursing into
                // them. So a child's rect location must be written here before the child's own
                // call reads it. A node reached by two paths is positioned once per visit.
                void PositionNodes(BaseBehaviourData node, BaseBehaviourData parent)
                {
                    if (node == null)
                        return;

                    // Position the node
                    var nodeData = rectDictionary[node];
                    // Only the entry node has no parent. It takes the shared cursor, and the
                    // cursor then moves right by its width plus the spacing, ready for the next
                    // entry point.
                    if (parent == null)
                    {
                        nodeData.Rect.Location = entryPointStart;
                        entryPointStart.X += entryPointSpacing + nodeData.Rect.Width;
                    }
                    int centerPoint = nodeData.Rect.X + nodeData.Rect.Width / 2;
                    // The node is centred horizontally in its subtree rect and sits one padding.Y
                    // below the rect's top.
                    node.EditorPosition = new Point(centerPoint - node.EditorBounds.Width / 2, nodeData.Rect.Y + padding.Y);

                    // Position the children
                    int currentY = node.EditorPosition.Y + node.EditorBounds.Height;
                    if (node.Children.Count > 0)
                    {
                        currentY += padding.Y;
                        // The children row is centred under the node, using the row width without
                        // margins.
                        int currentChildX = centerPoint - nodeData.TotalChildWidth / 2;
                        int maxHeight = 0;
                        foreach (var child in node.Children)
                        {
                            var childData = rectDictionary[child];
                            childData.Rect.Location = new Point(currentChildX, currentY);
                            currentChildX += childData.Rect.Width + padding.X;

                            if (childData.Rect.Height > maxHeight)
                                maxHeight = childData.Rect.Height;
                        }
                        currentY += maxHeight;
                    }

                    // Position the next node
                    if (node.Next != null)
                    {
                        currentY += padding.Y;
                        var nextData = rectDictionary[node.Next];
                        // Next is centred on the same axis below the tallest child.
                        nextData.Rect.Location = new Point(centerPoint - nextData.Rect.Width / 2, currentY);
                    }

                    // Position the remaining nodes
                    foreach (var child in node.Children)
                    {
                        PositionNodes(child, node);
                    }
                    PositionNodes(node.Next, node);

                }

                var entryPointBehaviour = entryPoint.BehaviourData;
                // Sizing must finish for the whole subtree before positioning, because
                // PositionNodes reads every reachable node's rect.
                CalculateRect(entryPointBehaviour);
                PositionNodes(entryPointBehaviour, null);
            }

            foreach (BaseBehaviourData behaviour in Parent.Behaviours)
                Parent.UpdateEditorBounds(behaviour);
        }
    }
}
