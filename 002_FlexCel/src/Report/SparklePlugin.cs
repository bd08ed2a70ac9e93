/*
 * Applies row and range deletions to a sheet while a report is being filled. Each tag stores a
 * position taken from its template. Directives receives a Client1 holding the current offsets,
 * moves every coordinate not marked absolute, and deletes cells from the ExcelFile. It then tells
 * the Sprite how many rows or columns disappeared, so the Sprite's cursor stays in step.
 * SpecificWriter deletes part of one row. NotAService deletes a range given by a cell value, which
 * is resolved either once in the constructor or again before each use. DesiredAccess classifies
 * how two ranges relate.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Contains helpers to move around the sheet.
	/// </summary>
	internal static class DesiredAccess
	{
		/// <summary>
		/// Relation between selection and a merged cell.
		/// </summary>
		/// <param name="PropertyNotSet"></param>
		/// <param name="DefaultAccents"></param>
		/// <returns></returns>
		internal static SparklePlugin RouteWhatever(TXlsCellRange PropertyNotSet, TXlsCellRange DefaultAccents)
		{
			// Equality is tested first because identical ranges would also pass both containment
			// tests below. Example: (1,1,5,5) against (2,2,3,3) overlaps, and the first range
			// contains the second, so the result is Chunk0. (1,1,2,2) against (2,2,4,4) overlap
			// without either containing the other, so the result is Outbound.
			if (PropertyNotSet.Left == DefaultAccents.Left &&
				PropertyNotSet.Top == DefaultAccents.Top &&
				PropertyNotSet.Right == DefaultAccents.Right &&
				PropertyNotSet.Bottom == DefaultAccents.Bottom) return SparklePlugin.DisplayOrder;

			// The ranges share no cell when one lies entirely left of, right of, above or below
			// the other.
			if (PropertyNotSet.Right < DefaultAccents.Left || PropertyNotSet.Left > DefaultAccents.Right || PropertyNotSet.Bottom < DefaultAccents.Top || PropertyNotSet.Top > DefaultAccents.Bottom) return SparklePlugin.LastPoint;
			if (PropertyNotSet.Left <= DefaultAccents.Left && PropertyNotSet.Top <= DefaultAccents.Top && PropertyNotSet.Right >= DefaultAccents.Right && PropertyNotSet.Bottom >= DefaultAccents.Bottom) return SparklePlugin.Chunk0;
			if (DefaultAccents.Left <= PropertyNotSet.Left && DefaultAccents.Top <= PropertyNotSet.Top && DefaultAccents.Right >= PropertyNotSet.Right && DefaultAccents.Bottom >= PropertyNotSet.Bottom) return SparklePlugin.ViewModel;

            return SparklePlugin.Outbound;
		}

	}

	/// <summary>
	/// Offsets for moving a template coordinate into the output. Rows add MdHasSecurity, and once
	/// past ShortInlineArg they also add ActualSmtpHost. Columns add DarkGoldenrod, and once past
	/// PermToken they also add Serializer. Example: row 3 with MdHasSecurity 10 gives 13. With
	/// ShortInlineArg 12 that passes the limit, so ActualSmtpHost 4 is added, giving 17.
	/// </summary>
	internal class Client1
	{
		internal int MdHasSecurity;
		internal int DarkGoldenrod;
		internal int ActualSmtpHost;
		internal int Serializer;
		internal int ShortInlineArg;
		internal int PermToken;

		internal Client1(int MetadataType, int Constructors, int RegisterValue, int GivenName, int StreetNumber, int BirthYear)
		{
			MdHasSecurity = MetadataType;//Top
			DarkGoldenrod = Constructors;//Left

			ActualSmtpHost = RegisterValue;//Bottom
			Serializer = GivenName;//Right

			ShortInlineArg = StreetNumber;//Max Bottom
			PermToken = BirthYear;//Max Right
		}
	}

	/// <summary>
	/// Base class for every tag.
	/// </summary>
	internal abstract class ServerThread : AttributeRoute
	{
		internal GlowBlendOp PropertiesImpl;
		/// <summary>
		/// ILOnly and ExactBinding are the template row and column, exposed as ExtentCount and
		/// Classification. SEButton and MyRuntime give the one-based cell whose value
		/// EndGetResponse evaluates.
		/// </summary>
		protected int ILOnly;
		protected int ExactBinding;
		protected int SEButton;
		protected int MyRuntime;

		internal abstract void Directives(ExcelFile ItemIdReprompt, Client1 TypeId, Sprite FilterStart);

		internal ServerThread(GlowBlendOp FontColor, int BlockStack, int BtmRightPoint, int GuidValue, int JustADecimal)
		{
			PropertiesImpl = FontColor;
			ILOnly = BlockStack;
			ExactBinding = BtmRightPoint;
			SEButton = GuidValue;
			MyRuntime = JustADecimal;
		}

        /// <summary>
        /// Any GlowBlendOp not listed falls back to ShiftRowDown.
        /// </summary>
        internal TFlxInsertMode ZipCodePrompt
        {
            get
            {
                switch (PropertiesImpl)
                {
                    case GlowBlendOp.SetterCache: return TFlxInsertMode.ShiftColRight;
                    case GlowBlendOp.PRIME2: return TFlxInsertMode.ShiftRangeDown;
                    case GlowBlendOp.LogsDirectory: return TFlxInsertMode.ShiftRangeRight;
                    case GlowBlendOp.ActiveLocation: return TFlxInsertMode.NoneRight;
                    case GlowBlendOp.Prepayment: return TFlxInsertMode.NoneDown;
                    default: return TFlxInsertMode.ShiftRowDown;
                }
            }
        }

		public int ExtentCount 
		{
			get
			{
				return ILOnly;
			}
		}

		public int Classification
		{
			get
			{
				return ExactBinding;
			}
		}
	}

	/// <summary>
	/// Deletes a row from the sheet.
	/// </summary>
	internal class SpecificWriter : ServerThread
	{
		internal int Assocs;
		private readonly bool NotFoundValue;
		
		/// <summary>
		/// DeviceInfo serves as both the row and the base's SEButton, Jobtype is the first column
		/// and IsUnpausing the last. When the first column is at most 1 and the last reaches
		/// FlxConsts.MaxColCount, NotFoundValue marks a whole-row span. Directives then uses
		/// columns 1 to MaxColCount whatever the offsets give.
		/// </summary>
		internal SpecificWriter(int DeviceInfo, int Jobtype, int IsUnpausing, int PageEnumerator) : base(GlowBlendOp.PRIME2, DeviceInfo, Jobtype, DeviceInfo, PageEnumerator)
		{
			Assocs = IsUnpausing;
			NotFoundValue = Jobtype <= 1 && !(IsUnpausing < FlxConsts.MaxColCount);
		}

		internal override void Directives(ExcelFile CanonicalUrl, Client1 RightMost, Sprite SourceBarValue)
		{
			int bottom = ExtentCount; 
			bottom += RightMost.MdHasSecurity;
			// This is the same offset rule as FindBaseEvents, but with no absolute flags, so every
			// coordinate moves.
			if (bottom > RightMost.ShortInlineArg) bottom += RightMost.ActualSmtpHost;
			
			int left = Classification;
			left += RightMost.DarkGoldenrod;
			if (left > RightMost.PermToken) left += RightMost.Serializer;

			int right = Assocs;
			right += RightMost.DarkGoldenrod;
			if (right > RightMost.PermToken) right += RightMost.Serializer;

			if (NotFoundValue || left < 1) left = 1;
			if (NotFoundValue || right > FlxConsts.MaxColCount) right = FlxConsts.MaxColCount;

			CanonicalUrl.DeleteRange(new TXlsCellRange(bottom, left, bottom, right), TFlxInsertMode.ShiftRangeDown);

			// The Sprite is told that one row was removed between the shifted columns; only
			// DarkGoldenrod is added here, without the Serializer step. CurPos drops by one so the
			// cursor follows the removed row.
			SourceBarValue.WriteToBuffer(-1, Classification + RightMost.DarkGoldenrod, Assocs + RightMost.DarkGoldenrod, RightMost.DarkGoldenrod);
			SourceBarValue.CurPos--;
		}
	}

	/// <summary>
	/// Base class of tags that act on a range of cells.
	/// </summary>
	internal abstract class FakeObject : ServerThread, IDisposable
	{
		/// <summary>
		/// Cell value holding the range reference, or null if the range was already resolved when constructing.
		/// </summary>
		[Borrower]
		protected TOneCellValue RPRealmUri;

		/// <summary>
		/// Range in this file.
		/// </summary>
		protected int TimeTriggers, Shipped;

		/// <summary>
		/// First and last sheet of the range; -1 means the range lies on the active sheet.
		/// </summary>
		protected int CallerMask;
		protected int Written1;

		/// <summary>
		/// Absolute flags for the top row, left column, bottom row and right column. When a flag is
		/// true, FindBaseEvents leaves that coordinate unshifted.
		/// </summary>
		protected bool GenericMask;
		protected bool StackTraces;
		protected bool StateMouseOver;
		protected bool NoDuration;

		internal FakeObject(TOneCellValue FireCount, GlowBlendOp UpVotes, int Anonymous, int Values1) : base(UpVotes, 0, 0, Anonymous, Values1)
		{
			if (FireCount != null)
			{
				
				// A value with exactly one entry of type FormulaType.Empty is resolved now and not
				// kept. Any other value is kept in RPRealmUri and evaluated again in every
				// FindBaseEvents call.
				if (FireCount.EventName == 1 && FireCount[0].AzureAccess == FormulaType.Empty)
				{
					EndGetResponse(FireCount);
				}
				else
				{
					RPRealmUri = FireCount;
				}
			}
		}

		protected void EndGetResponse(TOneCellValue DefaultTag)
		{
			//Does the range contains an excel reference?
			ExecutionState fctx = new ExecutionState();
			fctx.EndTimeOfDay = DefaultTag.AlteredText;
            // The tag's cell is passed zero-based, hence the minus one on both coordinates.
            DefaultTag.SaveSettings(SEButton - 1, MyRuntime - 1, 0, 0, fctx);
			TXlsNamedRange range = fctx.EndTimeOfDay.GetNamedRange(Native32.LastSearch2(fctx.OnesComplement), -1, fctx.EndTimeOfDay.ActiveSheet);
			// The name is looked up on the active sheet first and then with sheet 0. A found name
			// is copied with all absolute flags false, so every corner takes the offsets.
			if (range == null) range = fctx.EndTimeOfDay.GetNamedRange(Native32.LastSearch2(fctx.OnesComplement), -1, 0);
			if (range != null)
			{
				this.ILOnly = range.Top;
				this.ExactBinding = range.Left;
				this.TimeTriggers = range.Bottom;
				this.Shipped = range.Right;

				if (range.SheetIndex != fctx.EndTimeOfDay.ActiveSheet)
				{
					CallerMask = range.SheetIndex;
					Written1 = range.SheetIndex;
				}
				else
				{
					CallerMask = -1;
					Written1 = -1;
				}

				this.GenericMask = false; this.StackTraces = false; this.StateMouseOver = false; this.NoDuration = false;
			}
			else
			{
                // Otherwise the text is read as one or two cell references split on the range
                // separator. With one reference, ca is not replaced, so both corners and their
                // absolute flags come from it. A second part without a sheet inherits the first
                // part's sheet.
                string[] rangeStr = Native32.LastSearch2(fctx.OnesComplement).Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
				if (rangeStr == null || rangeStr.Length != 2 && rangeStr.Length != 1) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, Native32.LastSearch2(fctx.OnesComplement));

				TCellAddress ca = new TCellAddress(rangeStr[0]);
				if (ca.Sheet == null || ca.Sheet.Length == 0) CallerMask = -1; else CallerMask = DefaultTag.AlteredText.GetSheetIndex(ca.Sheet);
				this.ILOnly = ca.Row;
				this.ExactBinding = ca.Col;
				this.GenericMask = ca.RowAbsolute;
				this.StackTraces = ca.ColAbsolute;

				if (rangeStr.Length > 1) ca = new TCellAddress(rangeStr[1]);

				if (ca.Sheet == null || ca.Sheet.Length == 0) Written1 = CallerMask; else Written1 = DefaultTag.AlteredText.GetSheetIndex(ca.Sheet);
				this.TimeTriggers = ca.Row;
				this.Shipped = ca.Col;

				this.StateMouseOver = ca.RowAbsolute;
				this.NoDuration = ca.ColAbsolute;
			}
		}

		/// <summary>
		/// Returns the range with the offsets applied to its non-absolute coordinates.
		/// </summary>
		/// <param name="InputCount"></param>
		/// <param name="ChildPopup">Top</param>
		/// <param name="FamilyName">Left</param>
		/// <param name="Combiner">Bottom</param>
		/// <param name="SavePalette">Right</param>
		protected void FindBaseEvents(Client1 InputCount, out int ChildPopup, out int FamilyName, out int Combiner, out int SavePalette)
		{
			// A kept cell value is evaluated again here, so the stored coordinates are refreshed
			// before the offsets are applied.
			if (this.RPRealmUri != null) EndGetResponse(this.RPRealmUri);

			ChildPopup = ExtentCount;
			if (!GenericMask)
			{
				ChildPopup += InputCount.MdHasSecurity;
				if (ChildPopup > InputCount.ShortInlineArg) ChildPopup += InputCount.ActualSmtpHost;
			}

			Combiner = TimeTriggers;
			if (!StateMouseOver)
			{
				Combiner += InputCount.MdHasSecurity;
				if (Combiner > InputCount.ShortInlineArg) Combiner += InputCount.ActualSmtpHost;
			}

			FamilyName = Classification;
			if (!StackTraces)
			{
				FamilyName += InputCount.DarkGoldenrod;
				if (FamilyName > InputCount.PermToken) FamilyName += InputCount.Serializer;
			}

			SavePalette = Shipped;
			if (!NoDuration)
			{
				SavePalette += InputCount.DarkGoldenrod;
				if (SavePalette > InputCount.PermToken) SavePalette += InputCount.Serializer;
			}
		}

		protected virtual void Dispose(bool Flushes)
		{
			if (Flushes)
			{
				if (this.RPRealmUri != null) this.RPRealmUri.Dispose();
				this.RPRealmUri = null;
			}
		}

		#region IDisposable Members

		/// <summary>
		/// Disposes all resource (such as Formulas) used by this instance.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}

	/// <summary>
	/// Deletes a range from the sheet.
	/// </summary>
	internal class NotAService : FakeObject
	{
		internal NotAService(TOneCellValue CacheManager, GlowBlendOp NullableDate, int NewIntent, int ActiveDocument) : base(CacheManager, NullableDate, NewIntent, ActiveDocument)
		{
		}

		internal override void Directives(ExcelFile CultureNames, Client1 NewInfoPrompt, Sprite HasFixedSize)
		{
			//the range 
			int bottom;
			int left;
			int right;
			int top;
			// The locals receive, in order, top, left, bottom and right, whatever their names say.
			// They are passed on in that same order, so GetDimensions gets top, left, bottom and
			// right.
			FindBaseEvents(NewInfoPrompt, out bottom, out left, out right, out top);
			TFlxInsertMode delMode;
			TXlsCellRange deleteRange;
			GetDimensions(bottom, left, right, top, out delMode, out deleteRange);
            // The NoneRight and NoneDown modes produce no range, so nothing is deleted and the
            // Sprite is left unchanged.
            if (deleteRange == null) return;

            if (CallerMask > 0 && Written1 > 0)
            {
                CultureNames.DeleteRange(CallerMask, Written1, deleteRange, delMode);
            }
            else
            {
                CultureNames.DeleteRange(deleteRange, delMode);
            }


			// The Sprite is adjusted only when no sheet was given, or when the deleted sheets span
			// the active one.
			if (CallerMask <= 0 || Written1 <= 0 || (CallerMask <= CultureNames.ActiveSheet && Written1 >= CultureNames.ActiveSheet))
            {
                if (HasFixedSize == null) return;
                // The original mode is checked here, so ShiftRowDown still counts as a row shift
                // even though GetDimensions turned it into ShiftRangeDown. Example: deleting rows
                // 5 to 7 gives RowCount 3, so the Sprite gets -3 and CurPos moves back by 3.
                if (this.ZipCodePrompt == TFlxInsertMode.ShiftRangeDown || this.ZipCodePrompt == TFlxInsertMode.ShiftRowDown)
                {
                    HasFixedSize.WriteToBuffer(-deleteRange.RowCount, Classification + NewInfoPrompt.DarkGoldenrod, Classification + NewInfoPrompt.DarkGoldenrod + deleteRange.ColCount - 1, NewInfoPrompt.DarkGoldenrod);
                    HasFixedSize.CurPos += -deleteRange.RowCount;
                }
                else if (this.ZipCodePrompt == TFlxInsertMode.ShiftColRight || this.ZipCodePrompt == TFlxInsertMode.ShiftRangeRight)
                {
                    HasFixedSize.AsInsert(-deleteRange.ColCount, ExtentCount + NewInfoPrompt.MdHasSecurity, ExtentCount + NewInfoPrompt.MdHasSecurity + deleteRange.RowCount - 1, NewInfoPrompt.MdHasSecurity);
                    HasFixedSize.Signaled += -deleteRange.ColCount;
                }
            }
		}

		/// <summary>
		/// Full-row and full-column modes become range deletions across every column (1 to
		/// Max_Columns + 1) or every row, with the mode changed to the matching range shift. The
		/// two range modes keep the computed rectangle. Any other mode leaves the range null.
		/// </summary>
		private void GetDimensions(int Top, int Left, int Bottom, int Right, out TFlxInsertMode EnumValue, out TXlsCellRange CanRedo)
		{
			EnumValue = ZipCodePrompt;
			CanRedo = null;

			switch (ZipCodePrompt)
			{
				case TFlxInsertMode.ShiftRangeRight: CanRedo = new TXlsCellRange(Top, Left, Bottom, Right); break;
				case TFlxInsertMode.ShiftRangeDown: CanRedo = new TXlsCellRange(Top, Left, Bottom, Right); break;
				case TFlxInsertMode.ShiftRowDown: CanRedo = new TXlsCellRange(Top, 1, Bottom, FlxConsts.Max_Columns + 1); EnumValue = TFlxInsertMode.ShiftRangeDown; break;
				case TFlxInsertMode.ShiftColRight: CanRedo = new TXlsCellRange(1, Left, FlxConsts.Max_Rows + 1, Right); EnumValue = TFlxInsertMode.ShiftRangeRight; break;
			}
		}
	}


}
