/*
 * A scriptable object made of other scriptable objects. It passes drawing, updating, day and time
 * reactions and summary drawing on to each child in list order. It reports itself as not resizable
 * and never equivalent to anything, and it caches the tallest child height.
 */
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using System;
using System.Collections.Generic;

namespace TopDownEditor
{
	public class GroupingGameObject : ScriptableGameObject
	{
        public List<ScriptableGameObject> groupedObjects = new List<ScriptableGameObject>();
		/// <summary>
		/// -1 means not yet computed. After the first non-empty computation, children added later
		/// are not reflected; with no children it stays -1 and is recomputed on every call.
		/// </summary>
		private int MaxHeight = -1;
		public GroupingGameObject()
		{
			Updateable = true;
		}

		internal override bool IsInstanceResizable()
		{
			return false;
		}

		public override int GetMaxHeight()
		{
			if (MaxHeight == -1)
			{
				for (int i = 0; i < groupedObjects.Count; ++i)
				{
					MaxHeight = Math.Max(MaxHeight,groupedObjects[i].GetMaxHeight());
				}
			}
			return MaxHeight;
		}

		public override void Draw(BaseGame game)
		{
			for (int i = 0; i < groupedObjects.Count; ++i)
			{
				groupedObjects[i].Draw(game);
			}
		}

		public override void DrawPartial(BaseGame game, int MistHeight)
		{
			// The mist line is measured from the group's top. For example, Height 100 and
			// MistHeight 30 give 70, so a child whose bottom is 90 below the group's top is drawn
			// partially with 20, and one ending at 60 is drawn fully.
			int TopOfMistY = Location.Height - MistHeight;
			for (int i = 0; i < groupedObjects.Count; ++i)
			{
				int offsetY = groupedObjects[i].Location.Bottom - Location.Y - TopOfMistY;
				if (offsetY > 0)
				{
					groupedObjects[i].DrawPartial(game, Math.Min(offsetY, MistHeight));
				}
				else
				{
					groupedObjects[i].Draw(game);
				}
			}
		}

		public override bool EquivalentTo(object obj)
		{
			return false;
		}

		public override void Update()
		{
			for (int i = 0; i < groupedObjects.Count; ++i)
			{
				// Update and ReactToDayChange skip children that are not Updateable, while
				// ReactToTimeChange reaches every child.
				if(groupedObjects[i].Updateable)
				{
					groupedObjects[i].Update();
				}
			}
		}

		internal override void ReactToDayChange()
		{
			for (int i = 0; i < groupedObjects.Count; ++i)
			{
				if (groupedObjects[i].Updateable)
				{
					groupedObjects[i].ReactToDayChange();
				}
			}
		}

		internal override void ReactToTimeChange()
		{
			for (int i = 0; i < groupedObjects.Count; ++i)
			{
				groupedObjects[i].ReactToTimeChange();
			}
		}
		internal override string GetObjectInfo()
		{
			return "Grouping";
		}
		internal override bool HasSecondThing()
		{
			return false;
		}

		internal void AddGroupObject(ScriptableGameObject newobj)
		{
			groupedObjects.Add(newobj);
		}

		internal override void DrawSummaryInfo(BaseGame game)
		{
			for (int i = 0; i < groupedObjects.Count; ++i)
			{
				groupedObjects[i].DrawSummaryInfo(game);
			}
		}
	}
}
