/*
 * Holds a record over a rectangular cell range together with a parsed formula, built either from
 * raw record bytes or from a range plus a token list. TestAdd writes it at a given row and column,
 * keeping only the range's height and width. NestedType, VerifyBlobMD5 and GetPart pass the token
 * list to QnAMakerModule, and report token errors as bad formulas at 1-based positions.
 * DeleteFold2 evaluates the formula once per key, caches the result as an array and detects
 * re-entry.
 */
using System;

namespace FlexCel.XlsAdapter
{
	internal class LogFactory : ContinueType
	{

		#region Variables
		internal FlexCel.Core.ReadAllEvents AsKeywordRole;
		/// <summary>
		/// Record id written by TestAdd and returned by Value2fff.
		/// </summary>
		internal ushort DwLowDateTime;

		/// <summary>
		/// Cached evaluation result, always two-dimensional; a scalar result is wrapped in a 1x1
		/// array.
		/// </summary>
		internal object[,] CodeWScope;
        /// <summary>
        /// Key of the last finished evaluation; a matching key returns CodeWScope without
        /// evaluating again.
        /// </summary>
        internal CodeBlockEntry Pluralizer;
        /// <summary>
        /// Key of the evaluation in progress. It is set before evaluating and reset to 0 after, so
        /// a re-entrant call with the same key can be detected.
        /// </summary>
        internal CodeBlockEntry SatFactor;

		private readonly int FloorTypeName;
		private readonly int SendSignal;
		private readonly int DiskFull;
		private readonly int Opacity;

		/// <summary>
		/// Four bytes copied from offset 8. The range constructor leaves this null, and then
		/// TestAdd writes four zero bytes instead.
		/// </summary>
		private readonly byte[] PromptNow;
        internal ushort DbgEnd;
		#endregion

		#region Static Methods
		/// <summary>
		/// Reads rows at offsets 0 and 2, single-byte columns at 4 and 5, DbgEnd at 6, PromptNow
		/// from bytes 8 to 11, and the token length at 12. Tokens start at 14.
		/// </summary>
		private LogFactory(ReflectBlendOp RecordLines2, int RecordLines4, byte[] Lines, FlexCel.Core.RouteParameter Lines2)
		{
			DwLowDateTime = checked((ushort)RecordLines4);
			FloorTypeName = FlexCel.Core.TableHeap.ResponseRead(Lines, 0);
			SendSignal = FlexCel.Core.TableHeap.ResponseRead(Lines, 2);
			DiskFull = Lines[4];
			Opacity = Lines[5];
			DbgEnd = checked((ushort)FlexCel.Core.TableHeap.ResponseRead(Lines, 6));

			PromptNow = new byte[4];
			Array.Copy(Lines, 8, PromptNow, 0, PromptNow.Length);

			bool svalid, RecordLines6;
			AsKeywordRole = QnAMakerModule.MissingJson(RecordLines2, -1, -1, Lines, 14, FlexCel.Core.TableHeap.ResponseRead(Lines, 12), false, Lines2, out svalid, out RecordLines6);
		}

		internal static LogFactory TestMaxUtc(ReflectBlendOp ArrowVisible, int Schedules, byte[] LineId, FlexCel.Core.RouteParameter UriToNameData)
		{
			return new LogFactory(ArrowVisible, Schedules, LineId, UriToNameData);
		}
		#endregion


		/// <summary>
		/// Builds from a range and a token list; PromptNow stays null.
		/// </summary>
		internal LogFactory(int IsSharedKey, FlexCel.Core.TXlsCellRange UserMapper, FlexCel.Core.ReadAllEvents TriggerKey, int Address2)
		{
			AsKeywordRole = TriggerKey;
			DwLowDateTime = checked((ushort)IsSharedKey);
			FloorTypeName = UserMapper.Top;
			SendSignal = UserMapper.Bottom;
			DiskFull = UserMapper.Left;
			Opacity = UserMapper.Right;
			DbgEnd = checked((ushort)Address2);
		}


