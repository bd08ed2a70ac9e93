using System.IO.Compression;
using System;
using FlexCel.Core;
namespace FlexCel.Core
{
#region Classes

    /// <summary>
    /// Reduces every argument to one boolean, which is true when any value converts to true,
    /// whether it is a scalar or an array element. With FArgCount 0 the loop never runs and the
    /// result is false.
    /// </summary>
    internal sealed class ReleasesSample: TFunctionToken
    {
        #region Methods
        internal ReleasesSample(int CollectionType, TParsedTokenKind Manifest, TFunctionAndCache LifetimeEvent)
            :base(CollectionType, Manifest, LifetimeEvent)
        {}

		internal override object Evaluate(TParsedTokenList Created, TFormulaCellContext DefaultCursor, TRangeAggregator DocumentLength, TEvalState IsShadowing, TEvaluationId AsOfUtc)
       {
			bool PendingChanges = false;

            for (int I = 0; I < FArgCount; I++)
            {
                // Arguments are evaluated one at a time. An error ends the loop at once, so the
                // arguments after it are never evaluated.
                object V = Created.EvaluateNextWith(DefaultCursor, ReadIndex.GotIndexes, IsShadowing, AsOfUtc);
                if (V is TFlxFormulaErrorValue)
                {
                    return V;
                }

                object[,] rs = V as object[,];
                if (rs != null)
                {
                    // Array arguments are checked element by element. The first error element is
                    // returned as it is, and an element that UpdateSeats can't convert gives
                    // #VALUE!. Example: arguments FALSE and {0, 1} give true once the 1 converts.
                    for (int i = 0; i < rs.GetLength(0); i++)
                    {
                        for (int j = 0; j < rs.GetLength(1); j++)
                        {
                            if (rs[i, j] is TFlxFormulaErrorValue)
                            {
                                return rs[i, j];
                            }

                            bool b;
                            if (!TParsedToken.UpdateSeats(rs[i, j], out b))
                            {
                                return TFlxFormulaErrorValue.ErrValue;
                            }

                        if (b) PendingChanges = true;
                        }
                    }
                }
                else
                {
                    bool isTrue;
                    if (!TParsedToken.UpdateSeats(V, out isTrue))
                    {
                        return TFlxFormulaErrorValue.ErrValue;
                    }

                    PendingChanges |= isTrue;
                }
            }

            return PendingChanges;
        }

        #endregion //Methods
    }

    /// <summary>
    /// Takes no arguments and always evaluates to true.
    /// </summary>
    internal sealed class Wrapper3 : TFunctionToken
    {
        #region Methods
        internal Wrapper3(TParsedTokenKind LongValue, TFunctionAndCache HmacProvider)
            :base(0, LongValue, HmacProvider)
        {}

        internal override object Evaluate(TParsedTokenList RemoteTrim, TFormulaCellContext RatingCount, TRangeAggregator CurrentPath, TEvalState EncodeMessage, TEvaluationId GeneratedCss)
        {
            return true;
        }

        #endregion //Methods
    }

    /// <summary>
    /// Takes no arguments and always evaluates to false.
    /// </summary>
    internal sealed class LeafList : TFunctionToken
    {
        #region Methods
        internal LeafList(TParsedTokenKind SomeValue, TFunctionAndCache ShowNext)
            :base(0, SomeValue, ShowNext)
        {}

        internal override object Evaluate(TParsedTokenList ExpectedUser, TFormulaCellContext SwitchToken, TRangeAggregator CancelAdjust, TEvalState LogWriter, TEvaluationId AccountKey)
        {
            return false;
        }

        #endregion //Methods
    }

    /// <summary>
    /// Evaluates two values and uses the first value read to replace #N/A in the second. Any other
    /// result of the second evaluation, other errors included, passes through unchanged.
    /// </summary>
    internal sealed class DiagObject : TFunctionToken
    {
        #region Methods
        internal DiagObject(TParsedTokenKind JobInstance, TFunctionAndCache Deletetrigger)
            :base(2, JobInstance, Deletetrigger)
        {}

