/*
 * Turns a TParsedTokenList into a TTokenList of formula tokens in two walks. RawUrl first finds
 * each custom function call and resolves the name from the token reached after stepping past
 * ArgCount - 1 tokens. It stores that name at both positions, or "$LAMBDA" at the call when the
 * lookup's NeedsEscape flag is false. GetClassID then walks again and hands each token, with its
 * stored name, to ForceSync. ForceSync switches on CacheManager to build operator, constant,
 * reference, name, function or whitespace tokens, and any token it returns null for is dropped.
 */
using System;
using FlexCel.Core;



namespace FlexCel.Core
{
    /// <summary>
    /// Converts a formula in xls format into a TFormula array.
    /// </summary>
    internal static class TextUtilities
    {
        #region Reading Methods

        public static TTokenList GetClassID(ExcelFile AXFormats, TParsedTokenList Dashes, bool Reject, Func<int, int, TParsedTokenList> OnLabel, Func<TFormulaSpan> DocumentLine)
        {
            // The list's initial size is the parsed token count. For an array formula (Reject
            // true) the span is taken from DocumentLine.
            TTokenList Result = new TTokenList(Dashes.CurrentExtents);
            Result.IsArrayFormula = Reject;
            if (Reject) Result.Span = DocumentLine();

            // When MakePlural holds and there is exactly one token, that token is a PosConverter.
            // OnLabel(Company, Improved) supplies the list to convert instead, and the Result
            // created above is discarded.
            if (Dashes.MakePlural() && Dashes.CurrentExtents == 1)
            {
                PosConverter AreaRange = (PosConverter)Dashes.GetMembers(0);

                // The recursive call always marks the result as an array formula. It passes an
                // OnLabel that throws ErrInternal, so only one such redirection is allowed.
                return GetClassID(AXFormats, OnLabel(AreaRange.Company, AreaRange.Improved), true, delegate(int CurrentStepIn, int SchedName)
                    {
                        FlxMessages.ThrowException(FlxErr.ErrInternal); return null;
                    }, DocumentLine);

            }

            // RawUrl moves the list's cursor itself, which is why Indenting is called afterwards,
            // before the conversion walk.
            string[] Names = RawUrl(AXFormats, Dashes);

            Dashes.Indenting();
            while (!Dashes.GetUrls())
            {
                TParsedToken C = Dashes.IsValueType();
                // AssignTest gives the position of the token just read and is used as the index
                // into Names. Most positions hold null.
                TToken Token = ForceSync(AXFormats, C, Names[Dashes.AssignTest()]);
                // A null token means the token was merged elsewhere, for example a name token
                // whose text is already in a function token, or one that is not emitted.
                if (Token != null) Result.Add(Token);
            }

            return Result;
		}

