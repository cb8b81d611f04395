/*
 * Holds named behaviour-tree templates, each pairing a name with a root behaviour data object, in
 * a static dictionary keyed by string.
 */
using System.Collections.Generic;

using MonoProtoFramework;
using Microsoft.Xna.Framework;

using Newtonsoft.Json;

namespace TopDownEditor.Editor.AI
{
	public class TreeEditorTemplate
	{
		public string Name;
		public TopDownEditor.AI.BaseBehaviourData TemplateRoot;
	}
	
	public static class TreeEditorTemplatesManager
	{
		public static Dictionary<string, TreeEditorTemplate> Templates = new Dictionary<string, TreeEditorTemplate>();
	}
}
