/*
 * Writes a comment annotation. After the common header from the base class, it adds Subtype and
 * Name as PDF names built from the enum member names of the comment type and icon, and the comment
 * text as Contents. The opacity is written as CA only when the output's Adapter flag is set.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class RopeCacheEntry : SystemHeaders
	{
        #region Variables
        private readonly string DatabasePath;
        private readonly TPdfCommentProperties FirstPunct;
		#endregion

		internal RopeCacheEntry(double Tokenizer, double HasError, double QueryTimeout, double DataUri, string InsertionTime, TPdfCommentProperties ServicePath)
            : base(Tokenizer, HasError, QueryTimeout, DataUri)
		{
			DatabasePath = InsertionTime;
			FirstPunct = ServicePath;
		}

		internal override int FinalizeResult(AnyActionMatch StatusLine)
		{
			base.FinalizeResult(StatusLine);

			// Takes just the one number from the base class, since no extra object is written for
			// this annotation.
			return DisposeMe;
		}

        internal override void CalculateJDate(BaseSource IsUnknownBang, AnyActionMatch VerifyText, OneRowTable BindableWidth)
		{
			TraceWindow(IsUnknownBang, VerifyText);

			StopService(IsUnknownBang, TPdfToken.SubtypeName, "/" + UrlNewTarget.ShowLocalFile(typeof(TPdfCommentType), FirstPunct.CommentType));
			TypeDefField(IsUnknownBang, TPdfToken.ContentsName, DatabasePath);
            StopService(IsUnknownBang, TPdfToken.NameName, "/" + UrlNewTarget.ShowLocalFile(typeof(TPdfCommentIcon), FirstPunct.Icon));
			if (IsUnknownBang.Adapter)
			{
				StopService(IsUnknownBang, TPdfToken.CAName, PairingHeap.ToMemberGetter(FirstPunct.Opacity));
			}
		    EncryptWith(IsUnknownBang, VerifyText);
		}
	}
}
