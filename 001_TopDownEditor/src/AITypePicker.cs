/*
 * Lets the user set the type of an animal or creature sim by clicking one of a column of named
 * buttons. Reset must supply the sim first. Escape or the close button sets Finished.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    internal class AITypePicker
    {
        public bool Finished;
        private ScriptSimBase sim;

        internal void Update()
        {
            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.Escape))
                Finished = true;
        }

        public void Draw(BaseGame game)
        {
            game.DrawString("Select type for " + sim.Name, new Vector2(550, 10), Color.White, GlobalFonts.HeadingsFont);
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(sim.GetDefaultSprite()), new Vector2(510, 10), Color.White);

            int x = 50;
            int y = 50;
            int buttonSize = 32;

            // Buttons come from casting the integers 0–9 to AnimalType (0–13 to CreatureType
            // below), one 32px row each. A click sets the type at once. Sims of other kinds get
            // only the heading and the close button.
            if (sim is ScriptSim_Animal)
            {
                ScriptSim_Animal animal = sim as ScriptSim_Animal;
                for (int i = 0; i < 10; i++)
                {
                    if (game.DrawStringInBox(((AnimalType)i).ToString(), new Vector2(x, y + 5), Color.White, Color.Black, 4))
                        if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
                            animal.animalType = (AnimalType)i;
                    y += buttonSize;
                }
            }
            else if (sim is ScriptSim_Creature)
            {
                ScriptSim_Creature creature = sim as ScriptSim_Creature;
                for (int i = 0; i < 14; i++)
                {
                    if (game.DrawStringInBox(((CreatureType)i).ToString(), new Vector2(x, y + 5), Color.White, Color.Black, 4))
                        if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
                            creature.typeOfCreature = (CreatureType)i;
                    y += buttonSize;
                }
            }

            if (CameraPlaybackManager.DrawCloseButton(game, new Point(BaseGame.GameWindowWidth - 50, 20)))
                Finished = true;
        }

        internal void Reset(ScriptSimBase inSim)
        {
            sim = inSim;
            Finished = false;
        }

    }
}
