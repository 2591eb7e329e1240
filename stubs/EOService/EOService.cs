// Stand-in for the host's embedded browser (SOLNONEX.Innovator.Dialog.EssentialObjects.EOService over EO.WebBrowser):
// a web view that keeps its page address and the object the page may call, and hands calls to the page's functions on.
using System;
using System.Collections.Generic;

namespace SOLNONEX.Innovator.Dialog.EssentialObjects
{
    public class EOService
    {
        public static EOService Instance { get; } = new EOService();

        /// <summary>Language of the pages (e.g. "de-de").</summary>
        public string Language { get; set; }

        public void RemoteDebugging() { }

        public WebView CreateWebView() => new WebView();
    }

    public class WebView
    {
        private object _control;

        public string Url { get; set; }

        /// <summary>The object whose public methods the page's script calls.</summary>
        public object ObjectForScripting { get; set; }

        /// <summary>The functions the page's script defines, by name (the page registers them when it is loaded).</summary>
        public Dictionary<string, Func<object[], object>> Functions { get; } = new Dictionary<string, Func<object[], object>>();

        /// <summary>Every call of a page function, in order.</summary>
        public List<KeyValuePair<string, object[]>> Calls { get; } = new List<KeyValuePair<string, object[]>>();

        /// <summary>The control that shows the page.</summary>
        public object Control => _control ??= new System.Windows.Controls.TextBlock { Text = Url };

        /// <summary>Calls a function of the page's script; null if the page does not define it.</summary>
        public object InvokeFunction(string name, params object[] args)
        {
            Calls.Add(new KeyValuePair<string, object[]>(name, args));
            return Functions.TryGetValue(name, out var function) ? function(args) : null;
        }
    }
}
