/*
 * Converts a stream of formula items read from rpnItems into a TTokenList of formula tokens for an
 * ExcelFile. ThunkName first redirects a stream that is a single array-formula reference to the
 * referenced formula's items. It then runs GetAllMessages, which walks the stream once and
 * records, by stream position, the names of functions that take their name from an argument. A
 * second pass hands each item and its recorded name to StartNewNode, which picks the token type by
 * the item's Geography kind. References and names go to helper methods that resolve sheet and book
 * strings through the ExcelFile.
 */
using System;
using System.IO;

namespace FlexCel.Core
{
	internal static class TimeOfDay
	{
		/// <summary>
		/// Tokens come out in stream order, and items that convert to null are left out; when the
		/// stream is one array-formula reference, the list built for that array formula is returned
		/// instead.
		/// </summary>
		public static TTokenList ThunkName(ExcelFile xls, ChangePassword rpnItems, bool HasArrayFormulaTop, Func<int, int, ChangePassword> PtgArray, Func<TFormulaSpan> PtgSpan)
		{
			TTokenList ret = new TTokenList(rpnItems.PostComments);
			ret.IsArrayFormula = HasArrayFormulaTop;
			if (HasArrayFormulaTop) ret.Span = PtgSpan();

			// A one-item stream that passes OpenWrite points at an array formula; its two
			// coordinates are given to PtgArray as row and column to fetch that formula's items.
			if (rpnItems.OpenWrite() && rpnItems.PostComments == 1)
			{
				JsonLists arrayPtg = (JsonLists)rpnItems.Equality2(0);
				// The nested call gets a PtgArray that throws ErrInternal, so a fetched formula
				// that is again a single reference fails instead of recursing; HasArrayFormulaTop
				// is forced true so that the span is read.
				return ThunkName(xls, PtgArray(arrayPtg.ClaimedXri, arrayPtg.CurrentSection), true, (row, col) => { FlxMessages.ThrowException(FlxErr.ErrInternal); return null; }, PtgSpan);
			}
			// Most slots in names stay null; only the positions of name-taking functions and of
			// the items that supply their names are filled.
			string[] names = GetAllMessages(xls, rpnItems);

			// GetAllMessages has already walked this same stream, so the cursor is set up again
			// before the conversion pass.
			rpnItems.PassThruArray();
			while (!rpnItems.GetCurFile())
			{
				NotFound p = rpnItems.GetWebRoot();

				// GetCredentials gives the same position value that GetAllMessages used as its
				// index, so each item is paired with the name stored for it.
				TToken t = StartNewNode(xls, p, names[rpnItems.GetCredentials()]);

				if (t != null) ret.Add(t);
			}
			return ret;
		}

