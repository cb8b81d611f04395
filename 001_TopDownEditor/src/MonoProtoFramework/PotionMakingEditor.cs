/*
 * Edits the ingredient effects in TopDownEditor.PotionManager.mixerEffects, a dictionary keyed by
 * an item index that DrawOverlay also uses to look up names in LootManager.FullItemList. The
 * current entry is tracked by its position in the dictionary's enumeration order, not by its key.
 * SetupValues walks the dictionary to that position, keeps the IngredientEffect it finds, and
 * copies its fields into the checkbox, sliders and dropdown. Control events then write changes
 * straight back into that same object. The owner polls Finished to know when to leave the screen.
 */
using System;
using System.Collections.Generic;
using MonoProtoFramework.Debug;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework.Input;
using TopDownEditor;

namespace MonoProtoFramework
{
    public class PotionMakingEditor
    {
        private enum EditMode : int { BROWSING, EDIT_NAME, EDIT_DESCRIPTION, EDIT_SPRITE };

        public bool Finished = false;
        /// <summary>
        /// A position in mixerEffects enumeration order, counted from 0, not a dictionary key.
        /// </summary>
        private int selectedMixerEffectIdx = 0;

        private GUIControlSlider minslider;
        private GUIControlSlider maxslider;

        private GUIControlCheckbox skillInfluenceCheckbox = new GUIControlCheckbox(new Rectangle(600, 600, 400, 50), "Influenced by skill", true);

        private EditMode editMode;

        /// <summary>
        /// Points at the dictionary's own IngredientEffect, so the change handlers edit the stored
        /// entry directly.
        /// </summary>
        private TopDownEditor.IngredientEffect selectedIngredientEffect;

        private IntVariable minVariable = new IntVariable(0, 0, 500, 1, "MIN {0}");
        private IntVariable maxVariable = new IntVariable(0, 0, 500, 1, "MAX {0}");

        private GUIControlDropdown effectdropdown = new GUIControlDropdown(new Rectangle(600, 100, 400, 50), "Effect type", TopDownEditor.IngredientEffect.GetTypes(),0);

        private GUIControlButton returntoeditorButton = new GUIControlButton(new Rectangle(100, 20, 40, 50), "Exit", TextLocation.MiddleMiddle);
        private GUIControlButton createnewButton = new GUIControlButton(new Rectangle(400, 20, 40, 50), "Create New", TextLocation.MiddleMiddle);
        private GUIControlButton saveButton = new GUIControlButton(new Rectangle(700, 20, 40, 50), "Save", TextLocation.MiddleMiddle);

        public PotionMakingEditor()
        {
            minslider = new GUIControlSlider(new Rectangle(600, 300, 400, 50), 50, "Min Effectiveness", minVariable, false);
            maxslider = new GUIControlSlider(new Rectangle(600, 400, 400, 50), 50, "Max Effectiveness", maxVariable, false);
            skillInfluenceCheckbox.EnabledChanged += ChangedSkillInfluence;
            minslider.ValueChanged += MinValueChanged;
            maxslider.ValueChanged += MaxValueChanged;
            effectdropdown.ChangedIndex += i => EffectDropdownChanged();

            returntoeditorButton.Clicked += ReturnToEditorButton_Clicked;
            createnewButton.Clicked += CreateNewButton_Clicked;
            saveButton.Clicked += SaveButton_Clicked;
        }

        /// <summary>
        /// Makes sure the item has an effect entry, then finds that key's position in enumeration
        /// order and loads it. For example, if the keys enumerate as 4, 9, 12 and lootIdx is 9, the
        /// position is 1.
        /// </summary>
        internal void SetMixEffect(int lootIdx)
        {
            if(!TopDownEditor.PotionManager.mixerEffects.ContainsKey(lootIdx))
            {
                TopDownEditor.PotionManager.mixerEffects.Add(lootIdx, new TopDownEditor.IngredientEffect());
            }
            //then find that idx
            int cntr = 0;
            foreach (KeyValuePair<int, TopDownEditor.IngredientEffect> kv in TopDownEditor.PotionManager.mixerEffects)
            {
                if (kv.Key == lootIdx)
                {
                    selectedMixerEffectIdx = cntr;
                    SetupValues();
                    return;
                }
                cntr++;
            }

        }

        private void EffectDropdownChanged()
        {
            // The dropdown options come from IngredientEffect.GetTypes(), and the chosen index is
            // cast to ResultEffect by position.
            selectedIngredientEffect.effect = (ResultEffect)effectdropdown.Index;
        }

        /// <summary>
        /// Keeps min no greater than max. For example, with min 50, moving max to 30 also sets min
        /// and the effect's MinEffectiveness to 30.
        /// </summary>
        private void MaxValueChanged()
        {
            selectedIngredientEffect.MaxEffectiveness = maxVariable.Value;
            
            if(minVariable.Value > maxVariable.Value)
            {
                minVariable.Value = maxVariable.Value;
                selectedIngredientEffect.MinEffectiveness = minVariable.Value;
            }
        }

