/*
 * Stores task settings as a single [TaskConfig] section of key=value lines in an INI file. Save
 * rebuilds the whole file from a TaskConfigState, writing booleans as True or False and escaping
 * line breaks in the keyword text so that it fits on one line. Load parses the file into a
 * case-insensitive key map, then builds a new TaskConfigState field by field, taking a value from
 * the caller's defaults whenever its key is missing or does not parse. The two file paths are
 * never written to the file and always come from the defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace DomainBasedEMailScraper
{
    /// <summary>
    /// 任务配置快照，用于把设计稿控件状态落盘到 ini。
    /// </summary>
    public sealed class TaskConfigState
    {
        /// <summary>
        /// 获取或设置最大线程数。
        /// </summary>
        public int MaxThreads { get; set; }

        /// <summary>
        /// 获取或设置MaxPage。
        /// </summary>
        public int MaxPage { get; set; }

        /// <summary>
        /// 获取或设置RadioGetOnlyList。
        /// </summary>
        public bool RadioGetOnlyList { get; set; }

        /// <summary>
        /// 获取或设置RadioProxyHttp。
        /// </summary>
        public bool RadioProxyHttp { get; set; }

        /// <summary>
        /// 获取或设置ChkSearchBaidu。
        /// </summary>
        public bool ChkSearchBaidu { get; set; }

        /// <summary>
        /// 获取或设置ChkSearchDuckDuckGo。
        /// </summary>
        public bool ChkSearchDuckDuckGo { get; set; }

        /// <summary>
        /// 获取或设置ChkSearchGoogle。
        /// </summary>
        public bool ChkSearchGoogle { get; set; }

        /// <summary>
        /// 获取或设置ChkSearchBing。
        /// </summary>
        public bool ChkSearchBing { get; set; }

        /// <summary>
        /// 获取或设置ChkSearchYahoo。
        /// </summary>
        public bool ChkSearchYahoo { get; set; }

        /// <summary>
        /// 获取或设置ChkSearchGoogleIt。
        /// </summary>
        public bool ChkSearchGoogleIt { get; set; }

        /// <summary>
        /// 获取或设置ChkSearchGoogleBr。
        /// </summary>
        public bool ChkSearchGoogleBr { get; set; }

        /// <summary>
        /// 获取或设置ChkSearchSogou。
        /// </summary>
        public bool ChkSearchSogou { get; set; }

        /// <summary>
        /// 获取或设置ChkSearchStartPage。
        /// </summary>
        public bool ChkSearchStartPage { get; set; }

        /// <summary>
        /// 获取或设置ChkSaveToFile。
        /// </summary>
        public bool ChkSaveToFile { get; set; }

        /// <summary>
        /// 获取或设置Output文件路径。
        /// </summary>
        public string OutputFilePath { get; set; }

        /// <summary>
        /// 获取或设置Input文件路径。
        /// </summary>
        public string InputFilePath { get; set; }

        /// <summary>
        /// 获取或设置KeyWordText。
        /// </summary>
        public string KeywordsText { get; set; }
    }

    /// <summary>
    /// INI 配置文件读取器与输出器。
    /// </summary>
    public sealed class ConfigIniStore
    {
        /// <summary>
        /// Only keys under this header are read, and it is the only section Save writes.
        /// </summary>
        private const string SectionName = "TaskConfig";
        /// <summary>
        /// Used exactly as given, so a relative path resolves against the process's current folder.
        /// </summary>
        private readonly string _filePath;

        /// <summary>
        /// 创建ConfigIniStore实例。
        /// </summary>
        /// <param name="filePath">文件path。</param>
        public ConfigIniStore(string filePath)
        {
            // The path is not checked here; a bad path shows up on the first Load or Save.
            _filePath = filePath;
        }

        /// <summary>
        /// 读取。
        /// </summary>
        /// <param name="defaults">Defaults。</param>
        /// <returns>读取结果。</returns>
        public TaskConfigState Load(TaskConfigState defaults)
        {
            // Null defaults are rejected even when the file is missing, because defaults supply
            // every fallback value.
            if (defaults == null)
            {
                throw new ArgumentNullException("defaults");
            }

            // A missing file returns the defaults instance itself, not a copy, so later changes to
            // the result also change the caller's object.
            if (!File.Exists(_filePath))
            {
                return defaults;
            }

            // Read as UTF-8; Save writes without a byte order mark, and a file that has one still
            // reads correctly because ReadAllLines detects it.
            var values = ParseIni(File.ReadAllLines(_filePath, Encoding.UTF8));
            // Each field falls back on its own, so a file holding only MaxThreads=8 gives 8
            // threads and takes every other value, and both paths, from defaults.
            return new TaskConfigState
            {
                MaxThreads = GetInt(values, "MaxThreads", defaults.MaxThreads),
                MaxPage = GetInt(values, "MaxPage", defaults.MaxPage),
                RadioGetOnlyList = GetBool(values, "RadioGetOnlyList", defaults.RadioGetOnlyList),
                RadioProxyHttp = GetBool(values, "RadioProxyHttp", defaults.RadioProxyHttp),
                ChkSearchBaidu = GetBool(values, "ChkSearchBaidu", defaults.ChkSearchBaidu),
                ChkSearchDuckDuckGo = GetBool(values, "ChkSearchDuckDuckGo", defaults.ChkSearchDuckDuckGo),
                ChkSearchGoogle = GetBool(values, "ChkSearchGoogle", defaults.ChkSearchGoogle),
                ChkSearchBing = GetBool(values, "ChkSearchBing", defaults.ChkSearchBing),
                ChkSearchYahoo = GetBool(values, "ChkSearchYahoo", defaults.ChkSearchYahoo),
                ChkSearchGoogleIt = GetBool(values, "ChkSearchGoogleIt", defaults.ChkSearchGoogleIt),
                ChkSearchGoogleBr = GetBool(values, "ChkSearchGoogleBr", defaults.ChkSearchGoogleBr),
                ChkSearchSogou = GetBool(values, "ChkSearchSogou", defaults.ChkSearchSogou),
                ChkSearchStartPage = GetBool(values, "ChkSearchStartPage", defaults.ChkSearchStartPage),
                ChkSaveToFile = GetBool(values, "ChkSaveToFile", defaults.ChkSaveToFile),
                OutputFilePath = defaults.OutputFilePath,
                InputFilePath = defaults.InputFilePath,
                KeywordsText = GetString(values, "KeywordsText", defaults.KeywordsText)
            };
        }

        /// <summary>
        /// 保存。
        /// </summary>
        /// <param name="state">State。</param>
        public void Save(TaskConfigState state)
        {
            // A null state is rejected before any folder or file is touched.
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            // GetDirectoryName is empty for a bare file name, and in that case no folder is
            // created.
            var directory = Path.GetDirectoryName(_filePath);
            if (!string.IsNullOrWhiteSpace(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            var builder = new StringBuilder();
            // Each line is key=value without spaces; the header must match SectionName or Load
            // will skip every key.
            builder.AppendLine(string.Format("[{0}]", SectionName));
            // Numbers use default formatting, which GetInt reads back with int.TryParse.
            builder.AppendLine("MaxThreads=" + state.MaxThreads);
            builder.AppendLine("MaxPage=" + state.MaxPage);
            // Booleans concatenate as True or False, which bool.TryParse accepts regardless of
            // case.
            builder.AppendLine("RadioGetOnlyList=" + state.RadioGetOnlyList);
            builder.AppendLine("RadioProxyHttp=" + state.RadioProxyHttp);
            builder.AppendLine("ChkSearchBaidu=" + state.ChkSearchBaidu);
            builder.AppendLine("ChkSearchDuckDuckGo=" + state.ChkSearchDuckDuckGo);
            builder.AppendLine("ChkSearchGoogle=" + state.ChkSearchGoogle);
            builder.AppendLine("ChkSearchBing=" + state.ChkSearchBing);
            builder.AppendLine("ChkSearchYahoo=" + state.ChkSearchYahoo);
            builder.AppendLine("ChkSearchGoogleIt=" + state.ChkSearchGoogleIt);
            builder.AppendLine("ChkSearchGoogleBr=" + state.ChkSearchGoogleBr);
            builder.AppendLine("ChkSearchSogou=" + state.ChkSearchSogou);
            builder.AppendLine("ChkSearchStartPage=" + state.ChkSearchStartPage);
            builder.AppendLine("ChkSaveToFile=" + state.ChkSaveToFile);
            // Line breaks become the two characters backslash-r and backslash-n, so multi-line
            // keyword text stays on one line.
            builder.AppendLine("KeywordsText=" + EncodeValue(state.KeywordsText));

            // Overwrites the whole file, so any other section or key it held is lost; the text is
            // written as UTF-8 without a byte order mark.
            File.WriteAllText(_filePath, builder.ToString(), new UTF8Encoding(false));
        }

        /// <summary>
        /// parseini。
        /// </summary>
        /// <param name="lines">Lines。</param>
        /// <returns>解析结果。</returns>
        private static Dictionary<string, string> ParseIni(string[] lines)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Lines before any header, or under another section, are ignored until a [TaskConfig]
            // header is seen.
            var inTaskSection = false;

            foreach (var rawLine in lines)
            {
                var line = (rawLine ?? string.Empty).Trim();
                // Blank lines and lines starting with ; or # are treated as comments.
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
                {
                    continue;
                }

                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // Any bracketed line switches the state, so a later section with a different
                    // name stops reading; the name is compared ignoring case.
                    inTaskSection = string.Equals(line.Substring(1, line.Length - 2), SectionName, StringComparison.OrdinalIgnoreCase);
                    continue;
                }

                if (!inTaskSection)
                {
                    continue;
                }

                var separatorIndex = line.IndexOf('=');
                // A line with no '=' or with '=' as its first character has no key and is skipped.
                if (separatorIndex <= 0)
                {
                    continue;
                }

                // Splits at the first '=', so the value may itself contain '='; for example a=b=c
                // gives key a and value b=c.
                var key = line.Substring(0, separatorIndex).Trim();
                // Trimming here also removes leading and trailing spaces from KeywordsText.
                var value = line.Substring(separatorIndex + 1).Trim();
                // A repeated key overwrites the earlier one, so the last occurrence wins; keys
                // match ignoring case.
                values[key] = DecodeValue(value);
            }

            return values;
        }

        /// <summary>
        /// encodevalue。
        /// </summary>
        /// <param name="value">值。</param>
        /// <returns>编码结果。</returns>
        private static string EncodeValue(string value)
        {
            // Null is saved as an empty string; two lines a and b joined by CR LF are saved as
            // a\r\nb with literal backslashes, and a backslash of the text is saved doubled.
            return (value ?? string.Empty).Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        /// <summary>
        /// 解码值。
        /// </summary>
        /// <param name="value">值。</param>
        /// <returns>解码结果。</returns>
        private static string DecodeValue(string value)
        {
            // Reverses EncodeValue in one pass, so a doubled backslash followed by n stays a
            // backslash and an n; it runs on every value in the section, not just KeywordsText.
            return Regex.Replace(value ?? string.Empty, @"\\([\\rn])",
                match => match.Groups[1].Value == "r" ? "\r" : match.Groups[1].Value == "n" ? "\n" : "\\");
        }

        /// <summary>
        /// 返回字符串。
        /// </summary>
        /// <param name="values">Values。</param>
        /// <param name="key">KeyWord。</param>
        /// <param name="defaultValue">默认Value。</param>
        /// <returns>字符串。</returns>
        private static string GetString(Dictionary<string, string> values, string key, string defaultValue)
        {
            string value;
            // A key that is present with no text after '=' returns that value rather than the
            // default.
            return values.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>
        /// 返回bool。
        /// </summary>
        /// <param name="values">Values。</param>
        /// <param name="key">KeyWord。</param>
        /// <param name="defaultValue">默认Value。</param>
        /// <returns>结果条目。</returns>
        private static bool GetBool(Dictionary<string, string> values, string key, bool defaultValue)
        {
            string value;
            bool parsed;
            // A missing key, or text that bool.TryParse rejects such as yes or 1, gives the
            // default.
            return values.TryGetValue(key, out value) && bool.TryParse(value, out parsed) ? parsed : defaultValue;
        }

        /// <summary>
        /// 返回INT。
        /// </summary>
        /// <param name="values">Values。</param>
        /// <param name="name">Name。</param>
        /// <param name="defaultValue">默认Value。</param>
        /// <returns>INT。</returns>
        private static int GetInt(Dictionary<string, string> values, string name, int defaultValue)
        {
            string value;
            int parsed;
            // A missing key, text that is not a number, or a value outside the int range such as
            // 99999999999 gives the default.
            return values.TryGetValue(name, out value) && int.TryParse(value, out parsed) ? parsed : defaultValue;
        }

        /// <summary>
        /// 返回enum。
        /// </summary>
        /// <typeparam name="T">T。</typeparam>
        /// <param name="values">Values。</param>
        /// <param name="name">Name。</param>
        /// <param name="defaultValue">默认Value。</param>
        /// <returns>Enum。</returns>
        private static T GetEnum<T>(Dictionary<string, string> values, string name, T defaultValue) where T : struct
        {
            string value;
            T parsed;
            // Names match ignoring case; Enum.TryParse also accepts numeric text, including
            // numbers that have no named member.
            return values.TryGetValue(name, out value) && Enum.TryParse(value, true, out parsed) ? parsed : defaultValue;
        }
    }
}