		internal override int Value2fff
		{
			get { return DwLowDateTime; }
		}

        /// <summary>
        /// Passes zeros for TestGenerate's RecordLines2 and Lines6. VerifyBlobMD5 passes zeros for
        /// IsDisp and Option instead.
        /// </summary>
        internal void NestedType(int X1, int Y1, int SqlConnection, int Option, SampleDialog TappedWhen, FlexCel.Core.TXlsCellRange TrackBalanceUpdates)
		{
            TestGenerate(X1, Y1, TrackBalanceUpdates, 0, 0, SqlConnection, Option, TappedWhen);
		}

        internal void VerifyBlobMD5(int SuperCat, int Fil, FlexCel.Core.TXlsCellRange Filter, int IsOverride, int IsDisp, SampleDialog IsSimple)
		{
            TestGenerate(SuperCat, Fil, Filter, IsOverride, IsDisp, 0, 0, IsSimple);
		}

        /// <summary>
        /// An ETokenException is reported as ErrBadFormula with X1 and Y1 made 1-based, so 0 and 4
        /// become 1 and 5.
        /// </summary>
        private void TestGenerate(int X1, int Y1, FlexCel.Core.TXlsCellRange Filter, int RecordLines2, int Lines6, int IsDisp, int Option, SampleDialog ToSchedule)
		{
			try
			{
                QnAMakerModule.Colours(AsKeywordRole, Filter, X1, Y1, RecordLines2, Lines6, IsDisp, Option, ToSchedule, true, null);
			}
            catch (ETokenException E)
			{
				PartialInvoker.BinaryGcd(XlsErr.ErrBadFormula, X1 + 1, Y1 + 1, E.Token);
			}
		}

        internal void GetPart(int RecordLines2, int Lines, FlexCel.Core.TXlsCellRange Lines3, int DatetimeV2, int Lines5, SampleDialog CurrentId)
		{
            TypedCreate(RecordLines2, Lines, Lines3, DatetimeV2, Lines5, CurrentId);
		}

        private void TypedCreate(int RecordLines2, int Lines, FlexCel.Core.TXlsCellRange Lines3, int Lines4, int Lines5, SampleDialog Lines6)
		{
			try
			{
                QnAMakerModule.Simplify(AsKeywordRole, Lines3, RecordLines2, Lines, Lines4, Lines5, Lines6, null);
			}
            catch (ETokenException E)
			{
				PartialInvoker.BinaryGcd(XlsErr.ErrBadFormula, RecordLines2 + 1, Lines + 1, E.Token);
			}
		}

		/// <summary>
		/// Inclusive counts: rows 3 to 7 give 5, and a single-column range gives 1.
		/// </summary>
		internal int HasCreatorMaps { get { return checked(SendSignal - FloorTypeName + 1); } }
		internal int DefaultStatus { get { return checked(Opacity - DiskFull + 1); } }

		/// <summary>
		/// The generic write always raises an internal error; TestAdd writes instead, because it
		/// needs the target row and column.
		/// </summary>
		internal override void ReadMethod(ComponentDTO RecordLines2, OutputBehavior RecordLines4, int Lines)
		{
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
		}

