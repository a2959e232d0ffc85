// Stand-in for the mshtml interop assembly: the browser's document interfaces that TwitterClass
// reads. On Windows the WebBrowser's document implements the real ones; reference the mshtml
// interop assembly there in place of this file.
using System.Collections;

namespace mshtml
{
    public interface HTMLDocument
    {
        IHTMLElementCollection getElementsByTagName(string tagName);
    }

    public interface IHTMLElement
    {
        string innerText { get; }
    }

    public interface IHTMLElementCollection : IEnumerable
    {
        int length { get; }
    }
}
