/*
 * Base class for goddess effigies. It runs a timed intro that shows the goddess, then hands each
 * frame to the subclass's Update and AddDrawObjects until the subclass calls End. UpdateBase must
 * be called once per frame; it drives the state machine and increments mainTime after each
 * subclass Update, so subclasses see mainTime start at 0. DrawUI draws the goddess only during the
 * intro, and AddDrawObjectsBase forwards drawing only while the effigy is active.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;
using System.Collections.Generic;

namespace TopDownEditor.Combat
{
    abstract class Effigy
    {
        const string SpriteGroup = "Combat/UI/Effigy";

        /// <summary>
        /// Cleared here only in the Finished state; subclasses set it while they run.
        /// </summary>
        public bool PauseMonsters { get; protected set; }
        public bool Active { get; private set; }
        public bool Intro { get { return state == States.Intro; } }

        protected abstract void AddDrawObjects(List<IDraw> list);
        protected abstract void Update();

        States state;
        int preIntroTime;
        int introTime;

        /// <summary>
        /// Frames spent in the active phase, counted from 0 on the first subclass Update.
        /// </summary>
        protected int mainTime;

        SpriteIDraw spriteGoddess;

        SoundEffectInstance choral;

        public Effigy(Modes mode)
        {
            // Creating any effigy resets the player's effigy charge.
            Combat.Instance.Player.ResetEffigyCharge();

            this.spriteGoddess = new SpriteIDraw() { layer = DrawLayer.FLYING };
            spriteGoddess.sprite.SetPosition(BaseGame.CameraWindowRect.Center.ToVector2());
            // The goddess starts fully transparent and is faded in by the intro.
            spriteGoddess.sprite.Color = Color.White * 0f;

            this.Active = true;
            // Construction starts directly in Intro, not PreIntro.
            this.state = States.Intro;
            this.introTime = 0;

            switch (mode)
            {
                case Modes.Druida:
                    spriteGoddess.sprite.SetSprite(SpriteGroup, "goddess_druida");
                    break;

                case Modes.Freyl:
                    spriteGoddess.sprite.SetSprite(SpriteGroup, "goddess_freyl");
                    break;

                case Modes.Hyalis:
                    spriteGoddess.sprite.SetSprite(SpriteGroup, "goddess_hyalis");
                    break;

                case Modes.Aurore:
                    spriteGoddess.sprite.SetSprite(SpriteGroup, "goddess_aurore");
                    break;

                case Modes.Morwenna:
                    spriteGoddess.sprite.SetSprite(SpriteGroup, "goddess_morwenna");
                    break;

                case Modes.Naida:
                    spriteGoddess.sprite.SetSprite(SpriteGroup, "goddess_naida");
                    break;
            }
            this.spriteGoddess.sprite.SetOrigin(NewSprite.Origins.MiddleCenter);

            this.choral = SoundManager.Play("Combat_Effigy_Choral");

            // Runs the first intro frame immediately, so introTime is already 1 when the
            // constructor returns.
            UpdateBase();
        }

        /// <summary>
        /// Leaves PauseMonsters as it is; the next UpdateBase call, in the Finished state, clears
        /// it.
        /// </summary>
        protected void End()
        {
            this.state = States.Finished;
            this.Active = false;
        }

        public void Activate(Modes mode)
        {

        }

        public void UpdateBase()
        {
            switch(state)
            {
                case States.PreIntro:
                    preIntroTime++;
                    if (preIntroTime >= 30)
                    {
                        state = States.Intro;

                        SoundManager.Play("Combat_Banshee_Orb_Heal", 1f, 1f);
                    }
                    break;

                // Intro timeline in frames: over the first 20 the goddess shrinks from scale 3 to
                // 2 and fades in. At 20 the camera shakes and she flashes solid for 5 frames. She
                // then holds, fades out from 60 to 90, and the active phase starts.
                case States.Intro:
                    float timeUp = 20f;
                    introTime++;
                    // At introTime 10 the scale is 2 + (20 − 10) / 20 = 2.5; from 20 on it stays
                    // at 2.
                    spriteGoddess.sprite.SetScale(new Vector2(2 + Math.Max(0, (timeUp - introTime) / timeUp)));
                    if (introTime < timeUp)
                    {
                        // The last value written is 19/20, so the goddess holds at 0.95 alpha
                        // until the fade-out at 60.
                        spriteGoddess.sprite.Color = Color.White * (introTime / timeUp);
                    }
                    if (introTime == timeUp)
                    {
                        BaseGame.camera.Shake(4);
                        SoundManager.Play("Combat_Effigy_Impact");
                    }
                    spriteGoddess.sprite.SolidColor = introTime >= timeUp && introTime < timeUp + 5;
                    if (introTime >= 60)
                    {
                        // Falls from 1 at introTime 60 to 0 at 90.
                        spriteGoddess.sprite.Color = Color.White * (1 - ((introTime - 60) / 30f));
                    }
                    if (introTime >= 90)
                    {
                        state = States.Active;
                    }
                    break;

                case States.Active:
                    Update();
                    // Incremented after Update, so the first active frame sees 0.
                    mainTime++;
                    break;

                case States.Finished:
                    PauseMonsters = false;
                    break;
            }
        }

        public void AddDrawObjectsBase(List<IDraw> list)
        {
            switch (state)
            {
                case States.Intro:
                    break;

                case States.Active:
                    AddDrawObjects(list);
                    break;
            }
        }

        public void DrawUI(BaseGame game)
        {
            switch(state)
            {
                case States.Intro:
                    spriteGoddess.Draw(game);
                    break;
            }
        }

        public enum Modes { Druida, Freyl, Naida, Hyalis, Morwenna, Aurore }
        enum States { PreIntro, Intro, Active, Finished }
    }
}
