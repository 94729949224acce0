/*
 * Checks the HTML filtering extensions on string, which take CSS selectors separated by ';' or
 * ','. ExtractWhitelistedFragments keeps only the outer HTML of matching elements;
 * RemoveBlacklistedFragments deletes matching elements and keeps the rest.
 */
using NORDEREN.Net;
using Xunit;

namespace NORDEREN.Tests;

public class SecurityTests
{
    const string Html = "<div id=\"a\"><p class=\"x y\">eins</p><span><p lang=\"de\">zwei</p></span></div><ul><li>drei</li></ul>";

    [Fact]
    public void ExtractWhitelistedFragments_behaelt_nur_Treffer()
    {
        // "#a > p.x" matches only the direct child p, not the p inside span.
        Assert.Equal("<p class=\"x y\">eins</p><li>drei</li>", Html.ExtractWhitelistedFragments("#a > p.x;ul li"));
        Assert.Equal("<p class=\"x y\">eins</p><p lang=\"de\">zwei</p>", Html.ExtractWhitelistedFragments("div>p, span [lang=de]"));
        // A blank selector list returns the input unchanged.
        Assert.Equal(Html, Html.ExtractWhitelistedFragments(" "));
    }

    [Fact]
    public void RemoveBlacklistedFragments_entfernt_Treffer()
    {
        Assert.Equal("<div id=\"a\"><p class=\"x y\">eins</p><span></span></div>", Html.RemoveBlacklistedFragments("span [lang];ul"));
        // Removing li leaves an empty ul.
        Assert.Equal("<div id=\"a\"><span><p lang=\"de\">zwei</p></span></div><ul></ul>", Html.RemoveBlacklistedFragments(".y,li"));
    }
}
