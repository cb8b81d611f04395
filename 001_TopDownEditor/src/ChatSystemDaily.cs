/*
 * Holds three chat lines and a HowAreYou reaction for one day; Reset nulls the lines and puts
 * HowAreYou back to its starting MAX value.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class ChatSystemDaily
    {
        public string gossipline;
        public string secretline;
        public string infoline;
        public HowAreYouReaction HowAreYou = HowAreYouReaction.MAX;
        public void Reset()
        {
            gossipline = null;
            secretline = null;
            infoline = null;
            HowAreYou = HowAreYouReaction.MAX;
        }
    }
}
