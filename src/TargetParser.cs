/*
 * Turns user-entered target text into URLs. ParseTargets splits it into unique, non-comment lines.
 * NormalizeTarget makes each line an absolute URL: the site root in HomePageOnly mode, the full
 * address otherwise. ToggleProtocol swaps between http and https.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DomainBasedEMailScraper
{
    public enum ExtractMode
    {
        HomePageOnly,
        FullTargetUrl
    }

    public static class TargetParser
    {
        /// <summary>
        /// Lines are trimmed before the # test, so an indented comment line is still dropped.
        /// Duplicates compare case-insensitively, and the first spelling is kept.
        /// </summary>
        public static List<string> ParseTargets(string text)
        {
            return (text ?? string.Empty)
                .Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim())
                .Where(x => !string.IsNullOrWhiteSpace(x) && !x.StartsWith("#"))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        public static string NormalizeTarget(string input, ExtractMode mode)
        {
            string cleaned = (input ?? string.Empty).Trim();
            if (string.IsNullOrWhiteSpace(cleaned)) return null;

            if (!cleaned.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
                !cleaned.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                cleaned = "https://" + cleaned;
            }

            Uri uri;
            if (!Uri.TryCreate(cleaned, UriKind.Absolute, out uri)) return null;

            if (mode == ExtractMode.HomePageOnly)
                return uri.GetLeftPart(UriPartial.Authority).TrimEnd('/') + "/";

            return uri.AbsoluteUri;
        }

        public static string ToggleProtocol(string url)
        {
            if (string.IsNullOrWhiteSpace(url)) return url;
            if (url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                return "http://" + url.Substring("https://".Length);
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                return "https://" + url.Substring("http://".Length);
            return url;
        }
    }
}
