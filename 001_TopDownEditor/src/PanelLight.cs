/*
 * Builds the editor's light settings panel and routes its control edits to whichever light is
 * selected: a placed PlaceableLight or a Component_Light on an object. The controls, their backing
 * variables and both selections are static, so SetSelectedLight, SetSelectedLightComponent and
 * ClearSelectedLight work without a panel instance but need one to have been constructed first.
 * Selecting a light copies its values into the controls, and the control callbacks write later
 * edits back, with a placed light taking precedence over a component.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.Debug;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    public class PanelLight : PanelBase
    {
        /// <summary>
        /// Maps dropdown labels to shapes. The keys, in this order, become the dropdown options,
        /// and SetShape and SetSelectedLight translate between label and shape through this table.
        /// </summary>
        private static readonly Dictionary<string, LightSource.Shapes> Shapes = new Dictionary<string, LightSource.Shapes>()
        {
            { "Circle", LightSource.Shapes.Circle },
            { "Solid", LightSource.Shapes.Solid},
            { "Doorway Light", LightSource.Shapes.DoorwayCone}
        };
        private static GUIControlSlider intensitySlider, flickerSlider;
        private static FloatVariable intensity = new FloatVariable(1.0f, 0.01f, 1f, 0.05f, 2);
        private static FloatVariable flicker = new FloatVariable(0f, 0f, 0.5f, 0.05f, 2);
        private static GUIControlColor colorPicker;
        private static GUIControlCheckbox showComponentLights;
        private static GUIControlDropdown shapeDropDown;
        public static PlaceableLight selectedLight { get; private set; }
        public static Component_Light selectedLightComponent { get; private set; }
        /// <summary>
        /// True by default, because the checkbox is created checked.
        /// </summary>
        public static bool ShowComponentLights => showComponentLights.Checked;

        public PanelLight(int x, int y)
            : base(x, y, "Light Settings")
        {
            intensitySlider = new GUIControlSlider(new Microsoft.Xna.Framework.Rectangle(x, y, EditorPanel.PANEL_WIDTH - 120, 25), 15, "Intensity", intensity, false, TextAlignment.Center, SetIntensity);
            flickerSlider = new GUIControlSlider(new Microsoft.Xna.Framework.Rectangle(x, y, EditorPanel.PANEL_WIDTH - 120, 25), 15, "Flicker", flicker, false, TextAlignment.Center, SetFlicker);
            colorPicker = new GUIControlColor(new Microsoft.Xna.Framework.Rectangle(x, y, EditorPanel.PANEL_WIDTH - 120, 25), "Light", GameStatePlayGame.Midday);
            colorPicker.SetColor(GameStatePlayGame.Midday);
            colorPicker.ChangedColor += ChangedColor;
            // Starts on option 0, which is "Circle".
            shapeDropDown = new GUIControlDropdown(new Microsoft.Xna.Framework.Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, 25), "", Shapes.Keys.ToArray(), 0, -1, false);
            shapeDropDown.ChangedIndex += SetShape;
            showComponentLights = new GUIControlCheckbox(new Microsoft.Xna.Framework.Rectangle(x, y, EditorPanel.PANEL_WIDTH - 40, 25), "Object Lights", true, false);
            // The order of these adds fixes the layout: ChangeYStart leaves index 0 alone and
            // stacks the rest, and GetPanelContentsHeight measures down to the last control added,
            // the color picker.
            UIControls.Add(showComponentLights);
            UIControls.Add(shapeDropDown);
            UIControls.Add(intensitySlider);
            UIControls.Add(flickerSlider);
            UIControls.Add(colorPicker);
        }

        private void SetIntensity(float newvalue)
        {
            // Only one of the two selections is non-null after any of the Set or Clear methods, so
            // the component branch runs only when no placed light is selected. With neither
            // selected, the change reaches no light.
            if (selectedLight != null)
                selectedLight.intensity = newvalue;
            else
                if (selectedLightComponent != null)
                selectedLightComponent.intensity = newvalue;
        }

        private void SetFlicker(float newvalue)
        {
            // A selected component only gets a banner; its flicker value is not changed.
            if (selectedLight != null)
                selectedLight.maxFlicker = newvalue;
            else
                if (selectedLightComponent != null)
            {
                BaseGame.AddBanner("Flicker not supported for components (yet?)");
            }
        }

        /// <summary>
        /// The index argument is ignored; the shape is looked up in Shapes by the dropdown's
        /// current label.
        /// </summary>
        private static void SetShape(int value)
        {
            if (selectedLightComponent != null)
            {
                BaseGame.AddBanner("Shape not supported for components (yet?)");                
            }else
            if (selectedLight != null)
            {
                selectedLight.Shape = Shapes[shapeDropDown.CurrentOption];
            }
        }

        public void ChangedColor()
        {
            // The color is read back from the picker rather than passed in, and goes to the placed
            // light first, otherwise to the component.
            if(selectedLight != null)
                selectedLight.lightColor = colorPicker.GetColor();
            else
                if(selectedLightComponent != null)
            {
                selectedLightComponent.lightColor = colorPicker.GetColor();
            }
        }

        internal override void ChangeYStart()
        {
            // Index 0, the Object Lights checkbox, is not moved here. The others are placed 25 px
            // in from the header's X, starting 30 px below its top with 8 px gaps: with the 25 px
            // dropdown first, it sits at +30 and the intensity slider at +63.
            int curY = 30;
            for (int i = 1; i < UIControls.Count; i++)
            {
                UIControls[i].UpdateLocation(HeaderButton.Location.X + 25, HeaderButton.Location.Y + curY);
                curY += UIControls[i].GetHeight() + 8;
            }
        }

        public override int GetPanelContentsHeight()
        {
            if (IsExpanded)
            {
                // Height runs from the header's top to the color picker's bottom plus 25 px, so it
                // depends on ChangeYStart having placed the controls.
                return UIControls[UIControls.Count - 1].Location.Bottom - HeaderButton.Location.Y + 25;
            }
            else
            {
                return HeaderButton.GetHeight();
            }
        }

        internal static void SetSelectedLight(PlaceableLight placeableLight)
        {
            // Re-enables the flicker slider and shape dropdown that selecting a component turns
            // off, and clears the component selection at the end so the two selections stay
            // exclusive.
            selectedLight = placeableLight;
            colorPicker.SetColor(placeableLight.lightColor);
            intensity.Value = placeableLight.intensity;
            flickerSlider.Active = true;
            flicker.Value = placeableLight.maxFlicker;
            shapeDropDown.Active = true;
            // Selects the label whose shape matches; a shape with no entry in Shapes leaves the
            // dropdown on its previous option.
            foreach (var item in Shapes)
            {
                if(item.Value == placeableLight.Shape)
                {
                    shapeDropDown.SetCurrentOption(item.Key);
                }
            }
            selectedLightComponent = null;
        }

        internal static void SetSelectedLightComponent(Component_Light lightComp)
        {
            // Components get no flicker or shape editing here, so those controls are reset to 0
            // and option 0 and deactivated.
            selectedLight = null;
            selectedLightComponent = lightComp;
            colorPicker.SetColor(lightComp.lightColor);
            intensity.Value = lightComp.intensity;
            flicker.Value = 0f;
            flickerSlider.Active = false;
            shapeDropDown.SetCurrentOption(0);
            shapeDropDown.Active = false;
        }

        internal static void ClearSelectedLight()
        {
            // The controls keep their last values, and later edits reach no light until another
            // light or component is selected.
            selectedLight = null;
            selectedLightComponent = null;
        }
    }
}