		internal override object Evaluate(TParsedTokenList TiltFactor, TFormulaCellContext TableName, TRangeAggregator VersionMinor, TEvalState LinkedId, TEvaluationId ItemIdPrompt)
        {
            object ret = TiltFactor.EvaluateNext(TableName, LinkedId, ItemIdPrompt);
            // The checkpoint is taken just before the second evaluation and handed back to
            // FillProperties right after it. Retrieve then follows both evaluations.
            int checkpoint = TiltFactor.AssignTest();
			object ret2 = TiltFactor.EvaluateNext(TableName, LinkedId,  ItemIdPrompt);
            TiltFactor.FillProperties(checkpoint);

            TiltFactor.Retrieve();

            object[,] ret2o = ret2 as object[,];
             object[,] reto = ret as object[,];
            // Replacement happens in place inside ret2o. If ret is an array, each #N/A cell takes
            // EnumDiff(reto, i, j) for the same position; otherwise it takes the whole ret value.
            // Example: ret2o {1, #N/A} with scalar ret 0 gives {1, 0}.
            if (ret2o != null)
            {
                for (int i = 0; i < ret2o.GetLength(0); i++)
                {
                    for (int j = 0; j < ret2o.GetLength(1); j++)
                    {
                        if (ret2o[i, j] is TFlxFormulaErrorValue && (TFlxFormulaErrorValue)ret2o[i, j] == TFlxFormulaErrorValue.ErrNA)
                        {   
                            if (reto != null)
                            {
                                ret2o[i, j] = TParsedToken.EnumDiff(reto, i, j);
                            }
                            else
                            {
                                ret2o[i, j] = ret;
                            }
                        }
                    }
                }
            }

            // A scalar #N/A as the second value is replaced by ret as a whole.
            if (ret2 is TFlxFormulaErrorValue && (TFlxFormulaErrorValue)ret2 == TFlxFormulaErrorValue.ErrNA) return ret;
            return ret2;
        }

        #endregion //Methods
    }

    internal sealed class PushOperation : TFunctionToken
    {
        #region Methods
        internal PushOperation(int DebugMessages, TParsedTokenKind KeysAsRegexs, TFunctionAndCache TokenId)
            :base(DebugMessages, KeysAsRegexs, TokenId)
        {}

		internal override object Evaluate(TParsedTokenList CreateDirs, TFormulaCellContext Mirror, TRangeAggregator AuthorizeLabel, TEvalState Select, TEvaluationId ModuleCompiled)
        {
            if (FArgCount == 0)
            {
                int rows = 1;
                int cols = Mirror.Cnested;
                // Example: Emails 4, QnaMsgEvent 0 and Cnested 3 give the array {5; 6; 7}. A
                // Cnested of 1 or less returns the single number 5 instead.
                if (cols <= 0 || (rows == 1 && cols == 1)) return (double)(Mirror.Emails + 1 + Mirror.QnaMsgEvent);
                // Because rows is fixed at 1, the first dimension holds cols entries, one for each
                // step of i.
                object[,] retv = new object[cols, rows];
                for (int i = 0; i < cols; i++)
                {
                    for (int j = 0; j < rows; j++)
                    {
                        retv[i, j] = (double)(Mirror.Emails + 1 + i + Mirror.QnaMsgEvent);
                    }
                }
                return retv;
            }

            TCellRef left = null;
            TCellRef right = null;
            object[,] rangeArg = null;

            TFlxFormulaErrorValue ret = TParsedToken.Listen(CreateDirs, Mirror, Select, ModuleCompiled, out left, out right, out rangeArg, false);
            // Listen signals failure by returning anything other than Unknown. On Unknown, left
            // and right hold the reference used below.
            if (ret != TFlxFormulaErrorValue.Unknown) return ret;

            // When CurrentSearch is set, the whole span from left.GetterRole to right.GetterRole
            // comes back as a vertical array, so 3 to 5 gives {3; 4; 5}. Otherwise only left's
            // value is returned.
            if (Mirror.CurrentSearch)
            {
                object[,] retv = new object[right.GetterRole - left.GetterRole + 1, 1];
                for (int i = left.GetterRole; i <= right.GetterRole; i++)
                {
                    retv[i - left.GetterRole, 0] = (double)i;
                }

                return TParsedToken.SetFullName(retv);
            }
            else
            {
                return (double)left.GetterRole;
            }
        }

