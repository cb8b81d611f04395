/*
 * Plain data: whether a box's contents were taken for generation, and the numbers found.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace TopDownEditor
{
	public class SecretBoxData
	{
        public bool BoxContentsTakenForGeneration;
        public List<int> NumbersFound = new List<int>();
    }
}
