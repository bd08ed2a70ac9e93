/*
 * Holds two annotation types: a small holder for an int and paper dimensions, and an abstract base
 * that writes the parts every annotation shares. The base keeps the annotation rectangle and
 * reserves an object number in ReadTypeInfo. A subclass then calls Uncache, writes its own keys
 * and calls DownloadData. Uncache reserves a second number for the appearance stream and links it
 * from the annotation, and DownloadData ends the annotation and writes that stream with an empty
 * body.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Pdf
{
	#region ExtendedPdfAnnotation
	class CV_PMFR32_NVSA
	{
        internal int PhoneNumbers;
        internal TPaperDimensions EventLock;

        internal CV_PMFR32_NVSA(int aPhoneNumbers, TPaperDimensions aEventLock)
        {
            PhoneNumbers = aPhoneNumbers;
            EventLock = aEventLock;
		}
	}
	#endregion

	#region ExtendedbdcbPdfAnnotationText
	abstract class NoCodec : InvalidLogger
    {        
        /// <summary>
        /// Annotation object number set by ReadTypeInfo. It must be set before Uncache uses it.
        /// </summary>
        internal int QueryFlags;
        /// <summary>
        /// Appearance stream object number, reserved in WriteInfo.
        /// </summary>
        internal int FPrivate;
        /// <summary>
        /// Left, top, right and bottom of the annotation rectangle, in that order over the next
        /// four fields.
        /// </summary>
        internal double ImageDesc;
        internal double TotalLength;
        internal double DotNet4List;
        internal double EmptyTypes;


		#region Abstract
        internal abstract void Process2(CommandBinder dataStream, MyFlagsEnum xRef, Publicize pathWriter);
		#endregion

        #region Constructors

		protected NoCodec(double arectLeft, double arectTop, double arectRight, double arectBottom)
            : base()
        {
            ImageDesc = arectLeft;
			TotalLength = arectTop;
			DotNet4List = arectRight;
			EmptyTypes = arectBottom;
        }
        #endregion

        internal virtual int ReadTypeInfo(MyFlagsEnum xRef)
        {
            QueryFlags = xRef.Benefits();
            return QueryFlags;
        }
        
		protected void Uncache(CommandBinder dataStream, MyFlagsEnum xRef)
        {
			EnumHelper.ODataStyleUrl(xRef, dataStream, QueryFlags);
			InvalidLogger.SetContext(dataStream);
			InvalidLogger.TestCtor(dataStream, TPdfToken.TypeName, TPdfToken.AnnotName);

			InvalidLogger.UnmapProperty(dataStream, TPdfToken.RectName, ManProcSym.HandleContains(new TUIRectangle(ImageDesc, TotalLength, DotNet4List, EmptyTypes), true));
        	
        	// The M entry takes the current time, not a document date.
        	DateTime now = Watcher.RenderView();
        	InvalidLogger.UnmapProperty(dataStream, TPdfToken.MName, Watcher.DrawHandler(now));
        	InvalidLogger.ForwardRequest(dataStream, TPdfToken.FName, 4);
        	InvalidLogger.TestCtor(dataStream, TPdfToken.BorderName, TPdfToken.Border0);
        	
        	// The appearance number is reserved here so its reference can be written inside this
        	// dictionary.
        	WriteInfo(dataStream, xRef);

        }

        private void WriteInfo(CommandBinder dataStream, MyFlagsEnum xRef)
        {
			FPrivate = xRef.Benefits();
			// Nested AP dictionary whose N entry refers to the object FPrivate.
			ErrorUtilities.Backpatch(dataStream, NameMatcher.CreateMiniNode(TPdfToken.APName));
			InvalidLogger.SetContext(dataStream);
			InvalidLogger.UnmapProperty(dataStream, TPdfToken.NName, EnumHelper.NotifyWatches(FPrivate));
			InvalidLogger.SetDescription(dataStream);
        }

		protected void DownloadData(CommandBinder dataStream, MyFlagsEnum xRef)
		{
			// The annotation's dictionary and object are ended before the appearance stream is
			// written as a separate object.
			InvalidLogger.SetDescription(dataStream);
			EnumHelper.TestCreation(dataStream);
        	WriteAppearanceStream(dataStream, xRef);
        }

		private void WriteAppearanceStream(CommandBinder dataStream, MyFlagsEnum xRef)
        {
			EnumHelper.ODataStyleUrl(xRef, dataStream, FPrivate);
			InvalidLogger.SetContext(dataStream);
			// Length is 0 because nothing is written between the stream's start and end calls
			// below.
			InvalidLogger.ForwardRequest(dataStream, TPdfToken.LengthName, 0);
			InvalidLogger.TestCtor(dataStream, TPdfToken.TypeName, TPdfToken.XObjectName);
			InvalidLogger.TestCtor(dataStream, TPdfToken.SubtypeName, TPdfToken.FormName);
			// BBox starts at 0,0 and uses the right and bottom values directly as its far corner.
			InvalidLogger.UnmapProperty(dataStream, TPdfToken.BBoxName, ManProcSym.TaggedError(new TUIRectangle(0, 0, DotNet4List, EmptyTypes), true));
			InvalidLogger.SetDescription(dataStream);
			NancyViewFile.IsBaseProperty(dataStream);
			NancyViewFile.MatchMembers(dataStream);
			EnumHelper.TestCreation(dataStream);
        }

    }
	#endregion
}
