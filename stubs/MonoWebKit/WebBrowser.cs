// A plain stand-in for the browser engine that Mono's WebBrowser loads when
// MONO_BROWSER_ENGINE=webkit: it renders nothing. A navigation loads at once, so that
// WebBrowser.Document becomes available, and each script the program invokes is written to
// standard output, a line each. A reload loads the last url again; every other member does
// nothing or returns a default.
using System;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
    public class WebBrowser : IWebBrowser, INavigation, IDocument
    {
        /// <summary>
        /// Ignores the window handle and size and creates no view, reporting success at once, where
        /// a real engine builds its view in that window.
        /// </summary>
        public bool Load(IntPtr handle, int width, int height) => true;
        public bool Initialized => true;
        public INavigation Navigation => this;
        public IDocument Document => this;

        private string url = "about:blank";

        // WebBrowser.Refresh, which Control.Refresh calls too, reloads: the same url loads again.
        public void Reload() => Go(this.url);
        public void Reload(ReloadOption option) => Go(this.url);

        public void Go(string url)
        {
            this.url = url;
            // The three load events fire in order within this call, so their handlers run before
            // Go returns.
            LoadStarted?.Invoke(this, new LoadStartedEventArgs(url, ""));
            LoadCommited?.Invoke(this, new LoadCommitedEventArgs(url));
            LoadFinished?.Invoke(this, new LoadFinishedEventArgs(url));
        }

        public void Go(string url, LoadFlags flags) => Go(url);

        public string InvokeScript(string script)
        {
            Console.WriteLine(script);
            return "";
        }

        public event LoadStartedEventHandler LoadStarted;
        public event LoadCommitedEventHandler LoadCommited;
        public event LoadFinishedEventHandler LoadFinished;
        public event AlertEventHandler Alert;
        public event ContextMenuEventHandler ContextMenuShown;
        public event CreateNewWindowEventHandler CreateNewWindow;
        public event NavigationRequestedEventHandler NavigationRequested;
        public event Mono.WebBrowser.ProgressChangedEventHandler ProgressChanged;
        public event SecurityChangedEventHandler SecurityChanged;
        public event StatusChangedEventHandler StatusChanged;
        public event EventHandler Focus, LoadStopped;
        public event NodeEventHandler KeyDown, KeyPress, KeyUp, MouseDown, MouseEnter, MouseLeave, MouseMove, MouseUp, MouseClick, MouseDoubleClick;
        public event NodeEventHandler Click, DoubleClick, MouseOver, OnBlur, OnFocus;

        // IWebBrowser
        public void Activate() { }
        public void Deactivate() { }
        public void ExecuteScript(string script) => InvokeScript(script);
        public void FocusIn(FocusOption focus) { }
        public void FocusOut() { }
        public void Render(byte[] data) { }
        public void Render(string html) { }
        public void Render(string html, string uri, string contentType) { }
        public void Resize(int width, int height) { }
        public void Shutdown() { }
        public bool Offline { get; set; }
        public IWindow Window => null;

        // INavigation
        public bool Back() => false;
        public bool Forward() => false;
        public void Go(int index) { }
        public void Go(int index, bool relative) { }
        public void Home() { }
        public void Stop() { }
        public bool CanGoBack => false;
        public bool CanGoForward => false;
        public int HistoryCount => 0;

        // IDocument and INode
        public IAttribute CreateAttribute(string name) => null;
        public IElement CreateElement(string tagName) => null;
        public IElement GetElement(int x, int y) => null;
        public IElement GetElementById(string id) => null;
        public IElementCollection GetElementsByTagName(string id) => null;
        public void Write(string text) { }
        public IElement Active => null;
        public IElementCollection Anchors => null;
        public IElementCollection Applets => null;
        public IElement Body => null;
        public IDocumentType DocType => null;
        public IElement DocumentElement => null;
        public string Domain => "";
        public IElementCollection Forms => null;
        public IElementCollection Images => null;
        public IDOMImplementation Implementation => null;
        public IElementCollection Links => null;
        public IStylesheetList Stylesheets => null;
        /// <summary>
        /// Stays empty after navigation, although the url field keeps the last address.
        /// </summary>
        public string Url => "";
        public string ActiveLinkColor { get; set; }
        public string BackColor { get; set; }
        public string Background { get; set; }
        public string Charset { get; set; }
        public string Cookie { get; set; }
        public string ForeColor { get; set; }
        public string LinkColor { get; set; }
        public string Title { get; set; }
        public string VisitedLinkColor { get; set; }
        public INode AppendChild(INode child) => null;
        public void AttachEventHandler(string eventName, Delegate handler) { }
        public void AttachEventHandler(string eventName, EventHandler handler) { }
        public void DetachEventHandler(string eventName, Delegate handler) { }
        public void DetachEventHandler(string eventName, EventHandler handler) { }
        public void FireEvent(string eventName) { }
        public INode InsertBefore(INode newChild, INode refChild) => null;
        public INode RemoveChild(INode child) => null;
        public INode ReplaceChild(INode newChild, INode oldChild) => null;
        public IntPtr AccessibleObject => IntPtr.Zero;
        public IAttributeCollection Attributes => null;
        public INodeList ChildNodes => null;
        public INode FirstChild => null;
        public INode LastChild => null;
        public string LocalName => "";
        public INode Next => null;
        public IDocument Owner => this;
        public INode Parent => null;
        public INode Previous => null;
        public NodeType Type => NodeType.Document;
        public string Value { get; set; }
    }
}
