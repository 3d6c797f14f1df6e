/*
 * How EmailDedupWriter saves a run's addresses: the output file, and whether lines are buffered
 * for batch writes.
 */
namespace DomainBasedEMailScraper
{
    public sealed class ScrapeOptions
    {
        public string OutputFilePath { get; set; }

        /// <summary>
        /// Set when several threads save at once, so lines go to the file in batches.
        /// </summary>
        public bool BufferedWrite { get; set; }
    }
}
