/*
 * A token holding four stored coordinates, two ints and two shorts, each paired with its own flag.
 * Evaluate and ReadResolution turn these into positions with NotJson3 and Intersects, check them
 * with LessThanTest, and return ErrRef on any failure. Reload and ReadTestData compare shifted
 * values from four helpers against an inserted or deleted range. They then either mark the token
 * through DeleteAsync or move stored values with the GetIntensity wrappers.
 */
using System;

namespace FlexCel.Core
{
	internal class ExceptionInfo : HardEncoder 
	{
		/// <summary>
		/// Pairing used everywhere below: OrgRead with Lookup, Google with DefaultValues,
		/// SecurityType with Dockable, ResultFoo with HasYOffset.
		/// </summary>
		internal int OrgRead;
		internal int SecurityType;		
		internal short Google;
		internal short ResultFoo;
		internal bool Lookup;
		internal bool DefaultValues;
		internal bool Dockable;
		internal bool HasYOffset;

		/// <summary>
		/// Arguments are not in field order: the third and seventh fill the short fields, and the
		/// casts truncate values outside the short range. TestNoLock must pass its values in this
		/// same order.
		/// </summary>
		internal ExceptionInfo(TParsedTokenKind ImportsClauses, int IsThreadSafe, int AnotherThing, bool DefaultCreator, bool OnDeserialized, int FooBar, int GREETING, bool Relatives, bool EnableSsl):
			base(0, ImportsClauses)
		{
			OrgRead = IsThreadSafe;
			Google = (short)AnotherThing;
			Lookup = DefaultCreator;
			DefaultValues = OnDeserialized;
			SecurityType = FooBar;
			ResultFoo = (short)GREETING;
			Dockable = Relatives;
			HasYOffset = EnableSsl;
		}

		internal override object Evaluate(TParsedTokenList NewEndTime, TFormulaCellContext PolicyUrl, TRangeAggregator LoggingRules, TEvalState ActiveDocument, TEvaluationId Service)
		{
			// Each value's flag goes in twice to NotJson3 or Intersects, and both LessThanTest
			// checks must pass before OnFailed receives the four results, each plus 1.
			if (GetRowType()) return TFlxFormulaErrorValue.ErrRef;

			int r1 = NotJson3(OrgRead, Lookup, Lookup, PolicyUrl);
			int r2 = Intersects(Google, DefaultValues, DefaultValues, PolicyUrl);
			int c1 = NotJson3(SecurityType, Dockable, Dockable, PolicyUrl);
			int c2 = Intersects(ResultFoo, HasYOffset, HasYOffset, PolicyUrl);
			if (!LessThanTest(PolicyUrl, PolicyUrl.Sheet, r1, r2)) return TFlxFormulaErrorValue.ErrRef;
			if (!LessThanTest(PolicyUrl, PolicyUrl.Sheet, c1, c2)) return TFlxFormulaErrorValue.ErrRef;

			return LoggingRules.OnFailed(PolicyUrl, "", PolicyUrl.Sheet, PolicyUrl.Sheet, r1 + 1, r2 + 1, c1 +1, c2 + 1, ActiveDocument, Service);
		}
		
		internal override object ReadResolution(TParsedTokenList SubFlowMode, TFormulaCellContext SpaRoom1, TEvalState IsUnmanaged, TEvaluationId NormalMode)
		{
			if (GetRowType()) return TFlxFormulaErrorValue.ErrRef;

			int r1 = NotJson3(OrgRead, Lookup, Lookup, SpaRoom1);
			int r2 = Intersects(Google, DefaultValues, DefaultValues, SpaRoom1);
			int c1 = NotJson3(SecurityType, Dockable, Dockable, SpaRoom1);
			int c2 = Intersects(ResultFoo, HasYOffset, HasYOffset, SpaRoom1);
			if (!LessThanTest(SpaRoom1, SpaRoom1.Sheet, r1, r2)) return TFlxFormulaErrorValue.ErrRef;
			if (!LessThanTest(SpaRoom1, SpaRoom1.Sheet, c1, c2)) return TFlxFormulaErrorValue.ErrRef;

            // The first TCellRef is built from r1 and r2, the second from c1 and c2, each plus 1
            // and on the context's sheet.
            return new []{new TCellRef(SpaRoom1.Workbook, SpaRoom1.Sheet, r1 + 1, r2 + 1),
                new TCellRef(SpaRoom1.Workbook, SpaRoom1.Sheet, c1 + 1, c2 + 1)};
		}
		
		
		internal override bool GetCursorPos(TParsedToken AttributeCount)
		{	
			// The tokens are equal only when the base comparison agrees, the other token is an
			// ExceptionInfo, and all eight fields match.
			if (!base.GetCursorPos(AttributeCount)) return false;
			ExceptionInfo other = AttributeCount as ExceptionInfo;
			if (other == null) return false;

			if (other.OrgRead != OrgRead
				||other.Google !=Google
				||other.Lookup !=Lookup
				||other.DefaultValues!=DefaultValues
				||other.SecurityType !=SecurityType
				||other.ResultFoo !=ResultFoo
				||other.Dockable !=Dockable
				||other.HasYOffset !=HasYOffset
				)
            {
				return false;
            }
            return true;
		}
		
		/// <summary>
		/// Each of these four helpers passes one stored value, its flag twice and an offset to
		/// InState or GetStackTrace.
		/// </summary>
		internal int Invalidate(int MemberContext)
		{
			return InState(OrgRead, Lookup, Lookup, MemberContext, 0);
		}

