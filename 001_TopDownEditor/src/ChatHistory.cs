/*
 * Keeps a log of chat records for each sim. AddChat finds or creates that sim's bucket through
 * GetSimChatHistory. It then appends a Chat holding the key, date, seed, age, personality and
 * single-line flag passed in.
 */
using System.Collections.Generic;
using MonoProtoFramework;

namespace TopDownEditor
{
	public class ChatHistory
	{
		public List<SimChatHistory> simHistories =new List<SimChatHistory>();

		public void AddChat(int simId, IngameTime date, string key, bool singleLine, int chatSeed, int age, SimPersonalities personality)
		{
			var history = this.GetSimChatHistory(simId);
			history.chats.Add(new Chat()
			{
				key = key,
				date = date,
				singleLine = singleLine,
				seed = chatSeed,
				age = age,
				personality = personality
			});
		}

		/// <summary>
		/// Searches the list for a matching simId. If none is found, it creates and stores an empty
		/// history, so it never returns null and a later call for the same id finds that same
		/// object.
		/// </summary>
		public SimChatHistory GetSimChatHistory(int simId)
		{
			SimChatHistory history;
			foreach (SimChatHistory sh in this.simHistories)
			{
				if(sh.simId == simId)
				{
					return sh;
				}
			}
			history = new SimChatHistory() { simId = simId };
			this.simHistories.Add(history);
			return history;
		}
		public class SimChatHistory
		{
			public int simId;
			public List<ChatHistory.Chat> chats = new List<Chat>();
		}
		public class Chat
		{
			public IngameTime date;
			public string key;
			public bool singleLine;
			public int seed;
			public SimPersonalities personality;
			public int age;
		}
	}
}