        static string[] RawUrl(ExcelFile UnixEpoch, TParsedTokenList FloatProperty)
        {
            // There is one slot per token, filled only at positions that take part in custom
            // function calls.
            string[] Names = new string[FloatProperty.CurrentExtents];

            FloatProperty.Test2793();
            while (!FloatProperty.Tokenize())
            {
                TParsedToken C = (TParsedToken)FloatProperty.AddFolder();
                // Only custom calls are handled here: tokens of kind ResourceName that are also
                // LoggedEndpoint.
                if (C.CacheManager == TParsedTokenKind.ResourceName && C is LoggedEndpoint)
                {
                    // The call's position is saved so that the finally block can return the cursor
                    // to it.
                    int LtrId = FloatProperty.AssignTest();
                    try
                    {
                        // For example, with ArgCount 3 there are two TestOneInt64 calls, and
                        // AddFolder then reads the third token, which must be a Contributor.
                        for (int i = 0; i < C.ArgCount - 1; i++)
                        {
                            FloatProperty.TestOneInt64();
                        }
                        Contributor Result = FloatProperty.AddFolder() as Contributor;

                        if (Result != null)
                        {
                            string ReserveReply;
                            string NameLong;
                            int SheetIndex;
                            bool NeedsEscape;
                            bool IsValid;
                            
                            // A negative PasswordFormat looks the name up by QueueDisabled alone
                            // through GetSchema. Otherwise AllHeaderKeys is used with both values.
                            // When NeedsEscape is false the call is marked "$LAMBDA" and the name
                            // token's slot stays null, so that name token is still converted on
                            // its own later.
                            if (Result.PasswordFormat < 0)
                            {
                                UnixEpoch.GetSchema(Result.QueueDisabled, out NameLong, out NeedsEscape, out IsValid);
                                if (!NeedsEscape)
                                {
                                    Names[LtrId] = "$LAMBDA";
                                    continue;
                                }
                            }
                            else
                            {
                                UnixEpoch.AllHeaderKeys(Result.PasswordFormat, Result.QueueDisabled, out ReserveReply, out NameLong, out SheetIndex, out NeedsEscape, out IsValid);
                                if (!NeedsEscape)
                                {
                                    Names[LtrId] = "$LAMBDA";
                                    continue;
                                }
                            }

                            // Storing the name at the name token's own position makes ForceSync
                            // return null for it (kinds TextPos and TypeToLog). The name then
                            // appears only inside the TTokenFunction.
                            Names[FloatProperty.AssignTest()] = NameLong;
                            Names[LtrId] = NameLong;
                            continue;
                        }
                        // This is reached only when the token read is not a Contributor.
                        FlxMessages.ThrowException(FlxErr.ErrInternal);
                    }
                    finally
                    {
                        // The cursor is restored even after continue or an exception, so the outer
                        // loop resumes from the call and still visits the tokens it skipped.
                        FloatProperty.FillProperties(LtrId);
                    }
                }
            }

            return Names;
        }


		#endregion

