/*
 * Provides scripted interludes that run through Update each frame and DrawOverlay for their
 * on-screen content, and each one sets Finished when it is done. The intro sequence gives the
 * player an item, either straight away on The_Circle or after the player activates a control hint
 * in a new UI root. The two competition result sequences list places 4 to 6 or 1 to 3 of the
 * active competition and wait for accept. The Summertide sequence lets the player pick left or
 * right between two fixed sims, then records the choice, sets cutscene character tags and
 * overrides what some NPCs say next.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI;

namespace TopDownEditor
{
    /// <summary>
    /// Subclasses advance in Update, draw in DrawOverlay and set Finished to signal that they are
    /// done.
    /// </summary>
    public abstract class SpecialSequence
    {
        public bool Finished;
        public abstract void Update();
        public abstract void DrawOverlay(BaseGame game);
    }

    public class IntroSpecialSequence : SpecialSequence
    {
        /// <summary>
        /// Ensures the branch below runs only once; without it every Update would grant another
        /// item or add another UI root.
        /// </summary>
        private bool createdUI = false;
        public override void Update()
        {
            if (createdUI == false)
            {
                if (GameStatePlayGame.IsCurrentMap(LevelLookup.The_Circle))
                {
                    var pickup = LootManager.GetNewPickupableBasedOnID((GameStatePlayGame.IsCurrentMap(LevelLookup.The_Circle) ? ItemLookup.NewSkillTree : ItemLookup.ArchaNote));
                    GameStatePlayGame.player.StoreObject(pickup, true, false, 1);
                    Finished = true;
                }
                else
                {
                    // Away from The_Circle, the item is granted only when the hint is activated.
                    // The root is closed at that point, and Finished stays false until then.
                    UIRoot root = MonoProtoFramework.NewUI.UIManagerBase.Instance.AddNewRoot();
                    root.BlurGameWorld = MonoProtoFramework.Blurer.Modes.Subtle;
                    root.CentralBottomControlHintOffset = -96;

                    var start = new UI_ControlHint(root, UIRoot.Corners.BottomCenter, "UI_OpenVerb", UIManagerBase.Actions.Continue);
                    start.Activated += () =>
                    {
                        UIManagerBase.Instance.RequestCloseRoot();
                        var pickup = LootManager.GetNewPickupableBasedOnID((GameStatePlayGame.IsCurrentMap(LevelLookup.The_Circle) ? ItemLookup.NewSkillTree : ItemLookup.ArchaNote));
                        GameStatePlayGame.player.StoreObject(pickup, true, false, 1);
                        Finished = true;
                    };


                }



                // Set after either branch, so later Update calls do nothing.
                createdUI = true;
            }

        }

        public override void DrawOverlay(BaseGame game)
        {

        }

    }

    public class CompetitionResults6to4 : SpecialSequence
    {
        /// <summary>
        /// Picks the "Accept" or "Continue" label of the prompt.
        /// </summary>
        private bool displayingPickup;
        /// <summary>
        /// Written by DrawOverlay and read in the next Update, so a click only counts if the prompt
        /// was under the mouse at the last draw.
        /// </summary>
        private bool mouseOverPrompt;

        public override void Update()
        {
            // Accept is either the mapped key or a primary click on the prompt; the banner text is
            // cleared before finishing.
            if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverPrompt))
            {
                ScreenBannerManager.ClearText();
                Finished = true;
            }
        }

        public override void DrawOverlay(BaseGame game)
        {
            // Draw next at normal scale
            var comp = AnnualCompetitionManager.GetActiveCompetition();
            // Result indices 3 to 5 are shown as places 4 to 6, spaced 80 px apart. For example, i
            // = 3 draws "4th place" at y = 100 + 240 = 340. Results must hold at least six
            // entries.
            for (int i = 3; i < 6; i++)
            {
                if (comp.Results[i].IsPlayer)
                {
                    game.DrawStyledString($"{i + 1}th place Player - {comp.Results[i].Score}pts",
                        new Vector2(100, 100 + (i * 80)),
                        TextStyleEnum.BORDER_TANGERINE_THEME_BIG, TextAlignment.RIGHT);
                }
                else
                {
                    game.DrawStyledString($"{i + 1}th place {comp.Results[i].Sim.Name} - {comp.Results[i].Score}pts",
                        new Vector2(100, 100 + (i * 80)),
                        TextStyleEnum.BORDER_TANGERINE_THEME_BIG, TextAlignment.RIGHT);
                }
            }
            // The label shows "A" after controller use and otherwise the key mapped to UI_ACCEPT.
            // It is drawn 100 px left of center and 80 px above the bottom.
            mouseOverPrompt = UI_Helpers.DrawControlIndicatorIsMouseOver(game,
                BaseGame.LastUsedController ? "A" : GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_ACCEPT].mappedkey.ToString(),
                displayingPickup ? "Accept" : "Continue",
                new Point(BaseGame.GameWindowWidth / 2 - 100, BaseGame.GameWindowHeight - 80));
        }
    }
    public class CompetitionResults3to1 : SpecialSequence
    {
        private bool displayingPickup;
        private bool mouseOverPrompt;

        public override void Update()
        {
            if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverPrompt))
            {
                ScreenBannerManager.ClearText();
                Finished = true;
            }
        }

        public override void DrawOverlay(BaseGame game)
        {
            // Draw next at normal scale
            var comp = AnnualCompetitionManager.GetActiveCompetition();
            // Indices 0 to 2 are shown as places 1 to 3, at y = 100, 180 and 260.
            for (int i = 0; i < 3; i++)
            {
                if (comp.Results[i].IsPlayer)
                {
                    game.DrawStyledString($"{i + 1}th place Player - {comp.Results[i].Score}pts",
                        new Vector2(100, 100 + (i * 80)),
                        TextStyleEnum.BORDER_TANGERINE_THEME_BIG, TextAlignment.RIGHT);
                }
                else
                {
                    game.DrawStyledString($"{i + 1}th place {comp.Results[i].Sim.Name} - {comp.Results[i].Score}pts",
                        new Vector2(100, 100 + (i * 80)),
                        TextStyleEnum.BORDER_TANGERINE_THEME_BIG, TextAlignment.RIGHT);
                }
            }
            mouseOverPrompt = UI_Helpers.DrawControlIndicatorIsMouseOver(game,
                BaseGame.LastUsedController ? "A" : GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_ACCEPT].mappedkey.ToString(),
                displayingPickup ? "Accept" : "Continue",
                new Point(BaseGame.GameWindowWidth / 2 - 100, BaseGame.GameWindowHeight - 80));
        }
    }

    public class SummertideSpecialSequence : SpecialSequence
    {
        /// <summary>
        /// Starts false, so the right-hand choice is selected until input changes it. Left makes 32
        /// the sacrifice and 31 the spared sim; right does the reverse.
        /// </summary>
        private bool choosingLeft;
        private bool mouseOverPrompt;
        private List<ScreenshotFrozenCharacter> CharactersToDraw;

        public SummertideSpecialSequence(List<ScreenshotFrozenCharacter> CharactersToDraw)
        {
            this.CharactersToDraw = CharactersToDraw;
        }

        public override void Update()
        {
            // The frozen characters' animations keep running while the choice is open.
            for (int i = 0; i < CharactersToDraw.Count; i++)
            {
                // Update anims
                CharactersToDraw[i].UpdateAnims();
            }
            if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_LEFT))
                choosingLeft = true;
            else if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_RIGHT))
                choosingLeft = false;

            // The mouse half picks the side, but only when the mouse has moved and sits above the
            // bottom 100 px strip where the prompt is drawn. A still mouse therefore does not
            // override the arrow keys.
            if (BaseGame.mouseInput.MousePosition.X < (BaseGame.GameWindowWidth / 2))
            {
                if (BaseGame.mouseInput.MousePosition.Y < (BaseGame.GameWindowHeight - 100))
                {
                    if (BaseGame.mouseInput.HasMouseLocationChanged(false))
                        choosingLeft = true;
                }
            }
            else
            {
                if (BaseGame.mouseInput.MousePosition.Y < (BaseGame.GameWindowHeight - 100))
                {
                    if (BaseGame.mouseInput.HasMouseLocationChanged(false))
                        choosingLeft = false;
                }
            }



            if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverPrompt))
            {
                // On accept, the sacrifice is recorded in the save data and the "Sacrifice" and
                // "Spared" tags point at the two chosen sims. The spared sim and NPC 5 get their
                // next line overridden when they are ScriptSim_NPC.
                GameStatePlayGame.saveData.AddSummertideChosen(GetSacrificeID());
                // Setup the characters tags for the Cutscenes
                GameStatePlayGame.CutsceneThing.SetupCharacterTagLookup("Sacrifice", SimManager.PermanentSimLookup[GetSacrificeID()]);
                GameStatePlayGame.CutsceneThing.SetupCharacterTagLookup("Spared", SimManager.PermanentSimLookup[GetSparedID()]);
                if (SimManager.PermanentSimLookup[GetSparedID()] is ScriptSim_NPC ssn)
                    ssn.OverrideLineToSay("AfterSummertide");
                if (SimManager.TryGettingNPC(5) is ScriptSim_NPC gran)
                    gran.OverrideLineToSay("AfterSummertide");
                ScreenBannerManager.ClearText();
                Finished = true;
            }
        }

        /// <summary>
        /// GetSparedID and GetSacrificeID always return the two IDs opposite each other, so one sim
        /// is never both.
        /// </summary>
        private int GetSparedID()
        {
            if (!choosingLeft)
                return 32;
            return 31;
        }
        private int GetSacrificeID()
        {
            if (!choosingLeft)
                return 31;
            return 32;
        }

        public override void DrawOverlay(BaseGame game)
        {
            // The sacrifice's name and a 128 px highlight are drawn at x 580 when left is chosen
            // and at x 720 when right is chosen.
            game.DrawStyledString($"{SimManager.PermanentSimLookup[GetSacrificeID()].Name}", new Vector2((choosingLeft ? 580 : 720), 570), TextStyleEnum.BORDER_TANGERINE_THEME_BIG, TextAlignment.CENTER);

            GameStatePlayGame.HUD_pointer_highlight.Draw(null, new Rectangle(new Point((choosingLeft ? 580 : 720), 520), new Point(128)));

            mouseOverPrompt = UI_Helpers.DrawControlIndicatorIsMouseOver(game,
                BaseGame.LastUsedController ? "A" : GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_ACCEPT].mappedkey.ToString(),
                "Accept",
                new Point(BaseGame.GameWindowWidth / 2 - 100, BaseGame.GameWindowHeight - 80));
        }
    }
}
