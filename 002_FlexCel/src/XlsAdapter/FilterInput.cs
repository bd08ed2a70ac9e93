/*
 * Pairs a SchemaScope object (PngOptimizer) with a text and two 16-bit values. It is built either
 * from a byte buffer or from a cell's row, column and rich text. Most accessors follow the chain
 * PngOptimizer.RotateRight().LessThanTest<T>() and return null or an empty value when any link is
 * missing. Pushr8 is a token obtained from the EdmType in that chain and handed back to it by
 * SwitchMode2, so it is taken again whenever PngOptimizer is replaced. GetIdAsync and
 * InvokeCompiler must agree on one layout: two ushorts, then the bytes from GetReturnType.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region FilterInput
	internal class FilterInput: CallsiteInfo
	{
		/// <summary>
		/// The byte-buffer constructor leaves this null, so most helpers below check it before
		/// following the chain.
		/// </summary>
		[Borrower] internal SchemaScope PngOptimizer;
		private LeafMember Pushr8;
		private ushort JoinMeeting;
		/// <summary>
		/// Held as an int so that GetIdAsync can reject values above ushort.MaxValue before writing
		/// it as a ushort.
		/// </summary>
		private int regexCount;
		private string regex;

		internal FilterInput(byte[] data) 
		{
            long p;

            // The 16-bit values are read from offsets 4 and 6 and the string from offset 8; bytes
            // 0 to 3 and the out value p are not used here.
            JoinMeeting = BitConverter.ToUInt16(data, 4); 
            regexCount = BitConverter.ToUInt16(data, 6);
            SeatDifference.GetUriString(true, data, 8, false, 0, out regex, out p);
        }

        internal FilterInput(int row, int column, TRichString richText, string text, Assumes wkb,
			TImageProperties pCache, ExcelFile IOCollection, NewImageDialog XlsWorksheet, bool filterChanged)
		{

		    // The column may range from 0 to Max_Columns inclusive; the row is not checked here.
		    if (column < 0 || column > FlxConsts.Max_Columns) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, column, "Column", 0, FlxConsts.Max_Columns);

		    PngOptimizer = wkb.HandleLineEnd(IOCollection, pCache, XlsWorksheet, filterChanged);

		    // Pushr8 stays null when there is no EdmType; GetBottom and GetReport check ListUsers
		    // before SwitchMode2 hands Pushr8 back.
		    var autoFilter = ListUsers();
		    if (autoFilter != null)
		    {
		        Pushr8 = autoFilter.WriteEndArray(XlsWorksheet, row, column);
		    }

		    JoinMeeting = 0;
		    // regexCount mirrors the object's FoundAsset; SmokeTest later passes it to PopBack to
		    // get the object again.
		    regexCount = PngOptimizer.FoundAsset;

			this.regex = text;
			GetSection(richText, IOCollection);

		}


		/// <summary>
		/// Throws ErrLoadingEscher when ReaderPeek gives null, and otherwise registers
		/// RotateRight's result with its CurrentEntries before running the base step.
		/// </summary>
		internal override void NullCoalescing()
		{
			if (PngOptimizer != null)
			{
				if (PngOptimizer.ReaderPeek() == null) XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
				PngOptimizer.ReaderPeek().CurrentEntries.GetNamedColor(PngOptimizer.RotateRight());
			}
			base.NullCoalescing();
		}


		internal override int Collation
		{
			get
			{
				return 28;
			}
		}

		internal override byte ProcessEndRead()
		{
			return 0;
		}

		internal override bool VerifiedEmail
		{
			get
			{
				return true;
			}
		}

		internal TRichString IsNestedType()
		{
			if (PngOptimizer == null) return new TRichString();
			HardEncoder t = PngOptimizer.RotateRight();
			if (t == null) return new TRichString();
			MainPage st = t.LessThanTest<MainPage>();
			if (st == null) return new TRichString();
			return st.ToLines(null); //formatting will be done later.
        }

        internal void GetSection(TRichString richText, IFlexCelFontList IOCollection)
		{
			if (PngOptimizer == null) return;
			HardEncoder t = PngOptimizer.RotateRight();
			if (t == null) return;
			MainPage st = t.LessThanTest<MainPage>();
			if (st == null) return;
            st.MakeRequest(richText, IOCollection);
        }

		internal SchemaScope CreatePool()
		{
			return this.PngOptimizer;
		}


		internal MainPage ToJsonBytes()
		{
			if (PngOptimizer == null) return null;
			HardEncoder t = PngOptimizer.RotateRight();
			if (t == null) return null;
			return t.LessThanTest<MainPage>();
		}


		internal TailWriter TrimEnd()
		{
			if (PngOptimizer == null) return null;
			HardEncoder t = PngOptimizer.RotateRight();
			if (t == null) return null;
			return t.LessThanTest<TailWriter>();
		}

		protected override Shortie MovePrevious(MvxImageCache drawingReferences)
		{
			// The copy shares the same PngOptimizer reference and text, but its regexCount starts
			// at 0.
			FilterInput res = (FilterInput)base.MovePrevious(drawingReferences);
			res.PngOptimizer = this.PngOptimizer;
			res.JoinMeeting = this.JoinMeeting;
			res.regexCount = 0;
			res.regex = this.regex;
			return res;
		}

		private void SwitchMode2(EdmType autoFilter, int row, int column, NewImageDialog XlsWorksheet) 
		{
			autoFilter.PrintTokenList(Pushr8, XlsWorksheet, row, column);
		}


		internal override void SkipIf(TXlsCellRange epmName, int epmType, int row, int column, MvxImageCache drawingReferences)
		{
			FormatDocument(row, column, drawingReferences);
			return;
		}

		private void FormatDocument(int errLine, int errColumn, MvxImageCache drawingReferences)
		{
			if (PngOptimizer == null) return;

			if (PngOptimizer.ReaderPeek() == null) XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
			drawingReferences.GetStaticName();
			// The object is replaced by the one MediaBubbling3 returns for the new row and column,
			// and regexCount is then read from that new object.
			PngOptimizer = (SchemaScope)PngOptimizer.MediaBubbling3(errLine, errColumn, drawingReferences);

			regexCount = PngOptimizer.FoundAsset;

		}

		private EdmType ListUsers()
		{
			if (PngOptimizer == null) return null;
			HardEncoder deobj = PngOptimizer.RotateRight();
			if (deobj == null) return null;
			return deobj.LessThanTest<EdmType>();
		}

        /// <summary>
        /// Without an EdmType a default TClientAnchor is returned; otherwise the stored Pushr8 is
        /// first applied for the given cell.
        /// </summary>
        internal TClientAnchor GetBottom(int row, int column, NewImageDialog XlsWorksheet)
        {
            EdmType autoFilter = ListUsers();
            if (autoFilter == null) return new TClientAnchor();
			this.SwitchMode2(autoFilter, row, column, XlsWorksheet);
			return autoFilter.CreateCommands();
		}

		internal void SmokeTest(Assumes vml, int upgradeVersion, int errColumn, NewImageDialog wb, bool useCounter, StatusForDto bodyText)
        {
			// With useCounter the object is fetched by the stored regexCount; otherwise it is
			// remapped through bodyText, and a result that is not a SchemaScope leaves
			// PngOptimizer null.
			if (useCounter) PngOptimizer = vml.PopBack(regexCount);
			else
			{
				PngOptimizer = PngOptimizer?.MakeSelection(bodyText) as SchemaScope;
				if (PngOptimizer != null) regexCount = PngOptimizer.FoundAsset;
			}

			// Pushr8 is taken again from the new object's EdmType for the new cell, and StartNode
			// is set to true.
			EdmType deobj = ListUsers();
			if (deobj != null) 
			{
				Pushr8 = deobj.WriteEndArray(wb, upgradeVersion, errColumn);
				deobj.StartNode = true;
			}
        }


        internal void GetReport(int row, int column, NewImageDialog XlsWorksheet)
        {
            EdmType autoFilter = ListUsers();
            if (autoFilter != null)
            {
                this.SwitchMode2(autoFilter, row, column, XlsWorksheet);
            }
        }


		internal override void GetIdAsync(PlainStylizer tile, ProdTypeB uri, int cacheOrder)
		{
			tile.MakeUsingScope(JoinMeeting);
			
			// Example: a regexCount of 70000 throws ErrTooManyEntries instead of being cut down to
			// 4464 by the cast.
			if (regexCount > ushort.MaxValue) XlsMessages.ThrowException(XlsErr.ErrTooManyEntries, regexCount, ushort.MaxValue);
			tile.MakeUsingScope((ushort)regexCount);

			byte[] strCountNum = GetReturnType();
			tile.GetLastLine2(strCountNum, strCountNum.Length); 
		}


		private byte[] GetReturnType()
		{
			// Encodes the text from BuildBehavior; the buffer gets one byte more than
			// SpreadSregToAX() reports, and EnqueueMessage fills it from offset 0.
			ESConsts aName = new ESConsts(EmailLU.TexCoords, BuildBehavior(), null, false);

			byte[] x = new byte[aName.SpreadSregToAX() + 1];		
			aName.EnqueueMessage (x, 0);
			return x;
		}


		public string BuildBehavior()
		{
			// Null or empty text becomes "a"; longer text is cut to Max_CommentAuthor characters,
			// so a limit of 3 would turn "abcdef" into "abc".
			if (regex == null || regex.Length == 0) return "a";
			return regex.Substring(0, Math.Min(regex.Length, FlxConsts.Max_CommentAuthor));
		}


		internal override int InvokeCompiler()
		{
			// The 4 matches the two ushorts that GetIdAsync writes before the encoded bytes.
			return base.InvokeCompiler() + 4 + GetReturnType().Length; //4 is for the bits used before.
		}

		internal void IsValidEmail(TXlsxBandFormat QRCodeImageUrl)
		{
			QRCodeImageUrl.SwitchTo(BuildBehavior());
		}

	}
	#endregion
}