		internal int PushColor(int RecreateState)
		{
			return GetStackTrace(Google, DefaultValues, DefaultValues, RecreateState, 0);
		}
		
		internal int ConvertToBson(int StartsWithAny)
		{
			return InState(SecurityType, Dockable, Dockable, StartsWithAny, 0);
		}

		internal int ArrayMarshaler(int CityType)
		{
			return GetStackTrace(ResultFoo, HasYOffset, HasYOffset, CityType, 0);
		}
		
	
		internal override void DeleteAsync()
		{
			if (GetRowType()) return;
			BloggerTab = (TParsedTokenKind)((int)BloggerTab + 6);
		}
		
	
		internal void BuilderField(int MailService,int UndoPrimitives, int Address2, bool CurrentField)
		{
			GetIntensity(ref OrgRead, MailService, UndoPrimitives, Address2, CurrentField);
		}

        
		internal void ShowWebPage(int SourceCodeLine, int IsCapped, int DateFormat, bool IsAllDay)
		{
			// Google is a short, so it is copied into an int for the ref call and then cast back,
			// which truncates any result outside the short range.
			int pRow1 = Google;
			GetIntensity(ref pRow1, SourceCodeLine, IsCapped, DateFormat, IsAllDay);
			Google = (short)pRow1;
		}

		internal void EnumEventProps(int HalfAnHour, int Co2emission, int RemainingSeats, bool FontColor)
		{
			GetIntensity(ref SecurityType, HalfAnHour, Co2emission, RemainingSeats, FontColor);
		}

		internal void FuncForWrapper(int HasNestedTypes, int BreakAfter, int AsyncAwait, bool WholeWords)
		{
			int pCol1 = ResultFoo;
			GetIntensity(ref pCol1, HasNestedTypes, BreakAfter, AsyncAwait, WholeWords);
			ResultFoo = (short)pCol1;
		}

		internal void Reload(int Denominator, int IsTrue, TXlsCellRange IsOnlyOneWord)
		{
			// With QueueId true, the adjustment runs only when both Lookup and Dockable are set;
			// ReadTestData has no such early exit.
			if (QueueId && (!Lookup || !Dockable)) return;

			if (Invalidate(Denominator) >= IsOnlyOneWord.Top)
			{
				// The sign of IsTrue sets the threshold. With Top 10 and RowCount 3, IsTrue -1
				// tests for a value below 13, and IsTrue 1 tests for a value below 7.
				if (ConvertToBson(Denominator) < IsOnlyOneWord.Top + IsOnlyOneWord.RowCount * -IsTrue)
				{
					//remove row
					DeleteAsync();
				}
				else
				{
					BuilderField(IsOnlyOneWord.Top, Math.Max(IsOnlyOneWord.Top - Invalidate(Denominator), IsTrue * IsOnlyOneWord.RowCount), FlxConsts.Max_Rows, false); //Hide cref to rows up to our inserted range, starting at our first row.
					if (ConvertToBson(Denominator) < FlxConsts.Max_Rows)
					{
						EnumEventProps(IsOnlyOneWord.Top, IsTrue * IsOnlyOneWord.RowCount, FlxConsts.Max_Rows, false); // Hide from our last row + 1 of range, to max_rows
					}
				}
			}
			else
			{
				// In this branch, values at or past FlxConsts.Max_Rows are left alone.
				if (ConvertToBson(Denominator) >= FlxConsts.Max_Rows) return;
				if (ConvertToBson(Denominator) >= IsOnlyOneWord.Top)//We are over the top of our range, shorten cref to end up before the error.
				{
					EnumEventProps(IsOnlyOneWord.Top, Math.Max(IsOnlyOneWord.Top - ConvertToBson(Denominator) -1, IsTrue * IsOnlyOneWord.RowCount), FlxConsts.Max_Rows, false);
				}
			}
		}

		internal void ReadTestData(int PrivateRead, int NewEndDate, TXlsCellRange Symbol)
		{
			if (PushColor(PrivateRead) >= Symbol.Left)
			{
				if (ArrayMarshaler(PrivateRead) < Symbol.Left + Symbol.ColCount * -NewEndDate)
				{
					//remove column
					DeleteAsync();
				}
				else
				{
					ShowWebPage(Symbol.Left, Math.Max(Symbol.Left - PushColor(PrivateRead), NewEndDate * Symbol.ColCount), FlxConsts.Max_Columns, false); //Hide cref to cols up to our inserted range, starting at our first col.
					if (ArrayMarshaler(PrivateRead) < FlxConsts.Max_Columns)
					{
						FuncForWrapper(Symbol.Left, NewEndDate * Symbol.ColCount, FlxConsts.Max_Columns, false); // Hide from our last col + 1 of range, to max_Cols
					}
				}
			}
			else
			{
				if (ArrayMarshaler(PrivateRead) >= FlxConsts.Max_Columns) return;

				if (ArrayMarshaler(PrivateRead) >= Symbol.Left)//We are over the top of our range, shorten cref to end up before the error.
				{
					FuncForWrapper(Symbol.Left, Math.Max(Symbol.Left - ArrayMarshaler(PrivateRead) -1, NewEndDate * Symbol.ColCount), FlxConsts.Max_Columns, false);
				}
			}
		}

        internal override TParsedToken TestNoLock()
		{
			// The copy takes the current kind and all eight fields, in constructor order.
			return new ExceptionInfo(BloggerTab, OrgRead, Google, Lookup, DefaultValues, SecurityType, ResultFoo, Dockable, HasYOffset);
		}
	}

}
