/*
 * Static entry points that open the title-flow screens as UI roots. SetScreen clears all roots and
 * builds one tagged root holding either the title menu or, for any other value, the splash
 * sequence from its start. The save slot and new game screens are instead added as extra roots on
 * top, without dimming the roots below.
 */
namespace TopDownEditor.NewUI.Screens.Title
{
    #region usings

    using MonoProtoFramework;
    using MonoProtoFramework.NewUI;

    #endregion usings

    public static class TitleScreens
    {
        /// <summary>
        /// Resolves to the text "TitleScreen" and is set as the main root's tag.
        /// </summary>
        public const string TAG = nameof (TitleScreen);
        private static bool hasDisplayedLogos;
        private static UIRoot mainScreenRoot;

        public static void SetScreen(Screens screen, GameStateBase gameState)
        {
            UIManagerBase.Instance.RequestCloseAllRoots();
            mainScreenRoot = UIManagerBase.Instance.AddNewRoot(false, false, true);
            mainScreenRoot.BlurGameWorld = Blurer.Modes.None;
            mainScreenRoot.MainLayer = UIRoot.MainLayers.Middle;
            mainScreenRoot.Tag = TAG;
            if (screen == Screens.TITLE)
            {
                new TitleScreen(mainScreenRoot, gameState);
            }
            else
            {
                // Any value other than TITLE starts the sequence at SPLASH, whatever screen was
                // passed.
                new SplashImage(mainScreenRoot, Screens.SPLASH, gameState);
            }
            // Runs one update on the new root at once, inside this call.
            mainScreenRoot.Update(mainScreenRoot.Manager.Game);
        }

        public static void DisplaySaveSlots(GameStateBase gameState)
        {
            var newRoot = UIManagerBase.Instance.AddNewRoot(false, false, true);
            newRoot.DimLowerRoots = false;
            new SaveSlots(newRoot, gameState);
        }

        public static void DisplayNewGame(GameStateBase gameState)
        {
            var newRoot = UIManagerBase.Instance.AddNewRoot(false, true, true);
            newRoot.DimLowerRoots = false;
            new NewGame(newRoot, gameState, false);
        }

        public enum Screens
        {
            SPLASH,
            PCS,
            TITLE,
            INTRO_CHOICE,
            LOAD,
            FINISHED
        }
    }
}
