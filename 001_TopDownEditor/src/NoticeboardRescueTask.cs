/*
 * Defines a task to rescue a person, an animal or one of three special characters on level
 * LevelID. PersonID carries the meaning: negative values matching SpecialRescueIDs select special
 * text and a CombatRoomSpawn special, other values name a sim, and for animals the ID is passed to
 * AnimalNameManager together with the animal type. An animalType of MAX marks a person rescue
 * rather than an animal rescue. The text methods pick TextManager keys from these cases and fill
 * in the name and the level name.
 */
using Steamworks;
using TopDownEditor.Combat;
using static TopDownEditor.NoticeboardRescueTask;

namespace TopDownEditor;

public class NoticeboardRescueTask : NoticeboardTask
{
    /// <summary>
    /// True only below -5, which covers the three SpecialRescueIDs values.
    /// </summary>
    public bool IsSpecial => PersonID < -5;
    public enum SpecialRescueIDs
    {
        Sally = -10,
        Alice = -15,
        Betty = -20
    }

    public AnimalType animalType = AnimalType.MAX;
    public AnimalSpecies animalSpecies = AnimalSpecies.Unknown;
    public int PersonID = 1;
    public int LevelID = 34;

    /// <summary>
    /// Any PersonID that isn't one of the three special IDs falls back to HagBetty.
    /// </summary>
    internal CombatRoomSpawn.Specials GetSpecial()
    {
        switch((SpecialRescueIDs)PersonID)
        {
            case SpecialRescueIDs.Betty:
                return CombatRoomSpawn.Specials.HagBetty;
            case SpecialRescueIDs.Alice:
                return CombatRoomSpawn.Specials.HagAlice;
            case SpecialRescueIDs.Sally:
                return CombatRoomSpawn.Specials.HagSally;
        }

        return CombatRoomSpawn.Specials.HagBetty;
    }

    /// <summary>
    /// Implementing class should match the enum type it overrides
    /// </summary>
    internal override TriggerTaskType GetTaskType()
    {
        return TriggerTaskType.Rescue;
    }

    protected override string InternalGetTaskDisplayText()
    {
        // A negative PersonID that matches no special ID falls through to the pet or person text.
        if (PersonID < 0)
        {
            var specialID = (SpecialRescueIDs)PersonID;
            switch(specialID)
            {
                case SpecialRescueIDs.Sally:
                    return TextManager.Get("RescueNoticeboardTaskSpecial1");
                case SpecialRescueIDs.Alice:
                    return TextManager.Get("RescueNoticeboardTaskSpecial2");
                case SpecialRescueIDs.Betty:
                    return TextManager.Get("RescueNoticeboardTaskSpecial3");
            }

        }
       
        if (IsAnimalRescue())
        {
            return TextManager.Get("RescueNoticeboardTaskPet");
        }

        return TextManager.Get("RescueNoticeboardTaskPerson");
    }

    internal bool IsAnimalRescue()
    {
        return animalType != AnimalType.MAX;
    }

    protected override string InternalGetNoticeboardText()
    {
        // Negative IDs reuse the task display text, so special rescues show their special line
        // here as well.
        if(PersonID < 0)
        {
            return GetTaskDisplayText();
        }
      
        if (IsAnimalRescue())
        {
            return TextManager.Get("RescueNoticeboardTaskPet");
        }

        return TextManager.Get("RescueNoticeboardTaskPerson");
    }

    /// <summary>
    /// Called when the task is completed and the noticeboard player gets their reward. Usually used for logging
    /// </summary>
    internal override void LogTaskComplete()
    {
        GameStatePlayGame.log.AddEntry(LogEntryType.RESCUE_COMPLETE, TaskGiverID);
    }

    public NoticeboardRescueTask() 
    { 
    }

    public NoticeboardRescueTask(int triggerUID) : base(triggerUID) 
    { 
    }

    internal override bool RequiresItemDelivery()
    {
        return false;
    }

    protected override string InternalGetPinnedTaskText()
    {
        return InternalGetDisplayDescription();
    }

    internal string GetAnimalName()
    {
        return GetName();
    }

    /// <summary>
    /// Only five animal types have names here, and any other type gives "UNEXPECTED". A person
    /// rescue needs PersonID to be a key in PermanentSimLookup.
    /// </summary>
    private string GetName()
    {
        if (IsAnimalRescue())
        {
            switch (animalType)
            {
                case AnimalType.Cat:
                case AnimalType.Dog:
                case AnimalType.Pig:
                case AnimalType.Sheep:
                case AnimalType.Chicken:
                    return AnimalNameManager.GetAnimalName(animalType.ToString(), PersonID);
                default:
                    return "UNEXPECTED";
            }
        }

        return SimManager.PermanentSimLookup[PersonID].Name;
    }

    internal override int GetMapID()
    {
        return LevelID;
    }

    /// <summary>
    /// Story text gets the level's localized name in place of {LEVELNAME}; any other placeholders
    /// are left as they are.
    /// </summary>
    internal override string InternalGetStoryTaskText(string text)
    {
        string levelName = TextManager.Get((LevelLookup)LevelID);

        return text.Replace("{LEVELNAME}", levelName);
    }

    protected override string InternalGetDisplayDescription()
    {
        if(PersonID < 0)
        {
            return GetTaskDisplayText();
        }

        return TextManager.GetSub("RescueNoticeboardDescription", GetName(), TextManager.Get((LevelLookup)LevelID));
    }
    
    internal override void Update()
    {

    }

    internal override bool RequiresItem(int itemID)
    {
        return false;
    }
}
