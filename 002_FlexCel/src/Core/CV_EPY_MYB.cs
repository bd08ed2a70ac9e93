/*
 * Computes the distinct rows or columns of a range. ThreadSym32 reads two optional flags and a
 * range, wraps the range in an ArrayContainer, and PushBack groups its items by content. Invert is
 * the dictionary key: it compares two items of one container element by element with OnNext and
 * hashes them to match. MethodSig records one distinct item, whether it appeared again, and copies
 * it into the output. NameStyle is a view over an in-memory array or a cell region that can swap
 * rows and columns, with item access through OnLayerAdded and lengths through EndOfWord7.
 */
using System;
using System.Collections.Generic;



namespace FlexCel.Core
{
    /// <summary>
    /// Holds the evaluation context and the range source: Include when the range is an array,
    /// otherwise the region from Isflat32 to LeftShift, read cell by cell. When FILECHKSMS is set,
    /// the view is transposed.
    /// </summary>
    internal sealed class NameStyle
    {
        internal readonly TFormulaCellContext Markdown;
        internal readonly TEvalState SearchService;
        internal readonly TEvaluationId TypeCache;
        internal readonly object[,] Include;
        internal readonly TCellRef Isflat32;
        internal readonly TCellRef LeftShift;
        internal readonly bool FILECHKSMS;

        internal NameStyle(TFormulaCellContext SwitchSections, TEvalState ContentLength, TEvaluationId OptionalList, object[,] BindingParser, TCellRef IsExpando, TCellRef IsUnmanaged, bool MinVersion)
        {
            Markdown = SwitchSections;
            SearchService = ContentLength;
            TypeCache = OptionalList;
            Include = BindingParser;
            Isflat32 = IsExpando;
            LeftShift = IsUnmanaged;
            FILECHKSMS = MinVersion;
        }

        /// <summary>
        /// Returns element DefaultToken of item IsInterface. Without the flag an item is a row;
        /// with it, a column, so the two arguments swap before indexing. Region reads add the
        /// offsets to Isflat32's GetterRole and Scrollable.
        /// </summary>
        public object OnLayerAdded(int IsInterface, int DefaultToken)
        {
            if (FILECHKSMS)
            {
                //column, row.
                if (Include != null) return Include[DefaultToken, IsInterface];
                return Isflat32.Defaulto.Adjust(Isflat32.FireMethod, Isflat32.GetterRole + DefaultToken, Isflat32.Scrollable + IsInterface, -1, SearchService, TypeCache);
            }

            //Row, Column.
            if (Include != null) return Include[IsInterface, DefaultToken];
            return Isflat32.Defaulto.Adjust(Isflat32.FireMethod, Isflat32.GetterRole + IsInterface, Isflat32.Scrollable + DefaultToken, -1, SearchService, TypeCache);
        }

        /// <summary>
        /// Returns the number of items (Editing 0) or the length of each item (Editing 1) in the
        /// current orientation. For a region with GetterRole 5 to 9 and Scrollable 2 to 3, without
        /// the flag 0 gives 5 and 1 gives 2; with the flag they swap to 2 and 5.
        /// </summary>
        public int EndOfWord7(int Editing)
        {
            if (FILECHKSMS)
            {
                int i = Editing == 1 ? 0 : 1;
                if (Include != null)
                {
                    return Include.GetLength(i);
                }

                switch (Editing)
                {
                    case 0:
                        return LeftShift.Scrollable - Isflat32.Scrollable + 1;

                    case 1:
                        return LeftShift.GetterRole - Isflat32.GetterRole + 1;
                }
            }
            else
            {
                if (Include != null)
                {
                    return Include.GetLength(Editing);
                }

                switch (Editing)
                {
                    case 0:
                        return LeftShift.GetterRole - Isflat32.GetterRole + 1;

                    case 1:
                        return LeftShift.Scrollable - Isflat32.Scrollable + 1;
                }
            }

            return 0;
        }
    }


    /// <summary>
    /// Dictionary key for item OPTIONS of container IsInterface. Two keys are equal when they use
    /// the same container and their items match element by element.
    /// </summary>
    internal sealed class Invert
    {
        public readonly ArrayContainer IsInterface;

        /// <summary>
        /// Writable so that one probe instance can be pointed at each item in turn. An instance
        /// already stored as a dictionary key must not change, because its hash depends on this
        /// field.
        /// </summary>
        public int OPTIONS;


        public Invert(ArrayContainer PrefixText, int NullableInt)
        {
            IsInterface = PrefixText;
            OPTIONS = NullableInt;
        }

