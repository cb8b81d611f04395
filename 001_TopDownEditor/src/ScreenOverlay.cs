/*
 * Fades a full-screen vignette in and out. While not removing, Update lowers Alpha by 0.002 per
 * frame for 100 frames and then holds it at 0.8. After Adjust(true) it raises Alpha again while
 * FrameCounter counts back to 0, and that is when ReadyToRemove turns true.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor
{
  class ScreenOverlay
  {
    public float Alpha { get; internal set; }

    NewSprite Vignette;

    int FrameCounter;

    bool Removing;

    public bool ReadyToRemove { get { return Removing && FrameCounter == 0; } }

    public ScreenOverlay()
    {
      Vignette = new NewSprite("FullScreens", "Vignette");
      Alpha = 1;
    }

    public void Update()
    {
      if (!Removing)
      {
        if (FrameCounter < 100)
        {
          FrameCounter++;
          Alpha -= 0.002f;
        }
        else
        {
          Alpha = 0.8f;
        }
      }
      else
      {
        if (FrameCounter > 0)
        {
          FrameCounter--;
          Alpha += 0.002f;
        }
        else
        {
          Alpha = 1;
        }
      }
    }

    internal void Draw(BaseGame game)
    {
      if (Alpha < 1)
      {
        // The tint is (1 - Alpha) * 5, so Alpha 0.8 gives full white and Alpha 1 skips drawing.
        Vignette.Color = (Color.White * ((1 - Alpha) * 5));
        Vignette.DrawFullScreen();
      }
    }

    internal void Adjust(bool removing)
    {
      Removing = removing;
    }
  }
}
