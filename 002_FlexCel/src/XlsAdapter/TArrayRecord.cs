/*
 * Holds an array formula together with the cell range it fills, its option word and the four bytes
 * of its last stored result. It is built either from raw record bytes or from a range and an
 * already parsed formula. The three public entry points GetSetPublic, CreateHash and
 * HandleContains pass the formula and a range to PixelateEffect, and any token error comes back as
 * a bad-formula error. ClassFinish evaluates the formula once per recalc counter, caches the
 * result and catches re-entry. OraclePaging writes the record, since SaveToStream only throws.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region TArrayRecord
	/// <summary>
	/// The ARRAY record (545): the formula of an array range, the range it fills, its options and the
	/// result of its last evaluation.
	/// </summary>
	internal class TArrayRecord: TBaseRecord
	{
		#region Variables
		internal TParsedTokenList AdminDb;
		internal ushort TraceLevel;
		/// <summary>
		/// Result of the last evaluation, always kept as a 2D array; a single value is wrapped as
		/// 1x1.
		/// </summary>
		internal object[,] CurrentPos;
		/// <summary>
		/// Counter of the last finished evaluation, while CopyIdElement holds the counter of one
		/// still running; 0 in either means none.
		/// </summary>
		internal TRecalcCounter Hostname = (TRecalcCounter)(ushort)0;
		internal TRecalcCounter CopyIdElement = (TRecalcCounter)(ushort)0;

		//From here they are compiled in the token
		private readonly int IsSingleProc;
		private readonly int FakeDnsIpsCmd;
		private readonly int FeedReader;
		private readonly int FooBar;
		/// <summary>
		/// The four result bytes read from the file; the range constructor leaves this null.
		/// </summary>
		private readonly byte[] ExcExpr;
		internal ushort StateListen;
		#endregion

		#region Constructors
		/// <summary>
		/// Byte layout: 0-1 top row, 2-3 bottom row, byte 4 left column, byte 5 right column, 6-7
		/// options, 8-11 result bytes, 12-13 formula length, and the formula from byte 14.
		/// </summary>
		private TArrayRecord(TNameList FunctionToken, int AutoCreate, byte[] CurrentIndent, TTokenCache IsMasterResult)
		{
			// The checked cast throws OverflowException for an id above 65535.
			TraceLevel = checked((ushort)AutoCreate);
			IsSingleProc = FlexCel.Core.ByteArrayConverter.GetUInt16(CurrentIndent, 0);
			FakeDnsIpsCmd = FlexCel.Core.ByteArrayConverter.GetUInt16(CurrentIndent, 2);
			FeedReader = (int)CurrentIndent[4];
			FooBar = (int)CurrentIndent[5];
			StateListen = checked((ushort)FlexCel.Core.ByteArrayConverter.GetUInt16(CurrentIndent, 6));
			ExcExpr = new Byte[4];
			Array.Copy(CurrentIndent, 8, ExcExpr, 0, checked(ExcExpr.Length));

			bool Volatile, Array1D;
			// The Volatile and Array1D outputs are not used.
			AdminDb = PixelateEffect.TestJavaScript(FunctionToken, -1, -1, CurrentIndent, 14, FlexCel.Core.ByteArrayConverter.GetUInt16(CurrentIndent, 12), false, IsMasterResult, out Volatile, out Array1D);
		}

		internal static TArrayRecord CompleteItem(TNameList Iterators, int  MappedType, byte[] RetentionDays, TTokenCache DailyToken)
		{
			return new TArrayRecord(Iterators, MappedType, RetentionDays, DailyToken);
		}

		internal TArrayRecord(int RawDocuments, TXlsCellRange TargetPort, TParsedTokenList CountryType, int PreviousPath)
		{
			AdminDb = CountryType;
			TraceLevel = checked((ushort)RawDocuments);
			IsSingleProc = TargetPort.Top;
			FakeDnsIpsCmd = TargetPort.Bottom;
			FeedReader = TargetPort.Left;
			FooBar = TargetPort.Right;
			StateListen = checked((ushort)PreviousPath);
		}
		#endregion

		#region Properties

		internal override int RecordId
		{
			get {return checked((int)TraceLevel);}
		}

		internal void GetSetPublic(int NetworkWrites, int AllAfter, int VisualTop, int SafeMode, TCopyContext ServiceUris, TXlsCellRange BuiltInClient)
		{
			PromptToHandle(NetworkWrites, AllAfter, BuiltInClient, 0, 0, VisualTop, SafeMode, ServiceUris);
		}

		internal void CreateHash(int TopFrames, int RouteIterator, TXlsCellRange DataType, int YadisLocation, int BodyEnd, TCopyContext TabStrip)
		{
			PromptToHandle(TopFrames, RouteIterator, DataType, YadisLocation, BodyEnd, 0, 0, TabStrip);
		}

		/// <summary>
		/// GetSetPublic sets the sixth and seventh numbers to 0, and CreateHash sets the fourth and
		/// fifth to 0.
		/// </summary>
		private void PromptToHandle(int INCREASING, int NewStartDate, TXlsCellRange DeltaSinceLast, int ReturnToUrl, int ListName, int DateTimeValue, int MoreOptions, TCopyContext ToolLayer)
		{
			try
			{
				PixelateEffect.AddAcceptType(AdminDb, DeltaSinceLast, INCREASING, NewStartDate, ReturnToUrl, ListName, DateTimeValue, MoreOptions, ToolLayer,
					true, null);
			}
			catch (ETokenException ex)
			{
				// The token error is rethrown with the first two arguments made 1-based, so 0 and
				// 4 are reported as 1 and 5.
				XlsMessages.ThrowException(XlsErr.ErrBadFormula, checked(1 + INCREASING), checked(1 + NewStartDate), ex.Token);
			}		
		}

		internal void HandleContains(int Checkout, int EndKey, TXlsCellRange Bodies, int RichStatus, int WriterSettings, TCopyContext InitCount)
		{
			IsLoginRequest(Checkout, EndKey, Bodies, RichStatus, WriterSettings, InitCount);
		}

		private void IsLoginRequest(int SASToken, int TextLength, TXlsCellRange DocComment, int RequestGender, int StatusBarText, TCopyContext OfficeLocation)
		{
			try
			{
				PixelateEffect.ShiftLeftTest(AdminDb, DocComment, SASToken, TextLength, RequestGender, StatusBarText, OfficeLocation, null);
			}
			catch (ETokenException ex)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadFormula, checked(1 + SASToken), checked(1 + TextLength), ex.Token);
			}		
		}
		#endregion
		
		/// <summary>
		/// Row count including both ends: rows 2 to 4 give 3.
		/// </summary>
		internal int z3c06baa0048e485e8fdcf197c8c15331 {get {return checked(FakeDnsIpsCmd - IsSingleProc + 1);}}
		internal int h10d8711153cf4cb6b38a0bc352d2ed7a {get {return checked(FooBar - FeedReader + 1);}}

		internal override void SaveToStream(IXlsStreamWriter SnapshotTime, TSaveData MoveTimeSpan, int HttpOnly)
		{
			// Throws an internal error every time, because writing needs the target offsets and
			// save data that OraclePaging takes.
			FlxMessages.ThrowException(FlxErr.ErrInternal);
		}

		internal void OraclePaging(IXlsStreamWriter SourceTypes, int IsNotNull, int DateRangeType, TSaveData CallLocation)
		{
			SourceTypes.MakeVariable(TraceLevel, checked((ushort)TotalDataSize()));
			SourceTypes.ExpandNodes(checked((ushort)IsNotNull));
			// The last row is moved by the same offset: start 10 with 3 rows gives 12.
			SourceTypes.ExpandNodes(checked((ushort)(IsNotNull + z3c06baa0048e485e8fdcf197c8c15331 - 1)));
			// First column in the low byte, last column in the high byte: start 1 with 3 columns
			// gives 1 + (3 << 8) = 0x0301. The checked casts throw if either value goes out of
			// range.
			SourceTypes.ExpandNodes(checked((ushort)((DateRangeType + (checked((DateRangeType + h10d8711153cf4cb6b38a0bc352d2ed7a - 1) << 8))))));
			SourceTypes.ExpandNodes(StateListen);

			if (Hostname == CallLocation.Placemark.FindContact.HandlePackage.Lock || ExcExpr == null)  //Constant (Constants cannot recalc) or expression that was not recalculated.
			{
				// Also covers records built from a range, where ExcExpr is null.
				SourceTypes.CreatePush(new Byte[4], 4);

			}
			else
			{
				SourceTypes.CreatePush(ExcExpr, ExcExpr.Length);
			}

			// The formula tokens follow the 14-byte header.
			PixelateEffect.CanProcess4(CallLocation.EndXPos.Names, SourceTypes, TFormulaKind.Receiver, AdminDb, true);
		}

		/// <summary>
		/// Gives the copy its own formula through Reshow and an empty cache, so evaluating one
		/// copy never reuses results from the other.
		/// </summary>
		protected override TBaseRecord DoCopy(TCopyContext HasInput)
		{
			TArrayRecord Result = (TArrayRecord)MemberwiseClone();
			Result.AdminDb = AdminDb.Reshow();
			Result.Hostname = (TRecalcCounter)(ushort)0;
			Result.CopyIdElement = (TRecalcCounter)(ushort)0;
			Result.CurrentPos = null;
			return Result;
		}

		private void ReadMethod(TFlxFormulaErrorValue Regular)
		{
			CurrentPos = new object[1,1];
			CurrentPos[0,0] = Regular;
		}

		internal object[,] ClassFinish(TFormulaCellContext WriteRole, FlexCel.Core.TEvalState LastSegment, TEvaluationId RemovePrefix, TRecalcCounter IsPolymorphic)
		{
			if (Hostname == IsPolymorphic)
			{
				return CurrentPos;
			}
			// If this id is still marked as in progress, the call re-entered its own evaluation,
			// so #REF! is stored and returned.
			if (CopyIdElement == IsPolymorphic)
			{
				ReadMethod(TFlxFormulaErrorValue.ErrRef);
				return CurrentPos;
			}
			// Marks this counter as in progress before evaluating, so a nested call with the same
			// counter takes the #REF! branch.
			CopyIdElement = IsPolymorphic;

			try
			{
				object Result = AdminDb.GetJsonPadding(WriteRole, LastSegment, RemovePrefix);
				// A result that is not an array is wrapped as 1x1 below.
				CurrentPos = Result as object[,];
				if (CurrentPos == null)
				{
					CurrentPos = new object[1,1];
					CurrentPos[0,0] = Result;
				}
			}
			catch (FlexCelException)
			{
				// Library errors become #N/A, format and arithmetic errors become #VALUE!, and
				// out-of-range arguments become #NUM!. Each of these is cached like a normal
				// result.
				ReadMethod(TFlxFormulaErrorValue.ErrNA);
			}
			catch (FormatException)
			{
				ReadMethod(TFlxFormulaErrorValue.ErrValue);
			}
			catch (ArithmeticException)
			{
				ReadMethod(TFlxFormulaErrorValue.ErrValue);
			}
			catch (ArgumentOutOfRangeException)
			{
				ReadMethod(TFlxFormulaErrorValue.ErrNum);
			}

			// Clears the in-progress mark and records the counter, so a second call with the same
			// counter returns the cache without evaluating again.
			CopyIdElement = (TRecalcCounter)(ushort)0;
			Hostname = IsPolymorphic;
			return CurrentPos;
		}			

		internal override int TotalDataSize()
		{
			// Size is the 14-byte header plus the encoded formula. TotalStreamSize adds 4 more bytes.
			return checked(14 + PixelateEffect.Test2x0(AdminDb, TFormulaKind.Receiver));
		}

		internal override int TotalStreamSize()
		{
			return checked(TotalDataSize() + 4);
		}
	}
	#endregion
}