		#region Get Formulas
        /// <summary>
        /// Unlisted kinds, and CtorInfo, TakeWhile and IdLength, give TTokenUnsupported instead of
        /// throwing. Each cast assumes the token's class matches its kind, and a mismatch throws
        /// InvalidCastException.
        /// </summary>
        private static TToken ForceSync(ExcelFile Dependency, TParsedToken CursorPosition, string StreamsToSend)
		{
			
            switch(CursorPosition.CacheManager)
            { 
                case TParsedTokenKind.CtorInfo:
                    return new TTokenUnsupported();
				case TParsedTokenKind.ModifierTable:
					return new TTokenOperator(TOperator.Add);
				case TParsedTokenKind.DoWhilePattern:
					return new TTokenOperator(TOperator.Sub);
				case TParsedTokenKind.ZoomFactor:
					return new TTokenOperator(TOperator.Mul);
				case TParsedTokenKind.Category:
					return new TTokenOperator(TOperator.Div);
				case TParsedTokenKind.Locals:
					return new TTokenOperator(TOperator.Power);
				case TParsedTokenKind.Arglist:
					return new TTokenOperator(TOperator.Concat);
				case TParsedTokenKind.TextResource:
					return new TTokenOperator(TOperator.LT);
				case TParsedTokenKind.Allocations:
					return new TTokenOperator(TOperator.LE);
				case TParsedTokenKind.DwReserved1:
					return new TTokenOperator(TOperator.EQ);
				case TParsedTokenKind.LogPosition:
					return new TTokenOperator(TOperator.GE);
				case TParsedTokenKind.StreamId:
					return new TTokenOperator(TOperator.GT);
				case TParsedTokenKind.NAMESPACE:
					return new TTokenOperator(TOperator.NE);
				case TParsedTokenKind.NullableRoleId:
					return new TTokenRangeOp(TRangeOp.Intersection);
				case TParsedTokenKind.ScrollTarget:
					return new TTokenRangeOp(TRangeOp.Union);
				case TParsedTokenKind.Undefined:
					return new TTokenRangeOp(TRangeOp.Range);
                case TParsedTokenKind.TheTuple:
                    return new TTokenOperator(TOperator.UPlus);
                case TParsedTokenKind.Exprs:
                    return new TTokenOperator(TOperator.Neg);
                case TParsedTokenKind.LicenseFile:
                    return new TTokenOperator(TOperator.Percent);
                case TParsedTokenKind.LayoutEnglish:
                    return new TTokenParenthesis();
                case TParsedTokenKind.GetByOid:
                    return new TTokenMissingArgument();
                case TParsedTokenKind.FileIsDirty:
                    return new TTokenData(((PauseSession)CursorPosition).TestInt32());
				case TParsedTokenKind.RootType:
					return DoEscapeTest(CursorPosition);
				case TParsedTokenKind.TakeWhile:
					return new TTokenUnsupported();
				case TParsedTokenKind.IdLength:
					return new TTokenUnsupported();
				case TParsedTokenKind.NodeSize:
					return new TTokenData(((BindingMixins)CursorPosition).AddToLookup());
				case TParsedTokenKind.IsCompleted:
					return new TTokenData(((LevelsDialog)CursorPosition).AllowedRoles());
				case TParsedTokenKind.LineKey:
					return new TTokenData(((HasUnits)CursorPosition).TestSetTwice());
				case TParsedTokenKind.CompleteOnEOF:
					return new TTokenData(((ParserContext)CursorPosition).EnqueueTask());
				case TParsedTokenKind.Simple:
					return new TTokenDataArray(((TFChunkWriter)CursorPosition).InitialType);
				case TParsedTokenKind.Func:
				case TParsedTokenKind.ResourceName:
					int R;
					bool IsCustomFunc;
					// ItemsAdded is false here, so Name is always the definition's CultureService,
					// or empty for a custom call.
					string Name = UpdateFont(CursorPosition as BinderTarget, out R, false, out IsCustomFunc);
					// For a custom call R is ArgCount - 1. With ArgCount 3, a "$LAMBDA" slot gives
					// TTokenLambdaCallName(3), and a resolved name gives TTokenFunction(name, 2,
					// true).
					if (IsCustomFunc)
					{
						if (StreamsToSend == "$LAMBDA") return new TTokenLambdaCallName(R+1);
						return new TTokenFunction(StreamsToSend, R, true);
					}
					return new TTokenFunction(Name, R, IsCustomFunc);
				case TParsedTokenKind.TextPos:
					// A stored name means this token was folded into a function token, so it is
					// dropped.
					if (StreamsToSend != null) return null;
                    Contributor F = (Contributor)CursorPosition;
					TXlsNamedRange NamedRange = Dependency.GetNamedRange(F.QueueDisabled);
					if (NamedRange == null)
					{
                        return new TTokenUnsupported();
					}
					// A NameSheetIndex of 0 or less gives an empty sheet. Otherwise the sheet name
					// is fetched by index.
					string Sheet = NamedRange.NameSheetIndex <= 0 ? "" : Dependency.GetSheetName(NamedRange.NameSheetIndex);
					return new TTokenName(NamedRange.Name, null, Sheet);
				case TParsedTokenKind.RequestFormat:
					ConnectionData P = (ConnectionData)CursorPosition;
					// Both indexes are moved up by one inside checked, so 0 and 4 become 1 and 5,
					// and an int.MaxValue field throws OverflowException instead of wrapping.
					return new TTokenCellAddress("", checked(new TCellAddress(P.FieldValue+1, P.NumLoBounds+1, P.FlipHorizontal, P.QueryBuilder)));
                case TParsedTokenKind.CommandBusMock:
                    SimpleRecord Q = (SimpleRecord)CursorPosition;
					return new TTokenRelativeCellAddress("", "", checked(Q.FieldValue+1), checked(Q.NumLoBounds+1));
                case TParsedTokenKind.First32Mask:
                    JsonSerializer MV = (JsonSerializer)CursorPosition;
					// The four bounds are each moved up by one, and the four flags are passed
					// through unchanged.
					return checked(new TTokenCellRange("", "", "", MV.NewAlias+1, MV.GridFile+1, MV.CommonStates+1, MV.LastMouseClick+1, MV.CodeTypeMask, MV.AllLower, MV.KnownTypeTable, MV.WindDelta));
                case TParsedTokenKind.FirstChild:
                    MoneyFormatter RQ = (MoneyFormatter)CursorPosition;
					return checked(new TTokenRelativeCellRange("", "", "", RQ.NewAlias+1, RQ.GridFile+1, RQ.CommonStates+1, RQ.LastMouseClick+1));
                case TParsedTokenKind.DllImport:
					return new TTokenReferenceError(false, false, false);
                case TParsedTokenKind.PortStart:
					return new TTokenReferenceError(true, false, false);
                case TParsedTokenKind.TypeToLog:
					if (StreamsToSend != null) return null;
					return EchoMessage(Dependency, CursorPosition);
                case TParsedTokenKind.OrdersRepo:
					return VisitUnary(Dependency, CursorPosition);
                case TParsedTokenKind.AppSettings:
					return OpenReadAsync(Dependency, CursorPosition);
                case TParsedTokenKind.Boundary:
					return new TTokenReferenceError(false, true, false);
                case TParsedTokenKind.ElementStart:
					return new TTokenReferenceError(true, true, false);
                case TParsedTokenKind.FixedSysString:
                    MethodExpr t = (MethodExpr)CursorPosition;
                    
					string Sheet1 = "";

					// The sheet text is looked up only for a PasswordFormat of 0 or more. A
					// negative value leaves it empty.
					if (t.PasswordFormat >= 0)
					{
						bool Need;
						string Ext, tBook;
						Dependency.WhenEqualTest(t.PasswordFormat, out Need, out Sheet1, out Ext, out tBook);
					}

					return new TTokenStructuredReference(Sheet1, t.DataSource, t.HasBeenFlushed.Nearest, t.HasBeenFlushed.RestorePending, t.HasBeenFlushed.Accessor, t.HasBeenFlushed.StackDepth, t.HasBeenFlushed.SignRequest);
                case TParsedTokenKind.BlockIdPrefix:
                case TParsedTokenKind.Aborted:
                    // BlockIdPrefix and Aborted share this case and build the same token.
                    return new TTokenLambdaParameterReference(((Invert)CursorPosition).GetIdAsync(false));
                case TParsedTokenKind.Constrained:
                    MediumNode O = (MediumNode)CursorPosition;
                    return new TTokenLambdaParameterDefinition(O.CreateHost(false, false), O.ControllerType);

                default:
					return new TTokenUnsupported();

            }
		}

