/*
 * Shared base for font classes that build their PDF objects from a DoNext. It takes over the
 * DoNext's mapper, shared set and type, scales mapper metrics to 1000-unit values, and writes the
 * font descriptor dictionary. AddWhere writes the descriptor, reserving the embedded file id
 * through DoNext.Ordering. It then lets DoNext write that file and its metadata, and calls
 * CompareBinding for an extra stream when both flags are set. InlineDefaults splits a range of
 * characters into runs, each encoded by the subclass's OnInlineType and measured with the same
 * scaling.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal abstract class FooScreenModel : UacHelper
    {
        protected ManualMapper NumLdloca;
        protected HashSet<int> NonceLock;
        protected DoNext TargetHost;
        protected bool DayOfMonth;
        protected TUIFontStyle AsOfDateTime;

        protected FooScreenModel(TUIFont radius, int jobname, bool mapFunction, bool conceptId, DoNext active, TUIFontStyle association, VenuesResponse nullableDate)
            : base(radius, jobname, conceptId, nullableDate)
        {
            DayOfMonth = mapFunction;
            TargetHost = active;
            // NumLdloca and NonceLock refer to the same objects the DoNext holds, so changes made
            // through either side are seen by both.
            NumLdloca = active.Clauses;
            NonceLock = active.EmptyBuffer;
            // The DoNext type value replaces the inherited DefaultUser, which InlineDefaults
            // passes to BeforeStop.
            DefaultUser = active.QueryKeywords;
            AsOfDateTime = association;
        }


        /// <summary>
        /// False when there is no mapper. Otherwise reports Statistics, the same flag that adds
        /// Subtype to the file stream and selects FontFile3 in AddWhere.
        /// </summary>
        public bool Updateable
        {
            get { return NumLdloca != null && NumLdloca.Statistics; }
        }
        public bool ElementTrie
        {
            get { return NumLdloca != null && NumLdloca.DefaultOffset; }
        }


        public abstract byte[] WriteFlags();
        protected abstract byte[] OnInlineType(string ScrollViewer, int DateOfBirth, int TraceLevel);


        /// <summary>
        /// Bold and Italic together append the BoldItalic token, Italic alone appends Italic, Bold
        /// alone appends Bold, and neither appends nothing. The fixed prefix is inserted only when
        /// both arguments are true.
        /// </summary>
        protected string CloseInput(bool notifications, bool nameKey)
        {
            string ret = "/";

            if (nameKey && notifications)
            {
                ret = ret + "ABGVAA+";
            }

            ret = ret + WebPair.EqualsTests(NumLdloca.SubSomething);

            if((AsOfDateTime & TUIFontStyle.Italic) != 0)
            {
                if((AsOfDateTime & TUIFontStyle.Bold) != 0)
                {
                    ret = ret + ConfirmOrder.GetResolver(TPdfToken.BoldItalic);
                }
                else
                {
                    ret = ret + ConfirmOrder.GetResolver(TPdfToken.Italic);
                }
            }
            else if ((AsOfDateTime & TUIFontStyle.Bold) != 0)
            {
                ret = ret + ConfirmOrder.GetResolver(TPdfToken.Bold);
            }

            return ret;
        }


        /// <summary>
        /// Each metric getter scales a mapper value to 1000 units per IgnoreFailures. For example,
        /// 1638 with IgnoreFailures 2048 gives 799.8. An IgnoreFailures of 0 yields infinity or NaN
        /// from the double division rather than an exception.
        /// </summary>
        public override double SetIsUsed()
        {
            return NumLdloca.MessageLog * 1000.0 / NumLdloca.IgnoreFailures;
        }

        public override double Rollback()
        {
            return NumLdloca.CorProcess * 1000.0 / NumLdloca.IgnoreFailures;
        }

        public override double EscapeHtml()
        {
            return NumLdloca.IsReachable * 1000.0 / NumLdloca.IgnoreFailures;
        }

        public override double AsQueryable()
        {
            return NumLdloca.Param2 * 1000.0 / NumLdloca.IgnoreFailures;
        }

        public override double StaticMembers()
        {
            return NumLdloca.MetaObject * 1000.0 / NumLdloca.IgnoreFailures;
        }

        public override double Equals2()
        {
            return NumLdloca.ExitFlag * 1000.0 / NumLdloca.IgnoreFailures;
        }

        public override double MemberIsHidden()
        {
            return NumLdloca.DeltaSinceLast * 1000.0 / NumLdloca.IgnoreFailures;
        }

        /// <summary>
        /// Throws with the font name unless Updateable or ElementTrie holds. Entries are written in
        /// this order: Type, FontName, FontBBox, the metrics rounded to integers, ItalicAngle,
        /// StemV, Flags, then the file references.
        /// </summary>
        protected void AddWhere(LazyInit MaxTimeToLive, int ShowAsPopup, int MaxQueueSize, int LineId, CustomProfile1 IsAuthorized, bool HasFields, bool ZoomComboBox)
        {
            if (!Updateable && !ElementTrie) PdfMessages.ThrowException(PdfErr.ErrFontNotSupported, new object[] { ArrayRank });
            SymWriter.ExpectedLength(IsAuthorized, MaxTimeToLive, ShowAsPopup);

            DelayedOption.VisitChildren(MaxTimeToLive);

            DelayedOption.YahooFinance(MaxTimeToLive, TPdfToken.TypeName, TPdfToken.FontDescriptorName);

            DelayedOption.Within(MaxTimeToLive, TPdfToken.FontNameName, CloseInput(HasFields, ZoomComboBox));
            string fontBBox = ConfirmOrder.GetResolver(TPdfToken.OpenArray) + NumLdloca.FavoriteCheese.KeyFrame(NumLdloca.IgnoreFailures)
                              + ConfirmOrder.GetResolver(TPdfToken.CloseArray);
            DelayedOption.Within(MaxTimeToLive, TPdfToken.FontBBoxName, fontBBox);
            // Ascent, descent and cap height use the same scaling as the getters but are rounded,
            // so 799.8 becomes 800.
            DelayedOption.FindTool(MaxTimeToLive, TPdfToken.FontAscentName, (int)Math.Round(NumLdloca.CorProcess * 1000.0 / NumLdloca.IgnoreFailures));
            DelayedOption.FindTool(MaxTimeToLive, TPdfToken.FontDescentName, (int)Math.Round(NumLdloca.IsReachable * 1000.0 / NumLdloca.IgnoreFailures));
            DelayedOption.FindTool(MaxTimeToLive, TPdfToken.CapHeightName, (int)Math.Round(NumLdloca.ReqStream * 1000.0 / NumLdloca.IgnoreFailures));

            DelayedOption.Within(MaxTimeToLive, TPdfToken.ItalicAngleName, SimpleAnchor.TryReadAnyOf(NumLdloca.NameTable));
            DelayedOption.FindTool(MaxTimeToLive, TPdfToken.StemVName, 80);
            DelayedOption.FindTool(MaxTimeToLive, TPdfToken.FlagsName, NumLdloca.BlobStorage);

            if (HasFields)
            {
                // Statistics selects FontFile3, otherwise FontFile2 is used. The reference comes
                // from Ordering, which reserves the id that TestMongoDB writes to.
                TPdfToken fontFileToken = Updateable ? TPdfToken.FontFile3Name : TPdfToken.FontFile2Name;
                DelayedOption.Within(MaxTimeToLive, fontFileToken, SymWriter.ScheduleJobs(TargetHost.Ordering(MaxTimeToLive, IsAuthorized)));


                if (ZoomComboBox)
                {
                    DelayedOption.Within(MaxTimeToLive, TPdfToken.CIDSetName, SymWriter.ScheduleJobs(MaxQueueSize));
                }
            }
            DelayedOption.CloneContext(MaxTimeToLive);
            SymWriter.CreateTagSpans(MaxTimeToLive);



            // Writes the file and metadata streams only if Ordering reserved an id, meaning
            // HasFields was true here or in an earlier call on the same DoNext. It also writes
            // them only once per DoNext.
            TargetHost.TestMongoDB(MaxTimeToLive, IsAuthorized, DayOfMonth, CloseInput(HasFields, ZoomComboBox));


            // The extra stream is written only when both flags held, which matches the CIDSet
            // reference emitted above under MaxQueueSize.
            if (HasFields && ZoomComboBox)
            {
                CompareBinding(MaxTimeToLive, IsAuthorized, MaxQueueSize, LineId);
            }
        }

        /// <summary>
        /// Writes the WriteFlags bytes as a stream object under ResponseNonce, with its length in a
        /// separate Wanted object. It uses the same FileFound measurement and Editing
        /// save-and-restore as DoNext.
        /// </summary>
        public void CompareBinding(LazyInit NonceStrength, CustomProfile1 StatusBarText, int ResponseNonce, int Wanted)
        {
            byte[] data = WriteFlags();

            SymWriter.ExpectedLength(StatusBarText, NonceStrength, ResponseNonce);
            BsonChunk.SetName(NonceStrength, Wanted, DayOfMonth);
            long startPos = NonceStrength.FileFound;
            {
                bool oldEd = NonceStrength.Editing;
                try
                {
                    NonceStrength.Editing = DayOfMonth;
                    NonceStrength.RemoveFolding(data);
                }
                finally
                {
                    NonceStrength.Editing = oldEd;
                }
            }
            long endPos = NonceStrength.FileFound;
            BsonChunk.BogusReturn(NonceStrength);
            SymWriter.CreateTagSpans(NonceStrength);

            SymWriter.ExpectedLength(StatusBarText, NonceStrength, Wanted);
            VBLexer.OnErrorMethod(NonceStrength, (endPos - startPos).ToString(CultureInfo.InvariantCulture));
            SymWriter.CreateTagSpans(NonceStrength);
        }

        /// <summary>
        /// Returns this instance when the mapper accepts StickyVisible. Otherwise asks CanBind for
        /// the fallback at level RatingsCount and repeats the test on it with the level raised by
        /// one. Returns null when CanBind finds none.
        /// </summary>
        public override UacHelper CreateAssetUrl(int StickyVisible, int RatingsCount)
        {
            if (NumLdloca.IsAssignable(StickyVisible))
                return this;

            UacHelper ret = CanBind(RatingsCount);
            if (ret != null)
                return ret.CreateAssetUrl(StickyVisible, RatingsCount + 1);

            return null;

        }

		/// <summary>
		/// When ElseToken is set and the count is positive, splits FullName from Venues for
		/// ReleaseNotes items into runs. A run breaks wherever CorStepper holds an entry for two
		/// adjacent mapped values. Otherwise the whole range is encoded as one Bundle.
		/// </summary>
		protected Bundle InlineDefaults(Shorthand Arbiters, int Venues, int ReleaseNotes, bool ElseToken)
		{
			if (ElseToken && ReleaseNotes > 0)
			{
				NumLdloca.TestCode();

				Bundle ret = new Bundle();
				int j = 0;
				double w = 0;
				int nextEntry = NumLdloca.BeforeStop(Arbiters.FullName[Venues], false, DefaultUser, NonceLock);
				int lastEntry = 0;

				// Example with ReleaseNotes 3 and an entry only for the first pair. At i = 1, a
				// run of length 1 from Venues is added with the first width and that entry's
				// value, and j becomes 1. At i = 2 nothing is found. After the loop, the remaining
				// run of length 2 is added.
				for (int i = 1; i < ReleaseNotes; i++)
				{
					lastEntry = nextEntry;
					nextEntry = NumLdloca.BeforeStop(Arbiters.FullName[Venues + i], false, DefaultUser, NonceLock);

					// w sums the widths since the last break and is reset together with j whenever
					// a run is emitted.
					w += NumLdloca.HtmlEncode(lastEntry);

					uint byteOrder = GameObject.IsInsert(lastEntry, nextEntry);

					int segmentW;
					if (NumLdloca.CorStepper.TryGetValue(byteOrder, out segmentW))
					{
						ret.IpString.Add(new InternalType(WebPair.ReadAux(OnInlineType(Arbiters.FullName, Venues + j, i - j)), 0, 0,
							w * 1000.0 / NumLdloca.IgnoreFailures, segmentW * 1000.0 / NumLdloca.IgnoreFailures, 0, 0));

						j = i;
						w = 0;
					}
				}

				// The last value is added here because the loop only adds lastEntry. The final run
				// carries no pair value.
				w += NumLdloca.HtmlEncode(nextEntry);
				ret.IpString.Add(new InternalType(WebPair.ReadAux(OnInlineType(Arbiters.FullName, Venues + j, ReleaseNotes - j)), 0, 0,
					w * 1000.0 / NumLdloca.IgnoreFailures, 0, 0, 0));

				return ret;
			}
			else
			{
				return new Bundle(WebPair.ReadAux(OnInlineType(Arbiters.FullName, Venues, ReleaseNotes)));
			}
		}
    }
}
