namespace TopDownEditor
{

    public enum SpriteUseState
    {
        REPLACE,    // just keep going in the current state, wait for the state updater to eventually correct it
        IMPROVE,    // look for a state that is closer to what we wanted and swap to it if possible
        /// <summary>
        /// Must never be passed in from outside; only the sprite sets it internally.
        /// </summary>
        UPDATE_PENDING,     // PURELY INTERNAL - NEVER PASS THIS IN - used when the sprite is requesting a replacement be made by IMPROVE (so it doesnt spam the makesage)
        SEASON,     // needs to reflect the current season we are in
        CATEGORY,   // refections the state or items in it
        ADJUSTED,   // something has been moved - trigger a replacement to keep  things looking nice
        APPROVED    // used when a sprite has finished growing
    }

}
