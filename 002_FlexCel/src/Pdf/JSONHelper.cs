/*
 * TrueType/OpenType layer of the font hierarchy. It takes metrics, encoding helpers and the glyph
 * set from a ParentSource, and scales metrics to 1000 units per font unit. CanDelete writes the
 * font descriptor, links an embedded font file when requested and, for embedded subsets, calls
 * WriteBinary. WriteBinary writes the subclass's TestRound bytes as a stream with an indirect
 * length. NoEvents3 converts a text run into byte codes and widths, splitting it wherever
 * consecutive characters form a pair found in the font's pair table. TypeForward3 walks the
 * fallback chain from IdMap4 until a font reports it can handle a character.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Text;
using System.Globalization;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Contains information about a True Type font embedded within a pdf file.
	/// </summary>
	internal abstract class JSONHelper : IdMap4
	{
		[Borrower] protected UsageVector NumExecutions;
		[Borrower] protected HashSet<int> BaseMethod;
		[Borrower] protected ParentSource DispatchFn;
		protected bool DateTimeNull;
		protected TUIFontStyle Ptrtype;

		/// <summary>
		/// Returns a new TrueType font.
		/// </summary>
		/// <param name="font">Contains font information like family name, style and size.</param>
		/// <param name="fontId">FontId to identify the font in the pdf file.</param>
		/// <param name="subset">True if the font is subset</param>
		/// <param name="shapedVersion">If true, the font has been customized to fit the needs of a report.</param>
		protected JSONHelper(TUIFont font, int fontId, bool subset, bool shapedVersion, ParentSource sl,
			TUIFontStyle CopiedExprCats, MemberAccess fontData)
			: base(font, fontId, shapedVersion, fontData)
		{
			// The base receives shapedVersion as its flag, while the subset argument is kept here
			// and later controls stream compression in WriteBinary and is passed to PeekFirst.
			this.DateTimeNull = subset;
			DispatchFn = sl;
			NumExecutions = sl.MappedStrings;
			BaseMethod = sl.ConfirmMore;
			this.Intent = sl.MaxCount;
			Ptrtype = CopiedExprCats;
		}

		/// <summary>
		/// True if the font can be used for vertical writing.
		/// </summary>
		public bool Stylesheet
		{
			get
			{
				// Both capability getters report false when no font data was supplied. When both
				// are false, CanDelete refuses the font.
				if (NumExecutions == null)
					return false;
				return NumExecutions.StartPoint;
			}
		}

		/// <summary>
		/// True if the font can be used in a widget.
		/// </summary>
		public bool PositionMode
		{
			get
			{
				if (NumExecutions == null)
					return false;
				return NumExecutions.OtherIds;
			}
		}

		protected override TUIFontStyle BindingMode
		{
			get { return this.Ptrtype; }
		}

		/// <summary>
		/// Returns the BaseFont name in the format XXXXXX+FontName.
		/// </summary>
		protected string FindAll(bool OpenRecent, bool NewAction)
		{
			string s = "/";

			// The prefix is chosen from the bold/italic bits of Ptrtype, and is added only when
			// both flags are set.
			if (NewAction && OpenRecent)
				s += GetCursorPos();

			s += RemoveAssembly.RelocateSymURL(NumExecutions.RandomBytes);

			return s;
		}

		private string GetCursorPos()
		{
			if ((this.Ptrtype & TUIFontStyle.Italic) != 0)
			{
				if ((this.Ptrtype & TUIFontStyle.Bold) != 0)
					return "ABGVBI+";

				return "ABGVAI+";
			}

			if ((this.Ptrtype & TUIFontStyle.Bold) != 0)
				return "ABGVAB+";

			return "ABGVAA+";
		}

		public override double ToInts()
		{
			// Each metric is scaled by 1000/SendCalls. For example, 1638 with SendCalls 2048 gives
			// 799.8.
			return (this.NumExecutions.VaryByType * 1000.0 / this.NumExecutions.SendCalls);
		}

		public override double SendAsync()
		{
			return (this.NumExecutions.ObjectName * 1000.0 / this.NumExecutions.SendCalls);
		}

		public override double DefineProperty()
		{
			return (this.NumExecutions.MasterStatus * 1000.0 / this.NumExecutions.SendCalls);
		}

		public override double ResetCache()
		{
			return (this.NumExecutions.Matching * 1000.0 / this.NumExecutions.SendCalls);
		}

		public override double MoveCaretDown1()
		{
			return (this.NumExecutions.CalendarName * 1000.0 / this.NumExecutions.SendCalls);
		}

		public override double VisualMode3()
		{
			return (this.NumExecutions.NodeView * 1000.0 / this.NumExecutions.SendCalls);
		}

		public override double FixUpOldFormat()
		{
			return (this.NumExecutions.VariableType * 1000.0 / this.NumExecutions.SendCalls);
		}

		/// <summary>
		/// Writes the TrueType or OpenType font.
		/// </summary>
		/// <param name="stream">Stream to write the font.</param>
		protected void CanDelete(Widget1 stream, int cluster, int scatter, int scatterLonger, DifferentItem2 R, bool UnaggregatedCount, bool FindStart)
		{
			// At least one of the two capability flags must hold, otherwise the font is rejected
			// with ErrFontNotSupported.
			if (!this.Stylesheet && !this.PositionMode)
			{
				PdfMessages.ThrowException(PdfErr.ErrFontNotSupported, Venues);
			}


			ReadBool(stream, R, cluster);

			OAuthChannel.UpdatePosition(stream);


			OAuthChannel.LoadSettings(stream, TPdfToken.TypeName, TPdfToken.FontDescriptorName);



			OAuthChannel.EditSeat(stream, TPdfToken.FontNameName, FindAll(UnaggregatedCount, FindStart));
			string rect = TPdfTokens.GetString(TPdfToken.OpenArray) + NumExecutions.WrappedProxy.HiWord(NumExecutions.SendCalls) + TPdfTokens.GetString(TPdfToken.CloseArray);
			OAuthChannel.EditSeat(stream, TPdfToken.FontBBoxName, rect);
			// Ascent, descent and cap height use the same 1000/SendCalls scaling, rounded; checked
			// makes an out-of-range result throw instead of wrapping.
			OAuthChannel.ExistingEvent(stream, TPdfToken.FontAscentName, checked((int)Math.Round(NumExecutions.ObjectName * 1000.0 / (double)NumExecutions.SendCalls)));
			OAuthChannel.ExistingEvent(stream, TPdfToken.FontDescentName, checked((int)Math.Round(NumExecutions.MasterStatus * 1000.0 / (double)NumExecutions.SendCalls)));
			OAuthChannel.ExistingEvent(stream, TPdfToken.CapHeightName, checked((int)Math.Round(NumExecutions.NavigatePage * 1000.0 / (double)NumExecutions.SendCalls)));

			OAuthChannel.EditSeat(stream, TPdfToken.ItalicAngleName, LeafSkip.TranslateEvent(NumExecutions.DebugMessages));
			// StemV is a fixed 80; the descriptor writes no measured stem width.
			OAuthChannel.ExistingEvent(stream, TPdfToken.StemVName, 80);
			OAuthChannel.ExistingEvent(stream, TPdfToken.FlagsName, NumExecutions.LocalBinding);

			if (UnaggregatedCount)
			{
				// FontFile3 is used when Stylesheet holds, otherwise FontFile2; the referenced
				// object number comes from DispatchFn.GetUser.
				TPdfToken tk = this.Stylesheet ? TPdfToken.FontFile3Name : TPdfToken.FontFile2Name;
				OAuthChannel.EditSeat(stream, tk, IconCache.MapWithRemap2(DispatchFn.GetUser(stream, R)));

				// The CIDSet entry points at the number reserved earlier, and WriteBinary later
				// fills that object.
				if (FindStart)
					OAuthChannel.EditSeat(stream, TPdfToken.CIDSetName, IconCache.MapWithRemap2(scatter));
			}


			OAuthChannel.ShiftByte(stream);
			IconCache.TestFalse(stream);


			DispatchFn.PeekFirst(stream, R, DateTimeNull, FindAll(UnaggregatedCount, FindStart));

			// Must match the CIDSet condition above, so the referenced object is actually written.
			if (UnaggregatedCount && FindStart)
			{
				WriteBinary(stream, R, scatter, scatterLonger);
			}
		}

		private void ReadBool(Widget1 stream, DifferentItem2 ftw, int cluster)
		{
			IconCache.GoNext(ftw, stream, cluster);//It is not written elsewhere.
		}

		/// <summary>
		/// Writes the TrueType or OpenType font.
		/// </summary>
		public void WriteBinary(Widget1 stream, DifferentItem2 ftw, int num1, int num2)
		{
			// The bytes are taken before any output, and TestRound pads them to full length first.
			byte[] Mask = TestRound();

			ReadBool(stream, ftw, num1);//It is not written elsewhere.

			// num2 is given to the stream header, while its value (the byte count) is only known
			// after the data is written.
			XmlMockAdapter.EvaluateAsInt(stream, num2, DateTimeNull);
			long p1 = stream.BooleanValue;

			// Compression is switched to DateTimeNull only for the data bytes and restored in
			// finally, even if writing throws.
			bool oldCompression = stream.PortType;
			try
			{
				stream.PortType = DateTimeNull;
				stream.GetNames(Mask);

			}
			finally
			{
				stream.PortType = oldCompression;
			}


			long p2 = stream.BooleanValue;

			XmlMockAdapter.RowSeparator(stream);
			IconCache.TestFalse(stream);

			ReadBool(stream, ftw, num2); //It is not written elsewhere.
			// The length object holds the number of bytes actually written between p1 and p2,
			// after any compression.
			LeafEnumerate.VisitChoice(stream, checked(p2 - p1).ToString(CultureInfo.InvariantCulture));
			IconCache.TestFalse(stream);
		}
		protected abstract byte[] CreateField(string start, int NotIgnored, int KbQuestion);
		public abstract byte[] TestRound();
		public override IdMap4 TypeForward3(int word, int pos)
		{
			// Returns the first font in the chain that handles word: this one, or else fallbacks
			// at pos, pos+1 and so on, ending with null.
			if (NumExecutions.HandleMore(word))
				return this;

			IdMap4 ret = GetOverlap(pos);
			if (ret != null)
				return ret.TypeForward3(word, checked(pos + 1));

			//no more fonts to try.
			return null;
		}
		protected LeafReal32 NoEvents3(SkipClause Q1, int start, int count, bool ChoiceFmt)
		{
			// Splitting applies only when ChoiceFmt is set and the run is non-empty; otherwise one
			// piece carries the whole run with its total width from TestDBRef.
			if (ChoiceFmt && count > 0)
			{
				NumExecutions.UpdateSize();

				LeafReal32 ret = new LeafReal32();
				int trozoStart = 0;
				double trozoLength = 0;
				int lastTroz = NumExecutions.CheckIsFrozen(Q1.IsOriginalFile[start], false, Intent, BaseMethod);
				int prevTroz = 0;

				for (int i = 1; i < count; i++)
				{
					prevTroz = lastTroz;
					lastTroz = NumExecutions.CheckIsFrozen(Q1.IsOriginalFile[start + i], false, Intent, BaseMethod);
					trozoLength += NumExecutions.TestTwoStrings(prevTroz);

					// A piece ends before character i whenever the pair (previous, current) has an
					// entry. For "ABC" with an entry for A,B, this gives "A" with A's width and
					// the scaled adjustment, then "BC".
					uint key = CryptoKeyRow.LogicalOrTest(prevTroz, lastTroz);
					int deviation;
					if (NumExecutions.FdHasDefault.TryGetValue(key, out deviation))
					{
						ret.SomeValue.Add(new UserService(RemoveAssembly.IsWindow(checked(CreateField(Q1.IsOriginalFile, start + trozoStart, i - trozoStart))), 0, 0,
										trozoLength, deviation * 1000.0 / NumExecutions.SendCalls, 0, 0));

						trozoStart = i;
						trozoLength = 0;
					}
				}

				// The final piece adds the last character's width and carries no adjustment.
				trozoLength += NumExecutions.TestTwoStrings(lastTroz);
				ret.SomeValue.Add(new UserService(RemoveAssembly.IsWindow(checked(CreateField(Q1.IsOriginalFile, start + trozoStart, count - trozoStart))), 0, 0,
								trozoLength, 0, 0, 0));

				return ret;

			}
			else
				return new LeafReal32(RemoveAssembly.IsWindow(CreateField(Q1.IsOriginalFile, start, count)),
					TestDBRef(Q1, ChoiceFmt, start, count));
		}
	}
}
