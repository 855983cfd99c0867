/*
 * Checks the DoHTML string cutter and node finder against fixed markup.
 */
using DoHTML;
using Xunit;

public class HTMLTests
{
    private readonly HTML Page = new HTML("<html><body><div jsname=\"a1\">first</div><div jsname=\"a1x\">second</div><div jsname=\"b\">second</div></body></html>");

    [Fact]
    public void GetStringInBetweenFindsTheTextAfterStartOrERROR()
    {
        string source = "<b>x</b><a href=y data-ved=1>z</a>";
        Assert.Equal("y", Page.GetStringInBetween(ref source, "href=", " data"));
        Assert.Equal("z</a>", Page.GetStringInBetween(ref source, "1>"));
        // In this source "</b>" comes before "href=", so an end that precedes the start gives
        // ERROR, as does a start that is missing.
        Assert.Contains("ERROR", Page.GetStringInBetween(ref source, "href=", "</b>"));
        Assert.Contains("ERROR", Page.GetStringInBetween(ref source, "src=", " data"));
    }

    [Fact]
    public void GetNodeContainingMatchesAttributeAndTextOrIsNull()
    {
        // Only the a1x div has both the text second and a jsname beginning with a1.
        Assert.Equal("a1x", Page.GetNodeContaining("body", "second", "jsname", "a1").GetAttributeValue("jsname", ""));
        Assert.Null(Page.GetNodeContaining("body", "third", "jsname", "a1"));
    }
}
