// Stand-in for the SailPlay loyalty back end: an HTTP server on 127.0.0.1 that answers from a JSON data file whether a
// promo code is active for a guest's phone, and whether a bonus link's MTS Premium subscription is active.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace SailPlay.Server
{
    public static class BackEnd
    {
        /// <summary>Usage: SailPlay.Server.exe PORT DATA_FILE</summary>
        private static void Main(string[] args)
        {
            Start(int.Parse(args[0]), args[1]);
            Console.WriteLine($"SailPlay stand-in on http://127.0.0.1:{args[0]}/, Enter stops it.");
            Console.ReadLine();
        }

        public static HttpListener Start(int port, string dataFile)
        {
            var data = JObject.Parse(File.ReadAllText(dataFile));
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                    Answer(listener.GetContext(), data);
            });
            return listener;
        }

        private static void Answer(HttpListenerContext context, JObject data)
        {
            var query = context.Request.QueryString;
            JToken answer;
            switch (context.Request.Url.AbsolutePath)
            {
                case "/promocode":
                    var promocode = data["promocodes"][query["code"] ?? ""];
                    var boundPhone = (string)promocode?["phone"];
                    answer = new JObject
                    {
                        ["active"] = promocode != null && (bool)promocode["active"] && (boundPhone == null || boundPhone == query["phone"])
                    };
                    break;
                case "/bonus":
                    answer = data["links"][query["link"] ?? ""] ?? new JObject { ["active"] = false };
                    break;
                default:
                    context.Response.StatusCode = 404;
                    answer = new JObject();
                    break;
            }

            var body = Encoding.UTF8.GetBytes(answer.ToString());
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
