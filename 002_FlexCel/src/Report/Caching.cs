/*
 * Joins values taken from every row of a dataset into one string. GetCredentials splits the tag's
 * arguments into up to four parts: the dataset reference, an optional separator, an optional
 * expression used in place of a column, and an optional filter expression. ToSubdomain walks the
 * dataset's rows, skips the rows and values the base-class checks reject, and appends each
 * remaining value's text. The separator goes only between values that are actually appended. The
 * finished string becomes the context's result.
 */
using System;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Process  var = CAT(<expression>[;<expression>;...]
	/// </summary>
	internal class Caching: TypeExpr
	{
		/// <summary>
		/// Text put between consecutive appended values; when null, values are joined with nothing
		/// between them.
		/// </summary>
		private string RidOfField;

		private Caching(string ProgressSpeed, TOneCellValue PasswordHash, SsaVariable CleanShutdown, int KeysAsRegexs, CMODType IsRecording, CMODType SkipFrames, string CacheKey, string TestStreamName, TValueType SearchPattern):
			base(ProgressSpeed, PasswordHash, CleanShutdown, KeysAsRegexs, IsRecording, SkipFrames, CacheKey, SearchPattern)
		{
			this.RidOfField = TestStreamName;
		}

		internal static SpecialModel GetCredentials(ExcelFile OverflowAction, RouteAttribute QueueCount, int Declarators, TOneCellValue NodeView, TRichString OriginalString, TRichString EncryptedKey, SsaVariable XmlSerializer, FlexCelReport String2)
		{
			TRichString[] parts = new TRichString[4];
			UserSource.EndMethod(OriginalString, EncryptedKey, parts, true);

			string dataSetName;
			string name3;
			TRichString aggFunc;

			RareFields.GetEpochRecord(parts[0], out dataSetName, out name3, out aggFunc, parts[2] != null);

			// A missing second argument gives a single space as separator; otherwise the
			// argument's value is converted to text with the invariant culture.
			string sep = parts[1] == null ? " " : Convert.ToString((string)UserSource.HasNewEndpoint(parts[1]), System.Globalization.CultureInfo.InvariantCulture);

			SsaVariable ds = String2.Decrypt(XmlSerializer, dataSetName, (string)OriginalString);
			CMODType rDs = null;
			// A third or fourth part that is only whitespace counts as absent, so no expression is
			// built for it.
			if (parts[2] != null && parts[2].ToString().Trim().Length > 0)
				rDs = new CMODType(parts[2].ToString(), OverflowAction, ds, String2, QueueCount);

			CMODType fDs = null;
			if (parts[3] != null && parts[3].ToString().Trim().Length > 0)
				fDs = new CMODType(parts[3].ToString(), OverflowAction, ds, String2, QueueCount);

			int colNo = -1;
			// A column number is looked up only when there is no third-part expression; otherwise
			// -1 is passed on.
			if (rDs == null) colNo = ds.ExplainEndKey.ParseKeyword(name3);

			return new Caching(Convert.ToString((string)OriginalString, System.Globalization.CultureInfo.CurrentCulture), NodeView, ds, colNo, rDs, fDs, JpegFormat.ReplyNotFound(parts[2]), sep, TValueType.Aggregate);
		}

		protected override void ToSubdomain(int Repeatcount, int BindName, int HandlerType, int HasParameters, Controller1 NuSpec)
		{
			NuSpec.ErrorType = Ignored;


			CecilType ds = StringTable.ExplainEndKey;
			// SyncBookmarks runs once before the loop, which ends when GetCookieToken returns
			// true. UrlEncode sits in the finally block so it runs for every row, including rows
			// left early through continue.
			ds.SyncBookmarks();


			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			bool isFirst = true;
			while (!ds.GetCookieToken())
			{
				try
				{
					if (AddDirectory(ds, Repeatcount, BindName, HandlerType, HasParameters, NuSpec)) continue;

					object k2 = Verbose(ds, Repeatcount, BindName, HandlerType, HasParameters, NuSpec);
					if (ListingContext.Download(k2)) continue;
					if (k2 == null) continue;
					
					// isFirst changes only after a value is appended, so skipped rows add no stray
					// separator. For example, values "a", null and "b" with separator ", " give
					// "a, b".
					if (!isFirst && RidOfField != null) sb.Append(RidOfField);
					sb.Append(k2.ToString());
					
					isFirst = false;
				}
				finally
				{
					ds.UrlEncode();
				}
			}

			NuSpec.TheSettings = sb.ToString();
		}
	}
}
