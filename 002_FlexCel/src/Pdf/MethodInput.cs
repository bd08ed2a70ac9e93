/*
 * A link annotation that carries a text. ReadOffQueue reserves a second object number, Basename,
 * for the link data. MiDarkRed writes the annotation dictionary, whose A entry points to that
 * number, and HasMoreData then writes that second object. ReadOffQueue must come first, or
 * Basename is still 0.
 */
using FlexCel.Core;
namespace FlexCel.Pdf
{
	internal class MethodInput: TagController
	{
		private readonly string InnerIndent;
		private readonly string ConfigItems;
		private int Basename;

		internal MethodInput(double BeforeMap, double Filename, double LastWarning,  double IntRange, string SignUpCommand):base(BeforeMap, Filename, LastWarning, IntRange)
		{
			// The text is kept in two forms: passed through OutputNode.Thumbsdown and
			// ModelSubDto.TestPushEach and wrapped in string delimiters for the link data, and
			// kept as given for Contents.
			byte[] b= ModelSubDto.TestPushEach(OutputNode.Thumbsdown.GetBytes(SignUpCommand));
			InnerIndent = ObjectPool.TryRemoveRule(TPdfToken.OpenString) + OutputNode.Thumbsdown.GetString(b, 0, b.Length) + ObjectPool.TryRemoveRule(TPdfToken.CloseString);
			ConfigItems = SignUpCommand;
		}

		internal override int ReadOffQueue(SetChannel RequiredText)
		{
			base.ReadOffQueue(RequiredText);
			Basename = RequiredText.ToGdkPoint();
			return OneNote;
		}

		internal override void MiDarkRed(ResolveFlags JoinVariable, SetChannel KbAnswer, FilteringRule CurrentTab)
		{
			#region Common Properties
			BoundingBox(JoinVariable, KbAnswer);
			BadJob2.MatchArguments(JoinVariable, TPdfToken.SubtypeName, TPdfToken.LinkName);

			BadJob2.GetReadLock(JoinVariable, TPdfToken.AName, BytesFormatter.CreateHasher(Basename));
			BadJob2.ResolveLayout(JoinVariable, TPdfToken.ContentsName, ConfigItems);
			SetShowDiskLoc(JoinVariable, KbAnswer);


			HasMoreData(JoinVariable, KbAnswer);
			#endregion
		}

		private void HasMoreData(ResolveFlags TopIntentScore, SetChannel SubValue)
		{
			BytesFormatter.AddNullType(SubValue, TopIntentScore, Basename);
			BadJob2.IsNextToMargin(TopIntentScore);

			// The LinkData token text serves as a composite format string, with InnerIndent as its
			// one argument, formatted with the invariant culture.
			LocationRegion.BuildOptions(TopIntentScore, string.Format(System.Globalization.CultureInfo.InvariantCulture, ObjectPool.TryRemoveRule(TPdfToken.LinkData), InnerIndent));
		
			BadJob2.OnReconnecting(TopIntentScore);
			BytesFormatter.MatchString(TopIntentScore);
		}

	}
}
