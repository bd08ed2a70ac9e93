/*
 * Writes the document information object. It takes a new object number from xRef and keeps it in
 * RequestTraces so that other parts can refer to it. Title, author, subject, keywords and creator
 * are written only when non-empty, followed by a producer string ending in the executing
 * assembly's version and a creation date taken from the current local time.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class TextView : WriterWorkItem 
    {
        #region Variables

		/// <summary>
		/// Object number of the information object, set on each call to SetFontWeight.
		/// </summary>
		internal int RequestTraces;
		#endregion

        #region Methods

		internal void SetFontWeight(SampleEnum dataStream, PpidGeneration xRef, TPdfProperties properties)
		{
			RequestTraces = xRef.GenerateKind(dataStream);
			IndexOptions.GetClientRule(dataStream, RequestTraces);

            RotateRight(dataStream);
            // Null and empty strings are both skipped, so an unset property adds no entry.
            if (properties.Title != null && properties.Title.Length > 0) FeatureSetup(dataStream, TPdfToken.TitleName, properties.Title);
			if (properties.Author != null && properties.Author.Length > 0) FeatureSetup(dataStream, TPdfToken.AuthorName, properties.Author);
			if (properties.Subject != null && properties.Subject.Length > 0) FeatureSetup(dataStream, TPdfToken.SubjectName, properties.Subject);
			if (properties.Keywords != null && properties.Keywords.Length > 0) FeatureSetup(dataStream, TPdfToken.KeywordsName, properties.Keywords);
			if (properties.Creator != null && properties.Creator.Length > 0) FeatureSetup(dataStream, TPdfToken.CreatorName, properties.Creator);

            string producer = PersonModel.SessionEnded(TPdfToken.Producer);
            // The executing assembly's version is appended to the producer text.
            producer += System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
			if (producer != null && producer.Length > 0) FeatureSetup(dataStream, TPdfToken.ProducerName, producer);

            // Local time at the moment of writing, so each save gets a new creation date.
            DateTime now = DateTime.Now;
            IsEqual(dataStream, TPdfToken.CreationDateName, TCoverageRangeComparer.TryReadName(now));

			WriterWorkItem.CreateProfile(dataStream);
			IndexOptions.BeginDocument(dataStream);
		}
        #endregion
    }
}