		/// <summary>
		/// Only NotADateTime items that are UIntLiteral are handled; these are the items that
		/// BindInt flags as taking their name from an argument.
		/// </summary>
		private static string[] GetAllMessages(ExcelFile xls, ChangePassword RpnItems)
		{
			string[] argUsed = new string[RpnItems.PostComments];

			RpnItems.FindProperty();
			while (!RpnItems.SimpleRuleTest())
			{
				NotFound p = RpnItems.ResetImports();

				if (p.Geography != OAuthProvider.NotADateTime) continue;
				if (!(p is UIntLiteral)) continue;

				// argPos is kept so that the finally block can return the cursor here after the
				// lookahead below.
				int argPos = RpnItems.GetCredentials();
				try
				{
					// Example: PropertyMapped 3 makes two GetExactType calls, and the ResetImports
					// that follows must then return the NLogger that carries the name.
					for (int i = 0; i < ((UIntLiteral)p).PropertyMapped - 1; i++) RpnItems.GetExactType();
					NLogger item = RpnItems.ResetImports() as NLogger;
					if (item == null) 
						FlxMessages.ThrowException(FlxErr.ErrInternal);

					// A negative PasswordHash resolves the name from Chunk3 alone through
					// CreateOne; otherwise OpenAsync uses both values and also reports a sheet.
					if (item.PasswordHash < 0)
					{
						string rangeName;
						bool isOkName, isMultipleArea;
						xls.CreateOne(item.Chunk3, out rangeName, out isOkName, out isMultipleArea);
						// "$LAMBDA" goes only into the function's slot, so the name item keeps a
						// null slot and is still emitted, and the function becomes a
						// TTokenLambdaCallName.
						if (!isOkName) {argUsed[argPos] = "$LAMBDA";  continue;}
						// Filling the name item's slot makes StartNewNode return null for it, so
						// the name shows up only as the function's name.
						argUsed[RpnItems.GetCredentials()] = rangeName; 
						argUsed[argPos] = rangeName;
						continue;
					}
					string sheetName, name;
					int NameSheetIndex;
					bool isValidName, sheetIsMultipleArea;

					xls.OpenAsync(item.PasswordHash, item.Chunk3, out sheetName, out name, out NameSheetIndex, out isValidName, out sheetIsMultipleArea);

					if (!isValidName) {argUsed[argPos] = "$LAMBDA"; continue;}

					argUsed[RpnItems.GetCredentials()] = name; 
					argUsed[argPos] = name;
				}
				finally
				{
					// The cursor goes back to argPos even when the lookup throws, so the outer
					// loop carries on from the function item.
					RpnItems.WriteLabelList(argPos);
				}
			}
			return argUsed;
		}

