/*
 * Writes a PDF document information dictionary as its own object. StartDelayed reserves a number
 * from Props and keeps it in CompileContext. It opens the object and a dictionary, then writes
 * each non-empty text property from TPdfProperties, a producer string and the creation date, and
 * closes both again. GetAppDomain builds the producer text from a token string and an assembly
 * version.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class BoundInfo: BrowserFixture
    {
        /// <summary>
        /// Set on each StartDelayed call to the value Props.BindWhere returned, so it only holds a
        /// meaningful number after that call.
        /// </summary>
        internal int CompileContext;

        /// <summary>
        /// Writes the document information dictionary.
        /// </summary>
        /// <param name="Writer">The writer used to write the info dictionary.</param>
        internal void StartDelayed(RefundStatus Writer, TokenRegistry Props, TPdfProperties RawData, DateTime CreationDate)
        {
            CompileContext = Props.BindWhere();
            ListItemData.ParseTo(Props, Writer, CompileContext);

            BrowserFixture.ResumeTriggers(Writer);

            // Null and empty strings are both skipped, so such a property leaves no key at all.
            // Each entry that is written is followed by the same empty-string
            // MisfireJob.AddJobListener call.
            if (RawData.Title != null && RawData.Title.Length > 0)
            {
                BrowserFixture.GetWikiById(Writer, TPdfToken.TitleName, RawData.Title);
                MisfireJob.AddJobListener(Writer, "");
            }

            if (RawData.Author != null && RawData.Author.Length > 0)
            {
                BrowserFixture.GetWikiById(Writer, TPdfToken.AuthorName, RawData.Author);
                MisfireJob.AddJobListener(Writer, "");
            }

            if (RawData.Subject != null && RawData.Subject.Length > 0)
            {
                BrowserFixture.GetWikiById(Writer, TPdfToken.SubjectName, RawData.Subject);
                MisfireJob.AddJobListener(Writer, "");
            }

            if (RawData.Keywords != null && RawData.Keywords.Length > 0)
            {
                BrowserFixture.GetWikiById(Writer, TPdfToken.KeywordsName, RawData.Keywords);
                MisfireJob.AddJobListener(Writer, "");
            }

            if (RawData.Creator != null && RawData.Creator.Length > 0)
            {
                BrowserFixture.GetWikiById(Writer, TPdfToken.CreatorName, RawData.Creator);
                MisfireJob.AddJobListener(Writer, "");
            }

            string producer = GetAppDomain();
            if (producer != null && producer.Length > 0)
            {
                BrowserFixture.GetWikiById(Writer, TPdfToken.ProducerName, producer);
                MisfireJob.AddJobListener(Writer, "");
            }

            // Unlike the text properties, the creation date has no emptiness check and is always
            // written.
            BrowserFixture.Grouping4(Writer, TPdfToken.CreationDateName, MachineKeyUtil.SetJMCStatus(CreationDate));

            BrowserFixture.ApplyDefaults(Writer);

            ListItemData.GetNextBatch(Writer);
        }

        public static string GetAppDomain()
        {
            string Producer = TPdfTokens.GetString(TPdfToken.Producer);
            // The version text goes directly after the token string; no separator is added here.
            Producer += StreamPosition.DisplayModal().GetName().Version.ToString();
            return Producer;
        }
    }

}
