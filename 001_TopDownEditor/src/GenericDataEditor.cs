/*
 * Shows a debug GUI panel built from an arbitrary object by SetupDebugForClass and forwards input
 * to it. The panel's callbacks let a field open a nested editor mode or request a rebuild after
 * the data changes. A nested mode takes over Update and DrawOverlay until it finishes, and a
 * rebuild keeps the scroll offset. Ctrl+S calls the Save action if one is assigned.
 */
using System;
using System.Collections.Generic;
using MonoProtoFramework;
using Microsoft.Xna.Framework;

namespace TopDownEditor;

internal class GenericDataEditor : EditorMode
{
    private EditorMode tempEditorMode;
    List<GUI.GUIControlBase> controls = new List<GUI.GUIControlBase>();
    object data;

    public Action Save;

    public GenericDataEditor(object datatoedit)
    {
        IsMainViewVisible = false;
        data = datatoedit;
        AddControlsForData(data);
    }

    void ChangedData()
    {
        // The offset is read from the first control before the rebuild and reapplied afterwards,
        // so rebuilding leaves the scroll position unchanged.
        int prevOffset = 0;
        if (controls.Count > 0)
        {
            if (controls[0] is GUI.GUIControlCollection col)
            {
                prevOffset = col.onscreenOffset;
            }
        }

        controls.Clear();
        AddControlsForData(data);

        if (controls.Count > 0)
        {
            if (controls[0] is GUI.GUIControlCollection col)
            {
                col.SetOffset(prevOffset);
            }
        }
    }

    void AddControlsForData(object datatoedit)
    {
        GUI.GUIControlCollection panel = GameStatePlayGame.SetupDebugForClass(datatoedit, new Point(10, 10), SetTempEditorMode, ChangedData);
        controls.Add(panel);

        // Leaves a 20-pixel margin across and 60 pixels down; ChangedResolution reapplies the same
        // size.
        panel.SetOnscreenArea(new Point(BaseGame.GameWindowWidth - 20, BaseGame.GameWindowHeight - 60));
    }

    void SetTempEditorMode(EditorMode tempmode)
    {
        // Requests that arrive while text is being typed are ignored.
        if (BaseGame.IsInputtingText)
            return;

        tempEditorMode = tempmode;
    }

    internal override void ChangedResolution()
    {
        if (controls.Count > 0)
        {
            if (controls[0] is GUI.GUIControlCollection col)
            {
                col.SetOnscreenArea(new Point(BaseGame.GameWindowWidth - 20, BaseGame.GameWindowHeight - 60));
            }
        }
    }

    public override void Update()
    {
        if (tempEditorMode != null)
        {
            tempEditorMode.Update();
            if (tempEditorMode.Finished)
            {
                tempEditorMode = null;
            }
        }
        else
        {
            ExitModeCheck();

            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.S) && BaseGame.IsCtrlDown())
            {
                Save?.Invoke();
            }


            for (int i = 0; i < controls.Count; ++i)
            {
                controls[i].Update();
            }

        }
    }

    internal override void DrawOverlay(BaseGame game)
    {
        if (tempEditorMode != null)
        {
            tempEditorMode.DrawOverlay(game);
            return;
        }

        // Drawn from last to first, so the first control ends up on top.
        for (int i = controls.Count - 1; i >= 0; --i)
        {
            controls[i].Draw(game);
        }

    }
}
