/*
 * Writes a PDF comment annotation. It adds a subtype and an icon taken from the comment
 * properties, the comment text as Contents and an optional opacity to the annotation entries that
 * every annotation shares.
 */
using TPoint = System.Drawing.Point;
using TSize = System.Drawing.Size;
using TRect = System.Drawing.Rectangle;

namespace FlexCel.Pdf
{
	internal class FadeFunction: OidExtensions
	{
		private string ParamId;
		private TPdfCommentProperties SortedEdges;

		internal FadeFunction(double QuitMenuItem, double SomeOtherValue, double StringProperty, double IsRetryable, 
			string UnderlyingName, TPdfCommentProperties TraceLog)
			:base(QuitMenuItem, SomeOtherValue, StringProperty, IsRetryable)
		{
			this.ParamId = UnderlyingName;
			this.SortedEdges = TraceLog;
		}
		
		internal override int Disconnected(Destructor MisfireTime)
		{
			base.Disconnected(MisfireTime);
			return BracketRegex;
		}

		internal override void LookupVar(ExitKind NotNullOne, Destructor ReadAs, _COR_VERSION SystemCore)
		{
			this.GetMethod(NotNullOne, ReadAs);

            // Subtype and Name take the enum member name from RequireJs.OpenBrace and prefix it
            // with "/", so the value is written as a PDF name.
            JsonTextWriter.ReadLeb128(NotNullOne, TPdfToken.SubtypeName, "/" + FlexCel.Core.RequireJs.OpenBrace(typeof(TPdfCommentType), SortedEdges.CommentType));
            JsonTextWriter.SetLogFactory(NotNullOne, TPdfToken.ContentsName, ParamId);
            JsonTextWriter.ReadLeb128(NotNullOne, TPdfToken.NameName, "/" + FlexCel.Core.RequireJs.OpenBrace(typeof(TPdfCommentIcon), SortedEdges.Icon));

			// CA is written only when the writer's ResponseFlag is set; otherwise the dictionary
			// has no opacity entry at all.
			if (NotNullOne.ResponseFlag)
			{
                JsonTextWriter.ReadLeb128(NotNullOne, TPdfToken.CAName, TableJoin.CreateAllman(SortedEdges.Opacity));
            }

            // Must come last: it closes the annotation dictionary and writes the appearance object
            // that the AP entry points to.
            this.Dereference(NotNullOne, ReadAs);
		}
	}
}
