/*
 * Collects pages in the order they are added and writes them out as a page tree: one dictionary
 * with the Type, Kids, Count and Resources entries, followed by each page in turn. A CommandB
 * built in the constructor is shared by every page. It takes part in that writing and receives the
 * font, image, brush and alpha requests, which this class passes on unchanged or after small
 * preparation. Page numbers coming from outside are 1-based and checked, while the indexer and the
 * internal list are 0-based. Several members act only on the most recently added page, and ToBool
 * and FixupData need at least one page to exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;


namespace FlexCel.Pdf
{
    internal class PathIsSlash : HashedSet
    {
		/// <summary>
		/// Pages in the order BeforeRollback added them. The list index is the page number minus
		/// one, and the last entry is the page that SetReplayData, ToLanguage, DoSecondPhase,
		/// ToBool and FixupData act on.
		/// </summary>
		private readonly List<DiscardedSym> Nanoseconds = new List<DiscardedSym>();

		/// <summary>
		/// Shared by all pages. It is created once in the constructor and is used both while
		/// SetBufferBlock writes and by the forwarded drawing calls.
		/// </summary>
		private readonly CommandB TheFiles;

		/// <summary>
		/// Id from the constructor; SetBufferBlock passes it to HeapBuffer.GetSizeInBytes before
		/// the dictionary and to ResourcePath.ModeEncoding for every page.
		/// </summary>
		internal int FnDo10;

        /// <summary>
        /// Next number ToBool hands out; it starts at 0 and grows by one for each page that
        /// receives a number.
        /// </summary>
        internal int BoxedTrue;

        /// <summary>
        /// The three arguments go only into the shared CommandB, and TandProp is kept as FnDo10.
        /// </summary>
        internal PathIsSlash(int TandProp, PropertyBase Dummy, bool DaysFormat, FeedPage BlargPlus3)
        {
            TheFiles = new CommandB(Dummy, DaysFormat, BlargPlus3);
            FnDo10 = TandProp;
        }

        internal void BeforeRollback(int ServiceExceptions, int ValueHelp, FlexCel.Core.TPaperDimensions Prop1)
		{
			// Each new page gets its own IdMap3 built from the size arguments and a fresh
			// ManualQueue.
			DiscardedSym pagedata = new DiscardedSym(ServiceExceptions, new IdMap3(ValueHelp, Prop1), new ManualQueue());
			// The page is appended before its InstanceEvents is registered with TheFiles, so it
			// already counts in StrokeText when that call runs.
			Nanoseconds.Add(pagedata);
			TheFiles.AsInt32Test(pagedata.InstanceEvents);
		}

		internal bool MissingMemeber(int FirstPara)
		{
			// True when a 1-based page number falls outside 1..Count. With 3 pages, 0 and 4 are
			// missing and 1 to 3 are present; with no pages every number is missing.
			return FirstPara < 1 || FirstPara > Nanoseconds.Count;
		}

		internal int GetOverlap(int BuildTypeP3)
		{
			// The range check runs before the 1-based number is turned into a list index, so page
			// 1 reads element 0.
			if (MissingMemeber(BuildTypeP3)) 
				PdfMessages.ThrowException(PdfErr.ErrInvalidPageNumber, new object[] { BuildTypeP3, Nanoseconds.Count });
			return Nanoseconds[BuildTypeP3 - 1].SemicolonToken;
		}

		internal DiscardedSym this[int SQL_SA_READWRITE]
		{
			get
			{
                // Zero-based, and unlike GetOverlap it has no range check of its own; an index
                // outside 0..Count-1 makes List throw ArgumentOutOfRangeException.
                return Nanoseconds[SQL_SA_READWRITE];
            }
		}

        /// <summary>
        /// The output follows the order of these calls. The Type, Kids, Count and Resources entries
        /// are written between ComposeEmail and SetFieldProps, and the pages come only after
        /// ProcessChange.
        /// </summary>
        internal void SetBufferBlock(OptionType BestPhoto, CV_Line_Flags ShowFavorites, SqlObservable Scores)
		{
            HeapBuffer.GetSizeInBytes(ShowFavorites, BestPhoto, FnDo10);
            HashedSet.ComposeEmail(BestPhoto);

            HashedSet.DownloadItem(BestPhoto, TPdfToken.TypeName, TPdfToken.PagesName);

			Kids(BestPhoto, ShowFavorites);

            HashedSet.DoEdge2(BestPhoto, TPdfToken.CountName, Nanoseconds.Count);
            // The Resources key is written as a raw token, and TheFiles.CreateAction supplies what
            // follows it.
            HostControl.ReadToken(BestPhoto, TPdfTokens.GetString(TPdfToken.ResourcesName));
			TheFiles.CreateAction(BestPhoto, ShowFavorites, true);
            HashedSet.SetFieldProps(BestPhoto);
            HeapBuffer.ProcessChange(BestPhoto);

            // The count is read once into BoxedFalse, and each page receives its 0-based index
            // together with that total.
            for (int BoxedFalse = Nanoseconds.Count, i = 0; i < BoxedFalse; i++)
			{
				DiscardedSym pg = Nanoseconds[i];
				// Background is passed by ref, so a change made while one page is written is seen
				// when the next page is written.
				ResourcePath.ModeEncoding(BestPhoto, FnDo10, pg, Scores, ShowFavorites, i, BoxedFalse, ref TheFiles.Background);
				// The page tree itself is passed so that each page's AuthKey can refer back to it.
				pg.AuthKey.ImportLessFile(BestPhoto, ShowFavorites, this);

			}
            TheFiles.DeleteAllAsync(BestPhoto, ShowFavorites);
        }

		private void Kids(OptionType RemoteTrim, CV_Line_Flags AutoHideSize)
		{
			// The Kids name and the opening bracket go out as one token separated by a space.
			// After it comes one SemicolonToken per page in list order, the same value GetOverlap
			// returns.
			HostControl.ReadToken(RemoteTrim, TPdfTokens.GetString(TPdfToken.KidsName) + " " + TPdfTokens.GetString(TPdfToken.OpenArray));
			for (int i = 0; i < Nanoseconds.Count; i++)
			{
				HeapBuffer.GetErrors(RemoteTrim, Nanoseconds[i].SemicolonToken);
			}
			HostControl.ReadToken(RemoteTrim, TPdfTokens.GetString(TPdfToken.CloseArray));
		}

        internal CObjectId CreateManifest(OptionType Downloadurl, TFontMapping Filename, FlexCel.Core.TUIFont FixedLength, bool IsMissing, TFontEmbed Checkout, TFontSubset UserService, bool OpenDocPath, TPdfType BirthdayDT, TextCodec EndKey, ref CV_PROCFLAGS SolutionDir, bool String1, out double FooterView)
        {
            // Passes every argument, including the ref and out values, to the shared CommandB, so
            // both results come straight from TheFiles.
            return TheFiles.SetCreated(Downloadurl, Filename, FixedLength, IsMissing, Checkout, UserService, OpenDocPath, BirthdayDT, EndKey, ref SolutionDir, String1, out FooterView);
		}

        internal CObjectId VariadicArgs3d(TFontMapping Downloadurl, FlexCel.Core.TUIFont Filename, bool FixedLength, TFontEmbed IsMissing, TFontSubset Checkout, bool Contents, TPdfType UserService, TextCodec Devices)
        {
            return TheFiles.BeginCreate(Downloadurl, Filename, FixedLength, IsMissing, Checkout, Contents, UserService, Devices);
        }

        internal void ReadLocals(OptionType RotatorParent, FlexCel.Core.TUIImage IsCheckable, System.IO.Stream MoveDomainIp, long XmlPath, bool EndKey, FlexCel.Core.TUIRectangle BoundariesTag)
		{
            TheFiles.AppendPrintTo(RotatorParent, IsCheckable, MoveDomainIp, XmlPath, EndKey, BoundariesTag);
		}

        internal void GetExpression(OptionType RotatorParent, FlexCel.Core.TUIHatchBrush IsAnsiClass)
        {
            // Only the hatch style and the foreground color are passed on.
            TheFiles.GetIcon(RotatorParent, IsAnsiClass.HatchStyle, IsAnsiClass.ForegroundColor);
        }

        internal void Substitute12(OptionType BtmRightPoint, FlexCel.Core.TUITextureBrush ValueIndexes, double[] Int64Property)
        {
            // Only the texture image and the double array are passed on.
            TheFiles.SendPost(BtmRightPoint, ValueIndexes.Image, Int64Property);
        }

        internal void MakeUrl(OptionType BirthdayDT, FlexCel.Core.TUILinearGradientBrush LocalVariables, FlexCel.Core.TUIRectangle XamlSource, FlexCel.Core.TUIRectangle KeepPEM, string ViewModelType)
        {
            FlexCel.Core.TUIColorBlend myBlend = LocalVariables.InterpolationColors;
            // BuildUri runs first, so any alpha setting comes before the gradient itself; the
            // start point here is the rectangle's Location.
            BuildUri(BirthdayDT, XamlSource, KeepPEM, ViewModelType, myBlend);
            TheFiles.OnPostShutdown(BirthdayDT, ULongConstant.UpdateName, myBlend, XamlSource, XamlSource.Location, KeepPEM, ViewModelType);
        }

        private void BuildUri(OptionType DataStream, FlexCel.Core.TUIRectangle Coords, FlexCel.Core.TUIRectangle RotatedCoords, string DrawingMethod, FlexCel.Core.TUIColorBlend myBlend)
        {
            // Does nothing when the blend has no stops or when IsAllDay is false on the target.
            int BlendCount = myBlend.Count;
            if (BlendCount > 0 && DataStream.IsAllDay)
            {
                // Alpha stays a single value only if every stop shares it. Stops 128,128 give
                // constant alpha 128; stops 255,0 set Alpha to -1; stops that are all 255 write
                // nothing.
                int Alpha = myBlend[0].Color.A;
                bool HasAlpha = Alpha != 255;
                for (int i = 1; i < BlendCount; i++)
                {
                    if (myBlend[i].Color.A != Alpha)
                    {
                        Alpha = -1;
                        HasAlpha = true;
                        break;
                    }
                }

                if (HasAlpha)
                {
                    int ConstantAlpha;
                    ThrowStatement SMask;
                    if (Alpha == -1)
                    {
                        ConstantAlpha = 255;
                        // Varying alpha becomes a separate gradient with the same positions, where
                        // each stop is a gray whose three components all equal that stop's alpha.
                        FlexCel.Core.TUIColorBlend AlphaBlend = new FlexCel.Core.TUIColorBlend(myBlend.Count);
                        for (int k = 0; k < myBlend.Count; k++)
                        {
                            AlphaBlend[k] = new FlexCel.Core.TUIGradientStop(myBlend[k].Position, FlexCel.Core.TUIColor.FromArgb(myBlend[k].Color.A, myBlend[k].Color.A, myBlend[k].Color.A));
                        }
                        SMask = TheFiles.TryMoveTo(ULongConstant.UpdateName, AlphaBlend, Coords, Coords.Location, RotatedCoords, DrawingMethod, false).JobExists();
                    }
                    else
                    {
                        ConstantAlpha = Alpha;
                        // With uniform alpha no mask gradient is built, and an empty
                        // ThrowStatement is passed instead.
                        SMask = new ThrowStatement(null, null);
                    }

                    GetDoubleSign(DataStream, ConstantAlpha, TPdfToken.CommandSetAlphaBrush, SMask, ServiceBuilder.RootAt(Coords, true));
                }
            }
        }

        internal void ValidateBytes(OptionType RemoteTrim, FlexCel.Core.TUIPathGradientBrush HmacLength, FlexCel.Core.TUIRectangle MeetingInfo, FlexCel.Core.TUIRectangle ValNumberByte, FlexCel.Core.TPointF Assert_Equal_Transition, string Logcontext)
        {
            FlexCel.Core.TUIColorBlend myBlend = HmacLength.InterpolationColors;
            BuildUri(RemoteTrim, MeetingInfo, ValNumberByte, Logcontext, myBlend);
            // Same as MakeUrl except for the ULongConstant name and the explicit start point.
            TheFiles.OnPostShutdown(RemoteTrim, ULongConstant.RawChunkBulk, myBlend, MeetingInfo, Assert_Equal_Transition, ValNumberByte, Logcontext);
        }

        internal void GetDoubleSign(OptionType CommitLimit, int NotFor, TPdfToken Program, ThrowStatement DbContext, string BlargPlus3)
		{
            TheFiles.CsvLayoutTest(CommitLimit, NotFor, Program, DbContext, BlargPlus3);
        }

		internal void SetReplayData(double RemoteAddress, double Infridus, double RelatedSource, double MoreBlarg, string Url)
		{
			// Silently ignored when no page has been added yet; otherwise the item is attached to
			// the last page only.
			if (Nanoseconds.Count > 0)
				Nanoseconds[Nanoseconds.Count - 1].AuthKey.EndOfWord6(new _Source(RemoteAddress, Infridus, RelatedSource, MoreBlarg, Url));
		}

		internal void ToLanguage(double ConnectionName, double DbError, double ExceptionMessage, double RemoteAddress, int ExceptionMessageValue, double BaseString, double ShallowCopy)
		{
			if (Nanoseconds.Count > 0)
				Nanoseconds[Nanoseconds.Count - 1].AuthKey.EndOfWord6(new SomeClass(ConnectionName, DbError, ExceptionMessage, RemoteAddress, ExceptionMessageValue, BaseString, ShallowCopy));
		}

		internal void DoSecondPhase(double EffectivelyQueryable, double Projeler, double CloseCount, double DpiX, string RemoteAddress, TPdfCommentProperties Infridus)
		{
			if (Nanoseconds.Count > 0)
				Nanoseconds[Nanoseconds.Count - 1].AuthKey.EndOfWord6(new DateTimeHelper(EffectivelyQueryable, Projeler, CloseCount, DpiX, RemoteAddress, Infridus));
		}

		internal DiscardedSym RescheduleJob(TPdfSignature Element)
		{
            // Supervise returns a 0-based index that is used directly, without the 1-based check
            // GetOverlap makes.
            int PageNum = SqlObservable.Supervise(Element, Nanoseconds.Count);
			return Nanoseconds[PageNum];
		}

		internal void ToBool()
		{
			// A negative MaxCount means the page has no number yet. A second call on the same page
			// returns early, so each page receives at most one number.
			if (Nanoseconds[Nanoseconds.Count - 1].MaxCount >= 0) return;
			Nanoseconds[Nanoseconds.Count - 1].MaxCount = BoxedTrue;
			BoxedTrue++;
		}

		public int StrokeText
		{
			get { return Nanoseconds.Count; }
		}

		internal void FixupData(int NodeDescr)
		{
			// Sets the value on the last page; at least one page must exist.
			Nanoseconds[Nanoseconds.Count - 1].CmapLength = NodeDescr;
		}
    }
}
