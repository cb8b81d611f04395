using MonoProtoFramework;

namespace TopDownEditor
{
    //This lets me make sounds for particular entities with the conceit that the entity is the one making the noises
    //eg. roadies, or a critter that is in use is playing itself
    //Probably better not to use this for birds and stuff if I can help it - they should be more ambient IMO
    //but I could see using this for certain birds, with longer frame pauses

    public class Component_IdleAudio
    {
        string sound;
        int everyXFrames;
        int framesSincePlayed = 0;
        ScriptSimBase sim;

        SoundManager.TrackedSound trackedSound;
        public Component_IdleAudio(ScriptSimBase sim, string sound, int everyXFrames)
        {
            this.sim = sim;
            this.sound = sound;
            this.everyXFrames = everyXFrames;
        }
        public void Update()
        {
            if (trackedSound == null || trackedSound.Instance.State != Microsoft.Xna.Framework.Audio.SoundState.Playing)
            {
                // No new play happens until at least half the interval has passed; after that each
                // frame has a 1-in-everyXFrames chance, so gaps average about 1.5 times
                // everyXFrames.
                if (framesSincePlayed > everyXFrames / 2)
                {
                    if (BaseGame.randgenerator.Next(everyXFrames) == 0)
                    {
                        // The sound is placed at the entity's centre at full volume without
                        // looping.
                        SoundManager.PlayTracked(sound, sim.moveComp.Location.Center.ToVector2(), 1f, 0f, false, trackedSound);
                        framesSincePlayed = 0;
                    }
                }
            }
            framesSincePlayed++;
        }
    }
}
