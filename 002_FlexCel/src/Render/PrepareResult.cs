/*
 * Forwards text, shape, image and line drawing to a StringMatcher after optionally mirroring
 * coordinates inside the Runnable rectangle. Each drawing call takes two EnumConstant values.
 * ComputeSHA256 and ReadNewLines ask the first whether to flip x or y, and ask the second only if
 * the first does not claim that axis. A flip moves a span of a given width or height to the
 * opposite side of Runnable, and a zero width turns it into a point reflection. Point arrays are
 * copied before being changed, so callers' arrays are left as passed.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal sealed class PrepareResult
	{

		internal StringMatcher Reduce;

		internal TUIRectangle Runnable;

		internal TUIRectangle Filter3;

		internal PrepareResult(StringMatcher IsCaptured, TUIRectangle TypeToValidate, TUIRectangle AllNames)
		{
			Reduce = IsCaptured;
			Runnable = TypeToValidate;
			Filter3 = AllNames;
		}

		/// <summary>
		/// Returns the TUISize that Reduce gives for the string and font; no mirroring applies.
		/// </summary>
		internal TUISize ValidateFloat(string NumberScanned, TUIFont LastChangeDate)
		{
			return Reduce.GetSystemDir(NumberScanned, LastChangeDate);
		}

		/// <summary>
		/// Claims the x axis when the constant's DebuggeeState is true, and mirrors only if
		/// EventName is also set. Example: with Runnable Left 10 and Right 110, x 20 and width 30
		/// give 10 + 110 - 20 - 30 = 70, so the span 20..50 becomes 70..100. A null constant or a
		/// false DebuggeeState returns false and leaves x alone.
		/// </summary>
		internal bool CommitChanges(EnumConstant IdMemberMap, ref double NamespaceUri, double WarningAssert)
		{
			if (IdMemberMap == null)
			{
				return false;
			}
			if (IdMemberMap.DebuggeeState)
			{
				if (IdMemberMap.EventName)
				{
					NamespaceUri = Runnable.Left + Runnable.Right - NamespaceUri - WarningAssert;
				}
				return true;
			}
			return false;
		}

		internal double ComputeSHA256(EnumConstant ResponseText, EnumConstant ThreadLocks, double HasBeenStopped, double JobStoreClass)
		{
			// The second constant is consulted only when the first is null or does not claim the
			// axis; the first one to claim it decides, even if it does not mirror.
			if (!CommitChanges(ResponseText, ref HasBeenStopped, JobStoreClass))
			{
				CommitChanges(ThreadLocks, ref HasBeenStopped, JobStoreClass);
			}
			return HasBeenStopped;
		}
		 
		/// <summary>
		/// Vertical counterpart of CommitChanges: claims the y axis when DebuggeeState is false,
		/// and mirrors against Top and Bottom when EventName is set.
		/// </summary>
		internal bool GetAlias(EnumConstant Printer, ref double Endtime, double ShortcutKey)
		{
			if (Printer == null)
			{
				return false;
			}
			if (!Printer.DebuggeeState)
			{
				if (Printer.EventName)
				{
					Endtime = Runnable.Top + Runnable.Bottom - Endtime - ShortcutKey;
				}
				return true;
			}
			return false;
		}
		 
		internal double ReadNewLines(EnumConstant SomeBool, EnumConstant VirtualPaths, double XapFile, double FaultedReason)
		{
			if (!GetAlias(SomeBool, ref XapFile, FaultedReason))
			{
				GetAlias(VirtualPaths, ref XapFile, FaultedReason);
			}
			return XapFile;
		}

		internal void Whitespace2(EnumConstant HttpEndPoint, EnumConstant DateEntered, ref TUIRectangle ListenPort)
		{
			// The rectangle is moved in place and keeps its size.
			ListenPort.X = ComputeSHA256(HttpEndPoint, DateEntered, ListenPort.Left, ListenPort.Width);
			ListenPort.Y = ReadNewLines(HttpEndPoint, DateEntered, ListenPort.Top, ListenPort.Height);
		}

		internal void PartialScope(EnumConstant ByKeyword, EnumConstant AnotherThing, ref TUIRectangle CreatedForm, ref double[] PrefixText, ref double[] InToken, LabelsRange FormattingMode, double Evaluated, double Journal)
		{
			// The Y shift is recorded so every InToken entry moves by the same amount as the
			// rectangle.
			double y = CreatedForm.Y;
			CreatedForm.Y = ReadNewLines(ByKeyword, AnotherThing, CreatedForm.Y, CreatedForm.Height);
			for (int i = 0; i < InToken.Length; i++)
			{
				InToken[i] += CreatedForm.Y - y;
			}
			// Each PrefixText x is mirrored with its own width taken from the matching
			// FormattingMode entry, so FormattingMode needs at least as many entries as
			// PrefixText.
			for (int j = 0; j < PrefixText.Length; j++)
			{
				PrefixText[j] = ComputeSHA256(ByKeyword, AnotherThing, PrefixText[j], FormattingMode[j].InputLength * Journal - FormattingMode[j].TokenParameter * Evaluated);
			}
			CreatedForm.X = ComputeSHA256(ByKeyword, AnotherThing, CreatedForm.X, CreatedForm.Width);
		}

		internal void GenerateProcId(EnumConstant Hierarchical, EnumConstant CurrentLayer, TUIBrush ErrorMessages, TUIRectangle HasArglist)
		{
			Reduce.GetJobDetail(ErrorMessages, ComputeSHA256(Hierarchical, CurrentLayer, HasArglist.Left, HasArglist.Width), ReadNewLines(Hierarchical, CurrentLayer, HasArglist.Top, HasArglist.Height), HasArglist.Width, HasArglist.Height);
		}

		internal void CompileImpl(EnumConstant IsWarning, EnumConstant SomeDate, TUIBrush Object2, double ToExpression, double ChannelName, double Height, double IsMacro)
		{
			Reduce.GetJobDetail(Object2, ComputeSHA256(IsWarning, SomeDate, ToExpression, Height), ReadNewLines(IsWarning, SomeDate, ChannelName, IsMacro), Height, IsMacro);
		}

		internal void LastError(EnumConstant Person, EnumConstant TypeMap, TUIPen SomeField2, TUIBrush Translator, double IsSized, double Optimization, double ContentToShow, double Pathname)
		{
			Reduce.IoCConstruct(SomeField2, Translator, ComputeSHA256(Person, TypeMap, IsSized, ContentToShow), ReadNewLines(Person, TypeMap, Optimization, Pathname), ContentToShow, Pathname);
		}

		internal void SomeMethod(EnumConstant SpecificName, EnumConstant CustomerId, TUIImage AppDomains, double Hasher, double ProgressDialog, double AInteger, double PersistCommit)
		{
			if (AppDomains == null)
			{
				return;
			}
			// A null image draws nothing; otherwise the whole image is the source and the mirrored
			// rectangle is the target.
			Reduce.FindAll(AppDomains, new TUIRectangle(ComputeSHA256(SpecificName, CustomerId, Hasher, AInteger), ReadNewLines(SpecificName, CustomerId, ProgressDialog, PersistCommit), AInteger, PersistCommit), new TUIRectangle(0.0, 0.0, AppDomains.Width, AppDomains.Height), -1L, 0, 65536, 0, TUIColor.Empty, null);
		}

		internal void AfterScenario(EnumConstant LocationsBag, EnumConstant IncrementValue, TUIPen FooBar, double TranslationKey, double Value5, double OnCommitted, double PrimaryAddress)
		{
			// Line endpoints are mirrored with zero width and height, as points.
			Reduce.FixupElement(FooBar, ComputeSHA256(LocationsBag, IncrementValue, TranslationKey, 0.0), ReadNewLines(LocationsBag, IncrementValue, Value5, 0.0), ComputeSHA256(LocationsBag, IncrementValue, OnCommitted, 0.0), ReadNewLines(LocationsBag, IncrementValue, PrimaryAddress, 0.0));
		}

		internal void CheckIn(EnumConstant MaxForwards, EnumConstant Value4, string ConnectFailure, TUIFont IncludeMdc, TUIBrush TheCookie, double ViewModelPath, double NullByteArray, double Postcode, double MaxEvents)
		{
			// The vertical mirror gets -MaxEvents as its height, so MaxEvents is added to the
			// mirrored y instead of subtracted.
			Reduce.Lookup(ConnectFailure, IncludeMdc, TheCookie, ComputeSHA256(MaxForwards, Value4, ViewModelPath, Postcode), ReadNewLines(MaxForwards, Value4, NullByteArray, -MaxEvents));
		}

		internal void TestNotEquals(EnumConstant LastResult, EnumConstant IsPointer, TUIPen Headliner, TUIBrush OtherValue, TPointF[] IsPaused)
		{
			TPointF[] array = IsPaused;
			// The array is copied only when either constant enables mirroring; otherwise the
			// caller's array reaches Reduce as is.
			if ((LastResult != null && LastResult.EventName) || (IsPointer != null && IsPointer.EventName))
			{
				array = new TPointF[IsPaused.Length];
				for (int i = 0; i < IsPaused.Length; i++)
				{
					array[i] = new TPointF(ComputeSHA256(LastResult, IsPointer, IsPaused[i].X, 0.0), ReadNewLines(LastResult, IsPointer, IsPaused[i].Y, 0.0));
				}
			}
			Reduce.DeleteStream(Headliner, OtherValue, array);
		}

		internal void AsJEnumerable(EnumConstant IsDesktopWin32, EnumConstant IndentChar, TUIPen LayoutName, TUIBrush AutoFlush, TPointF[] ErrorReporting)
		{
			TPointF[] array = ErrorReporting;
			if ((IsDesktopWin32 != null && IsDesktopWin32.EventName) || (IndentChar != null && IndentChar.EventName))
			{
				array = new TPointF[ErrorReporting.Length];
				for (int i = 0; i < ErrorReporting.Length; i++)
				{
					array[i] = new TPointF(ComputeSHA256(IsDesktopWin32, IndentChar, ErrorReporting[i].X, 0.0), ReadNewLines(IsDesktopWin32, IndentChar, ErrorReporting[i].Y, 0.0));
				}
			}
			Reduce.AddCandidate(LayoutName, AutoFlush, array);
		}

		internal void GetDirective(EnumConstant HostScreen, EnumConstant Public, TUIPen SourceCodeLine, TPointF[] OperatorToken)
		{
			TPointF[] array = OperatorToken;
			if ((HostScreen != null && HostScreen.EventName) || (Public != null && Public.EventName))
			{
				array = new TPointF[OperatorToken.Length];
				for (int i = 0; i < OperatorToken.Length; i++)
				{
					array[i] = new TPointF(ComputeSHA256(HostScreen, Public, OperatorToken[i].X, 0.0), ReadNewLines(HostScreen, Public, OperatorToken[i].Y, 0.0));
				}
			}
			Reduce.GetSlug(SourceCodeLine, array);
		}
	}
}