        #endregion //Methods
    }

    /// <summary>
    /// Horizontal counterpart of PushOperation. It follows the same steps but uses CorAppDomain,
    /// SubFactories, Amount and Scrollable, and lays its arrays out as a single row.
    /// </summary>
    internal sealed class OAuthChannel: TFunctionToken
    {
        #region Methods
        internal OAuthChannel(int VariableName, TParsedTokenKind OnKeyword, TFunctionAndCache LineItems)
            :base(VariableName, OnKeyword, LineItems)
        {}

		internal override object Evaluate(TParsedTokenList IsAssembly, TFormulaCellContext IsDebugEnabled, TRangeAggregator LeafChildren, TEvalState Secret, TEvaluationId ReadEncoding)
        {
            if (FArgCount == 0)
            {
                int rows = 1;
                int cols = IsDebugEnabled.CorAppDomain;
                // Example: SubFactories 1, Amount 0 and CorAppDomain 3 give {2, 3, 4} in a 1-by-3
                // array. With 0 or 1 columns the result is the scalar 2.
                if (cols <= 0 || (cols == 1 && rows == 1)) return (double)(IsDebugEnabled.SubFactories + 1 + IsDebugEnabled.Amount);
                object[,] retv = new object[rows, cols];
                for (int i = 0; i < rows; i++)
                {
                    for (int j = 0; j < cols; j++)
                    {
                        retv[i, j] = (double)(IsDebugEnabled.SubFactories + 1 + j + IsDebugEnabled.Amount);
                    }
                }
                return retv;
            }

            TCellRef left = null;
            TCellRef right = null;
            object[,] rangeArg = null;
            TFlxFormulaErrorValue ret = TParsedToken.Listen(IsAssembly, IsDebugEnabled, Secret, ReadEncoding, out left, out right, out rangeArg, false);
            if (ret != TFlxFormulaErrorValue.Unknown) return ret;

            if (IsDebugEnabled.CurrentSearch)
            {
                // Example: Scrollable 2 on left and 4 on right gives the 1-by-3 array {2, 3, 4}.
                object[,] retv = new object[1, right.Scrollable- left.Scrollable+ 1];
                for (int i = left.Scrollable; i <= right.Scrollable; i++)
                {
                    retv[0, i - left.Scrollable] = (double)i;
                }

                return TParsedToken.SetFullName(retv);
            }
            else
            {
                return (double)left.Scrollable;
            }
        }

        #endregion //Methods
    }

    internal sealed class LineCurveTool : TFunctionToken
    {
        #region Methods
        internal LineCurveTool(int MaxMessageSize, TParsedTokenKind OffLabel, TFunctionAndCache IsPublished)
            :base(MaxMessageSize, OffLabel, IsPublished)
        {}

		internal override object Evaluate(TParsedTokenList Friend, TFormulaCellContext NotMapped2, TRangeAggregator TrimWhiteSpace, TEvalState RemoteUsername, TEvaluationId SelectLambda)
        {
            ScriptResult fixedRng;
            object[,] rangeArg = null;
			TFlxFormulaErrorValue err = TParsedToken.DecompileNodes(Friend, NotMapped2, RemoteUsername, SelectLambda, out fixedRng, out rangeArg, false);
            if (err != TFlxFormulaErrorValue.Unknown) return err;

            if (fixedRng == null || fixedRng.ReadAs == 0) return TFlxFormulaErrorValue.ErrNull;
            return fixedRng.ReadAs;
        }

        #endregion //Methods
    }

	/// <summary>
	/// Counts entries along GetterRole for a reference, or along the first dimension for an array
	/// argument.
	/// </summary>
	internal sealed class JTokenWriter: TFunctionToken
    {
        #region Methods
        internal JTokenWriter(TParsedTokenKind RecreateState, TFunctionAndCache BestFriend)
            :base(1, RecreateState, BestFriend)
        {}

