/*
 * Turns raw page text into a list of unique, lower-cased addresses. Extract first decodes HTML
 * entities and percent escapes so that encoded at-signs and dots become plain characters. It then
 * scans with a loose pattern, cleans each match, and keeps it only if IsValidEmail passes and the
 * address has not already been seen in this call. Validation checks the cleaned text against an
 * anchored pattern, requires a length of 5 to 100 characters, and rejects custom excluded keywords
 * and file-name endings. A timeout while scanning aborts the whole call with
 * EmailExtractionTimeoutException, while a timeout while validating rejects only that one address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace DomainBasedEMailScraper
{
    /// <summary>
    /// 邮件地址提取与清洗逻辑。
    /// </summary>
    public static class EmailExtractor
    {
        /// <summary>
        /// Unanchored pattern that finds candidates inside running text; the two-second timeout
        /// bounds the scan of one page.
        /// </summary>
        private static readonly Regex EmailRegex = new Regex(
            @"[a-zA-Z0-9._%+\-]+@[a-zA-Z0-9.\-]+\.[a-zA-Z]{2,}",
            RegexOptions.IgnoreCase | RegexOptions.Compiled,
            TimeSpan.FromSeconds(2));

        /// <summary>
        /// Uses the same character classes anchored at both ends, so the cleaned string as a whole
        /// must still form an address; its one-second timeout applies to each candidate.
        /// </summary>
        private static readonly Regex EmailValidator = new Regex(
            @"^[a-zA-Z0-9._%+\-]+@[a-zA-Z0-9.\-]+\.[a-zA-Z]{2,}$",
            RegexOptions.IgnoreCase | RegexOptions.Compiled,
            TimeSpan.FromSeconds(1));

        private static readonly string[] InvalidSuffixes =
        {
            ".jpg", ".jpeg", ".jpe", ".jfif", ".pjpeg", ".pjp", ".png", ".apng", ".gif", ".bmp", ".dib",
            ".svg", ".svgz", ".webp", ".avif", ".ico", ".cur", ".tif", ".tiff", ".heic", ".heif",
            ".css", ".scss", ".sass", ".less", ".js", ".mjs", ".map", ".json", ".xml", ".xsl", ".rss", ".atom",
            ".html", ".htm", ".shtml", ".xhtml", ".txt", ".text", ".csv", ".tsv", ".markdown",
            ".php", ".asp", ".aspx", ".jsp", ".jspx", ".cgi",
            ".woff", ".woff2", ".ttf", ".otf", ".eot", ".fon",
            ".mp4", ".m4v", ".webm", ".ogv", ".mov", ".avi", ".wmv", ".flv", ".mkv", ".mpeg", ".mpg",
            ".mp3", ".m4a", ".aac", ".wav", ".ogg", ".oga", ".opus", ".flac", ".mid", ".midi",
            ".pdf", ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx", ".odt", ".ods", ".odp",
            ".zip", ".rar", ".7z", ".gz", ".gzip", ".tar", ".tgz", ".bz2", ".xz",
            ".exe", ".dll", ".bin", ".dat", ".wasm", ".swf"
        };

        /// <summary>
        /// 排除的关键字。
        /// </summary>
        private static readonly string[] ExcludedKeywords = new string[0];

        /// <summary>
        /// 提取。
        /// </summary>
        /// <param name="html">Html。</param>
        /// <param name="customExcludedKeywords">自定义排除关键字数组。</param>
        /// <returns>提取结果。</returns>
        public static List<string> Extract(string html, string[] customExcludedKeywords)
        {
            var found = new List<string>();
            if (string.IsNullOrWhiteSpace(html))
            {
                return found;
            }

            // The at-sign test runs on the decoded text, so a page whose only at-signs are written
            // as &#64; or %40 is still scanned.
            var decoded = DecodeContent(html);
            if (decoded.IndexOf("@", StringComparison.Ordinal) < 0)
            {
                return found;
            }

            var mergedExcludedKeywords = MergeExcludedKeywords(customExcludedKeywords);
            // Removes repeats within this call only; repeats across pages are not checked here.
            var seenEmails = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            try
            {
                foreach (Match match in EmailRegex.Matches(decoded))
                {
                    var clean = CleanEmail(match.Value);
                    // Add is only reached for valid addresses, so an invalid match never takes a
                    // slot in the seen set.
                    if (IsValidEmail(clean, mergedExcludedKeywords) && seenEmails.Add(clean))
                    {
                        found.Add(clean);
                    }
                }
            }
            catch (RegexMatchTimeoutException ex)
            {
                // Matches gathered before the timeout are discarded, and the caller gets only the
                // exception.
                throw new EmailExtractionTimeoutException("Email extraction regex timed out.", ex);
            }

            return found;
        }

        /// <summary>
        /// Returns the built-in array unchanged when no custom keywords are given; otherwise it
        /// removes blanks and case-insensitive duplicates, which matters because IndexOf with a
        /// blank keyword can match and would reject addresses.
        /// </summary>
        private static string[] MergeExcludedKeywords(string[] customExcludedKeywords)
        {
            if (customExcludedKeywords == null || customExcludedKeywords.Length == 0)
            {
                return ExcludedKeywords;
            }

            return ExcludedKeywords
                .Concat(customExcludedKeywords)
                .Where(item => !string.IsNullOrWhiteSpace(item))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }

        /// <summary>
        /// 解码Content.
        /// </summary>
        /// <param name="html">Html数据。</param>
        /// <returns>处理结果。</returns>
        private static string DecodeContent(string html)
        {
            // Entity decoding runs first, turning forms such as &#64; and &amp; into characters
            // before percent escapes are handled.
            var decoded = WebUtility.HtmlDecode(html);
            try
            {
                // Turns escapes such as %40 into @; if this throws, the entity-decoded text is
                // kept.
                decoded = Uri.UnescapeDataString(decoded);
            }
            catch
            {
                // 继续使用手动解码结果。
            }

            // These uppercase escapes are replaced directly, which covers the case where
            // UnescapeDataString failed and left them in place.
            return decoded
                .Replace("%40", "@")
                .Replace("%2E", ".")
                .Replace("%2D", "-")
                .Replace("%5F", "_")
                .Replace("%2B", "+");
        }

        /// <summary>
        /// cleanemail。
        /// </summary>
        /// <param name="email">Email数据。</param>
        /// <returns>处理结果。</returns>
        private static string CleanEmail(string email)
        {
            return (email ?? string.Empty)
                .Trim()
                .Trim('"', '\'', ';', ',', '.', ':', '>', '<', ')', '(', '[', ']')
                .ToLowerInvariant();
        }

        /// <summary>
        /// 判断邮箱是否有效。
        /// </summary>
        /// <param name="email">Email。</param>
        /// <param name="excludedKeywords">被Excludes的KeyWords。</param>
        /// <returns>处理结果。</returns>
        private static bool IsValidEmail(string email, string[] excludedKeywords)
        {
            // The length bounds apply to the cleaned text and are inclusive: 5 to 100 characters.
            if (string.IsNullOrWhiteSpace(email) || email.Length < 5 || email.Length > 100)
            {
                return false;
            }

            try
            {
                if (!EmailValidator.IsMatch(email))
                {
                    return false;
                }
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }

            foreach (var keyword in excludedKeywords)
            {
                if (email.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return false;
                }
            }

            // Runs after the keyword check and ignores case, although cleaned addresses are
            // already lower case.
            foreach (var suffix in InvalidSuffixes)
            {
                if (email.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 邮箱提取正则超时异常。
        /// </summary>
        public sealed class EmailExtractionTimeoutException : Exception
        {
            public EmailExtractionTimeoutException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
        }
    }
}
