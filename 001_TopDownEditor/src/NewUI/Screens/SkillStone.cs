/*
 * Animates one skill stone that floats above its case and, once pressed, flies into the element
 * selected on the root below before closing its own root. Each frame Update picks one of four
 * behaviours: finishing, the slot-in animation, a lowered pose while hovered, or idle bobbing.
 * After activation, the lerp counter drives everything in UpdateSlotIn: the flight up to 1, the
 * impact and splash effects at 1, and the icon frames between 1.5 and 3. soundState makes each
 * sound or splash fire once, in order. When lerp reaches 3, Update closes the root, may start a
 * dialogue and may grant the line's reward item.
 */
using System;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.NewUI.Screens;

class SkillStone : UIElementBase
{
    SkillLine skillLine;
    SkillCase skillCase;
    UISprite stone;
    UISprite icon;
    UISprite shadow;
    UISprite splash1;
    UISprite splash2;
    /// <summary>
    /// position is the idle bobbing point and center is its anchor; drawPos is where the stone is
    /// actually placed this frame.
    /// </summary>
    Vector2 position;
    Vector2 center;
    Vector2 drawPos;

    /// <summary>
    /// Only grows after activation; every stage of the slot-in animation reads it, and reaching 3
    /// ends the screen.
    /// </summary>
    float lerp;
    bool hasImpacted;
    bool activated;
    /// <summary>
    /// Ordering gate for one-shot effects: 0 before the fly sound, 1 after it, 2 after the insert
    /// and impact sounds, 3 after the second splash, 4 after the shine.
    /// </summary>
    int soundState;
    int skillTree;

    UIFeature_Pressable pressable;
    UIFeature_Pressable pressable2;

    /// <summary>
    /// The element sits 60 pixels left of its parent's origin; the "- -60" and "+59" terms in
    /// UpdateSlotIn account for this when aiming at the target.
    /// </summary>
    public SkillStone(UIElementBase parent, SkillSlot skillSlot) : base(parent, new Rectangle(-60, 0, 0, 0))
    {
        Root.DimLowerRoots = false;
        Root.SetCloseAnimation(AnimationTypes.None, 0);

        skillTree = skillSlot.SkillTreeId;
        skillCase = skillSlot.SkillCase;

        skillLine = SkillTreeManager.SkillTreesLookup[skillTree].skillLines[skillSlot.SkillId];

        skillTree = skillSlot.SkillTreeId;


        // The shadow uses the same 4x8 sheet as the stone, drawn 16 pixels lower at half-opacity
        // black.
        shadow = new UISprite(this, "UI/Skills", "stones", new Point(0, 16)).Align(Aligns.Center) as UISprite;
        shadow.SetColor(Color.Black * 0.5f);
        shadow.Sprite.Slice(4, 8);

        stone = new UISprite(this, "UI/Skills", "stones").Align(Aligns.Center) as UISprite;
        stone.Sprite.Slice(4, 8);
        // The row selects the skill tree; the column is later driven from lerp in UpdateSlotIn (0
        // to 3).
        stone.Sprite.CurrentSliceY = skillSlot.SkillTreeId;

        icon = new UISprite(stone, "UI/Skills", "icons", new Point(0, 3)).Align(Aligns.Center) as UISprite;
        icon.Sprite.SliceBordered(8, 56);
        icon.Sprite.CurrentSliceX = skillSlot.SkillId;
        // Each tree owns a block of 7 icon rows starting at IconOrder*7+1; for example, IconOrder
        // 2 gives row 15, and UpdateSlotIn adds 0 to 5 to it.
        icon.Sprite.CurrentSliceY = SkillSlot.IconOrder[skillTree] * 7 + 1;

        // Both the Press and MenuButton actions call Clicked, and either one's hover state gives
        // the hover pose.
        pressable = AddFeature(new UIFeature_Pressable(Root, ManagerActions.Press, null, UIFeature_Pressable.MouseClicks.Left, UIFeature_Pressable.ActiveModes.Collision, false, Clicked), true) as UIFeature_Pressable;
        pressable2 = AddFeature(new UIFeature_Pressable(Root, ManagerActions.MenuButton, null, UIFeature_Pressable.MouseClicks.Left, UIFeature_Pressable.ActiveModes.Collision, false, Clicked), true) as UIFeature_Pressable;

        // Slot 0 stays at the parent's centre, slots 1-2 go 32 lower, slots 3-5 go 48 higher, and
        // any other id goes 32 higher; for example, centre Y 100 with id 4 gives 52.
        center = parent.Offset.Size.ToVector2() / 2;
        switch (skillSlot.SkillId)
        {
            case 1:
            case 2: center.Y += 16 * 2; break;
            case 3:
            case 4:
            case 5: center.Y -= 24 * 2; break;
            case 0: break;
            default: center.Y -= 16 * 2; break;
        }


        position = center;
    }

