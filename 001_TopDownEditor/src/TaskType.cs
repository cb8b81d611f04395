/*
 * Lists the task kinds, with each member's implicit value written in its trailing comment, counted
 * from zero.
 */
namespace TopDownEditor
{


    public enum TaskType
    {
		FEED_PIGS,				// 0
		FEED_CAT,				// 1
		FEED_DOG,				// 2
		FILL_TROUGH,			// 3
		PLANT_N_HARVEST,		// 4
		WATER_CROPS,			// 5
		COLLECT_HONEY,			// 6
		FIND_BONE,				// 7
		HARVEST_CABBAGES,		// 8
		MAKE_RECIPE,			// 9
		CURE_ILLNESS,			// 10
		PICK_DANDELION,			// 11
		BUY_BUCKET,				// 12
		KEY_FOR_WEST_GATE,		// 13
		BUY_SEEDS,				// 14
		GET_SICKLE,				// 15
		LEARN_TO_COOK,			// 16
		HARVEST_CARROTS,		// 17 - DONT USE
		DRUIDA_FESTIVE,			// 18
		MEET_FAIRWEATHER,		// 19
		SEQUENCE,				// 20
		OFFERING,				// 21
		MONUMENT,				// 22
		MAPSTONE,				// 23
		COLLECT_ITEM,			// 24
		RELATIONSHIP,			// 25
		DELIVERY,				// 26
		GIFT_ITEMS,				// 27
		MEET_CHARACTER,			// 28
		NOTICEBOARD,			// 29
		GODDESS_OFFERING,		// 30
		READ_NOTICEBOARD,		// 31
		CREATE_CUSTOM_TASK,		// 32
		GODDESS_WORSHIP,        // 33
		DATE,                   // 34
		MARRIAGE,               // 35
		UNCLE_BIRTHDAY,         // 36
		JOGON_MELEE,            // 37
		MOON_RANGED,            // 38
		BECOME_LEGEND,          // 39
		RETURN_SIBLING,         // 40
		RETURN_GRANDMASTERS,    // 41
		FORGE_VORPAL,           // 42
		FIND_JABBER,            // 43
		SLAY_JABBER,			// 44
		MISSING_CHICKENS,		// 45
		MISSING_TASK_1,			// 46
		MISSING_TASK_2,			// 47
		MISSING_TASK_3,			// 48
		UNWELL,					// 49
		BURIED_PAST,			// 50
		WYRM,					// 51
		BABY,					// 52
		GOODSTORE_WE,			// 53
		STORY,					// 54
		GRANDMASTERS,			// 55
		PLANT_KYNSEED,			// 56
		/// <summary>
		/// MAX is 57, one past PLANT_KYNSEED at 56, so it equals the number of task kinds as long
		/// as new entries go before it and their index comments are kept in step.
		/// </summary>
		MAX // last one so we know how many there are
    }


}