        public override bool Equals(object UrlOverride)
        {
            if (this == UrlOverride) return true;

            Invert id = UrlOverride as Invert;
            if (id == null) return false;

            // Containers are compared by reference. The same container with the same item index is
            // equal without reading any cells.
            if (IsInterface != id.IsInterface) return false;
            if (id.OPTIONS == OPTIONS) return true;

            for (int i = 0; i < IsInterface.EndOfWord7(1); i++)
            {
                object h1 = IsInterface.OnLayerAdded(OPTIONS, i);
                object h2 = id.IsInterface.OnLayerAdded(id.OPTIONS, i);
                if (!OnNext(h1, h2)) return false;
            }

            return true;
        }

        /// <summary>
        /// Combines the element hashes in item order with Genders.ReadTypeInfo. Strings hash
        /// case-insensitively in the current culture, so values OnNext treats as equal, such as
        /// "abc" and "ABC", get the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            int f1 = 0;

            for (int i = 0; i < IsInterface.EndOfWord7(1); i++)
            {
                object v1 = IsInterface.OnLayerAdded(OPTIONS, i);
                int HashV1 = ErrorMessage3(v1);
                f1 = Genders.ReadTypeInfo(f1, HashV1, i);
            }

            return f1;
        }

        private int ErrorMessage3(object TextWrapping)
        {
            if (TextWrapping == null) return 0;
            if (TextWrapping is string) return StringComparer.CurrentCultureIgnoreCase.GetHashCode((string)TextWrapping);
            return TextWrapping.GetHashCode();
        }

