/*
 * Writes one dictionary object of PDF document information and keeps that object's number in
 * SignalReset. OnLeave1 gets a number from ModelResult.AssertJArray, starts the object with
 * FragmentEffect.DeleteLayer and adds an entry for each non-empty text property plus a creation
 * date. ExtractDate builds the producer string, and the metadata writer in EmbossData also uses
 * it.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class DocumentLine : MemberAccess
	{
		/// <summary>
		/// Holds the number from the last OnLeave1 call; it stays 0 until OnLeave1 runs.
		/// </summary>
		internal int SignalReset = 0;
		/// <summary>
		/// The order matters: the object is started with the reserved number, the dictionary is
		/// opened, the entries are written, and the dictionary is closed before
		/// FragmentEffect.InlineDefaults ends the object. A property that is null or has length
		/// zero writes no entry.
		/// </summary>
		internal void OnLeave1(FloatParser CloseOutput, ReadingMode ModelResult, TPdfProperties StartIndex, DateTime ComboBox)
		{
			SignalReset = ModelResult.AssertJArray();
			FragmentEffect.DeleteLayer(ModelResult, CloseOutput, SignalReset);

			EnsurePositive(CloseOutput);
			if ((StartIndex.Title != null && StartIndex.Title.Length > 0)) { InsertAddEnd(CloseOutput, TPdfToken.TitleName, StartIndex.Title); LineCurveTool.RemoveChild(CloseOutput, ""); }
			if ((StartIndex.Author != null && StartIndex.Author.Length > 0)) { InsertAddEnd(CloseOutput, TPdfToken.AuthorName, StartIndex.Author); LineCurveTool.RemoveChild(CloseOutput, ""); }
			if ((StartIndex.Subject != null && StartIndex.Subject.Length > 0)) { InsertAddEnd(CloseOutput, TPdfToken.SubjectName, StartIndex.Subject); LineCurveTool.RemoveChild(CloseOutput, ""); }
			if ((StartIndex.Keywords != null && StartIndex.Keywords.Length > 0)) { InsertAddEnd(CloseOutput, TPdfToken.KeywordsName, StartIndex.Keywords); LineCurveTool.RemoveChild(CloseOutput, ""); }
			if ((StartIndex.Creator != null && StartIndex.Creator.Length > 0)) { InsertAddEnd(CloseOutput, TPdfToken.CreatorName, StartIndex.Creator); LineCurveTool.RemoveChild(CloseOutput, ""); }
			string producer = ExtractDate();
			if ((producer != null && producer.Length > 0)) { InsertAddEnd(CloseOutput, TPdfToken.ProducerName, producer); LineCurveTool.RemoveChild(CloseOutput, ""); }
			// The creation date entry is always written, unlike the text entries, and is formatted
			// from ComboBox by Directive.Int128Mul.
			GetMean(CloseOutput, TPdfToken.CreationDateName, Directive.Int128Mul(ComboBox));
			StartComment(CloseOutput);
			FragmentEffect.InlineDefaults(CloseOutput);
		}

        /// <summary>
        /// Joins the text of the Producer token with the version of the resource assembly, so the
        /// result changes with each assembly version.
        /// </summary>
        public static string ExtractDate()
        {
            string producer = Output1.FullUrl(TPdfToken.Producer);
            producer += TStructTagWriter.ResourceAssembly().GetName().Version.ToString();
            return producer;
        }
	}
}
