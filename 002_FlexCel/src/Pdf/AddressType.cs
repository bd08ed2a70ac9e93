/*
 * Writes a PDF text-comment annotation. Once ReadTypeInfo has reserved its object number, Process2
 * writes the shared annotation entries and then this type's entries: the subtype from the comment
 * type, the comment text, the icon name and, when the stream's Venues flag is set, the opacity.
 * The base class then writes the closing part and the appearance stream.
 */
using FlexCel.Core;
using System.Drawing.Imaging;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace FlexCel.Pdf
{
#region AnnotationInfo
	class AddressType : NoCodec
    {
		#region Variables
		private string commentText;
		private TPdfCommentProperties commentProperties;
        #endregion

		#region Constructor
        internal AddressType(double arectLeft, double arectTop, double arectRight, double arectBottom, string aCommentText, TPdfCommentProperties aCommentProperties)
            :base(arectLeft,arectTop,arectRight,arectBottom)
        {
			commentText = aCommentText;
            commentProperties = aCommentProperties;
        }
        #endregion

		#region FillDict
		internal override int ReadTypeInfo(MyFlagsEnum xRef)
		{
			// The base stores the newly reserved number in QueryFlags, and that number is
			// returned.
			base.ReadTypeInfo(xRef);
			return QueryFlags;
		}

        internal override void Process2(CommandBinder dataStream, MyFlagsEnum xRef, Publicize pathWriter)
        {
			// This type's keys must come after Uncache and before DownloadData, which ends the
			// dictionary that Uncache opened.
			Uncache(dataStream, xRef);
            InvalidLogger.UnmapProperty(dataStream, TPdfToken.SubtypeName, "/" + ListingContext.StartNew(typeof(TPdfCommentType), commentProperties.CommentType));
            InvalidLogger.AddFileHandler(dataStream, TPdfToken.ContentsName, commentText);
            InvalidLogger.UnmapProperty(dataStream, TPdfToken.NameName, "/" + ListingContext.StartNew(typeof(TPdfCommentIcon), commentProperties.Icon));
            // The CA opacity entry is written only when dataStream.Venues is true.
            if (dataStream.Venues) InvalidLogger.UnmapProperty(dataStream, TPdfToken.CAName, ManProcSym.WithCount(commentProperties.Opacity));
            DownloadData(dataStream, xRef);
        }
		#endregion

    }
	#endregion
}