    void Clicked()
    {
        activated = true;
    }

    protected override void Update()
    {
        if (lerp >= 3)
        {
            Manager.RequestCloseRoot();

            int characterID = SkillTreeManager.SkillTreesLookup[skillTree].CharacterID;
            if (SimManager.PermanentSimLookup.TryGetValue(characterID, out ScriptSimBase sim))
            {
                if (skillCase.Tabs != null)
                {
                    // The key is built from the current tab and the zero-based index of the latest
                    // skill; for example, panel "A" with 3 skills got gives "SkillProgress_A_2".
                    string key = string.Format("SkillProgress_{0}_{1}", skillCase.Tabs.CurrentPanelKey, skillCase.SkillsGot() - 1);
                    bool isDog = false;
                    // isDog ends true when the plain key or, failing that, the key with a "_dog"
                    // suffix is valid; in the second case the suffixed form stays in key.
                    if (TextManager.IsKeyValid(key, sim))
                    {
                        isDog = true;
                    }
                    else
                    {
                        key += "_dog";
                    }

                    if (TextManager.IsKeyValid(key, sim))
                    {
                        isDog = true;
                    }

                    if (isDog)
                    {
                        // A suffixed key starts the conversation with no sim and a fixed speaker
                        // name instead.
                        bool pdog = key.Contains("_dog");
                        var conversation = DialogueConversation.Begin(pdog ? null : sim, DialogueConversation.Modes.CustomGroup, key, null, pdog ? "HubbardDog" : null, false);
                        // A further "_dog" variant, when valid, chains a second conversation after
                        // the first one ends.
                        string bonusKey = key + "_dog";
                        if (TextManager.IsKeyValid(bonusKey))
                        {
                            conversation.SetEndAction(() =>
                            {
                                Manager.RequestCloseRoot();
                                DialogueConversation.Begin(null, DialogueConversation.Modes.CustomGroup, bonusKey, null, "HubbardDog", false);
                            }
                            );
                        }
                    }
                }
            }

            if (!skillLine.GivesSkill)
            {
                GameStatePlayGame.player.HandleSimplePickupableObject(new SimplePickupableObject(skillLine.RewardUID));
            }

            // Returning here skips the stone and shadow placement below for the closing frame.
            return;
        }
        else if (activated)
        {
            UpdateSlotIn();
        }
        else if (pressable.State == UIFeature_Pressable.States.Hover)
        {
            if (pressable.PreviousState != UIFeature_Pressable.States.Hover)
            {
                SoundManager.PlaySound("UI_Skills_Appear");
            }

            // While hovered, the stone stops bobbing and sits 2 pixels lower.
            drawPos = position + new Vector2(0, 1 * 2);
        }
        else if (pressable2.State == UIFeature_Pressable.States.Hover)
        {
            if (pressable2.PreviousState != UIFeature_Pressable.States.Hover)
            {
                SoundManager.PlaySound("UI_Skills_Appear");
            }

            drawPos = position + new Vector2(0, 1 * 2);
        }
        else
        {
            // Sine on Y (amplitude 4) and cosine on X (amplitude 3) trace a small loop, lifted 16
            // pixels, repeating about every 84 frames (2π/0.075).
            position.Y = center.Y + (int)Math.Round(Math.Sin(Root.Frames * 0.075f) * 4) - 16;
            position.X = center.X + (int)Math.Round(Math.Cos(Root.Frames * 0.075f) * 3);
            drawPos = position;
        }

        // Rounded so the stone lands on whole pixels.
        stone.Offset.Location = new Point((int)Math.Round(drawPos.X), (int)Math.Round(drawPos.Y));

        shadow.Offset.Location = stone.Offset.Location;
        // As lerp goes from 0 to 1, the shadow fades out and its (2,6) offset shrinks to zero, so
        // it appears to merge as the stone lands.
        shadow.SetColor(Color.Lerp(Color.Black * 0.5f, Color.Black * 0, lerp));
        shadow.Offset.X += (int)Math.Round(MathHelper.SmoothStep(1 * 2, 0, lerp));
        shadow.Offset.Y += (int)Math.Round(MathHelper.SmoothStep(3 * 2, 0, lerp));
    }

