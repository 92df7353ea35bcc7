// Stand-in for the session-sync server that the app's Options tab and battle screens post to:
// Data/Create, Data/Update and Data/Delete on 127.0.0.1, answering as the app expects, and
// printing what it receives. Usage: dotnet run --project stubs/SessionServer [port]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace SessionServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? args[0] : "5080";
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine($"session server on http://127.0.0.1:{port}/");
            var sessions = new Dictionary<string, string>();
            while (true)
            {
                var context = listener.GetContext();
                string body;
                using (var reader = new StreamReader(context.Request.InputStream))
                    body = reader.ReadToEnd();
                var form = new Dictionary<string, string>();
                foreach (var pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    var parts = pair.Split('=', 2);
                    form[WebUtility.UrlDecode(parts[0])] = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : string.Empty;
                }
                form.TryGetValue("name", out var name);
                name = name ?? string.Empty;
                string answer;
                switch (context.Request.Url.AbsolutePath)
                {
                    case "/Data/Create":
                        answer = sessions.ContainsKey(name) ? "Already Exists!" : "Success";
                        if (answer == "Success")
                            sessions[name] = string.Empty;
                        break;
                    case "/Data/Update":
                        answer = sessions.ContainsKey(name) ? "Success" : "Session does not exist!";
                        if (answer == "Success")
                            sessions[name] = form.TryGetValue("data", out var data) ? data : string.Empty;
                        break;
                    case "/Data/Delete":
                        answer = sessions.Remove(name) ? "Success" : "Session does not exist!";
                        break;
                    default:
                        answer = "Not Found";
                        context.Response.StatusCode = 404;
                        break;
                }
                Console.WriteLine($"{context.Request.Url.AbsolutePath} name={name} -> {answer}");
                if (form.TryGetValue("data", out var sent))
                    Console.WriteLine(sent);
                var bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "text/plain";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
