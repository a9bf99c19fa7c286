/*
 * Runs the example web site as a separate process and drives it like a browser. Site makes a
 * temporary folder with App_Data, seeds the web part's property store with DataPath and any given
 * lines, starts example/start.sh on free ports, and polls until the root URL answers 200 OK.
 * WebPage turns each response's HTML, through regular expressions, into the form fields a browser
 * would post back. Click, Follow and Choose add the event fields to a copy, post it through
 * Site.Post and return the response as a new WebPage, while Set and SetEnding change the current
 * page's fields for a later action.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace Garvorix.WebParts.TargetAndObjectives.Tests
{
    /// <summary>
    /// The example site, started by example/start.sh on free ports with its own App_Data, and stopped on Dispose.
    /// </summary>
    public sealed class Site : IDisposable
    {
        private readonly Process _server;
        private readonly HttpClient _client = new HttpClient();

        public Site(string store, bool isSiteAdmin = true)
        {
            // A GUID per folder keeps sites, such as the fixture's and a test's own, from sharing
            // App_Data.
            Folder = Path.Combine(Path.GetTempPath(), "tao-site-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Folder, "App_Data"));
            // Written before the server starts, so the web part's first initialisation reads
            // DataPath and the extra Name=Value lines, for example "IsActivated=1".
            File.WriteAllText(StorePath, "DataPath=" + DataPath + "\n" + store);
            int port = FreePort();
            Url = "http://127.0.0.1:" + port + "/";
            _client.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (X11; Linux x86_64) Chrome/120.0 Safari/537.36");

            // Assumes the tests run four folders below the one holding example/, such as
            // tests/bin/Debug/<framework>/.
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));
            var start = new ProcessStartInfo("bash", Path.Combine(root, "example", "start.sh")) { UseShellExecute = false };
            start.EnvironmentVariables["BUILD"] = "0";
            start.EnvironmentVariables["SITE"] = Folder;
            start.EnvironmentVariables["PORT"] = port.ToString();
            start.EnvironmentVariables["FASTCGI_PORT"] = FreePort().ToString();
            start.EnvironmentVariables["IS_SITE_ADMIN"] = isSiteAdmin ? "true" : "false";
            _server = Process.Start(start);

            // Polls every 500 ms for up to 90 seconds; a refused connection surfaces from .Result
            // as an AggregateException and just means not yet, and any status other than 200 also
            // keeps waiting.
            for (DateTime until = DateTime.Now.AddSeconds(90); ; Thread.Sleep(500))
            {
                try
                {
                    if (_client.GetAsync(Url).Result.StatusCode == HttpStatusCode.OK)
                    {
                        return;
                    }
                }
                catch (AggregateException)
                {
                }

                // The constructor throws, so no caller will ever dispose this object; it stops the
                // server and deletes the folder itself first.
                if (DateTime.Now > until || _server.HasExited)
                {
                    Dispose();
                    throw new InvalidOperationException("The site did not start at " + Url);
                }
            }
        }

        public string Folder { get; private set; }

        public string Url { get; private set; }

        public string DataPath
        {
            get { return Path.Combine(Folder, "App_Data", "TargetsAndObjectives.xml"); }
        }

        /// <summary>
        /// The name is the web part's ID plus .txt, where its base class keeps the personalised
        /// properties, so it must match the ID the page gives the part.
        /// </summary>
        public string StorePath
        {
            get { return Path.Combine(Folder, "App_Data", "TargetAndObjectivesWebPart1.txt"); }
        }

        public WebPage Open()
        {
            return new WebPage(this, _client.GetStringAsync(Url).Result);
        }

        internal string Post(Dictionary<string, string> fields)
        {
            HttpResponseMessage response = _client.PostAsync(Url + "Default.aspx", new FormUrlEncodedContent(fields)).Result;
            string html = response.Content.ReadAsStringAsync().Result;
            // The body goes into the exception so a server error page shows in the test output.
            if (!response.IsSuccessStatusCode)
            {
                throw new InvalidOperationException("The postback failed: " + response.StatusCode + "\n" + html);
            }

            return html;
        }

        public void Dispose()
        {
            if (!_server.HasExited)
            {
                // SIGTERM goes to the bash process by its id; the wait is capped at 30 seconds
                // before the folder, with its store and data file, is deleted.
                Process.Start("kill", "-TERM " + _server.Id).WaitForExit();
                _server.WaitForExit(30000);
            }

            _client.Dispose();
            Directory.Delete(Folder, true);
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free loopback port, released at once for the server to
            // take.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// One page as a browser has it: its form fields, and postbacks through its buttons, links and lists.
    /// </summary>
    public sealed class WebPage
    {
        /// <summary>
        /// Name prefix of the user control's controls inside the web part; Shows uses the same path
        /// with underscores, as rendered ids have.
        /// </summary>
        private const string Prefix = "TargetAndObjectivesWebPart1$ctl00$";
        private readonly Site _site;
        private readonly Dictionary<string, string> _fields = new Dictionary<string, string>();

        internal WebPage(Site site, string html)
        {
            _site = site;
            Html = html;
            foreach (Match input in Regex.Matches(html, "<input[^>]*>"))
            {
                Dictionary<string, string> attributes = Attributes(input.Value);
                // Only hidden and text inputs are kept, which takes in ASP.NET's hidden state
                // fields; a button is posted only when clicked.
                if (attributes.ContainsKey("name") && (attributes["type"] == "hidden" || attributes["type"] == "text"))
                {
                    _fields[attributes["name"]] = attributes.ContainsKey("value") ? attributes["value"] : string.Empty;
                }
            }

            foreach (Match select in Regex.Matches(html, "(<select[^>]*>)(.*?)</select>", RegexOptions.Singleline))
            {
                Dictionary<string, string> attributes = Attributes(select.Groups[1].Value);
                List<Dictionary<string, string>> options = Regex.Matches(select.Groups[2].Value, "<option[^>]*>")
                    .Cast<Match>().Select(option => Attributes(option.Value)).ToList();
                // As a browser does: the selected option, else the first one for a drop-down; a
                // list with a size attribute and nothing selected posts nothing.
                Dictionary<string, string> chosen = options.FirstOrDefault(option => option.ContainsKey("selected")) ??
                                                    (attributes.ContainsKey("size") ? null : options.FirstOrDefault());
                if (chosen != null)
                {
                    _fields[attributes["name"]] = chosen["value"];
                }
            }

            foreach (Match area in Regex.Matches(html, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
            {
                // Decoded, and with the newline right after the opening tag dropped, as a browser
                // drops it.
                _fields[HttpUtility.HtmlDecode(area.Groups[1].Value)] = HttpUtility.HtmlDecode(area.Groups[2].Value).TrimStart('\r', '\n');
            }
        }

        public string Html { get; private set; }

        /// <summary>
        /// The page's text with the tags taken out, so that it reads as a person sees it.
        /// </summary>
        public string Text
        {
            // Script and style blocks go with their content, every other tag becomes a space so
            // words don't join, and entities are decoded: "<td>Books &amp; more</td>" reads "
            // Books & more ".
            get { return HttpUtility.HtmlDecode(Regex.Replace(Regex.Replace(Html, "<(script|style).*?</\\1>", " ", RegexOptions.Singleline), "<[^>]*>", " ")); }
        }

        public bool Shows(string controlId)
        {
            return Html.Contains("id=\"TargetAndObjectivesWebPart1_ctl00_" + controlId + "\"");
        }

        public string Field(string name)
        {
            string value;
            return _fields.TryGetValue(Prefix + name, out value) ? value : null;
        }

        public WebPage Set(string name, string value)
        {
            _fields[Prefix + name] = value;
            return this;
        }

        /// <summary>
        /// Fields whose names end with the given text, such as the edit row's "$txtTitle".
        /// </summary>
        public WebPage SetEnding(string ending, string value)
        {
            // Single throws unless exactly one field ends with the text, such as
            // "dgObjectives$ctl03$txtTitle" for "$txtTitle".
            _fields[_fields.Keys.Single(name => name.EndsWith(ending))] = value;
            return this;
        }

        public WebPage Click(string buttonId)
        {
            // A copy, so the page's own fields don't keep the button's entry.
            var fields = new Dictionary<string, string>(_fields);
            Match button = Regex.Match(Html, "<input[^>]*name=\"" + Regex.Escape(Prefix + buttonId) + "\"[^>]*>");
            Dictionary<string, string> attributes = Attributes(button.Value);
            // An image button posts its click point as name.x and name.y, any other button its
            // name and value; ASP.NET raises the click from these.
            if (attributes["type"] == "image")
            {
                fields[Prefix + buttonId + ".x"] = "5";
                fields[Prefix + buttonId + ".y"] = "5";
            }
            else
            {
                fields[Prefix + buttonId] = attributes["value"];
            }

            return new WebPage(_site, _site.Post(fields));
        }

        /// <summary>
        /// Follows the index'th postback link whose text is the given one, or whose target ends with it.
        /// </summary>
        public WebPage Follow(string linkText, int index = 0)
        {
            // Matches links whose href calls __doPostBack('target','argument'), with the quotes
            // either plain or encoded as &#39;; group 3 is link text without nested tags.
            // Follow("Edit", 1) takes the second Edit link, and too few matches throw.
            Match link = Regex.Matches(Html, "<a[^>]*__doPostBack\\((?:&#39;|')([^&']*)(?:&#39;|'),(?:&#39;|')([^&']*)(?:&#39;|')\\)[^>]*>([^<]*)</a>")
                .Cast<Match>().Where(m => m.Groups[3].Value == linkText || m.Groups[1].Value.EndsWith(linkText)).ElementAt(index);
            return PostBack(link.Groups[1].Value, link.Groups[2].Value);
        }

        /// <summary>
        /// Chooses an item of a list that posts back when it changes.
        /// </summary>
        public WebPage Choose(string listId, string value)
        {
            Set(listId, value);
            // Posts as AutoPostBack does: the list's full name as the event target and no
            // argument.
            return PostBack(Prefix + listId, string.Empty);
        }

        private WebPage PostBack(string target, string argument)
        {
            var fields = new Dictionary<string, string>(_fields);
            fields["__EVENTTARGET"] = target;
            fields["__EVENTARGUMENT"] = argument;
            return new WebPage(_site, _site.Post(fields));
        }

        private static Dictionary<string, string> Attributes(string tag)
        {
            // Only double-quoted name="value" pairs are read, so a bare attribute isn't seen;
            // ASP.NET writes selected="selected", which is.
            return Regex.Matches(tag, "([\\w-]+)=\"([^\"]*)\"").Cast<Match>()
                .ToDictionary(m => m.Groups[1].Value, m => HttpUtility.HtmlDecode(m.Groups[2].Value));
        }
    }
}
