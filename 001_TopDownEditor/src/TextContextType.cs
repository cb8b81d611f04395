namespace TopDownEditor
{


	//-----------------------------------------------------------------------
	// QUESTS PLEASEEEE
	//-----------------------------------------------------------------------
	public enum TextContextType
	{
		/// <summary>
		/// General is value 0, the default context.
		/// </summary>
		General,// normal interactions
		TaskFollowUp,// speak to other NPC or post letter
		Story,// naming a child in-story, rescuing a girl
	}

}