		internal override object Evaluate(TParsedTokenList DispatchIntent, TFormulaCellContext LockOnInsert, TRangeAggregator AccessTokenUrl, TEvalState IsMacro, TEvaluationId BuiltInClient)
        {
            TCellRef left = null;
            TCellRef right = null;
            object[,] rangeArg = null;

            TFlxFormulaErrorValue ret = TParsedToken.Listen(DispatchIntent, LockOnInsert, IsMacro, BuiltInClient, out left, out right, out rangeArg, true);
            if (ret != TFlxFormulaErrorValue.Unknown) return ret;

            if (left != null && right != null)
            {
                // Both ends must share Defaulto and FireMethod, or the result is #REF!. Abs keeps
                // the count the same whichever end is larger, so GetterRole 7 and 3 gives 5.
                if (left.Defaulto != right.Defaulto || left.FireMethod != right.FireMethod) return TFlxFormulaErrorValue.ErrRef;
                return Math.Abs(right.GetterRole - left.GetterRole) + 1;
            }

            if (rangeArg != null)
            {
                // An array argument counts its first dimension, so a 4-by-2 array gives 4. When
                // there is neither a reference nor an array, the result is #REF!.
                return rangeArg.GetLength(0);
            }

            return TFlxFormulaErrorValue.ErrRef;
        }

        #endregion //Methods
    }

	/// <summary>
	/// Transposes its argument. For a reference it reads each cell through Defaulto.Adjust; for an
	/// array it copies the elements.
	/// </summary>
	internal sealed class MonoSymbolFile: TFunctionToken
    {
        #region Methods
        internal MonoSymbolFile(TParsedTokenKind CornerRadius, TFunctionAndCache CustomerÆøå)
            :base(1, CornerRadius, CustomerÆøå)
        {}

		internal override object Evaluate(TParsedTokenList Contrast, TFormulaCellContext StrictMode, TRangeAggregator PrimaryMail, TEvalState TextMarkers, TEvaluationId IsAcquired)
        {
            TCellRef left = null;
            TCellRef right = null;
            object[,] rangeArg = null;

            TFlxFormulaErrorValue ret = TParsedToken.SetFontFamily(Contrast, StrictMode, TextMarkers, IsAcquired, out left, out right, out rangeArg, TFlxFormulaErrorValue.ErrValue,  true);
            if (ret != TFlxFormulaErrorValue.Unknown) return ret;

            if (left != null && right != null)
            {
				if (left.Defaulto != right.Defaulto || left.FireMethod != right.FireMethod) return TFlxFormulaErrorValue.ErrRef;
                // A reference argument needs CurrentSearch set; without it the result is #VALUE!.
                if (!StrictMode.CurrentSearch) return TFlxFormulaErrorValue.ErrValue;

                // The result's first dimension spans Scrollable and its second spans GetterRole,
                // so cell (c, r) lands at [r - left.Scrollable, c - left.GetterRole]. Example:
                // GetterRole 1 to 3 with Scrollable 5 to 6 gives a 2-by-3 array.
                object[,] val = new object[right.Scrollable - left.Scrollable + 1, right.GetterRole - left.GetterRole + 1];

                for (int c = left.GetterRole; c <= right.GetterRole; c++)                
                {
                    for (int r = left.Scrollable; r <= right.Scrollable; r++)
                    {
                        val[r - left.Scrollable, c-left.GetterRole] = left.Defaulto.Adjust(left.FireMethod, c, r, -1, TextMarkers, IsAcquired);
                        // StateDef is checked after every cell read, and as soon as it is set the
                        // whole result becomes #N/A.
                        if (TextMarkers.StateDef) return TFlxFormulaErrorValue.ErrNA;
                    }
                }
					
				return TParsedToken.SetFullName(val);
			}

			if (rangeArg != null)
			{
                // The dimensions are swapped, so a 3-by-2 rangeArg becomes a 2-by-3 result with
                // val[r, c] = rangeArg[c, r].
                object[,] val = new object[rangeArg.GetLength(1), rangeArg.GetLength(0)];

                for (int c = 0; c < rangeArg.GetLength(0); c++)
                {
                    for (int r = 0; r < rangeArg.GetLength(1); r++)
                    {
                        val[r, c] =  rangeArg[c, r];
                    }
                }

				return TParsedToken.SetFullName(val);				
			}

			return TFlxFormulaErrorValue.ErrRef;
		}