		/// <summary>
		/// A non-null funcName means the item's name was already taken by a function. Name items
		/// then return null, and the function cases use it as the function name.
		/// </summary>
		private static TToken StartNewNode(ExcelFile xls, NotFound THead, string funcName)
		{
			switch (THead.Geography)
			{
				case OAuthProvider.AssemblyOS:
					return new TTokenUnsupported();

				case OAuthProvider.Exists:
					return new TTokenOperator(TOperator.Add);

				case OAuthProvider.PendingEvents:
					return new TTokenOperator(TOperator.Sub);

				case OAuthProvider.StackDepth:
					return new TTokenOperator(TOperator.Mul);

				case OAuthProvider.ResourceXsd:
					return new TTokenOperator(TOperator.Div);

				case OAuthProvider.LineUp:
					return new TTokenOperator(TOperator.Power);

				case OAuthProvider.Credentials:
					return new TTokenOperator(TOperator.Concat);

				case OAuthProvider.NeedsIndent:
					return new TTokenOperator(TOperator.LT);

				case OAuthProvider.NoRecipients:
					return new TTokenOperator(TOperator.LE);

				case OAuthProvider.InputType:
					return new TTokenOperator(TOperator.EQ);

				case OAuthProvider.LastChain:
					return new TTokenOperator(TOperator.GE);

				case OAuthProvider.MetadataSystem:
					return new TTokenOperator(TOperator.GT);

				case OAuthProvider.StateExpanded:
					return new TTokenOperator(TOperator.NE);

				case OAuthProvider.GetterCache:
					return new TTokenRangeOp(TRangeOp.Intersection);

				case OAuthProvider.NullableOfT:
					return new TTokenRangeOp(TRangeOp.Union);

				case OAuthProvider.Hometown:
					return new TTokenRangeOp(TRangeOp.Range);

				case OAuthProvider.AliasManager:
					return new TTokenOperator(TOperator.UPlus);

				case OAuthProvider.OpenListType:
					return new TTokenOperator(TOperator.Neg);

				case OAuthProvider.KeyValueForm:
					return new TTokenOperator(TOperator.Percent);

				case OAuthProvider.Reserved2:
					return new TTokenParenthesis();

				case OAuthProvider.TextViewImpl:
					return new TTokenMissingArgument();

				case OAuthProvider.STATIC:
					return new TTokenData(((ProxyMode)THead).IsLabel());

				case OAuthProvider.FakeDnsIpsEnv:
					return DrawImageTop(THead);

				case OAuthProvider.TryReadString:
					return new TTokenUnsupported();

				case OAuthProvider.WhereKeyword:
					return new TTokenUnsupported();

				case OAuthProvider.DefinesEnv:
					return new TTokenData(((ConsoleSpinner)THead).MatchString());

				case OAuthProvider.CaretDisplay:
					return new TTokenData(((StringSeq)THead).ForOutput());

				case OAuthProvider.ReadAsString:
					return new TTokenData(((MethodEntry)THead).IsKnownPath());

				case OAuthProvider.Platform:
					return new TTokenData(((TArithmeticToken)THead).AtomDigits());

				case OAuthProvider.Nternal:
					return new TTokenDataArray(((MockLambda)THead).SearchFor);

				case OAuthProvider.Func:
				case OAuthProvider.NotADateTime:
					{
						int FnArgs;
						bool isDeleted;
						// BindInt reports isDeleted for UIntLiteral items and lowers FnArgs by
						// one, so that FnArgs excludes the argument that supplies the name.
						string name = BindInt(THead as CSDemo, out FnArgs, false, out isDeleted);
						if (isDeleted)
						{
							if (funcName == "$LAMBDA")
							{
								// Example: PropertyMapped 3 gives FnArgs 2, and the lambda call
								// gets 3 because the name argument is counted again.
								return new TTokenLambdaCallName(FnArgs + 1);
							}
							return new TTokenFunction(funcName, FnArgs, true);
						}

						return new TTokenFunction(name, FnArgs, isDeleted);
					}
				case OAuthProvider.Divide:
					{
						// A name already used as a function name gets no token of its own.
						if (funcName != null) return null; 
						NLogger runtime = (NLogger)THead;
						TXlsNamedRange range = xls.GetNamedRange(runtime.Chunk3);
						// A Chunk3 that GetNamedRange does not resolve yields TTokenUnsupported
						// rather than failing.
						if (range == null) return new TTokenUnsupported();

						// NameSheetIndex of 0 or less leaves the sheet name empty; only a positive
						// index is looked up.
						string sheetName = range.NameSheetIndex <= 0? "": xls.GetSheetName(range.NameSheetIndex);

						return new TTokenName(range.Name, null, sheetName);
					}

				case OAuthProvider.RootNode:
					{
						RootAuto runtime = (RootAuto)THead;
						// Items store zero-based coordinates and tokens take one-based ones, so
						// row 0, column 0 becomes 1, 1.
						return new TTokenCellAddress("", new TCellAddress(runtime.QuickEdit + 1, runtime.Continuation + 1, runtime.Scientific, runtime.CNOTCount));
					}
				case OAuthProvider.HandledEof:
					{
						MongoMaxKey runtime = (MongoMaxKey)THead;
						return new TTokenRelativeCellAddress("", "", runtime.QuickEdit + 1, runtime.Continuation + 1);
					}

				case OAuthProvider.Target:
					{
						NoopConsumer runtime = (NoopConsumer)THead;
						return new TTokenCellRange("", "", "", runtime.ColumnLockName + 1, runtime.EventUpdated + 1, runtime.NotSerialized + 1, runtime.FirstString + 1, runtime.DisableCaches, runtime.GreaterOrEqual, runtime.Assemblies, runtime.GoBack);
					}

				case OAuthProvider.TcpEnvelope:
					{
						MongoUser runtime = (MongoUser)THead;
						return new TTokenRelativeCellRange("", "", "", runtime.ColumnLockName + 1, runtime.EventUpdated + 1, runtime.NotSerialized + 1, runtime.FirstString + 1);
					}

				case OAuthProvider.JobtypeField:
					return new TTokenReferenceError(false, false, false);
				case OAuthProvider.DefaultSource:
					return new TTokenReferenceError(true, false, false);

				case OAuthProvider.LabelToCfNode:
					{
						if (funcName != null) return null;
						return OnWarning(xls, THead);
					}

				case OAuthProvider.ScriptPacks:
					return RunSingle(xls, THead);

				case OAuthProvider.Paused:
					return GetIncrement(xls, THead);

				case OAuthProvider.SegmentLength:
					return new TTokenReferenceError(false, true, false);
				case OAuthProvider.Committed:
					return new TTokenReferenceError(true, true, false);

				case OAuthProvider.Fragments:
					{
						ColdObservable runtime = (ColdObservable)THead;
						string SheetName = "";
						// Sheet strings are looked up only for a non-negative PasswordHash;
						// otherwise SheetName stays empty.
						if (runtime.PasswordHash >= 0)
						{
							bool dummy; string BookName, Path;
							xls.UnitToString(runtime.PasswordHash, out dummy, out SheetName, out BookName, out Path);
						}

						return new TTokenStructuredReference(SheetName, runtime.SetupState, 
							runtime.AsBsonMinKey.StringEqual,
							runtime.AsBsonMinKey.ComImport,
							runtime.AsBsonMinKey.KeyMap,
							runtime.AsBsonMinKey.AssetLinks,
							runtime.AsBsonMinKey.FalseBlock);
					}

				case OAuthProvider.MemberRole:
				case OAuthProvider.PaymentId:
					{
						ListBlobEntry runtime = (ListBlobEntry)THead;
						return new TTokenLambdaParameterReference(runtime.AdjustUrlPath(false));
					}

				case OAuthProvider.StaticMethods:
					{
						MongoQueryable runtime = (MongoQueryable)THead;
						return new TTokenLambdaParameterDefinition(runtime.EnumSamples(false, false), runtime.IgnoreCase);
					}

					default:
					return new TTokenUnsupported();
			}
		}