		/// <summary>
		/// The value that RawUrl treats as the name (here Ext) becomes the TTokenName's name, and
		/// Sheet1 becomes its second argument.
		/// </summary>
		private static TToken EchoMessage(ExcelFile Quantity, TParsedToken StopOnEof)
		{
            ImageActions P = StopOnEof as ImageActions;
			string Ext;
			string Sheet1;
			int Idx;
			bool Need;
			bool OtherBook;

			Quantity.AllHeaderKeys(P.PasswordFormat, P.QueueDisabled, out Sheet1, out Ext, out Idx, out Need, out OtherBook);
			// A global name (sheet index 0) has no sheet; a local one is on the sheet of the other
			// file that its extern sheet points at.
			string LocalSheet = "", tBook;
			if (Idx > 0) Quantity.WhenEqualTest(P.PasswordFormat, out Need, out tBook, out LocalSheet, out tBook);
			return new TTokenName(Ext, Sheet1, LocalSheet);
		}

		private static TToken VisitUnary(ExcelFile AuthorCountry, TParsedToken NameCache)
		{
            // GreenFoo is tested first because a GreenFoo would also pass the CodeException test
            // below and would wrongly become an absolute address.
            CodeException F = NameCache as GreenFoo;
			if (F != null)
			{
				bool Need;
				string Sheet1;
				string Ext;
				string Book;

				AuthorCountry.WhenEqualTest(F.PasswordFormat, out Need, out Sheet1, out Ext, out Book);

                // A relative address passes no flags. The absolute branch below also passes
                // FlipHorizontal and QueryBuilder.
                return checked(new TTokenRelativeCellAddress(Sheet1, Ext, F.FieldValue+1, F.NumLoBounds+1));
			}


            CodeException BB = NameCache as CodeException;
			if (BB != null)
			{
				bool Need;
				string Sheet1;
				string Ext;
				string Book;

                AuthorCountry.WhenEqualTest(BB.PasswordFormat, out Need, out Sheet1, out Ext, out Book);

                return new TTokenCellAddress(Sheet1, checked(new TCellAddress(Ext, BB.FieldValue+1, BB.NumLoBounds+1, BB.FlipHorizontal, BB.QueryBuilder)));
			}

			return new TTokenUnsupported();
		}