        #endregion //Methods
    }

	internal sealed class PowerSetting: AdoAdapter
    {
        #region Methods
        internal PowerSetting(TParsedTokenKind IsInUpdate, TFunctionAndCache NLogDir)
            :base(2, IsInUpdate, NLogDir)
        {}

        protected override object IntSize(double[] IsImplicit, bool CONFUSED)
        {
            // The remainder takes the sign of element 0, the divisor (n - d*INT(n/d)). For example,
            // 7 mod 3 = 1 and -7 mod 3 = 2. A zero in element 0 gives #DIV/0!.
            if (IsImplicit[0] == 0) return TFlxFormulaErrorValue.ErrDiv0;
            // Using Floor rather than truncation is what gives the remainder the divisor's sign.
            // For 7 mod -3 this is 7 - (-3) * Floor(-2.33) = 7 - 9 = -2.
            return  IsImplicit[1] - IsImplicit[0] * System.Math.Floor(IsImplicit[1] / IsImplicit[0]);
        }

        #endregion //Methods
    }

	/// <summary>
	/// Base class for the multiple-rounding tokens MongoQuery and UserDatabase.
	/// </summary>
	internal abstract class ColType: AdoAdapter
    {
        #region Constructors (1)
        internal ColType(int DeleteLayer, TParsedTokenKind KeyToken, TFunctionAndCache MinHistory)
            :base(DeleteLayer, KeyToken, MinHistory)
        {}
        #endregion //Constructors

        #region Methods

        /// <summary>
        /// When the array has at least two elements, sets the one at Length - 2 to 1. That is the
        /// slot MongoQuery and UserDatabase read as num: element 0 of two, or element 1 of three. A
        /// null or single-element array is left as it is.
        /// </summary>
        protected override void WithBehavior(ref double[] Aggregator)
        {
            if (Aggregator == null) return;

            if (Aggregator.Length > 1)
                Aggregator[Aggregator.Length - 2] = 1;
        }

        #endregion //Methods
    }

	internal sealed class IndexEventArgs: AdoAdapter
    {
        #region Methods
        internal IndexEventArgs(TParsedTokenKind TokenLength, TFunctionAndCache DebugMode)
            :base(2, TokenLength, DebugMode)
        {}

        /// <summary>
        /// Element 0 is the multiple and element 1 the value. A positive value with a negative
        /// multiple gives #NUM!, and a zero multiple returns 0 before Clear1 would divide by it.
        /// </summary>
        protected override object IntSize(double[] InsertColumns, bool SpecialVersion)
        {
            double arg1 = InsertColumns[0];
            double arg2 = InsertColumns[1];
            if (arg2 > 0 && arg1 < 0) return TFlxFormulaErrorValue.ErrNum;
            if (arg1 == 0) return 0;

            // Passing arg1 <= 0 makes a negative multiple round magnitudes away from zero, the
            // same way positive values do.
            return IndexEventArgs.Clear1(arg1, arg2, arg1 <= 0);
        }

        #endregion //Methods
        /// <summary>
        /// Rounds TrueExpr to a multiple of |MyCookie|. Dividing by the negated multiple turns
        /// Floor into rounding the magnitude up and Ceiling into rounding it down. sendOnUp selects
        /// the away-from-zero case and holds for positive TrueExpr or when Tomorrow is set.
        /// Examples: (2, 5, false) gives Floor(-2.5) = -3, times -2 is 6; (2, -5, false) gives
        /// Ceiling(-2.5) = -2, times -2 and sign -1 is -4. MyCookie must not be zero.
        /// </summary>
        public static  double Clear1(double MyCookie, double TrueExpr, bool Tomorrow)
        {
            bool sendOnUp = Tomorrow || TrueExpr > 0;
            double invQuant = Math.Abs(MyCookie);
            // Magnitudes between 1e-20 and 1e20 go through decimal so that base-10 ratios such as
            // 0.3 / 0.1 divide exactly. The bounds keep Convert.ToDecimal inside decimal's range
            // and away from tiny values where decimal keeps few digits. Everything else takes the
            // double path below.
            if (TrueExpr > -1.0E+20 && TrueExpr < 1.0E+20
                && (TrueExpr > 1.0E-20 || TrueExpr < -1.0E-20))
            {
                decimal newInterestRate = Convert.ToDecimal(TrueExpr);
                decimal bdenom = Convert.ToDecimal(invQuant);
                return Convert.ToDouble((sendOnUp ? Math.Floor(Math.Abs(newInterestRate) / -bdenom) : Math.Ceiling(Math.Abs(newInterestRate) / -bdenom)) * -bdenom * Math.Sign(newInterestRate));
            }

            return ((sendOnUp)
                ? Math.Floor(Math.Abs(TrueExpr) / -invQuant)
                : Math.Ceiling(Math.Abs(TrueExpr) / -invQuant)) * -invQuant * Math.Sign(TrueExpr);
        }
    }