		/// <summary>
		/// Example: Lines2 10, HasCreatorMaps 3, Lines4 2 and DefaultStatus 4 write rows 10 and 12,
		/// then 2 + (5 &lt;&lt; 8) = 1282, with the first column in the low byte.
		/// </summary>
		internal void TestAdd(ComponentDTO RecordLines, int Lines2, int Lines4, OutputBehavior Lines5)
		{
			RecordLines.NormalizeLine(DwLowDateTime, checked((ushort)WriteJson()));
			RecordLines.SlopesEqual(checked((ushort)Lines2));
			RecordLines.SlopesEqual(checked((ushort)(Lines2 + HasCreatorMaps - 1)));
			RecordLines.SlopesEqual(checked((ushort)(Lines4 + ((Lines4 + DefaultStatus - 1) << 8))));
			RecordLines.SlopesEqual(DbgEnd);

			// Four zero bytes replace PromptNow when it is null or when Pluralizer equals the
			// library's BoolValue.
			if (Pluralizer == Lines5.Library.GotoRemoval.CbRange.BoolValue || PromptNow == null) RecordLines.SetupBase(new byte[4], 4);
			else RecordLines.SetupBase(PromptNow, PromptNow.Length);
			QnAMakerModule.SetRVA(Lines5.ActiveEvals.IsMainAssembly, RecordLines, FuncBuilder.HandlerType, AsKeywordRole, true);
		}

		/// <summary>
		/// The clone gets its token list from UpdateContents and an empty evaluation cache, so it
		/// evaluates again instead of returning the original's result.
		/// </summary>
		protected override ContinueType GetSpanSafe(SampleDialog RecordLines2)
		{
			LogFactory S1 = (LogFactory)MemberwiseClone();
			S1.AsKeywordRole = AsKeywordRole.UpdateContents();
			S1.Pluralizer = (CodeBlockEntry)0;
			S1.SatFactor = (CodeBlockEntry)0;
			S1.CodeWScope = null;
			return S1;
		}

		private void SetMin(FlexCel.Core.TFlxFormulaErrorValue Lines)
		{
			CodeWScope = new object[1, 1];
			CodeWScope[0, 0] = Lines;
		}

        /// <summary>
        /// A call made while the same key is being evaluated gets ErrRef.
        /// </summary>
        internal object[,] DeleteFold2(FlexCel.Core.DateTimeUtils Lines2, FlexCel.Core.ArgModel Lines3, FlexCel.Core.ComplexItem Lines4, CodeBlockEntry Lines5)
		{
			if (Pluralizer == Lines5) return CodeWScope;
			if (SatFactor == Lines5) { SetMin(FlexCel.Core.TFlxFormulaErrorValue.ErrRef); return CodeWScope; }
			SatFactor = Lines5;

			// FlexCelException gives ErrNA, FormatException and ArithmeticException give ErrValue,
			// and ArgumentOutOfRangeException gives ErrNum. The error is then cached like a normal
			// result.
			try
			{
                object RecordLines3 = AsKeywordRole.ExceptionTest4(Lines2, Lines3, Lines4);
                CodeWScope = RecordLines3 as object[,];
				if (CodeWScope == null)
				{
					CodeWScope = new object[1, 1];
                    CodeWScope[0, 0] = RecordLines3;
				}
			}
			catch (FlexCel.Core.FlexCelException)
			{
				SetMin(FlexCel.Core.TFlxFormulaErrorValue.ErrNA);
			}
			catch (FormatException)
			{
				SetMin(FlexCel.Core.TFlxFormulaErrorValue.ErrValue);
			}
			catch (ArithmeticException)
			{
				SetMin(FlexCel.Core.TFlxFormulaErrorValue.ErrValue);
			}
			catch (ArgumentOutOfRangeException)
			{
				SetMin(FlexCel.Core.TFlxFormulaErrorValue.ErrNum);
			}

			// Clearing the in-progress key and recording Lines5 makes the next call with this key
			// hit the cache.
			SatFactor = (CodeBlockEntry)0;
			Pluralizer = Lines5;
			return CodeWScope;
		}

		/// <summary>
		/// 14 is the offset where the byte constructor finds the tokens; AfterMap adds the token
		/// size.
		/// </summary>
		internal override int WriteJson()
		{
			return checked(14 + QnAMakerModule.AfterMap(AsKeywordRole, FuncBuilder.HandlerType));
		}

		internal override int GetLookupName()
		{
			return checked(WriteJson() + 4);
		}
	}
}