		private static TToken OpenReadAsync(ExcelFile DetailColumn, TParsedToken BytesCopied)
		{
            // Scheduler gives a relative range without flags, and HelpActions gives an absolute
            // range with four flags. Any other class gives TTokenUnsupported.
            Scheduler Result = BytesCopied as Scheduler;
			if (Result != null)
			{
				bool Need;
				string Sheet1;
				string Ext;
				string Book;

                DetailColumn.WhenEqualTest(Result.PasswordFormat, out Need, out Sheet1, out Ext, out Book);

                return checked(new TTokenRelativeCellRange(Sheet1, Ext, Book, Result.NewAlias+1, Result.GridFile+1, Result.CommonStates+1, Result.LastMouseClick+1));
			}

            HelpActions C = BytesCopied as HelpActions;
			if (C != null)
			{
				bool Need;
				string Sheet1;
				string Ext;
				string Book;

                DetailColumn.WhenEqualTest(C.PasswordFormat, out Need, out Sheet1, out Ext, out Book);

                return checked(new TTokenCellRange(Sheet1, Ext, Book, C.NewAlias+1, C.GridFile+1, C.CommonStates+1, C.LastMouseClick+1, C.CodeTypeMask, C.AllLower, C.KnownTypeTable, C.WindDelta));
			}

			return new TTokenUnsupported();
		}

		private static TToken DoEscapeTest(TParsedToken Alignment)
		{
            Memento MDI = Alignment as Memento;
            if (MDI != null)
            {
                // Each Ruleset value picks a whitespace character (space or line feed) and a
                // position: before the token, before an opening parenthesis or before a closing
                // parenthesis. FloorTypeName picks none and falls through to the tests below.
                switch (MDI.IsSubscribed)
                {
                    case Ruleset.FloorTypeName:
                        break;

                    case Ruleset.FileSearches:
						return new TTokenWhitespace(MDI.Response, TTokenWhitespaceCharacter.Space, TTokenWhitespacePosition.BeforeToken);

                    case Ruleset.EmptyObject:
						return new TTokenWhitespace(MDI.Response, TTokenWhitespaceCharacter.LineFeed, TTokenWhitespacePosition.BeforeToken);

					case Ruleset.IdMaxLengh:
						return new TTokenWhitespace(MDI.Response, TTokenWhitespaceCharacter.Space, TTokenWhitespacePosition.BeforeOpenParenthesis);

					case Ruleset.ParentHwnd:
						return new TTokenWhitespace(MDI.Response, TTokenWhitespaceCharacter.LineFeed, TTokenWhitespacePosition.BeforeOpenParenthesis);

					case Ruleset.NamingBuilder:
						return new TTokenWhitespace(MDI.Response, TTokenWhitespaceCharacter.Space, TTokenWhitespacePosition.BeforeClosingParenthesis);

					case Ruleset.SeatTypeId:
						return new TTokenWhitespace(MDI.Response, TTokenWhitespaceCharacter.LineFeed, TTokenWhitespacePosition.BeforeClosingParenthesis);
                }
            }

			// A ChunkedSeq becomes a one-argument function named by the CultureService of
			// RpcTypes.ReleaseLease(4).
			if (Alignment is ChunkedSeq)
				return new TTokenFunction(RpcTypes.ReleaseLease(4).CultureService, 1, false);

            return new TTokenUnsupported();
		}


        internal static string UpdateFont(BinderTarget ErrorImagePath, out int R, bool ItemsAdded, out bool SecureTcpPort)
        {
            // For a LoggedEndpoint, R is ArgCount - 1 and the returned name is empty, so callers
            // must supply the name, as ForceSync does from RawUrl's Names. Otherwise R is ArgCount
            // and the name is CultureService, or MoveTimeSpan when ItemsAdded and Direction are
            // both true.
            FloatLiteral Definition = ErrorImagePath.BuildNodeData();
			string Result = Definition.CultureService;
            SecureTcpPort = ErrorImagePath is LoggedEndpoint;
            if (SecureTcpPort)
            {
                R = checked(ErrorImagePath.ArgCount -1);
                return string.Empty;
            }

            R = ErrorImagePath.ArgCount;
			if (ItemsAdded && Definition.Direction) return Definition.MoveTimeSpan;
            return Result;
        }

		#endregion
	}
} 
