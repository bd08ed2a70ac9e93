/*
 * Tests the values of a CircularList around position 0 against sequences of ExprClass sets.
 * ScriptPack checks values behind, at and ahead of position 0 and, on a match, runs its nested
 * PlaceGeoJson actions through ArrayHelper; CompileAsset checks the values around position 0, then
 * replaces the value at 0 from a table; PartitionState applies the one RetryEx chosen by the value
 * at 0. ArrayHelper's two runners look up each action's SetContentType in the GrantType and try
 * its ShapeTool candidates in order, recursing with the depth raised by one and throwing once it
 * passes 100. Values for which BrowserContext.CreateLogger is true are stepped over in every scan.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class ArrayHelper: ObjectEx
	{
		protected void Passes(PlaceGeoJson[] Asserts, CircularList FooDependency, GrantType Subdomain, int DownloadPath, int InnerFormat, BrowserContext CanInvoke)
		{
			#region Verifications
			// Nested runs pass DownloadPath + 1, so a chain deeper than 100 levels throws instead
			// of recursing further.
			if (DownloadPath > 100)
			{
				FlxMessages.ThrowException(FlxErr.ErrTooManyNestedObjects);
			}
			#endregion

			for (int i = 0; i < Asserts.Length; i++)
			{
				PlaceGeoJson Def = Asserts[i];
				// Actions whose MainWindow is not below RequiredList are ignored.
				if (Def.MainWindow < Subdomain.RequiredList)
				{
					SetContentType Ot =  Subdomain[Def.MainWindow];
					for (int n = 0; n < Ot.ChunkIsDirty.Length; n++)
					{
						ShapeTool ObjExpr = Ot.ChunkIsDirty[n];
						// The first candidate that returns true ends the search for this action;
						// later candidates are not tried.
						if (ObjExpr != null && ObjExpr.MoveCaretLeft(FooDependency, Subdomain, DownloadPath + 1, CanInvoke, Ot.NiCompiler))
						{
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Same walk as Passes but through BinaryToHex; afterwards the matched length MaxDocuments
		/// goes to CanBeEqual.
		/// </summary>
		protected void GetStreamCount(PlaceGeoJson[] LastEvent, CircularList Value2, GrantType Changed, int TargetName, int MaxDocuments, int[] IsIterator, int IsElevated, BrowserContext IsInteger)
		{
			#region Verifications
			if (TargetName > 100)
			{
				FlxMessages.ThrowException(FlxErr.ErrTooManyNestedObjects);
			}
			#endregion

			for (int i = 0; i < LastEvent.Length; i++)
			{
				PlaceGeoJson Def = LastEvent[i];
				if (Def.MainWindow < Changed.RequiredList)
				{
					SetContentType Ot =  Changed[Def.MainWindow];
					for (int n = 0; n < Ot.ChunkIsDirty.Length; n++)
					{
						ShapeTool ObjExpr = Ot.ChunkIsDirty[n];
						if (ObjExpr != null && ObjExpr.BinaryToHex(Value2, Changed, TargetName + 1, IsIterator, IsElevated, IsInteger, Ot.NiCompiler))
						{
							break;
						}
					}
				}
			}
			// Runs once after all actions, even when none matched.
			Value2.CanBeEqual(MaxDocuments);
		}

	}

	internal class ScriptPack: ArrayHelper
	{
		/// <summary>
		/// Sets checked backward from position -1; each AddToNamespace result below 0 is a miss.
		/// </summary>
		private ExprClass[] BusConfig;
		/// <summary>
		/// Sets checked forward from position 0; ParseThenBy must size this one before any match.
		/// </summary>
		private ExprClass[] Alterations;
		/// <summary>
		/// Sets checked after the forward match.
		/// </summary>
		private ExprClass[] ReaderType;
		/// <summary>
		/// Actions run after a successful match, each naming a GrantType entry by MainWindow.
		/// </summary>
		private PlaceGeoJson[] CreateAlways;

		internal void GetInt32(int IsProcessing)
		{
			BusConfig = new ExprClass[IsProcessing];
		}

		internal void ParseThenBy(int LogFactory)
		{
			Alterations = new ExprClass[LogFactory];
		}

		internal void TestDivide(int MarginSize)
		{
			ReaderType = new ExprClass[MarginSize];
		}

		internal void EnsureDBSetup(int CurrentHealth, ExprClass Images)
		{
            BusConfig[CurrentHealth] = Images;
		}

		internal void ReplaceText(int CurrentResults, ExprClass Percent)
		{
            Alterations[CurrentResults] = Percent;
		}

		internal void WriteBuffer(int CanGet, ExprClass EmitEnabled)
		{
            ReaderType[CanGet] = EmitEnabled;
		}

		internal void HasModifierKey(int UserId)
		{
			CreateAlways = new PlaceGeoJson[UserId];
		}

		internal void IsValidUri(int ByteProperty, PlaceGeoJson UserHeaders)
		{
			CreateAlways[ByteProperty] = UserHeaders;
		}

		#region Overrides

		public override bool MoveCaretLeft(CircularList IfMatchETag, GrantType TheTextBox, int WatermarkColor, BrowserContext Printer, ushort CanUndo)
		{
			int StreamRows;
			if (!GetPrefixes(IfMatchETag, Printer, CanUndo, out StreamRows)) return false;
			// WatermarkColor is the current depth, which Passes raises by one for nested calls.
			Passes(CreateAlways, IfMatchETag, TheTextBox, WatermarkColor, StreamRows + 1, Printer);
			return true;
		}

		public override bool BinaryToHex(CircularList OmitRootObject, GrantType Basename, int SubString, int[] SequenceID, int IsTryCast, BrowserContext MiddleName, ushort Criteria)
		{
			int StreamRows;
			if (!GetPrefixes(OmitRootObject, MiddleName, Criteria, out StreamRows)) return false;
			// StreamRows + 1 is the number of positions covered by the forward match, e.g. two
			// sets with nothing skipped give StreamRows 1 and a length of 2.
			GetStreamCount(CreateAlways, OmitRootObject, Basename, SubString, StreamRows + 1, SequenceID, IsTryCast, MiddleName);
			return true;
		}

		/// <summary>
		/// Returns in AllStreams the last position used by the forward match; BusConfig and
		/// ReaderType are optional and skipped when null.
		/// </summary>
		private bool GetPrefixes(CircularList EndExpression, BrowserContext RBracketToken, ushort Immediate, out int AllStreams)
		{
			AllStreams = -1;
			int i = 0;
			while (i < Alterations.Length)
			{
				AllStreams++;
				// Fails as soon as TestOneDouble is true for the next position.
				if (EndExpression.TestOneDouble(AllStreams)) return false;

				ushort CheckChar = EndExpression.TestOrWithAll(AllStreams);

				// Skipped values advance the position without using up a set.
				if (! RBracketToken.CreateLogger(CheckChar, Immediate))
				{
					if (Alterations[i].AddToNamespace(CheckChar) < 0) return false;
					i++;
				}
			}

			if (BusConfig != null)
			{
				int LessPrevRow = 0;
				i = 0;
				while (i < BusConfig.Length)
				{
					// The backward scan starts at -1, one before the first forward value.
					LessPrevRow--;
					if (EndExpression.TestOneDouble(LessPrevRow)) return false;

					ushort CheckChar = EndExpression.TestOrWithAll(LessPrevRow);
					if (! RBracketToken.CreateLogger(CheckChar, Immediate))
					{
						if (BusConfig[i].AddToNamespace(CheckChar) < 0) return false;
						i++;
					}
				}
			}

			if (ReaderType != null)
			{
				// The lookahead resumes after the last forward position, including values skipped
				// inside it; with an empty Alterations it starts at 0.
				int RowsHere = AllStreams;
				i = 0;
				while (i < ReaderType.Length)
				{
					RowsHere++;
					if (EndExpression.TestOneDouble(RowsHere)) return false;

					ushort CheckChar = EndExpression.TestOrWithAll(RowsHere);
					if (! RBracketToken.CreateLogger(CheckChar, Immediate))
					{
						if (ReaderType[i].AddToNamespace(CheckChar) < 0) return false;
						i++;
					}
				}
			}
			return true;

		}

		#endregion
	}

	internal class CompileAsset: ObjectEx
	{
		/// <summary>
		/// Sets checked backward from position -1.
		/// </summary>
		private ExprClass[] OutIdx;
		/// <summary>
		/// Sets checked forward from position +1.
		/// </summary>
		private ExprClass[] WriteFloat;
		/// <summary>
		/// Replacement values indexed by the NewBsonBoolean result for the value at 0.
		/// </summary>
		private ushort[] Methodk;

		internal void AddSecondary(int TextLength)
		{
			OutIdx = new ExprClass[TextLength];
		}

		internal void LeftJoin(int Scores)
		{
			WriteFloat = new ExprClass[Scores];
		}

		internal void IsAutoInc(int PublicAccess, ExprClass ElseToken)
		{
            OutIdx[PublicAccess] = ElseToken;
		}

		internal void DefineCtor(int IsFriend, ExprClass Int32Null)
		{
            WriteFloat[IsFriend] = Int32Null;
		}

		internal void ScaleSize(int GitRepoRoot)
		{
			Methodk = new ushort[GitRepoRoot];
		}

		internal void Because(int CorAppDomain2, ushort IsCompound)
		{
            Methodk[CorAppDomain2] = IsCompound;
		}

		#region Overrides
		/// <summary>
		/// The value at 0 must map into Methodk, then the surrounding values must match, and only
		/// then is it replaced.
		/// </summary>
		public override bool MoveCaretLeft(CircularList HasParameters, GrantType HasFile, int MessageFactory, BrowserContext ErrorSubcode, ushort ArrowVisible)
		{
			int ProfileResolved = NewBsonBoolean.AddToNamespace(HasParameters.TestOrWithAll(0));
			if (ProfileResolved < 0 || ProfileResolved >= Methodk.Length) return false;

			if (! WithStatusCode(HasParameters, ErrorSubcode, ArrowVisible)) return false; 


			ushort CommandText = Methodk[ProfileResolved];
			HasParameters.Release(0, CommandText);
			return true;
		}

		private bool WithStatusCode(CircularList IsWin32, BrowserContext OPIdentifier, ushort LocalTime)
		{
			// Both scans leave out position 0 itself, which is tested only through NewBsonBoolean.
			if (OutIdx != null)
			{
				int LessLBrace = 0;
				int i = 0;
				while (i < OutIdx.Length)
				{
					// Steps backward to -1 first, skipping values CreateLogger accepts.
					LessLBrace--;
					if (IsWin32.TestOneDouble(LessLBrace)) return false;

					ushort CheckChar = IsWin32.TestOrWithAll(LessLBrace);
					if (! OPIdentifier.CreateLogger(CheckChar, LocalTime))
					{
						if (OutIdx[i].AddToNamespace(CheckChar) < 0) return false;
						i++;
					}
				}
			}

			if (WriteFloat != null)
			{
				int LBrace = 0;
				int i = 0;
				while (i < WriteFloat.Length)
				{
					// Steps forward to +1 first, skipping values CreateLogger accepts.
					LBrace++;
					if (IsWin32.TestOneDouble(LBrace)) return false;

					ushort CheckChar = IsWin32.TestOrWithAll(LBrace);
					if (! OPIdentifier.CreateLogger(CheckChar, LocalTime))
					{
						if (WriteFloat[i].AddToNamespace(CheckChar) < 0) return false;
						i++;
					}
				}
			}
			return true;
		}


		#endregion Overrides
	}

	internal class PartitionState: ObjectEx
	{
		public RetryEx[] PlaceHolder1;

		#region Overrides
		public override bool BinaryToHex(CircularList IsPreserveSig, GrantType TypeRequested, int CatchType, int[] NumberMoved, int IsThis, BrowserContext FailCounter, ushort IsNLogPresent)
		{
			int ProfileResolved = NewBsonBoolean.AddToNamespace(IsPreserveSig.TestOrWithAll(0));
			// The index picks one RetryEx, which is applied at offset 0.
			if (ProfileResolved < 0 || ProfileResolved >= PlaceHolder1.Length) return false;

			PlaceHolder1[ProfileResolved].EscapesSpaces(IsPreserveSig, 0);
			return true;
		}
		#endregion
	}
}
