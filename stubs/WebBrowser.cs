// Stand-in for the WebBrowser control (Internet Explorer inside Windows Forms), which does not
// exist off Windows: Mono's WebBrowser has no engine. It is compiled only when not built on
// Windows and takes the framework classes' place (warning CS0436 is expected). Only the members
// that Converter calls are here. The page, with the appended scripts, runs in Debian's headless
// Chromium, under the user agent of the IE version that the browser-emulation key gives this
// process, as the real control does (IE7 without the key).
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using Microsoft.Win32;

namespace System.Windows.Forms
{
    public delegate void WebBrowserDocumentCompletedEventHandler(object sender, WebBrowserDocumentCompletedEventArgs e);

    public class WebBrowserDocumentCompletedEventArgs : EventArgs
    {
        public WebBrowserDocumentCompletedEventArgs(Uri url)
        {
            Url = url;
        }

        public Uri Url { get; private set; }
    }

    public class WebBrowser
    {
        public event WebBrowserDocumentCompletedEventHandler DocumentCompleted;

        public HtmlDocument Document { get; private set; }

        public Uri Url { get; private set; }

        /// <summary>
        /// Loads a local page; the document is complete at once. As in the real control, each frame
        /// of the page completes first, under its own URL, and the top document last.
        /// </summary>
        public void Navigate(string urlString)
        {
            Url = new Uri(Path.GetFullPath(urlString));
            Document = new HtmlDocument(Url);
            if (DocumentCompleted == null)
                return;
            foreach (Match frame in Regex.Matches(File.ReadAllText(Url.LocalPath), @"<i?frame\s[^>]*?\bsrc\s*=\s*[""']?([^""'\s>]+)", RegexOptions.IgnoreCase))
                DocumentCompleted(this, new WebBrowserDocumentCompletedEventArgs(new Uri(Url, frame.Groups[1].Value)));
            DocumentCompleted(this, new WebBrowserDocumentCompletedEventArgs(Url));
        }
    }

    public class HtmlElement
    {
        private readonly HtmlDocument document;

        internal HtmlElement(HtmlDocument document, object domElement)
        {
            this.document = document;
            DomElement = domElement;
        }

        public object DomElement { get; private set; }

        /// <summary>
        /// Only script elements matter to the page: they are run with it.
        /// </summary>
        public HtmlElement AppendChild(HtmlElement newElement)
        {
            var script = newElement.DomElement as ScriptElement;
            if (script != null)
                document.Scripts.Add(script);
            return newElement;
        }
    }

    public class HtmlDocument
    {
        private const string EmulationKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_BROWSER_EMULATION";
        private const string ResultAttribute = "data-converter-result";

        private readonly Uri url;
        private readonly List<string> invoked = new List<string>();

        internal readonly List<ScriptElement> Scripts = new List<ScriptElement>();

        internal HtmlDocument(Uri url)
        {
            this.url = url;
        }

        public HtmlElement[] GetElementsByTagName(string tagName)
        {
            return new[] { new HtmlElement(this, null) };
        }

        public HtmlElement CreateElement(string elementTag)
        {
            return new HtmlElement(this, elementTag == "script" ? new ScriptElement() : null);
        }

        /// <summary>
        /// Runs the page with every function invoked so far, in order, and gives back the value of
        /// the last: a string, a number, or null.
        /// </summary>
        public object InvokeScript(string scriptName)
        {
            invoked.Add(scriptName);
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                var head = new System.Text.StringBuilder();
                head.AppendFormat("<base href=\"{0}\"/>", WebUtility.HtmlEncode(url.AbsoluteUri));
                for (int i = 0; i < Scripts.Count; i++)
                {
                    string script = Path.Combine(folder, "script" + i + ".js");
                    File.WriteAllText(script, Scripts[i].text);
                    head.AppendFormat("<script type=\"text/javascript\" src=\"{0}\"></script>", new Uri(script).AbsoluteUri);
                }
                string runner = Path.Combine(folder, "runner.js");
                File.WriteAllText(runner, "(function (stringify) { window.addEventListener('load', function () { var names = "
                    + new JavaScriptSerializer().Serialize(invoked) + ", value = null, i;\n"
                    + "for (i = 0; i < names.length; i++) { try { value = window[names[i]](); } catch (e) { value = null; } }\n"
                    + "document.body.setAttribute('" + ResultAttribute + "', stringify.call(JSON, value === undefined ? null : value)); }); })(JSON.stringify);");
                head.AppendFormat("<script type=\"text/javascript\" src=\"{0}\"></script>", new Uri(runner).AbsoluteUri);

                string text = File.ReadAllText(url.LocalPath);
                Match open = Regex.Match(text, @"<head(\s[^>]*)?>", RegexOptions.IgnoreCase);
                if (!open.Success)
                    open = Regex.Match(text, @"<html(\s[^>]*)?>", RegexOptions.IgnoreCase);
                int at = open.Success ? open.Index + open.Length : 0;
                string page = Path.Combine(folder, "page" + Path.GetExtension(url.LocalPath));
                File.WriteAllText(page, text.Insert(at, head.ToString()));

                Match result = Regex.Match(RunChromium(page, folder), ResultAttribute + "=\"([^\"]*)\"");
                if (!result.Success)
                    return null;
                var values = (object[])new JavaScriptSerializer().DeserializeObject("[" + WebUtility.HtmlDecode(result.Groups[1].Value) + "]");
                return values[0];
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        private static string RunChromium(string page, string folder)
        {
            var start = new ProcessStartInfo("chromium",
                string.Format("--headless --no-sandbox --disable-gpu --disable-quic --no-first-run --disable-background-networking --disable-component-update --disable-sync --user-data-dir=\"{0}\" --user-agent=\"{1}\" --dump-dom \"{2}\"",
                    Path.Combine(folder, "profile"), UserAgent(), new Uri(page).AbsoluteUri));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (var chromium = Process.Start(start))
            {
                chromium.ErrorDataReceived += delegate { };
                chromium.BeginErrorReadLine();
                string dom = chromium.StandardOutput.ReadToEnd();
                chromium.WaitForExit();
                return dom;
            }
        }

        /// <summary>
        /// The user agent of the IE version that the browser-emulation key gives this process.
        /// </summary>
        private static string UserAgent()
        {
            string processName = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
            int mode;
            try
            {
                mode = Registry.GetValue(EmulationKey, processName, null) as int? ?? 0;
            }
            catch (Security.SecurityException)
            {
                // A key that cannot be read counts as absent, as for the real control.
                mode = 0;
            }
            int version = mode >= 8000 ? mode / 1000 : 7;
            if (version >= 11)
                return string.Format("Mozilla/5.0 (Windows NT 6.1; Trident/7.0; rv:{0}.0) like Gecko", version);
            return string.Format("Mozilla/{0}.0 (compatible; MSIE {1}.0; Windows NT 6.1; Trident/{2}.0)", version < 9 ? 4 : 5, version, Math.Max(version - 4, 4));
        }
    }

    /// <summary>
    /// The DOM side of a script element.
    /// </summary>
    internal class ScriptElement : mshtml.IHTMLScriptElement
    {
        public string text { get; set; }
    }
}