	internal sealed class MongoQuery: ColType
    {
        #region Fields (1)

            /// <summary>
            /// Set once, from the constructor's last argument.
            /// </summary>
            private  bool RouteResolver;

        #endregion //Fields

        #region Methods

        internal MongoQuery(int Bundles, TParsedTokenKind IsEmptyElement, TFunctionAndCache IsAuthorized, bool FauxResultPath)
            :base(Bundles, IsEmptyElement, IsAuthorized)
        {
            RouteResolver = FauxResultPath;
        }

		
        /// <summary>
        /// With one element, that element is denom and num defaults to 1. With two, num is element
        /// 0 and denom is element 1. If either is zero the result is 0. Example: {2, 5} calls
        /// Clear1(2, 5, false) and gives 6, while {4.3} rounds to 5.
        /// </summary>
        protected override object IntSize(double[] FilePattern, bool SendCallbacks)
        {
            double denom;
            double num= 1;
            if (FilePattern.Length > 1)
            {
                denom = FilePattern[1];
                num = FilePattern[0];
            }
            else
            {
                denom = FilePattern[0];
            }

            if (num == 0) return 0;
            if (denom == 0) return 0;

            return IndexEventArgs.Clear1(num, denom, false);
        }

        #endregion //Methods
    }

	internal sealed class ViewRenderer: AdoAdapter
    {
        #region Methods
        internal ViewRenderer(TParsedTokenKind BaseAddTask, TFunctionAndCache JobName)
            :base(2, BaseAddTask, JobName)
        {}

        /// <summary>
        /// Uses the same argument checks as IndexEventArgs, but rounds with VisitOrderBy.
        /// </summary>
        protected override object IntSize(double[] CorObjectValue, bool TimeDelta)
        {
            double arg1 = CorObjectValue[0];
            double arg2 = CorObjectValue[1];
            if (arg2 > 0 && arg1 < 0) return TFlxFormulaErrorValue.ErrNum;
            if (arg1 == 0) return 0;

            return ViewRenderer.VisitOrderBy(arg1, arg2, arg1 <= 0);
        }

        #endregion //Methods
        /// <summary>
        /// Mirror of Clear1 with a positive divisor, so here sendOnUp rounds the magnitude down
        /// toward zero and the other case rounds it up. Examples: (2, 5, false) gives Floor(2.5) *
        /// 2 = 4; (2, -5, false) gives Ceiling(2.5) * 2 * -1 = -6. The decimal path and its bounds
        /// match Clear1, and SqlServer must not be zero.
        /// </summary>
        public static  double VisitOrderBy(double SqlServer, double Profile, bool EncodedName)
        {
            bool sendOnUp = EncodedName || Profile > 0;
            double invDenom = Math.Abs(SqlServer);
            if (Profile > -1.0E+20 && Profile < 1.0E+20
                && (Profile > 1.0E-20 || Profile < -1.0E-20))
            {
                decimal bquant = Convert.ToDecimal(Profile);
                decimal bdenom = Convert.ToDecimal(invDenom);
                double b = Convert.ToDouble((sendOnUp ? Math.Floor(Math.Abs(bquant) / bdenom) : Math.Ceiling(Math.Abs(bquant) / bdenom)) * bdenom * Math.Sign(bquant));
                return b;
            }

            return ((sendOnUp)
                ? Math.Floor(Math.Abs(Profile) / invDenom)
                : Math.Ceiling(Math.Abs(Profile) / invDenom)) * invDenom * Math.Sign(Profile);
        }
    }

