/*
 * Stand-in for the package Fizzler.Systems.HtmlAgilityPack, which no registry here serves.
 * QuerySelectorAll translates a CSS selector to XPath and runs it through HtmlAgilityPack's
 * SelectNodes. Understood: type (or *), #id, .class, [attr], [attr=value], the descendant and '>'
 * combinators and ',' groups.
 */
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace Fizzler.Systems.HtmlAgilityPack;

public static class HtmlNodeSelection
{
    /// <summary>
    /// Real Fizzler also handles sibling combinators (+, ~), attribute operators such as ^= and
    /// pseudo-classes such as :first-child; in this stub they match no token and ToXPath throws
    /// FormatException.
    /// </summary>
    public static IEnumerable<HtmlNode> QuerySelectorAll(this HtmlNode node, string selector)
    {
        if (string.IsNullOrWhiteSpace(selector)) return [];
        var xpath = string.Join(" | ", selector.Split(',').Select(ToXPath));
        return (IEnumerable<HtmlNode>?)node.SelectNodes(xpath) ?? [];
    }

    static readonly Regex Token = new(
        @"\s*(?<comb>>)\s*|(?<ws>\s+)|(?<type>[A-Za-z*][\w-]*)|#(?<id>[\w-]+)|\.(?<cls>[\w-]+)|\[\s*(?<attr>[\w-]+)\s*(=\s*(?:""(?<v>[^""]*)""|'(?<v>[^']*)'|(?<v>[^\]\s]*))\s*)?\]");

    static string ToXPath(string group)
    {
        var sb = new StringBuilder(".//");
        var step = new StringBuilder();
        var pred = new StringBuilder();
        void Flush(string axis)
        {
            if (step.Length == 0 && pred.Length == 0) return;
            sb.Append(step.Length > 0 ? step.ToString() : "*").Append(pred).Append(axis);
            step.Clear();
            pred.Clear();
        }
        var s = group.Trim();
        var pos = 0;
        while (pos < s.Length)
        {
            var m = Token.Match(s, pos);
            if (!m.Success || m.Index != pos)
                throw new FormatException($"Ungültiger CSS-Selektor: '{group}'");
            pos += m.Length;
            if (m.Groups["comb"].Success) Flush("/");
            else if (m.Groups["ws"].Success) Flush("//");
            else if (m.Groups["type"].Success) step.Append(m.Groups["type"].Value.ToLowerInvariant());
            else if (m.Groups["id"].Success) pred.Append($"[@id={Literal(m.Groups["id"].Value)}]");
            else if (m.Groups["cls"].Success)
                pred.Append($"[contains(concat(' ', normalize-space(@class), ' '), {Literal(" " + m.Groups["cls"].Value + " ")})]");
            else if (m.Groups["v"].Success) pred.Append($"[@{m.Groups["attr"].Value}={Literal(m.Groups["v"].Value)}]");
            else pred.Append($"[@{m.Groups["attr"].Value}]");
        }
        Flush("");
        return sb.ToString();
    }

    static string Literal(string v) => v.Contains('\'') ? $"\"{v}\"" : $"'{v}'";
}