        /// <summary>
        /// Value equality for grouping: an error matches only the same error, null only null,
        /// doubles exactly, strings case-insensitively in the current culture, and bools by value.
        /// If the first value is of any other type, the result is true unless the second is an
        /// error or null.
        /// </summary>
        internal static bool OnNext(object Accepts, object TokenIssuer)
        {
            if (Accepts is TFlxFormulaErrorValue)
            {
                if (!(TokenIssuer is TFlxFormulaErrorValue)) return false;

                return (TFlxFormulaErrorValue)Accepts == (TFlxFormulaErrorValue)TokenIssuer;
            }

            if (TokenIssuer is TFlxFormulaErrorValue) return false;

            if (Accepts == null) return TokenIssuer == null;

            if (TokenIssuer == null) return false;

            if (Accepts is double)
                return TokenIssuer is double && (double)Accepts == (double)TokenIssuer;

            if (Accepts is string)
                return TokenIssuer is string && String.Compare((string)Accepts, (string)TokenIssuer, StringComparison.CurrentCultureIgnoreCase) == 0;

            if (Accepts is bool)
                return TokenIssuer is bool && (bool)Accepts == (bool)TokenIssuer;

            return true;
        }
    }

    /// <summary>
    /// One distinct item: RestRootUrl is its index in the container, and MessageText marks that it
    /// occurred more than once.
    /// </summary>
    internal sealed class MethodSig
    {
        public readonly int RestRootUrl;

        public bool MessageText;

        public MethodSig(int StreamId, bool ErrorCode)
        {
            RestRootUrl = StreamId;
            MessageText = ErrorCode;
        }

        /// <summary>
        /// Copies the item into slot SchedulerType of the output. It goes in as a column when the
        /// container is transposed, otherwise as a row, filling the output's other dimension.
        /// </summary>
        public void GetPoints5(object[,] Surname, ArrayContainer DataPath, int SchedulerType)
        {
            if (DataPath.FILECHKSMS)
            {
                for (int r = 0; r < Surname.GetLength(0); r++)
                {
                    Surname[r, SchedulerType] = DataPath.OnLayerAdded(RestRootUrl, r);
                }

                return;
            }

            for (int r = 0; r < Surname.GetLength(1); r++)
            {
                Surname[SchedulerType, r] = DataPath.OnLayerAdded(RestRootUrl, r);
            }
        }
    }

    internal sealed class ThreadSym32: TFunctionToken
    {
        internal ThreadSym32(int ConnectionMode, TParsedTokenKind EqualsSign, TFunctionAndCache AsLocalTime)
            : base(ConnectionMode, EqualsSign, AsLocalTime)
        {
        }

        /// <summary>
        /// EvaluateNext yields three things in order. First comes the once-only flag, read only
        /// when Location exceeds 2. Next is the orientation flag passed to ArrayContainer, read
        /// when Location exceeds 1. Last is the range. Missing or null flags stay false, and
        /// non-boolean ones give ErrValue.
        /// </summary>
        internal override object Evaluate(TParsedTokenList LoginValidator, TFormulaCellContext SpaRoom7, TRangeAggregator QueryCompleted, TEvalState Values6, TEvaluationId Squirrel)
        {
            bool FiafIfImplicitIntersection = false;

            if (this.Location > 2)
            {
                object ItemFiafIfImplicitIntersection = LoginValidator.EvaluateNext(SpaRoom7, Values6, Squirrel);
                if (ItemFiafIfImplicitIntersection is TFlxFormulaErrorValue) return ItemFiafIfImplicitIntersection;
                if (ItemFiafIfImplicitIntersection != null && !(ItemFiafIfImplicitIntersection is ServiceAdded) && !TParsedToken.UpdateSeats(ItemFiafIfImplicitIntersection, out FiafIfImplicitIntersection))
                {
                    return TFlxFormulaErrorValue.ErrValue;
                }
            }

            bool WsIgnoreBlanks = false;
            if (this.Location > 1)
            {
                object ItemWsIgnoreBlanks = LoginValidator.EvaluateNext(SpaRoom7, Values6, Squirrel);
                if (ItemWsIgnoreBlanks is TFlxFormulaErrorValue) return ItemWsIgnoreBlanks;
                if (ItemWsIgnoreBlanks != null && !(ItemWsIgnoreBlanks is ServiceAdded) && !TParsedToken.UpdateSeats(ItemWsIgnoreBlanks, out WsIgnoreBlanks))
                {
                    return TFlxFormulaErrorValue.ErrValue;
                }
            }

            object[,] InputRange;
            TCellRef InputRangeRegion;
            TCellRef InputFullRangeRegion;
            TFlxFormulaErrorValue RangeError = TParsedToken.GetStackValue(LoginValidator, SpaRoom7, Values6, Squirrel, out InputRangeRegion, out InputFullRangeRegion, out InputRange, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (RangeError != (TFlxFormulaErrorValue)255)
            {
                return RangeError;
            }
            var VersionMin = new ArrayContainer(SpaRoom7, Values6, Squirrel, InputRange, InputRangeRegion, InputFullRangeRegion, WsIgnoreBlanks);

            return PushBack(VersionMin, FiafIfImplicitIntersection);
        }

        /// <summary>
        /// Walks the items in order and keeps the first occurrence of each distinct item. With
        /// OldPlan, any item seen again marks its first occurrence for removal. For example, rows
        /// A, B, A, C give A, B, C; with OldPlan, A is marked and the result is B, C.
        /// </summary>
        private object PushBack(ArrayContainer IsBoundary, bool OldPlan)
        {

            List<MethodSig> NoMatch = new List<MethodSig>();
            Dictionary<Invert, int> NoMatchDic = new Dictionary<Invert, int>();
            Invert NoMatchTestValuesComparer = new Invert(IsBoundary, 0);

            int ii;
            int len0 = IsBoundary.EndOfWord7(0);
            for (ii = 0; ii < len0; ii++)
            {
                // One Invert is reused as the lookup probe and moved to each item; a fresh Invert
                // is created only when a key is stored.
                NoMatchTestValuesComparer.OPTIONS = ii;
                int ni;
                if (NoMatchDic.TryGetValue(NoMatchTestValuesComparer, out ni))
                {
                    // After the first repeat the stored index becomes -1, so a third copy does not
                    // mark again. Assigning through an equal key replaces only the value and keeps
                    // the original key.
                    if (OldPlan && ni >= 0)
                    {
                        NoMatch[ni].MessageText = true;
                        NoMatchDic[new Invert(IsBoundary, NoMatchTestValuesComparer.OPTIONS)] = -1;
                    }
                }
                else
                {
                    NoMatchDic[new Invert(IsBoundary, ii)] = NoMatch.Count;
                    NoMatch.Add(new MethodSig(ii, false));
                }
            }

            // With OldPlan, only unmarked items are output.
            int size = OldPlan ? Replace1(NoMatch) : NoMatch.Count;

            // If no item survives, for example because every item repeats under OldPlan, the
            // result is ErrCalc.
            if (size == 0) return TFlxFormulaErrorValue.ErrCalc;

            // A transposed container outputs items as columns, with the item length as the row
            // count.
            object[,] result = IsBoundary.FILECHKSMS ? new object[IsBoundary.EndOfWord7(1), size] : new object[size, IsBoundary.EndOfWord7(1)];
            int j = 0;
            for (ii = 0; ii < NoMatch.Count; ii++)
            {
                if (!OldPlan || !NoMatch[ii].MessageText)
                {
                    NoMatch[ii].GetPoints5(result, IsBoundary, j);
                    j++;
                }
            }

            return result;
        }

        /// <summary>
        /// Counts the items not marked as repeated.
        /// </summary>
        private int Replace1(List<MethodSig> NoMatches)
        {
            int i = 0;
            for (int ii = 0; ii < NoMatches.Count; ii++)
            {
                if (!NoMatches[ii].MessageText) i++;
            }

            return i;
        }
    }
}
