/*
 * Writes the document information dictionary under a newly reserved object number, kept in
 * Indentation for later reference. Title, Author, Subject, Keywords and Creator are written only
 * when not null or empty. Producer is the token text followed by the library assembly version.
 * CreationDate is always written.
 */
using System;
using System.Text;
using System.Data;

namespace FlexCel.Pdf
{
	internal sealed class RefsSample : Topics
	{
		internal int Indentation;
		internal void StatusMessage6(CronTrigger IsValueType, DropModel Descendants, TPdfProperties LinePosition, System.DateTime IsMissing)
		{
			// The number is kept in Indentation so the writer can refer to this dictionary after
			// the call.
			Indentation = Descendants.UnscheduleJobs();
			FakeProducer.MaxLinesTest(Descendants, IsValueType, Indentation);

			LoadResource(IsValueType);

			if (!string.IsNullOrEmpty(LinePosition.Title))
			{
				CreateIsFalse(IsValueType, TPdfToken.TitleName, LinePosition.Title);
				// Each text entry is followed by an empty ParseTens call, repeated the same way
				// for every entry below.
				HttpResponse.ParseTens(IsValueType, "");
			}
			if (!string.IsNullOrEmpty(LinePosition.Author))
			{
				CreateIsFalse(IsValueType, TPdfToken.AuthorName, LinePosition.Author);
				HttpResponse.ParseTens(IsValueType, "");
			}
			if (!string.IsNullOrEmpty(LinePosition.Subject))
			{
				CreateIsFalse(IsValueType, TPdfToken.SubjectName, LinePosition.Subject);
				HttpResponse.ParseTens(IsValueType, "");
			}
			if (!string.IsNullOrEmpty(LinePosition.Keywords))
			{
				CreateIsFalse(IsValueType, TPdfToken.KeywordsName, LinePosition.Keywords);
				HttpResponse.ParseTens(IsValueType, "");
			}
			if (!string.IsNullOrEmpty(LinePosition.Creator))
			{
				CreateIsFalse(IsValueType, TPdfToken.CreatorName, LinePosition.Creator);
				HttpResponse.ParseTens(IsValueType, "");
			}
			string producer = AreEqual();
			if (!string.IsNullOrEmpty(producer))
			{
				CreateIsFalse(IsValueType, TPdfToken.ProducerName, producer);
				HttpResponse.ParseTens(IsValueType, "");
			}

			LoadDefault(IsValueType, TPdfToken.CreationDateName, Handlers.DeleteWikiPage(IsMissing));
			GetLogger(IsValueType);
			FakeProducer.GetMvid(IsValueType);
		}

		/// <summary>
		/// Also used by the XMP writer, so the info dictionary and the metadata report the same
		/// producer text.
		/// </summary>
		public static string AreEqual()
		{
			string producer = TPdfTokens.GetString(TPdfToken.Producer);
			producer += FlexCel.Core.AssemblyHelper.GetFlexCelAssembly().GetName().Version.ToString();
			return producer;
		}
	}
}