	internal sealed class UserDatabase: ColType
    {
        #region Methods
        internal UserDatabase(int LabelWidth, TParsedTokenKind LockToken, TFunctionAndCache CursorID)
            :base(LabelWidth, LockToken, CursorID)
        {}

        /// <summary>
        /// Takes one, two or three elements. The number is always the last element and num sits
        /// before it, defaulting to 1. With three elements, a nonzero element 0 sets unfix, which
        /// forces rounding toward zero. Example: {0, 2, -5} gives -6 and {1, 2, -5} gives -4.
        /// </summary>
        protected override object IntSize(double[] Groups, bool Octoface)
        {
            double denom;
            double num = 1;
            bool unfix = false;

            if (Groups.Length > 2)
            {
                denom = Groups[2];
                num = Groups[1];
                unfix = Groups[0] != 0;
            }
            else if (Groups.Length > 1)
            {
                    denom = Groups[1];
                    num = Groups[0];
            }
            else
            {
                denom = Groups[0];
            }

            if (num == 0) return 0;
            if (denom == 0) return 0;

            return ViewRenderer.VisitOrderBy(num, denom, unfix);
        }

        #endregion //Methods
    }

	internal abstract class WebParameter: AdoAdapter
    {
        #region Methods
        internal WebParameter(TParsedTokenKind InnerRoot, TFunctionAndCache SetupState)
            :base(2, InnerRoot, SetupState)
        {}

        /// <summary>
        /// Rounds element 1 to the number of digits given in element 0. SpecTestSub converts that
        /// count or rejects it with its own error, and the rounding of the scaled value is done by
        /// AllTaskGroups.
        /// </summary>
        protected override object IntSize(double[] DailyToken, bool MySyntaxErrors)
        {
            int digits;
            TFlxFormulaErrorValue err;
            if (!TParsedToken.SpecTestSub(DailyToken[0], out digits, out err)) return err;
            double val = DailyToken[1];
            double toDo = val;
            double mulDiv = 1;
            // For zero or more digits the value is scaled up one power of ten at a time. As soon
            // as AllTaskGroups leaves the scaled value unchanged, val itself is returned. Examples
            // with a flooring hook: digits 2 on 1.234 goes through 12.34 and 123.4, res is 123,
            // and 123 times 0.01 gives 1.23; digits 3 on 1.5 stops at 15 and returns 1.5
            // untouched.
            if (digits >= 0)
            {
                double res = AllTaskGroups(toDo);

                for (int i = 0; i < digits; i++)
                {
                    if (res == toDo) return val;
                    toDo *= 10;
                    mulDiv /= 10;
                    res = AllTaskGroups(toDo);
                }

                return res * mulDiv;
            }

            // Negative digits scale the value down instead. With a flooring hook, digits -1 on 123
            // applies the hook to 12.3 and multiplies the 12 back by 10, giving 120.
            for (int i = 0; i > digits; i--)
            {
                toDo /= 10;
                mulDiv *= 10;
            }

            return AllTaskGroups(toDo) * mulDiv;
        }

        /// <summary>
        /// Rounding step applied to the scaled value, supplied by each subclass.
        /// </summary>
        protected abstract double AllTaskGroups(double LastDocument);

        #endregion //Methods
    }

	/// <summary>
	/// Logarithm with an optional base that defaults to 10.
	/// </summary>
	internal class ThunkSym32: TFunctionToken
    {
        #region Methods
        internal ThunkSym32(int MaxAge, TParsedTokenKind ServiceName, TFunctionAndCache TravelMode)
            :base(MaxAge, ServiceName, TravelMode)
        {}