        /// <summary>
        /// Mirrors MaxValueChanged. Raising min above max pulls max up to the same value.
        /// </summary>
        private void MinValueChanged()
        {
            selectedIngredientEffect.MinEffectiveness = minVariable.Value;
            if (minVariable.Value > maxVariable.Value)
            {
                maxVariable.Value = minVariable.Value;
                selectedIngredientEffect.MaxEffectiveness = maxVariable.Value;
            }
        }

        private void ChangedSkillInfluence()
        {
            selectedIngredientEffect.InfluencedBySkillLevel = skillInfluenceCheckbox.Checked;

        }

        void SaveButton_Clicked(object sender)
        {
            TopDownEditor.PotionManager.SaveCurrentList();
        }

        /// <summary>
        /// Selects the last position in the dictionary after adding and loads that entry into the
        /// controls.
        /// </summary>
        void CreateNewButton_Clicked(object sender)
        {
            TopDownEditor.PotionManager.AddMixerEffect();
            selectedMixerEffectIdx = TopDownEditor.PotionManager.mixerEffects.Count - 1;
            SetupValues();
        }

        void ReturnToEditorButton_Clicked(object sender)
        {
            Finished = true;
        }

        internal void Update()
        {
            // The three buttons respond in every edit mode, while the editing controls below only
            // respond while browsing.
            returntoeditorButton.Update();
            createnewButton.Update();
            saveButton.Update();

            if (editMode == EditMode.BROWSING)
            {
                // The first browsing update loads the entry at selectedMixerEffectIdx, so the
                // change handlers have an object to write to.
                if(selectedIngredientEffect == null)
                {
                    SetupValues();
                }

                if (BaseGame.WasKeyPressed(Keys.Down))
                {
                    // Up and Down move one entry and clamp to the ends instead of wrapping. Each
                    // move reloads the controls.
                    selectedMixerEffectIdx++;
                    if (selectedMixerEffectIdx > TopDownEditor.PotionManager.mixerEffects.Count - 1)
                    {
                        selectedMixerEffectIdx = TopDownEditor.PotionManager.mixerEffects.Count - 1;
                    }
                    SetupValues();
                }
                if (BaseGame.WasKeyPressed(Keys.Up))
                {

                    selectedMixerEffectIdx--;
                    if (selectedMixerEffectIdx < 0)
                    {
                        selectedMixerEffectIdx = 0;
                    }
                    SetupValues();
                }

                if(BaseGame.WasKeyPressed(Keys.Escape) || BaseGame.WasButtonPressed(Buttons.Back))
                {
                    Finished = true;
                }

                skillInfluenceCheckbox.Update();
                effectdropdown.Update();
                minslider.Update();
                maxslider.Update();
            }

        }

        /// <summary>
        /// Finds the entry at selectedMixerEffectIdx by counting during enumeration. If no position
        /// matches, selectedIngredientEffect keeps its previous value.
        /// </summary>
        private void SetupValues()
        {
            int cntr = 0;
            foreach (KeyValuePair<int, TopDownEditor.IngredientEffect> kv in TopDownEditor.PotionManager.mixerEffects)
            {
                if (selectedMixerEffectIdx == cntr)
                {
                    selectedIngredientEffect = kv.Value;
                    break;
                }
                cntr++;
            }

            skillInfluenceCheckbox.Checked = selectedIngredientEffect.InfluencedBySkillLevel;
            minVariable.Value = selectedIngredientEffect.MinEffectiveness;
            maxVariable.Value = selectedIngredientEffect.MaxEffectiveness;
            // The dropdown is set by the effect's enum name, while EffectDropdownChanged reads it
            // back by index.
            effectdropdown.SetCurrentOption(selectedIngredientEffect.effect.ToString());
        }

        internal void DrawOverlay(BaseGame game)
        {

            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.White);

            int cntr = 0;
            foreach (KeyValuePair<int, TopDownEditor.IngredientEffect> kv in TopDownEditor.PotionManager.mixerEffects)
            {
                // The list starts at the selected entry and shows up to 15 entries, 50 pixels
                // apart. The selected entry is always the gold top row.
                if (cntr >= selectedMixerEffectIdx && cntr < selectedMixerEffectIdx + 15)
                {
                    game.DrawColoredRectangle(new Rectangle(100, 100 + (cntr - selectedMixerEffectIdx) * 50, 400, 30), (cntr == selectedMixerEffectIdx) ? Color.Gold : Color.Black);
                    game.DrawString(TopDownEditor.LootManager.FullItemList[kv.Key].Name, new Vector2(150, 100+(cntr-selectedMixerEffectIdx)*50), Color.White);
                }
                cntr++;
            }

            skillInfluenceCheckbox.Draw(game);
            minslider.Draw(game);
            maxslider.Draw(game);
            effectdropdown.Draw(game);

            returntoeditorButton.Draw(game);
            createnewButton.Draw(game);
            saveButton.Draw(game);

        }
    }
}
