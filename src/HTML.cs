using System.Linq;
using HtmlAgilityPack;

namespace DoHTML
{
    // Reads a page's HTML: its elements, and the text between two markers.
    public class HTML
    {
        private readonly HtmlDocument Document = new HtmlDocument();

        public HTML(string source)
        {
            Document.LoadHtml(source);
        }

        public string GetOneOuter(string tag)
        {
            return Document.DocumentNode.SelectSingleNode("//" + tag).OuterHtml;
        }

        public HtmlNode GetNodeContaining(string tag, string text, string attribute, string value)
        {
            return GetNodesContaining(tag, text, attribute, value).FirstOrDefault();
        }

        // The elements inside the first tag element whose attribute holds value and whose HTML holds text.
        public HtmlNode[] GetNodesContaining(string tag, string text, string attribute, string value)
        {
            return Document.DocumentNode.SelectSingleNode("//" + tag).Descendants()
                .Where(node => node.GetAttributeValue(attribute, "").Contains(value) && node.OuterHtml.Contains(text))
                .ToArray();
        }

        public HtmlNode[] GetChildNodes(HtmlNode node)
        {
            return node.ChildNodes.ToArray();
        }

        // The text between the first start and the next end (the rest of source where no end is given); "ERROR" where either is missing.
        public string GetStringInBetween(ref string source, string start, string end = "")
        {
            int first = source.IndexOf(start);
            if (first < 0)
                return "ERROR";
            first += start.Length;
            int last = end == "" ? source.Length : source.IndexOf(end, first);
            return last < 0 ? "ERROR" : source.Substring(first, last - first);
        }
    }
}
