/*
 * Writes scraped addresses and failed targets to text files through two cached append-mode
 * StreamWriters, one for each kind, and reopens a writer only when its path changes. SaveEmails
 * masks each address for trial builds, then either queues it in a shared buffer that FlushBuffer
 * writes out in batches, or writes it straight to the output writer without flushing. The buffer
 * and the output writer share one lock, and the failed-target writer has its own, so the two files
 * never wait on each other. At the end of a run the caller must call FlushBuffer for the remainder
 * and then FlushAll or CloseWriters, or lines can stay in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DomainBasedEMailScraper
{
    /// <summary>
    /// 提供邮箱写出文件的缓存能力。
    /// 核心目标：
    /// 1. 对写出文件复用单个 StreamWriter，避免批量保存时反复 Open/Close 文件。
    /// 2. 按配置决定是否启用缓冲提交，兼顾大量数据写盘性能与内存占用。
    /// 3. 失败网址文件单独管理。
    /// </summary>
    public sealed class EmailDedupWriter
    {
        /// <summary>
        /// Guards _writeBuffer, _outputWriter and _outputWriterPath together, so a flush and an
        /// immediate write never interleave on the output file.
        /// </summary>
        private readonly object _fileWriteLock = new object();
        /// <summary>
        /// Guards only _failedWriter and _failedWriterPath.
        /// </summary>
        private readonly object _failedWriteLock = new object();
        /// <summary>
        /// Masked addresses waiting for FlushBuffer; the list grows until a save brings it to 50
        /// entries or a caller flushes it.
        /// </summary>
        private readonly List<string> _writeBuffer = new List<string>();

        // 缓存当前已打开的输出文件句柄。
        // 只要目标路径不变，就一直复用同一个 StreamWriter。
        private StreamWriter _outputWriter;
        private StreamWriter _failedWriter;
        /// <summary>
        /// Trimmed path the cached writer was opened for; GetWriter compares it ignoring case to
        /// decide whether the writer can be reused.
        /// </summary>
        private string _outputWriterPath;
        private string _failedWriterPath;

        /// <summary>
        /// 重置境况。
        /// </summary>
        public void Reset()
        {
            CloseWriters();

            lock (_fileWriteLock)
            {
                // Entries still in the buffer are dropped here without being written.
                _writeBuffer.Clear();
            }
        }

        /// <summary>
        /// 保存邮件。
        /// </summary>
        /// <param name="emails">邮件列表。</param>
        /// <param name="options">选项。</param>
        /// <param name="writtenCount">写入计数。</param>
        public void SaveEmails(List<string> emails, ScrapeOptions options, out int writtenCount)
        {
            writtenCount = 0;
            // When the list, the options or the output path is missing, nothing is written and
            // writtenCount stays 0.
            if (emails == null || emails.Count == 0 || options == null || string.IsNullOrWhiteSpace(options.OutputFilePath))
            {
                return;
            }

            foreach (var email in emails)
            {
                var output = MaskForTrial(email);
                if (options.BufferedWrite)
                {
                    bool shouldFlush;
                    lock (_fileWriteLock)
                    {
                        _writeBuffer.Add(output);
                        // The count is checked under the lock but the flush runs after it, so
                        // several threads may see true; the later ones find the buffer empty and
                        // return.
                        shouldFlush = _writeBuffer.Count >= 50;
                    }

                    if (shouldFlush)
                    {
                        // Writes everything buffered so far, not just these 50 entries; a final
                        // partial batch stays buffered until FlushBuffer is called again.
                        FlushBuffer(options.OutputFilePath);
                    }
                }
                else
                {
                    // 即时写入模式下，虽然仍使用锁保证线程安全，
                    // 但输出文件底层始终复用同一个 StreamWriter 句柄。
                    AppendLines(options.OutputFilePath, new[] { output }, flush: false);
                }

                // Counts accepted entries, including those still held only in the buffer or in the
                // writer's memory.
                writtenCount++;
            }
        }

        /// <summary>
        /// 冲洗Buffer。
        /// </summary>
        /// <param name="outputPath">Output路径。</param>
        public void FlushBuffer(string outputPath)
        {
            List<string> flushSnapshot;
            lock (_fileWriteLock)
            {
                if (_writeBuffer.Count == 0)
                {
                    return;
                }

                // Copying and clearing inside the lock hands each entry to exactly one flush, even
                // when two threads flush at once.
                flushSnapshot = new List<string>(_writeBuffer);
                _writeBuffer.Clear();
            }

            // A blank path returns after the buffer was already cleared, so that snapshot is not
            // written anywhere.
            if (string.IsNullOrWhiteSpace(outputPath))
            {
                return;
            }

            AppendLines(outputPath, flushSnapshot, flush: true);
        }

        /// <summary>
        /// 冲洗全部。
        /// </summary>
        public void FlushAll()
        {
            lock (_fileWriteLock)
            {
                // Pushes lines written in immediate mode to disk; entries still in the buffer are
                // not written by this call.
                _outputWriter?.Flush();
            }

            lock (_failedWriteLock)
            {
                _failedWriter?.Flush();
            }
        }

        /// <summary>
        /// 关闭Writers。
        /// </summary>
        public void CloseWriters()
        {
            lock (_fileWriteLock)
            {
                CloseWriter(ref _outputWriter, ref _outputWriterPath);
            }

            lock (_failedWriteLock)
            {
                CloseWriter(ref _failedWriter, ref _failedWriterPath);
            }
        }

        /// <summary>
        /// 追加Failed目标。
        /// </summary>
        /// <param name="failedPath">Failed路径。</param>
        /// <param name="target">目标。</param>
        /// <param name="reason">Reason。</param>
        public void AppendFailedTarget(string failedPath, string target, string reason)
        {
            if (string.IsNullOrWhiteSpace(failedPath) || string.IsNullOrWhiteSpace(target))
            {
                return;
            }

            lock (_failedWriteLock)
            {
                // Failed targets use their own writer and are flushed line by line, so each one
                // reaches disk at once; the reason follows the target after a tab.
                var writer = GetWriter(ref _failedWriter, ref _failedWriterPath, failedPath);
                writer.WriteLine(target + "\t" + reason);
                writer.Flush();
            }
        }

        /// <summary>
        /// 将文本行追加到输出文件。
        /// 这里会复用缓存的 StreamWriter，避免每次调用都重新打开目标文件。
        /// </summary>
        private void AppendLines(string outputPath, IEnumerable<string> lines, bool flush)
        {
            if (string.IsNullOrWhiteSpace(outputPath))
            {
                return;
            }

            // The lock covers opening, writing and flushing, so the lines from one call stay
            // together in the file.
            lock (_fileWriteLock)
            {
                var writer = GetWriter(ref _outputWriter, ref _outputWriterPath, outputPath);
                foreach (var line in lines)
                {
                    writer.WriteLine(line);
                }

                if (flush)
                {
                    writer.Flush();
                }
            }
        }

        /// <summary>
        /// 返回输出文件缓存句柄；当路径发生变化时自动关闭旧句柄并创建新句柄。
        /// </summary>
        private static StreamWriter GetWriter(ref StreamWriter writer, ref string writerPath, string path)
        {
            var normalizedPath = (path ?? string.Empty).Trim();
            if (string.IsNullOrWhiteSpace(normalizedPath))
            {
                throw new InvalidOperationException("Output path is empty.");
            }

            // Reuse needs a live writer and the same path, ignoring case and surrounding spaces;
            // for example " C:\out\a.txt" reuses a writer opened for "c:\out\a.txt".
            if (writer != null &&
                string.Equals(writerPath, normalizedPath, StringComparison.OrdinalIgnoreCase))
            {
                return writer;
            }

            // Any other path flushes and closes the previous file first, so switching files never
            // leaves two output writers open.
            CloseWriter(ref writer, ref writerPath);

            // Creates missing parent folders; when GetDirectoryName gives null or an empty string,
            // as for a root path or a bare file name, the application's base folder is used instead.
            var directory = Path.GetDirectoryName(normalizedPath);
            Directory.CreateDirectory(string.IsNullOrEmpty(directory) ? AppDomain.CurrentDomain.BaseDirectory : directory);
            // The true argument opens the file in append mode, so lines from earlier runs are kept
            // and new ones are added at the end.
            writer = new StreamWriter(normalizedPath, true, Encoding.UTF8);
            writerPath = normalizedPath;
            return writer;
        }

        /// <summary>
        /// 关闭并释放当前缓存的输出文件句柄。
        /// </summary>
        private static void CloseWriter(ref StreamWriter writer, ref string writerPath)
        {
            if (writer != null)
            {
                writer.Flush();
                writer.Dispose();
                writer = null;
            }

            // The path is cleared even when no writer was open, so the next GetWriter call always
            // opens a fresh writer.
            writerPath = null;
        }

        private static string MaskForTrial(string value)
        {
            // Outside trial builds the address is written unchanged.
            if (!LicenseManager.IsTryVersionBuild())
            {
                return value;
            }

            var trimmed = value ?? string.Empty;
            // Values of six characters or fewer are returned unmasked.
            if (trimmed.Length <= 6)
            {
                return trimmed;
            }

            return trimmed.Substring(0, 3) + "***" + trimmed.Substring(trimmed.Length - 3, 3);
        }
    }
}