    void UpdateSlotIn()
    {
        // Progress pauses while another root, such as a dialogue, is on top.
        if (!Root.IsCurrentRootOrOverlay)
        {
            return;
        }

        // lerp is exactly 0 only on the first activated frame, so the shake and its sound happen
        // once.
        if (lerp == 0)
        {
            Shake(1, ShakeModes.Sine);
            SoundManager.PlaySound("UI_Skills_Shake");
        }

        // Speed per frame: 0.005 up to 0.1 (about 20 frames of wind-up), 0.06 up to 1 (about 15
        // frames of flight), then 0.015 up to 3 (about 133 frames).
        if (lerp < 0.1f)
        {
            lerp += 0.005f;
        }
        else if (lerp < 1)
        {
            if (soundState == 0)
            {
                SoundManager.PlaySound("Inventory-ItemFly", 1, 0.5f, false);
                soundState++;
            }

            lerp += 0.06f;
        }
        else
        {
            lerp += 0.015f;
        }

        UIElementBase element = Manager.RootBelow.SelectedElement;
        if (lerp < 1)
        {
            // BackEaseIn pulls back before accelerating toward the target. With the "- -60" term,
            // the end X is center.X + 59, which matches the fixed placement in the else branch.
            drawPos.X = (float)PennerDoubleAnimation.BackEaseIn(MathHelper.Clamp(lerp, 0, 1), position.X, element.Position.Center.X - position.X - 1 - -60, 1);
            drawPos.Y = (float)PennerDoubleAnimation.BackEaseIn(MathHelper.Clamp(lerp, 0, 1), position.Y, element.Position.Center.Y - position.Y - 3, 1);
        }
        else
        {
            drawPos = element.Position.Center.ToVector2() + new Vector2(59, -3);
        }


        // The stone column stays 0 until lerp 0.5 and then eases up to 3 at lerp 1; for example,
        // lerp 0.75 gives SmoothStep(0,3,0.5) = 1.5, which rounds to 2.
        stone.Sprite.CurrentSliceX = (int)Math.Round(MathHelper.SmoothStep(0, 3, Math.Max(0, lerp * 2 - 1)));
        if (lerp > 0.9f && soundState == 1)
        {
            SoundManager.PlaySound("UI_Skills_Insert");
            SoundManager.PlaySound("UI_Skills_Impact");
            soundState++;
        }

        // hasImpacted limits this block to one run. It bounces the root below in the direction of
        // travel and refreshes every slot's stone.
        if (lerp >= 1 && !hasImpacted)
        {
            hasImpacted = true;

            Vector2 impact = drawPos - position;
            impact.Normalize();
            Manager.RootBelow.Bounce(impact, 2.5f);
            Manager.RootBelow.Shake(0.5f, ShakeModes.Sine);

            UpdateSkillStonesInCase();

            splash1 = new UISprite(stone, "UI/Skills", "glow_splash_0", new Point(0, 3)).Align(Aligns.Center) as UISprite;
            splash1.SetAnimation("UI/Skills", "glow_splash", false, 6, false);
            splash1.Sprite.PaletteSwap = new PaletteSwapInstance("SkillsSplash");
            splash1.Sprite.PaletteSwap.Set(0, skillTree);
        }

        // At lerp 1.4 a second, tree-specific glow plays; at 1.5 the shine sound follows.
        if (lerp >= 1 + 0.4f && soundState == 2)
        {
            splash2 = new UISprite(stone, "UI/Skills", "glow_1_0", new Point(0, 3)).Align(Aligns.Center) as UISprite;
            splash2.SetAnimation("UI/Skills", string.Format("glow_{0}", skillTree + 1), false, 6, false);
            soundState++;
        }

        if (lerp >= 1 + 0.5f && soundState == 3)
        {
            SoundManager.PlaySound("UI_Skills_Shine");
            soundState++;
        }

        if (splash1?.Sprite.AnimationEnded() ?? false)
        {
            splash1.Destroy();
        }

        if (splash2?.Sprite.AnimationEnded() ?? false)
        {
            splash2.Destroy();
        }

        // Between lerp 1.5 and 2 the icon offset rises from 0 to 5, and between 2 and 2.5 it falls
        // back to 3, where it stays until 3.
        if (lerp < 2)
        {
            icon.Sprite.CurrentSliceY = SkillSlot.IconOrder[skillTree] * 7 + 1 + (int)Math.Round(MathHelper.SmoothStep(0, 5, Math.Max(0, (lerp - 1.5f) * 2)));
        }
        else if (lerp < 3)
        {
            icon.Sprite.CurrentSliceY = SkillSlot.IconOrder[skillTree] * 7 + 1 + (int)Math.Round(MathHelper.SmoothStep(5, 3, Math.Max(0, (lerp - 2f) * 2)));
        }
    }

    void UpdateSkillStonesInCase()
    {
        // Each slot in the case redraws its stone if that skill is owned, so the newly slotted one
        // appears.
        foreach (var skillSlot in skillCase.SkillSlots)
        {
            skillSlot.CreateStoneIfGot(false);
        }
    }
}
