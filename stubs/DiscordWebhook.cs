// A small replacement for the Discord.Webhook library, which cannot be had here: posts a message
// (and files) to the webhook URL it is given, through HttpClient. A failed post throws, as the
// library does, so callers show their failure banner.
using System;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Discord
{
    public class DiscordMessage
    {
        [JsonPropertyName("content")]
        public string Content { get; set; }

        [JsonPropertyName("username")]
        public string Username { get; set; }
    }
}

namespace Discord.Webhook
{
    public class DiscordWebhook
    {
        static readonly HttpClient client = new HttpClient();

        public string Url { get; set; }

        public DiscordWebhook(string url)
        {
            Url = url;
        }

        public void Send(DiscordMessage message)
        {
            Send(message, new FileInfo[0]);
        }

        public void Send(DiscordMessage message, FileInfo file)
        {
            Send(message, new[] { file });
        }

        /// <summary>
        /// Posts the bug text with the screenshot and the bug save attached.
        /// </summary>
        public void SendBugReport(string bugName, string description, string version, string mapName, string screenshotFile, string saveFile)
        {
            DiscordMessage message = new DiscordMessage();
            message.Username = "Bug Report";
            message.Content = "Bug " + bugName + " (v" + version + ", map " + mapName + ")\n" + description;
            Send(message, new[] { new FileInfo(screenshotFile), new FileInfo(saveFile) });
        }

        /// <summary>
        /// Without files the message goes as JSON; with files as multipart form data, the message
        /// in payload_json and each file as files[n].
        /// </summary>
        void Send(DiscordMessage message, FileInfo[] files)
        {
            string json = JsonSerializer.Serialize(message);
            HttpContent content;
            if (files.Length == 0)
            {
                content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
            }
            else
            {
                MultipartFormDataContent form = new MultipartFormDataContent();
                form.Add(new StringContent(json, System.Text.Encoding.UTF8, "application/json"), "payload_json");
                for (int i = 0; i < files.Length; i++)
                    form.Add(new ByteArrayContent(File.ReadAllBytes(files[i].FullName)), "files[" + i + "]", files[i].Name);
                content = form;
            }
            using (content)
            using (HttpResponseMessage response = client.PostAsync(Url, content).GetAwaiter().GetResult())
                response.EnsureSuccessStatusCode();
        }
    }
}
