/*
 * Runs the in-game bug report flow and sends bug reports and crash logs to a Discord webhook.
 * BeginReport renders the current frame into a screenshot target and opens a form with the
 * screenshot, a text box, and Submit and Cancel buttons. Closing that form, unless Cancel was
 * pressed, shows a submitting pop-up and sets submittingBug. Update then counts calls, and on the
 * 30th it runs Submit, which writes a bug save and a PNG under Temp, posts them with the
 * description, version and map name, and deletes the save. Closing the submitting pop-up shows a
 * thank-you message and resets the flags.
 */
using Discord;
using Discord.Webhook;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.IO;
using TopDownEditor.NewUI;

namespace TopDownEditor
{
    static class BugReport
    {
        static readonly DiscordWebhook hook;

        static RenderTarget2D screenshotTarget;

        static UITextInputPreview textInput;
        static UIRoot rootSubmit;
        static bool reportingBug = false;
        static bool submittingBug = false;
        static int submitBugCounter = 0;
        static PopUpBoxPrefab popUp;
        /// <summary>
        /// On first use of the class, creates Temp if needed and deletes every file in it, removing
        /// screenshots left by earlier reports.
        /// </summary>
        static BugReport()
        {
            if (!Directory.Exists("Temp"))
            {
                Directory.CreateDirectory("Temp");
            }
            var directory = new DirectoryInfo("Temp");
            foreach (var item in directory.EnumerateFiles())
            {
                item.Delete();
            }
            hook = new DiscordWebhook("https://discord.com/api/webhooks/BUG_WEBHOOK_ID/BUG_WEBHOOK_TOKEN");
        }

        public static void BeginReport(GameTime gameTime, GameStateBase gameState)
        {
            reportingBug = true;
            submitBugCounter = 0;
            // The target is reused, and it is disposed and recreated only when the main target's
            // size has changed.
            if (screenshotTarget == null || screenshotTarget.Width != Renderer.MainTarget.Width ||
                screenshotTarget.Height != Renderer.MainTarget.Height)
            {
                screenshotTarget?.Dispose();
                screenshotTarget = new RenderTarget2D(Renderer.StaticGraphicsDevice, Renderer.MainTarget.Width,
                    Renderer.MainTarget.Height);
                screenshotTarget.Name = "Screenshot target";
            }

            Renderer.Instance.Draw(gameTime, gameState, false, screenshotTarget);

            UIRoot root =
                BaseGame.uiManager.AddNewRoot(false, true, true);
            root.ClickOutsideAction = UIRoot.ClickOutsideActions.Close;
            root.CloseOnCancel = UIRoot.CloseStyles.Cancel;


            UINineSlice messageBackdrop = new UINineSlice(root, UINineSlice.Types.PopUp, new Rectangle(64, 48, 512, 212),
                UINineSliceBase.Modes.Rough, false, ScrollBar.Styles.Inventory);

            UITexture sceenshot = new UITexture(messageBackdrop, screenshotTarget, new Rectangle(0, 0, 320, 180));

            new UILabel(messageBackdrop, "Describe issue:", new Point(336, 0), style: TextStyleEnum.Invert_Header);

            textInput = new UITextInputPreview(messageBackdrop, 336, 16, 144, 6);

            var submit = new UIButton(messageBackdrop, 0, -36, 144, "Submit")
                .Align(UIElementBase.Aligns.MiddleRight);
            
            // Submit only closes the root; the OnClose handler below starts the upload because
            // reportingBug is still true.
            submit.Activated += () =>
            {
                root.Manager.RequestCloseRoot();
            };


            var cancel = new UIButton(messageBackdrop,0,0, 144, "Cancel").Align(UIElementBase.Aligns.MiddleRight);
            // Cancel clears reportingBug before closing, so OnClose skips the submit. Any other
            // close of the root happens with the flag still set, so it leads to a submit.
            cancel.Activated += () =>
            {
                ReportCancelled();
                root.Manager.RequestCloseRoot();
            };

            root.OnClose += () =>
            {
                BaseGame.IsInputtingText = false;
                if (reportingBug)
                {
                    BeginSubmit();
                }
            };


        }

        private static void BeginSubmit()
        {
            popUp = new PopUpBoxPrefab(BaseGame.uiManager.AddNewRoot(false, true, true), "Submitting bug report...", clickOutside: UIRoot.ClickOutsideActions.Close, true, width:320);
            popUp.OnClose += () =>
            {
                new PopUpBoxPrefab(BaseGame.uiManager.AddNewRoot(false, true, true), "Bug report submitted, thank you!", clickOutside: UIRoot.ClickOutsideActions.Close, true, width:320).AddCancelButton("Close");
                ReportCancelled();
            };
            submittingBug = true;
        }

        private static void Submit()
        {
            // The first eight characters of a new GUID name both the bug save and the screenshot
            // file, giving a path such as Temp/<eight chars>.png.
            string bugname = Guid.NewGuid().ToString().Substring(0, 8);
            string save = GameStatePlayGame.saveData.BugSave(bugname);
            string screenfile = "Temp/" + bugname + ".png";

            ImageMagickHelper.SavePNG(screenshotTarget, screenfile);

            // A send failure only raises a red banner; the bug save is deleted and a root close is
            // requested either way.
            try
            {
                hook.SendBugReport(bugname, textInput.Text ,UI_ScreenBase.VERSION_NUMBER,GameStatePlayGame.currentMap.MapName, screenfile, save);
            }
            catch (Exception ex)
            {
                BaseGame.AddBanner("Failed to send bug report " + ex.Message, Color.Red);
            }
            GameStatePlayGame.saveData.BugDelete(bugname);
            BaseGame.uiManager.RequestCloseRoot();
        }

        private static void ReportCancelled()
        {
            reportingBug = false;
            submittingBug = false;
            submitBugCounter = 0;
        }

        /// <summary>
        /// Posts Error.txt with a fixed message, and any exception thrown while doing so is caught
        /// and dropped.
        /// </summary>
        public static void LogCrashError()
        {
            try
            { 
                DiscordMessage message;
                message = new DiscordMessage();
                message.Username = "Crash Report";
                message.Content = "Encountered crash";
                var file = new FileInfo("Error.txt");
                hook.Send(message,file);
            }
            catch(Exception)
            {
                    
            }
        }

        public static void Update(GameTime gameTime, GameStateBase gameState)
        {
            // Submit runs once, on the 30th call after BeginSubmit. ReportCancelled resets the
            // counter, and closing the submitting pop-up before then calls it, so no submit
            // happens.
            if (submittingBug)
            {
                submitBugCounter++;
                if(submitBugCounter == 30)
                {
                    Submit();
                }
            }
        }
    }
}