		/// <summary>
		/// Resolves the item's name and sheet through OpenAsync, and adds a third string from
		/// UnitToString only when the reported sheet index r3 is positive.
		/// </summary>
		private static TToken OnWarning(ExcelFile WarningChange, NotFound ReportedChange)
		{
			CShellLink r = ReportedChange as CShellLink;

			string r1, r2;
			int r3;
			bool r4, r5;
			WarningChange.OpenAsync(r.PasswordHash, r.Chunk3, out r2, out r1, out r3, out r4, out r5);
			// A global name (sheet index 0) has no sheet; a local one is on the sheet of the other
			// file that its extern sheet points at.
			string r6 = "", r7;
			if (r3 > 0) WarningChange.UnitToString(r.PasswordHash, out r4, out r7, out r6, out r7);
			return new TTokenName(r1, r2, r6);
		}
		/// <summary>
		/// Handles references that carry a PasswordHash: UnitToString supplies the book and sheet
		/// strings, OpenIdProvider gives a relative cell address and ConfigGraph an absolute one.
		/// Any other type gives TTokenUnsupported.
		/// </summary>
		private static TToken RunSingle(ExcelFile IndexedFile, NotFound TailChange)
		{
			OpenIdProvider r = TailChange as OpenIdProvider;
			if (r != null)
			{
				bool r1;
				string BookName, Path, LastPath;
				IndexedFile.UnitToString(r.PasswordHash, out r1, out BookName, out Path, out LastPath);
				return new TTokenRelativeCellAddress(BookName, Path, r.QuickEdit + 1, r.Continuation + 1);
			}
			ConfigGraph c = TailChange as ConfigGraph;
			if (c != null)
			{
				bool r1;
				string BookName, Path, LastPath;
				IndexedFile.UnitToString(c.PasswordHash, out r1, out BookName, out Path, out LastPath);
				return new TTokenCellAddress(BookName, new TCellAddress(Path, c.QuickEdit + 1, c.Continuation + 1, c.Scientific, c.CNOTCount));
			}
			return new TTokenUnsupported();
		}

