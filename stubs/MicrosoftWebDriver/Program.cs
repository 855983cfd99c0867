// Stand-in for Edge and its driver, MicrosoftWebDriver.exe: answers the W3C WebDriver commands that MeltaRix sends.
// It visits no site: each URL's page is read from <folder>/<host>/<path and query> (index.html for a path ending in /),
// where the folder is STUB_WEB, else "web" beside this program. Scripts don't run; Clear and SendKeys set an input's value.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using HtmlAgilityPack;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Commands are matched on method and last path segment only, so no session id is checked, unlike a
/// real driver.
/// </summary>
static class Program
{
    static readonly string Web = Environment.GetEnvironmentVariable("STUB_WEB") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "web");
    static HtmlDocument Page = new HtmlDocument();
    static readonly List<HtmlNode> Elements = new List<HtmlNode>();

    static void Main(string[] args)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://localhost:" + args.First(arg => arg.StartsWith("--port=")).Substring(7) + "/");
        listener.Start();
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            JObject body = context.Request.HasEntityBody ? JObject.Parse(new StreamReader(context.Request.InputStream).ReadToEnd()) : null;
            int status = 200;
            object value = Answer(context.Request.HttpMethod, path, body, ref status);
            byte[] answer = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { value }));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
            if (path[0] == "shutdown")
                return;
        }
    }

    static object Answer(string method, string[] path, JObject body, ref int status)
    {
        switch (method + " " + (path.Length < 3 ? path[0] : path.Last()))
        {
            case "GET status":
                return new { ready = true, message = "stand-in" };
            case "POST session":
                return new { sessionId = Guid.NewGuid().ToString(), capabilities = new { browserName = "MicrosoftEdge" } };
            case "POST url":
                Page = Load((string)body["url"]);
                Elements.Clear();
                return null;
            case "GET source":
                return Page.DocumentNode.OuterHtml;
            case "GET timeouts":
                return new { @implicit = 0, pageLoad = 300000, script = 30000 };
            case "POST element":
                // The "using" strategy is ignored and "value" is always read as an XPath, while a
                // real driver honours CSS selectors and the other strategies.
                HtmlNode parent = path.Length > 4 ? Elements[int.Parse(path[3])] : Page.DocumentNode;
                HtmlNode found = parent.SelectSingleNode((string)body["value"]);
                if (found == null)
                {
                    status = 404;
                    return new { error = "no such element", message = "No element at " + body["value"], stacktrace = "" };
                }
                Elements.Add(found);
                return new Dictionary<string, string> { { "element-6066-11e4-a52e-4f735466cecf", (Elements.Count - 1).ToString() } };
            case "POST clear":
                Elements[int.Parse(path[3])].SetAttributeValue("value", "");
                return null;
            case "POST value":
                // The text replaces the value, while a real driver appends it to what the field
                // already holds.
                Elements[int.Parse(path[3])].SetAttributeValue("value", (string)body["text"]);
                return null;
            default:
                return null;
        }
    }

    static HtmlDocument Load(string url)
    {
        string file = Path.Combine(Web, url.Substring(url.IndexOf("//") + 2));
        if (file.EndsWith("/"))
            file += "index.html";
        HtmlDocument page = new HtmlDocument();
        page.LoadHtml(File.Exists(file) ? File.ReadAllText(file) : "<html><body>Not found: " + url + "</body></html>");
        return page;
    }
}
