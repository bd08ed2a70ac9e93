/*
 * A comment annotation that holds its text and a TPdfCommentProperties. On top of the base
 * annotation keys it writes /Subtype from the comment type, the text as /Contents and /Name from
 * the icon. It writes /CA from the opacity only when the writer's InitialCatalog flag is set.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Summary description for CodeMappings.
	/// </summary>
	internal class CodeMappings : JobDataMap
	{
		#region Fields
		private readonly string XmlContent;
		private readonly TPdfCommentProperties CreateInstance;
		#endregion

		#region Constructors
		internal CodeMappings(double Longitude, double ColumnName, double CoreOutput,
			double AsInt32, string ClientId, TPdfCommentProperties Initializer)
			: base(Longitude, ColumnName, CoreOutput, AsInt32)
		{
			XmlContent = ClientId;
			CreateInstance = Initializer;
		}
		#endregion

		internal override int OnFocusItem(DifferentItem2 OmitRootObject)
		{
			// The base call stores the number in LambdaStart, and that field is returned.
			base.OnFocusItem(OmitRootObject);
			return LambdaStart;
		}

		internal override void GetUnvisited(Widget1 ExternalUrl, DifferentItem2 Participant, TCoverageFormat1 CurrentSchemas)
		{
			ResolveOrThrow(ExternalUrl, Participant);
			// The enum member name with a leading "/" becomes a PDF name; for example, a
			// CommentType member named Text would give "/Text".
			OAuthChannel.EditSeat(ExternalUrl, TPdfToken.SubtypeName, "/" + TypeIcon.EnumGetName<TPdfCommentType>(CreateInstance.CommentType));
			OAuthChannel.LogonUser(ExternalUrl, TPdfToken.ContentsName, XmlContent);
			OAuthChannel.EditSeat(ExternalUrl, TPdfToken.NameName, "/" + TypeIcon.EnumGetName<TPdfCommentIcon>(CreateInstance.Icon));
			// Opacity is written only when this flag on the writer is set; otherwise /CA is left
			// out.
			if (ExternalUrl.InitialCatalog)
			{
				OAuthChannel.EditSeat(ExternalUrl, TPdfToken.CAName, LeafSkip.TranslateEvent(CreateInstance.Opacity));
			}
			// This must come after all the keys above, because it ends the annotation dictionary
			// and writes the appearance object.
			DisposeOutPts(ExternalUrl, Participant);
		}
	}
}
