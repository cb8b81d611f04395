/*
 * Previews layered character animations: eight NPC copies show a body layer at index 0, a head
 * layer at index 1 and optional extra layers from index 2. Two dropdowns and a checklist rebuild
 * those layers on all NPCs at once through their change callbacks. Update advances every NPC's
 * animation and the controls. DrawOverlay fills the window, draws the controls and then draws the
 * NPCs side by side.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    /// <summary>
    /// An editor mode that hides the main view and draws its own preview.
    /// </summary>
    class ViewerLayeredAnimInfo : EditorMode
    {
        private GUIControlChecklist extraParts;
        private GUIControlDropdown headPart;
        private GUIControlDropdown bodyPart;

        /// <summary>
        /// Character names that serve both as dropdown labels and as keys for
        /// CharacterManager.GetCharacter. Every NPC starts with npcs[0] as its body.
        /// </summary>
        private List<string> npcs = new List<string>()
        {
            "MaleVillagerBody_1",
            "MaleVillagerBody_2",
            "MaleVillagerBody_3",
            "FemaleVillagerBody_1",
            "FemaleVillagerBody_2",
            "FemaleVillagerBody_3"
        };

        /// <summary>
        /// BubbleHead and BigHead also appear among the extra parts, so they can be stacked on top
        /// of a chosen head.
        /// </summary>
        private List<string> headpartstouse = new List<string>()
        {
            "MaleVillagerHead_1",
            "MaleVillagerHead_2",
            "MaleVillagerHead_3",
            "FemaleVillagerHead_1",
            "FemaleVillagerHead_2",
            "FemaleVillagerHead_3",
            "BubbleHead",
            "BigHead",
        };

        private List<string> extrapartstouse = new List<string>()
        {
            "Stars",
            "BloodWound",
            "HoneyHead",
            "BubbleHead",
            "BigHead",
        };

        /// <summary>
        /// Holds the eight preview NPCs built in the constructor.
        /// </summary>
        private List<ScriptSim_NPC> onscreenNpcs = new List<ScriptSim_NPC>();

        public ViewerLayeredAnimInfo() : base()
        {
            IsMainViewVisible = false;

            // make stuff
            onscreenNpcs.Add(new ScriptSim_NPC(CharacterManager.GetCharacter(npcs[0]), new SimRoutine()));
            
            // The first four NPCs face (0,1), (0,-1), (1,0) and (-1,0) and keep their default
            // position.
            onscreenNpcs[onscreenNpcs.Count - 1].moveComp.FacingDirection = new Vector2(0, 1);
            onscreenNpcs.Add(new ScriptSim_NPC(CharacterManager.GetCharacter(npcs[0]), new SimRoutine()));

            onscreenNpcs[onscreenNpcs.Count - 1].moveComp.FacingDirection = new Vector2(0, -1);
            onscreenNpcs.Add(new ScriptSim_NPC(CharacterManager.GetCharacter(npcs[0]), new SimRoutine()));

            onscreenNpcs[onscreenNpcs.Count - 1].moveComp.FacingDirection = new Vector2(1, 0);
            onscreenNpcs.Add(new ScriptSim_NPC(CharacterManager.GetCharacter(npcs[0]), new SimRoutine()));

            onscreenNpcs[onscreenNpcs.Count - 1].moveComp.FacingDirection = new Vector2(-1, 0);
            onscreenNpcs.Add(new ScriptSim_NPC(CharacterManager.GetCharacter(npcs[0]), new SimRoutine()));

            onscreenNpcs[onscreenNpcs.Count - 1].moveComp.FacingDirection = new Vector2(0, 1);
            // The second four repeat the same four facings and are also placed at Point.Zero.
            onscreenNpcs[onscreenNpcs.Count - 1].moveComp.SetPosition(Point.Zero, false);
            onscreenNpcs.Add(new ScriptSim_NPC(CharacterManager.GetCharacter(npcs[0]), new SimRoutine()));

            onscreenNpcs[onscreenNpcs.Count - 1].moveComp.FacingDirection = new Vector2(0, -1);
            onscreenNpcs[onscreenNpcs.Count - 1].moveComp.SetPosition(Point.Zero, false);
            onscreenNpcs.Add(new ScriptSim_NPC(CharacterManager.GetCharacter(npcs[0]), new SimRoutine()));

            onscreenNpcs[onscreenNpcs.Count - 1].moveComp.FacingDirection = new Vector2(1, 0);
            onscreenNpcs[onscreenNpcs.Count - 1].moveComp.SetPosition(Point.Zero, false);
            onscreenNpcs.Add(new ScriptSim_NPC(CharacterManager.GetCharacter(npcs[0]), new SimRoutine()));

            onscreenNpcs[onscreenNpcs.Count - 1].moveComp.FacingDirection = new Vector2(-1, 0);
            onscreenNpcs[onscreenNpcs.Count - 1].moveComp.SetPosition(Point.Zero, false);


            // The controls sit at x = 10 in a column 35 pixels apart. Each callback reads the
            // control's current option rather than the index it receives.
            this.bodyPart = new GUIControlDropdown(new Rectangle(10, 10, 180, 30), "Body", this.npcs.ToArray(), 0, -1, false);
            this.bodyPart.ChangedIndex = new Action<int>(this.ChangedBody);

            this.headPart = new GUIControlDropdown(new Rectangle(10, 45, 180, 30), "Head", this.headpartstouse.ToArray(), 0, -1, false);
            this.headPart.ChangedIndex = new Action<int>(this.ChangedHead);

            this.extraParts = new GUIControlChecklist(new Rectangle(10, 80, 180, 900), "Extra Parts", this.extrapartstouse.ToArray());
            // Starts with every extra part unticked, so no layer beyond the head is added.
            this.extraParts.UntickAll();
            this.extraParts.ChangedCheckOnList = new Action(this.ChangedExtraParts);

            // Gives each NPC a head layer before any user input.
            this.ChangedHead(0);
        }

        /// <summary>
        /// Replaces layer 0 on every NPC with the selected body.
        /// </summary>
        private void ChangedBody(int unused)
        {
            for (int i = 0; i < onscreenNpcs.Count; i++)
            {
                onscreenNpcs[i].AnimComp.SetAnimInfo(CharacterManager.GetCharacter(this.bodyPart.CurrentOption), 0);
            }
        }

        private void ChangedHead(int unused)
        {
            for (int i = 0; i < onscreenNpcs.Count; i++)
            {
                // With fewer than two layers, the head is appended. Otherwise layer 1 is replaced,
                // so picking a head again never stacks heads.
                if (onscreenNpcs[i].AnimComp.CharInfoCount < 2)
                {
                    onscreenNpcs[i].AnimComp.AddAnimInfo(CharacterManager.GetCharacter(this.headPart.CurrentOption));
                }
                else
                {
                    onscreenNpcs[i].AnimComp.SetAnimInfo(CharacterManager.GetCharacter(this.headPart.CurrentOption), 1);
                }
            }
        }

        /// <summary>
        /// Drops every layer above index 1, then appends each ticked option in list order. For
        /// example, ticking Stars and BigHead gives Stars at index 2 and BigHead at index 3.
        /// Rebuilding each time is what makes unticking remove a layer.
        /// </summary>
        private void ChangedExtraParts()
        {
            for (int i = 0; i < onscreenNpcs.Count; i++)
            {
                while (onscreenNpcs[i].AnimComp.CharInfoCount > 2)
                {
                    onscreenNpcs[i].AnimComp.RemoveAnimInfo(2);
                }

                for (int j = 0; j < this.extraParts.FullOptionCount; j++)
                {
                    if (this.extraParts.IsIDChecked(j))
                    {
                        onscreenNpcs[i].AnimComp.AddAnimInfo(CharacterManager.GetCharacter(this.extraParts.GetOption(j)));
                    }
                }
            }
        }

        public override void Update()
        {
            // The exit check runs before the NPCs and controls update.
            ExitModeCheck();
            // npc animations
            for (int i = 0; i < onscreenNpcs.Count; i++)
            {
                onscreenNpcs[i].AnimComp.Update(onscreenNpcs[i]);
            }
            this.extraParts.Update();
            this.bodyPart.Update();
            this.headPart.Update();
        }

        internal override void DrawOverlay(BaseGame game)
        {
            // Fills the whole window with grass colour, so the controls and NPCs drawn afterwards
            // appear on a plain background.
            game.DrawColoredRectangle(BaseGame.GameWindowRect, GameStatePlayGame.GRASS_COLOR);

            this.extraParts.Draw(game, TextStyleEnum.MenuStandardOption);
            this.bodyPart.Draw(game, TextStyleEnum.MenuStandardOption);
            this.headPart.Draw(game, TextStyleEnum.MenuStandardOption);

            // NPCs are drawn from (200, 80), 128 pixels apart. The row wraps only after index 8 is
            // drawn, and with eight NPCs (indices 0 to 7) all of them fall in one row, at x = 200,
            // 328, … 1096.
            int lefted = 200;
            Point drawnAt = new Point(lefted, 80);
            for (int i = 0; i < onscreenNpcs.Count; i++)
            {
                // The draw size comes from each NPC's movement component location.
                onscreenNpcs[i].AnimComp.Draw(game, new Rectangle(drawnAt, onscreenNpcs[i].moveComp.Location.Size), Color.White);
                drawnAt.X += 128;
                if (i != 0 && i % 8 == 0)
                {
                    drawnAt.X = lefted;
                    drawnAt.Y += 128;
                }
            }
        }
    }
}
