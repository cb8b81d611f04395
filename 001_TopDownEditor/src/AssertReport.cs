/*
 * Sends each distinct assert message once to a Discord webhook, at most one message every three
 * seconds of game time. LogAssert queues a message unless it was already sent or is still waiting.
 * Update, called each frame, pops and posts the most recently queued message once the gap has
 * passed.
 */
using Discord;
using Discord.Webhook;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using TopDownEditor.NewUI;

namespace TopDownEditor
{
    static class AssertReport
    {
        static readonly DiscordWebhook hook;
        /// <summary>
        /// A message is added here before the send is tried, so a failed send is not queued again
        /// by LogAssert.
        /// </summary>
        static HashSet<string> ReportedAsserts = new HashSet<string>();
        /// <summary>
        /// Kept as a stack, so newer asserts are sent before older ones.
        /// </summary>
        static Stack<string> AssertsToReport = new Stack<string>();

        /// <summary>
        /// Starting at -1 lets the first send happen once game time passes 2 seconds, since -1 + 3
        /// = 2.
        /// </summary>
        static double LastReportTime = -1;
        const double ReportGap = 3;
        static AssertReport()
        {
            hook = new DiscordWebhook("https://discord.com/api/webhooks/ASSERT_WEBHOOK_ID/ASSERT_WEBHOOK_TOKEN");
        }
        public static void Update()
        {
            if(AssertsToReport.Count > 0)
            {
                if (LastReportTime + ReportGap < BaseGame.gametime.TotalGameTime.TotalSeconds)
                {
                    ReportedAsserts.Add(AssertsToReport.Peek());
                    try
                    {
                        SendAssertToDiscord(AssertsToReport.Pop());
                    }
                    catch (Exception ex)
                    {
                        BaseGame.AddBanner("Failed to send assert " + ex.Message, Color.Red);
                    }
                    LastReportTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
                }  
            }
        }
        
        private static void SendAssertToDiscord(string assert)
        {
            DiscordMessage message;
            message = new DiscordMessage();
            message.Username = "Bug Report";
            message.Content = assert;
            hook.Send(message);
        }

        /// <summary>
        /// Asserts already sent, or identical ones still waiting, are filtered out.
        /// </summary>
        public static void LogAssert(string assert)
        {
            if (!ReportedAsserts.Contains(assert) && !AssertsToReport.Contains(assert))
            {
                AssertsToReport.Push(assert);
            }
        }
    }
}
