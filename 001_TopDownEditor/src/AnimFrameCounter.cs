/*
 * Steps a looping frame index on each Update call, holding each value for a fixed number of calls.
 */
namespace TopDownEditor
{
    public class AnimFrameCounter
    {
        int MaxFrames = 3;
        int framesPerFrame = 10;
        public int Frame = 0;
        int counter = 0;

        public AnimFrameCounter(int maxframes,int framespeed)
        {
            this.MaxFrames = maxframes;
            this.framesPerFrame = framespeed;
        }
        public void Update()
        {
            // Frame cycles 0 through MaxFrames inclusive; counter starts at 0, so the first call
            // already moves Frame to 1.
            counter--;
            if(counter<=0)
            {
                counter = framesPerFrame;
                Frame++;
                if (Frame > MaxFrames)
                {
                    Frame = 0;
                }
                
            }
        }
    }
}
