/*
 * Tracks the closed and open sprites of an unlockable object and its padlock unlock animation.
 * Each IncPadlockSprite call counts down, and every fourth call moves to the next padlock frame.
 * The object opens once the frame reaches 3, that is after 12 calls, and SpriteToShow then
 * switches to openSprite.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class UnlockableData
    {
        public int closedSprite;
        public int openSprite;

        public int UnlockItemID;
        public bool IsOpen;
        private bool prepToOpen;

        private int padlockSprite;
        private int framesToChange = 4;

        public bool PrepToOpen { get { return prepToOpen; } }
        public int PadlockSprite { get { return padlockSprite; } }

        public int SpriteToShow
        {
            get
            {
                if(!IsOpen)
                {
                    return closedSprite;
                }
                return openSprite;
            }
        }

        internal void IncPadlockSprite()
        {
            framesToChange--;
            if(framesToChange <= 0)
            {
                padlockSprite++;
                framesToChange = 4;
            }
            if(padlockSprite >= 3)
            {
                IsOpen = true;
            }
        }

        internal void PrepOpen()
        {
            // The flag latches, so the unlock sound plays only on the first call.
            if(prepToOpen == false)
            {
                prepToOpen = true;
                SoundManager.Play("MineUnlock");
            }
        }
    }
}
