/*
 * Four formula function tokens that choose a result from conditions. DailyCalendar picks between a
 * true branch and an optional false branch, JoinConfig walks condition and value pairs and returns
 * the first value whose condition holds, CommandBinder negates a boolean, and MvxVisibility falls
 * back to another argument where its value is an error. The conditional ones save positions in
 * their TParsedTokenList with AssignTest, move with Retrieve and FillProperties and restore
 * afterwards, so a branch is only evaluated when chosen. Array conditions are handled cell by
 * cell, with ShowLineMargin turning each cell into a boolean or an error.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class DailyCalendar : TFunctionToken
    {
        internal DailyCalendar(int NewToken, TParsedTokenKind JumpOrigins, TFunctionAndCache LoadedSchemas)
            : base(NewToken, JumpOrigins, LoadedSchemas)
        {
        }

        internal override object Evaluate(TParsedTokenList IsLocalHoliday, TFormulaCellContext BsonArray, TRangeAggregator CityType, TEvalState CustomErrors, TEvaluationId DoToken)
        {
            // Positions are taken from the end of the list backwards: the first marks the false
            // branch when there are three arguments, the second the true branch, and only then is
            // the condition evaluated.
            int ColumnOffset = IsLocalHoliday.AssignTest();
            if (FArgCount > 2)
            {
                // Skips the false branch without evaluating it; a list that can't be skipped gives
                // #N/A.
                if (!IsLocalHoliday.Retrieve()) return TFlxFormulaErrorValue.ErrNA;
            }
            int PreParsed = IsLocalHoliday.AssignTest();

            if (!IsLocalHoliday.Retrieve()) return TFlxFormulaErrorValue.ErrNA;

            object flag = IsLocalHoliday.EvaluateNext(BsonArray, CustomErrors, DoToken);
            if (flag is TFlxFormulaErrorValue) return flag;
            // A null condition counts as false, while an error condition is itself the result.
            if (flag == null) flag = false;

            object[,] flags;

            // For an array condition both branches are evaluated once as a whole, and each result
            // cell then picks from them.
            if (TestPrimary(flag, out flags))
            {
                // Branches evaluated here get no aggregator, unlike the scalar path below.
                object t = GetLinePoints(true, PreParsed, ColumnOffset, IsLocalHoliday, BsonArray, null, CustomErrors, DoToken);
                object f = GetLinePoints(false, PreParsed, ColumnOffset, IsLocalHoliday, BsonArray, null, CustomErrors, DoToken);

                object[,] crt = t as object[,];
                object[,] crf = f as object[,];
                object[,] res;
                CreateEvent(ref flags, ref crt, ref crf, flag, t, f, out res);

                for (int i = 0; i < res.GetLength(0); i++)
                    for (int j = 0; j < res.GetLength(1); j++)
                    {
                        // The condition cell becomes a boolean or an error; an error stays in that
                        // result cell, and a boolean is replaced by what AssertSingle gives at the
                        // same position in the true or false branch, so a FALSE cell at (0, 1)
                        // takes cell (0, 1) of the false branch.
                        res[i, j] = ShowLineMargin(AssertSingle(flags, i, j));
                        if (res[i, j] is bool)
                        {
                            if ((bool)res[i, j])
                                res[i, j] = AssertSingle(crt, i, j);
                            else
                                res[i, j] = AssertSingle(crf, i, j);
                        }
                    }
                return SetFullName(res);
            }

            // Scalar condition: a non-boolean from ShowLineMargin is an error and is returned;
            // otherwise only the chosen branch is evaluated.
            object sgn = ShowLineMargin(flag);
            if (!(sgn is bool)) return sgn;

            return GetLinePoints((bool)sgn, PreParsed, ColumnOffset, IsLocalHoliday, BsonArray, CityType, CustomErrors, DoToken);
        }

        /// <summary>
        /// Mirrors Evaluate, but branches go through ShowNode, which uses GetBase instead of
        /// EvaluateNextWith and takes no aggregator.
        /// </summary>
        internal override object ReadResolution(TParsedTokenList PropertyFunc, TFormulaCellContext WrappedMap, TEvalState WordWrap, TEvaluationId IsMacro)
        {
            int ColumnOffset = PropertyFunc.AssignTest();
            if (FArgCount > 2)
            {
                if (!PropertyFunc.Retrieve()) return TFlxFormulaErrorValue.ErrNA;
            }
            int PreParsed = PropertyFunc.AssignTest();

            if (!PropertyFunc.Retrieve()) return TFlxFormulaErrorValue.ErrNA;

            object flag = PropertyFunc.EvaluateNext(WrappedMap, WordWrap, IsMacro);
            if (flag is TFlxFormulaErrorValue) return flag;
            if (flag == null) flag = false;

            object[,] flags;

            if (TestPrimary(flag, out flags))
            {
                object t = ShowNode(true, PreParsed, ColumnOffset, PropertyFunc, WrappedMap, WordWrap, IsMacro);
                object f = ShowNode(false, PreParsed, ColumnOffset, PropertyFunc, WrappedMap, WordWrap, IsMacro);

                object[,] crt = t as object[,];
                object[,] crf = f as object[,];
                object[,] res;
                CreateEvent(ref flags, ref crt, ref crf, flag, t, f, out res);

                for (int i = 0; i < res.GetLength(0); i++)
                    for (int j = 0; j < res.GetLength(1); j++)
                    {
                        res[i, j] = ShowLineMargin(AssertSingle(flags, i, j));
                        if (res[i, j] is bool)
                        {
                            if ((bool)res[i, j])
                                res[i, j] = AssertSingle(crt, i, j);
                            else
                                res[i, j] = AssertSingle(crf, i, j);
                        }
                    }
                return SetFullName(res);
            }

            object sgn = ShowLineMargin(flag);
            if (!(sgn is bool)) return sgn;

            return ShowNode((bool)sgn, PreParsed, ColumnOffset, PropertyFunc, WrappedMap, WordWrap, IsMacro);
        }

        /// <summary>
        /// Errors pass through unchanged; any other value that UpdateSeats can't turn into a
        /// boolean gives #VALUE!.
        /// </summary>
        internal static object ShowLineMargin(object Detector)
        {
            if (Detector is TFlxFormulaErrorValue) return Detector;

            bool b;
            if (!UpdateSeats(Detector, out b)) return TFlxFormulaErrorValue.ErrValue;
            return b;
        }

        /// <summary>
        /// Jumps to the saved position of the chosen branch, evaluates it and sets the reader back
        /// to where it stood before the jump, so later reads go on from there. With fewer than
        /// three arguments the false branch yields the boolean false.
        /// </summary>
        private object GetLinePoints(bool MisfireTime, int Component1, int BsonType, TParsedTokenList NumberOfFiles, TFormulaCellContext PrefSize, TRangeAggregator LastName, TEvalState IsUnknownBang, TEvaluationId History)
        {
            int ColumnOffset = NumberOfFiles.AssignTest();
            if (MisfireTime)
            {
                NumberOfFiles.FillProperties(Component1);
                object i = NumberOfFiles.EvaluateNextWith(PrefSize, LastName, IsUnknownBang, History);
                NumberOfFiles.FillProperties(ColumnOffset);

                return i;
            }
            else
            {
                if (this.FArgCount < 3) return false;
                NumberOfFiles.FillProperties(BsonType);
                object i = NumberOfFiles.EvaluateNextWith(PrefSize, LastName, IsUnknownBang, History);
                NumberOfFiles.FillProperties(ColumnOffset);

                return i;
            }
        }

        /// <summary>
        /// Same jump, evaluate and restore as GetLinePoints, with GetBase as the evaluator.
        /// </summary>
        private object ShowNode(bool BodyExpression, int AddressLine1, int Firstname, TParsedTokenList XmlNamespace, TFormulaCellContext ProgressSpeed, TEvalState FriendlyDate, TEvaluationId Selectors)
        {
            int ColumnOffset = XmlNamespace.AssignTest();
            if (BodyExpression)
            {
                XmlNamespace.FillProperties(AddressLine1);
                object dVal = XmlNamespace.GetBase(ProgressSpeed, FriendlyDate, Selectors);
                XmlNamespace.FillProperties(ColumnOffset);

                return dVal;
            }
            else
            {
                if (this.FArgCount < 3) return false;
                XmlNamespace.FillProperties(Firstname);
                object dVal = XmlNamespace.GetBase(ProgressSpeed, FriendlyDate, Selectors);
                XmlNamespace.FillProperties(ColumnOffset);

                return dVal;
            }
        }

    }

    internal sealed class JoinConfig : TFunctionToken
    {
        internal JoinConfig(int Smiley, TParsedTokenKind SubType, TFunctionAndCache DirectionToken)
            : base(Smiley, SubType, DirectionToken)
        {
        }

        internal override object Evaluate(TParsedTokenList LoggerFactory, TFormulaCellContext HasFixedSize, TRangeAggregator StartTag, TEvalState RawContent, TEvaluationId MessagesSent)
        {
            return PutLCID(LoggerFactory, HasFixedSize, StartTag, RawContent, MessagesSent, false);
        }

        /// <summary>
        /// Evaluate passes false so values go through EvaluateNextWith with the aggregator;
        /// ReadResolution passes true so they go through GetBase.
        /// </summary>
        private object PutLCID(TParsedTokenList ADouble, TFormulaCellContext AmountChanged, TRangeAggregator ZipCodePrompt, TEvalState JobGroup, TEvaluationId Int64N, bool DelegateType)
        {
            bool IsOff;
            // IdForType returns the saved argument positions; when it reports failure the result
            // is #N/A.
            int[] params_ = IdForType(ADouble, out IsOff);
            if (IsOff) return TFlxFormulaErrorValue.ErrNA;

            // The highest index holds the first condition, which is evaluated here before the
            // walk.
            int j = params_.Length - 1;

            ADouble.FillProperties(params_[j]);
            object flag = ADouble.EvaluateNext(AmountChanged, JobGroup, Int64N);
            if (flag is TFlxFormulaErrorValue) { ADouble.FillProperties(params_[0]); return flag; }
            if (flag == null) flag = false;

            object[,] flags;

            // Whatever the first condition or the walk gives, a value, an error or #N/A when no
            // condition is true, the reader goes back to params_[0], so that the enclosing formula
            // goes on from there.
            object res;
            if (TestPrimary(flag, out flags))
            {
                res = LoggerTest(ADouble, AmountChanged, ZipCodePrompt, JobGroup, Int64N, params_, j, ref flag, ref flags, DelegateType);
            }
            else res = MoveViewRight(ADouble, AmountChanged, ZipCodePrompt, JobGroup, Int64N, params_, j, ref flag, DelegateType);

            ADouble.FillProperties(params_[0]);
            return res;
        }

        /// <summary>
        /// Walks pairs from index DBUserName down by two: FinallyBlock[i] is a condition and
        /// FinallyBlock[i-1] its value, so index 0 is never a condition. With positions {p0, v2,
        /// c2, v1, c1}, c1 is tried first, then c2. The first true condition decides the result, a
        /// condition that ShowLineMargin can't make boolean ends the walk with its error, and when
        /// none is true the result is #N/A.
        /// </summary>
        private static object MoveViewRight(TParsedTokenList AllowNullItems, TFormulaCellContext IsUnique, TRangeAggregator EndRegexType, TEvalState NoEncryption, TEvaluationId LOGOUT, int[] FinallyBlock, int DBUserName, ref object AllowEmpty, bool ServiceCtor)
        {
            for (int i = DBUserName; i > 0; i -= 2)
            {
                AllowNullItems.FillProperties(FinallyBlock[i]);
                // The first condition arrives already evaluated in AllowEmpty, so it isn't read
                // again.
                if (i != DBUserName)
                {
                    AllowEmpty = AllowNullItems.EvaluateNext(IsUnique, NoEncryption, LOGOUT);
                    if (AllowEmpty is TFlxFormulaErrorValue) return AllowEmpty;
                    if (AllowEmpty == null) AllowEmpty = false;
                }

                object sgn = DailyCalendar.ShowLineMargin(AllowEmpty);
                if (!(sgn is bool)) return sgn;
                if ((bool)sgn)
                {
                    AllowNullItems.FillProperties(FinallyBlock[i - 1]);

                    object t = ServiceCtor ? AllowNullItems.GetBase(IsUnique, NoEncryption, LOGOUT) : AllowNullItems.EvaluateNextWith(IsUnique, EndRegexType, NoEncryption, LOGOUT);
                    AllowNullItems.FillProperties(FinallyBlock[0]);
                    return t;
                }
            }

            return TFlxFormulaErrorValue.ErrNA;
        }

        /// <summary>
        /// For an array first condition every result cell starts as #N/A and is settled by the
        /// first pair whose condition cell is true; false cells wait for later pairs, and a
        /// non-boolean cell is closed without taking a value. With two cells, {TRUE, FALSE} in the
        /// first pair fills cell 0 from that pair's value, {TRUE, TRUE} in the second fills cell 1,
        /// and the result is returned at once.
        /// </summary>
        private static object LoggerTest(TParsedTokenList OpenCount, TFormulaCellContext HasUsers, TRangeAggregator ColorInHigh, TEvalState OrderId, TEvaluationId BaseTimeUtc, int[] PreferTable, int ShowEndOfLine, ref object TypeAttr, ref object[,] ActualUri, bool PostRequest)
        {
            object[,] res = new object[ActualUri.GetLength(0), ActualUri.GetLength(1)];
            bool[,] resolved = new bool[ActualUri.GetLength(0), ActualUri.GetLength(1)];
            // Counts open cells so the walk can end as soon as none is left.
            int unresolved = ActualUri.GetLength(0) * ActualUri.GetLength(1);

            for (int i = 0; i < res.GetLength(0); i++)
                for (int j = 0; j < res.GetLength(1); j++)
                    res[i, j] = TFlxFormulaErrorValue.ErrNA;

            object[,] flags = ActualUri;

            for (int i = ShowEndOfLine; i > 0; i -= 2)
            {
                OpenCount.FillProperties(PreferTable[i]);
                if (i != ShowEndOfLine)
                {
                    TypeAttr = OpenCount.EvaluateNext(HasUsers, OrderId, BaseTimeUtc);
                    if (TypeAttr is TFlxFormulaErrorValue) return TypeAttr;
                    if (TypeAttr == null) TypeAttr = false;

                    // A later condition may be scalar; GetPrimaryKey gives an array form that can
                    // be indexed like the first.
                    flags = GetPrimaryKey(TypeAttr);
                }

                OpenCount.FillProperties(PreferTable[i - 1]);
                object rt = null;
                bool rtFetched = false;
                for (int ri = 0; ri < res.GetLength(0); ri++)
                    for (int rj = 0; rj < res.GetLength(1); rj++)
                    {
                        if (!resolved[ri, rj])
                        {
                            object cval = DailyCalendar.ShowLineMargin(AssertSingle(flags, ri, rj));
                            if (cval is bool)
                            {
                                if ((bool)cval)
                                {
                                    // A pair's value is evaluated at most once, and only when some
                                    // open cell needs it.
                                    if (!rtFetched)
                                    {
                                        rtFetched = true;
                                        if (PostRequest)
                                            rt = OpenCount.GetBase(HasUsers, OrderId, BaseTimeUtc);
                                        else
                                            rt = OpenCount.EvaluateNextWith(HasUsers, ColorInHigh, OrderId, BaseTimeUtc);
                                    }
                                    // An array value gives the cell at the same position; a scalar
                                    // fills the cell whole.
                                    object[,] rt2 = rt as object[,];
                                    if (rt2 != null)
                                        res[ri, rj] = AssertSingle(rt2, ri, rj);
                                    else
                                        res[ri, rj] = rt;

                                    resolved[ri, rj] = true;
                                    unresolved--;
                                    if (unresolved <= 0)
                                        return SetFullName(res);
                                }
                            }
                            else
                            {
                                resolved[ri, rj] = true;
                                unresolved--;
                                if (unresolved <= 0)
                                    return SetFullName(res);
                            }

                        }
                    }
            }


            return SetFullName(res);
        }

        private static object[,] GetPrimaryKey(object HotelTypes)
        {
            // A non-array value leaves cflags null before SetName, which also receives the
            // original value.
            object[,] cflags = HotelTypes as object[,];
            SetName(ref cflags, HotelTypes);
            return cflags;
        }

        internal override object ReadResolution(TParsedTokenList DatabaseReset, TFormulaCellContext SendEmails, TEvalState Normalize, TEvaluationId SubTenantName)
        {
            return PutLCID(DatabaseReset, SendEmails, ExecuteQuery.Iso8601Format, Normalize, SubTenantName, true);
        }

    }

    internal sealed class CommandBinder : TFunctionToken
    {
        internal CommandBinder(TParsedTokenKind GlobalReadLock, TFunctionAndCache Supported)
            : base(1, GlobalReadLock, Supported)
        {
        }

        /// <summary>
        /// Negates its one argument: a scalar is made boolean by UpdateSeats, with #VALUE! when
        /// that fails; an array is negated cell by cell where OnCancel yields a boolean, and other
        /// cells keep what AsInterfaces put there. An error argument is returned as it is.
        /// </summary>
        internal override object Evaluate(TParsedTokenList SmartInterior, TFormulaCellContext Authenticate, TRangeAggregator IsBoundary, TEvalState StatusBarText, TEvaluationId TimedOut)
        {
            object[,] res, flags;
            object f = SmartInterior.EvaluateNext(Authenticate, StatusBarText, TimedOut);
            if (f is TFlxFormulaErrorValue) return f;
            bool b;

            if (AsInterfaces(f, out res, out flags))
            {
                for (int i = 0; i < res.GetLength(0); i++)
                    for (int j = 0; j < res.GetLength(1); j++)
                    {
                        bool val;
                        if (OnCancel(ref res, ref flags, i, j, out val))
                            res[i, j] = !val;
                    }

                return SetFullName(res);
            }

            if (!UpdateSeats(f, out b)) return TFlxFormulaErrorValue.ErrValue;
            return !b;
        }
    }

    internal sealed class MvxVisibility : TFunctionToken
    {
        internal MvxVisibility(TParsedTokenKind ArgTypes, TFunctionAndCache CartSuppliers)
            : base(2, ArgTypes, CartSuppliers)
        {
        }

        internal override object Evaluate(TParsedTokenList ProactiveState, TFormulaCellContext IsComImport, TRangeAggregator ParamTypes, TEvalState Accuracy, TEvaluationId Literal)
        {
            // The value read first is the fallback; it is evaluated whether or not it ends up
            // being used.
            object val = ProactiveState.EvaluateNext(IsComImport, Accuracy, Literal);

            // The value to test is evaluated from a saved position, the reader is set back there
            // and Retrieve then moves past that argument.
            int ColumnOffset = ProactiveState.AssignTest();
            object c = ProactiveState.EvaluateNext(IsComImport, Accuracy, Literal);
            ProactiveState.FillProperties(ColumnOffset);
            ProactiveState.Retrieve();

            object[,] r = c as object[,];
            object[,] v = val as object[,];
            // In an array, each error cell is replaced in place by the fallback cell at the same
            // position, or by the whole fallback when that is scalar; other cells stay. So {1,
            // #DIV/0!} with fallback 0 becomes {1, 0}.
            if (r != null)
            {
                for (int i = 0; i < r.GetLength(0); i++)
                    for (int j = 0; j < r.GetLength(1); j++)
                    {
                        if (r[i, j] is TFlxFormulaErrorValue)
                        {
                            if (v != null)
                                r[i, j] = AssertSingle(v, i, j);
                            else
                                r[i, j] = val;
                        }
                    }
            }
            // A scalar error returns the fallback, which may itself be an error; any other value
            // is returned as it is.
            if (c is TFlxFormulaErrorValue)
                return val;

            return c;
        }
    }

}
