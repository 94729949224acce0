/*
 * Filters an HTML string by CSS selectors separated by semicolons: one extension keeps only the
 * matching elements and the other deletes them. Blank selector text returns the input unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fizzler.Systems.HtmlAgilityPack;
using HtmlAgilityPack;

namespace NORDEREN.Net
{
    public static class Security
    {
        public static string ExtractWhitelistedFragments(this string html, string cssWhitelist)
        {
            if (string.IsNullOrWhiteSpace(cssWhitelist))
                return html;

            var doc = new HtmlDocument();
            doc.LoadHtml(html);

            // Matches are joined in selector order, so an element hit by two selectors, or nested
            // inside another match, appears more than once.
            var parts = cssWhitelist.Split(';')
                .SelectMany(selector => doc.DocumentNode.QuerySelectorAll(selector))
                .Select(node => node.OuterHtml);

            return string.Join(string.Empty, parts);
        }

        public static string RemoveBlacklistedFragments(this string html, string cssBlacklist)
        {
            if (string.IsNullOrWhiteSpace(cssBlacklist))
                return html;

            var doc = new HtmlDocument();
            doc.LoadHtml(html);

            var selectors = cssBlacklist.Split(';');
            foreach (var selector in selectors)
            {
                // Matches are copied to a list before removal so that deleting nodes does not
                // disturb the query; each selector runs on the tree already pruned by the ones
                // before it.
                var nodes = doc.DocumentNode.QuerySelectorAll(selector).ToList();
                foreach (var node in nodes)
                    node.Remove();
            }

            return doc.DocumentNode.OuterHtml;
        }
    }
}