        internal override object Evaluate(TParsedTokenList Sessions, TFormulaCellContext BrushWidth, TRangeAggregator NormalizedUri, TEvalState AnotherInt, TEvaluationId ReadLocalTime)
        {
            double logbase = 10;
            if (FArgCount > 1)
            {
                // With two arguments, the first value read from the list is the base and the
                // number comes second. Example: number 8 with base 2 gives ln 8 / ln 2 = 3, and
                // 100 on its own gives 2.
                object val = Sessions.EvaluateNext(BrushWidth, AnotherInt, ReadLocalTime);   
                if (val is TFlxFormulaErrorValue) return val;
                if (!TParsedToken.Whitespace(val, out logbase, BrushWidth.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            }

            object temp = Sessions.EvaluateNext(BrushWidth, AnotherInt, ReadLocalTime);
            if (temp is TFlxFormulaErrorValue) return temp;
            if (!TParsedToken.Whitespace(temp, out double textY, BrushWidth.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            // A number or base of zero or below gives #NUM!, and base 1 #DIV/0!.
            if (textY <= 0 || logbase <= 0) return TFlxFormulaErrorValue.ErrNum;
            if (logbase == 1) return TFlxFormulaErrorValue.ErrDiv0;
            return  Math.Log(textY) / Math.Log(logbase);
        }

        #endregion //Methods
    }

	internal sealed class NodeEndPoints: TFunctionToken
    {
        #region Methods
        internal NodeEndPoints(TParsedTokenKind PostComments, TFunctionAndCache HashBitLength)
            :base(0, PostComments, HashBitLength)
        {}

		/// <summary>
		/// Takes no arguments and returns Math.PI.
		/// </summary>
		internal override object Evaluate(TParsedTokenList TextBox, TFormulaCellContext LastContact, TRangeAggregator RetrieveRowKey, TEvalState Template, TEvaluationId ResourceFiles)
        {
            return Math.PI;
        }

        #endregion //Methods
    }

    internal sealed class Consumer: TFunctionToken
    {
        #region Fields (1)

        /// <summary>
        /// Each token instance has its own generator, built with Random's default constructor, and
        /// every evaluation draws a new value in [0, 1).
        /// </summary>
        internal readonly Random Definitions = new Random();

        #endregion //Fields

        #region Methods

        internal Consumer(TParsedTokenKind ShowEmails, TFunctionAndCache NodeData)
            :base(0, ShowEmails, NodeData)
        {}

		internal override object Evaluate(TParsedTokenList FontHeight, TFormulaCellContext FieldsToSend, TRangeAggregator BtmRightPoint, TEvalState NumPages, TEvaluationId ParentControl)
        {
			return Definitions.NextDouble();
		}

        #endregion //Methods
    }

	internal sealed class ToolEventArgs: TFunctionToken
    {
        #region Methods
        internal ToolEventArgs(int BeepCount, TParsedTokenKind IsChecked, TFunctionAndCache ExplicitWidth)
            :base(BeepCount, IsChecked, ExplicitWidth)
        {}

		/// <summary>
		/// Truncates toward zero, optionally keeping digits. The digits value defaults to 0 and,
		/// when two arguments are given, is read before the number.
		/// </summary>
		internal override object Evaluate(TParsedTokenList ZoomIn, TFormulaCellContext Counter8, TRangeAggregator SelectNone, TEvalState AnythingElse, TEvaluationId GridFS)
        {
			double toTrunc = 0;
			if (FArgCount > 1)
			{
				object val = ZoomIn.EvaluateNext(Counter8, AnythingElse, GridFS);   
				if (val is TFlxFormulaErrorValue) return val;
				if (!TParsedToken.Whitespace(val, out toTrunc, Counter8.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			}

			object temp = ZoomIn.EvaluateNext(Counter8, AnythingElse, GridFS);
			if (temp is TFlxFormulaErrorValue) return temp;
			if (!TParsedToken.Whitespace(temp, out double number, Counter8.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			// mul is the decimal scale factor GetUnchecked derives from the digits; a zero factor
			// takes the plain whole-number path.
			decimal mul = TParsedToken.GetUnchecked(toTrunc);
			if (mul == 0)
			{
				return Math.Floor(Math.Abs(number)) * Math.Sign(number);
			}

			// The magnitude is scaled in decimal, floored, scaled back, and then the sign is
			// restored. Example: mul 100 on -3.14159 gives 314.159, which floors to 314, divides
			// to 3.14 and becomes -3.14.
			return (double) (Math.Floor((decimal)Math.Abs(number) * mul) / mul) * Math.Sign(number);
		}
        #endregion //Methods
    }

	#endregion //Classes
}