		/// <summary>
		/// Does the same as RunSingle for ranges: TypeAndMethods gives a relative range and
		/// SessionState an absolute one, with both corners moved to one-based coordinates.
		/// </summary>
		private static TToken GetIncrement(ExcelFile IndexedFile, NotFound TailChange)
		{
			TypeAndMethods r = TailChange as TypeAndMethods;
			if (r!= null)
			{
				bool r1;
				string BookName, Path, LastPath;
				IndexedFile.UnitToString(r.PasswordHash, out r1, out BookName, out Path, out LastPath);
				return new TTokenRelativeCellRange(BookName, Path, LastPath, r.ColumnLockName + 1, r.EventUpdated + 1, r.NotSerialized + 1, r.FirstString + 1);
			}
			SessionState h = TailChange as SessionState;
			if (h != null)
			{
				bool r1;
				string BookName, Path, LastPath;
				IndexedFile.UnitToString(h.PasswordHash, out r1, out BookName, out Path, out LastPath);
				return new TTokenCellRange(BookName, Path, LastPath, h.ColumnLockName + 1, h.EventUpdated + 1, h.NotSerialized + 1, h.FirstString + 1, h.DisableCaches, h.GreaterOrEqual, h.Assemblies, h.GoBack);
			}
			return new TTokenUnsupported();
		}

		/// <summary>
		/// Maps whitespace attributes to TTokenWhitespace, where SpinOutHigh is the count. Each
		/// LeaseStatus chooses space or line feed, placed before the token, before an opening
		/// parenthesis or before a closing parenthesis.
		/// </summary>
		private static TToken DrawImageTop(NotFound TailChange)
		{
			FnMode r = TailChange as FnMode;
			if (r != null)
			{
				switch (r.Authenticators)
				{
					// This kind makes no whitespace token and goes on to the checks below.
					case LeaseStatus.UTF8NoBom:
						break;
					case LeaseStatus.StringField3:
						return new TTokenWhitespace(r.SpinOutHigh, TTokenWhitespaceCharacter.Space, TTokenWhitespacePosition.BeforeToken);
					case LeaseStatus.CanSetText:
						return new TTokenWhitespace(r.SpinOutHigh, TTokenWhitespaceCharacter.LineFeed, TTokenWhitespacePosition.BeforeToken);
					case LeaseStatus.FloatRect:
						return new TTokenWhitespace(r.SpinOutHigh, TTokenWhitespaceCharacter.Space, TTokenWhitespacePosition.BeforeOpenParenthesis);
					case LeaseStatus.Access:
						return new TTokenWhitespace(r.SpinOutHigh, TTokenWhitespaceCharacter.LineFeed, TTokenWhitespacePosition.BeforeOpenParenthesis);
					case LeaseStatus.Defines:
						return new TTokenWhitespace(r.SpinOutHigh, TTokenWhitespaceCharacter.Space, TTokenWhitespacePosition.BeforeClosingParenthesis);
					case LeaseStatus.InlineArg:
						return new TTokenWhitespace(r.SpinOutHigh, TTokenWhitespaceCharacter.LineFeed, TTokenWhitespacePosition.BeforeClosingParenthesis);
				}
			}
			// A UnaryMutator becomes a one-argument function whose name is read from FunctionSpecTable
			// entry 4.
			if (TailChange is UnaryMutator)
				return new TTokenFunction(FunctionSpecTable.GetById(4).FillShape, 1, false);
			return new TTokenUnsupported();

		}

		/// <summary>
		/// Returns the display name of a function item and sets SelectionLayer to its argument
		/// count. AllDay is true when the name has to come from an argument, and in that case the
		/// returned string is empty.
		/// </summary>
		internal static string BindInt(CSDemo BottomPadding, out int SelectionLayer, bool RoutePrefixUrl, out bool AllDay)
		{
			TFunctionSpec funcDef = BottomPadding.BuildResultEx();
			SelectionLayer = BottomPadding.PropertyMapped;
			AllDay = BottomPadding is UIntLiteral;
			// Example: a UIntLiteral with PropertyMapped 3 sets SelectionLayer to 2 and AllDay to
			// true, and returns an empty string.
			if (AllDay) { SelectionLayer--; return string.Empty; }
			// TotalLength is used only when the caller asks for it and the spec's CbFrame is set;
			// otherwise FillShape is the name.
			if (RoutePrefixUrl && funcDef.CbFrame) return funcDef.TotalLength;


			return funcDef.FillShape;



		}

	}


}
