using System.Xml.Serialization;
using TopDownEditor.AI;

namespace TopDownEditor
{
	/// <summary>
	/// Saved state for one scripted event. The tree reference is rebuilt at runtime and not
	/// serialised.
	/// </summary>
	public class ScriptedEventProgress
	{
		// too many casts making it hard to track so I'll use the actual data type here and deal with it as needed in the system.
		// this also avoids using the IGuid name so there no clash with anything.
		public string GUID;
		public int LegacyMappingID;

		// most just save these
		public bool IsRunning;
		public bool IsCompleted;

		// the current step of the event
		public string CurrentStep = "";

		[XmlIgnore]
		private ScriptedEventTree Tree;

		// parameterless for serialization
		public ScriptedEventProgress()
		{

		}

		public ScriptedEventProgress(ScriptedEventTree tree)
		{
			Tree = tree;

			GUID = tree.BaseData.GUID;
			LegacyMappingID = tree.BaseData.LegacyMappingID;

			// set variables
			CurrentStep = tree.DefaultEventStep;
			// An "EventStep" tree variable overrides the tree's default step.
			if (tree.State.Variables.ContainsKey("EventStep"))
			{
				CurrentStep = BehaviourTreeUtility.GetTreeVariable<string>("EventStep", tree);
			}

			IsCompleted = false;
		}
	}
}
