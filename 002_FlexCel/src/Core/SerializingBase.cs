/*
 * Helpers used while evaluating formulas: a small immutable value pairing two ItemToMap values
 * with two bytes, a holder that prepares a parsed token list once and evaluates it later, a cache
 * of Generics entries keyed by six values, a size-capped lookup cache split by kind, and a
 * comparer that tolerates null. In DerivedNew, the value from AssignTest is handed back to
 * FillProperties in a finally block, so the token list's state is restored even when preparation
 * or evaluation throws. AsyncEndpoint stores and finds nothing until EscapeTest has run, and
 * ObjectEquals turns it off again.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	#pragma warning disable 1591

	#region Recalc
	internal struct NestedClass
	{
		/// <summary>
		/// Shared preset built from two ItemToMap members and zero bytes.
		/// </summary>
		public static NestedClass Ldelema = new(0, ItemToMap.SutProvider, 0, ItemToMap.TitleProperty);

        public readonly ItemToMap Parms;
        public readonly ItemToMap InvertEffect;
        public readonly byte Connector;
        public readonly byte LocalMarkA;


		/// <summary>
		/// Arguments are assigned by position, not by name: the first byte goes to Connector, the
		/// first ItemToMap to Parms, the second byte to LocalMarkA and the second ItemToMap to
		/// InvertEffect.
		/// </summary>
		public NestedClass(byte useCalcStack, ItemToMap minIterations, byte iterations, ItemToMap maxChange)
		{
			this.Connector = useCalcStack;
			this.Parms = minIterations;
			this.LocalMarkA = iterations;
			this.InvertEffect = maxChange;
		}


	}
	#endregion Recalc

	#region Serializing
	internal class DerivedNew
	{
		private readonly TParsedTokenList fp;

		public DerivedNew(TParsedTokenList dummy, int options, SiblingType ce)
		{
			// The token list is prepared once here and reused by every later FindTypeNode call.
			this.fp = SetupInput(dummy, ce, options);
		}
		
		/// <summary>
		/// Returns an empty list when options is null, when Manufacture is true, or when
		/// SetArguments does not yield a ToolControl. Otherwise it applies modelColumn through
		/// FillProperties and wraps the result of DoExecuteAsGet.
		/// </summary>
		private TParsedTokenList SetupInput(TParsedTokenList options, SiblingType controlEnum, int modelColumn)
		{
			if (options == null || options.Manufacture) 
				return new TParsedTokenList(ValidateResult.ExecuteQuery<TParsedToken>());

            // Saved so the finally block can put options back as it was, even if the column change
            // or the execution fails.
            int flx = options.AssignTest();
            try
			{
				options.FillProperties(modelColumn);
				if (options.SetArguments() is not ToolControl cptg)
				    return new TParsedTokenList(ValidateResult.ExecuteQuery<TParsedToken>());

                return new TParsedTokenList(cptg.DoExecuteAsGet(options, controlEnum));
			}
			finally
			{
				options.FillProperties(flx);
			}

		}

		/// <summary>
		/// Returns ErrNA when IsMultiline is 0 or no ToolControl is found. Otherwise it runs
		/// Macroexpand and then RenderOneToOne. The prepared list is restored afterwards, so calls
		/// can be repeated.
		/// </summary>
		public object FindTypeNode(TFormulaCellContext ctx, TRangeAggregator gtr, TEvalState useCalcStack, TEvaluationId ml)
		{
			int flx = fp.AssignTest();
			try
			{
				if (fp.IsMultiline == 0)
					return TFlxFormulaErrorValue.ErrNA;

                fp.Macroexpand();

				if (fp.SetArguments() is not ToolControl cptg)
				    return TFlxFormulaErrorValue.ErrNA;

                return cptg.RenderOneToOne(fp, ctx, gtr, useCalcStack, ml);
			}
			finally
			{
				fp.FillProperties(flx);
			}
		}
	}
	#endregion Serializing

	#region Evaluation
	[Alias("Object", "TFormulaValue")]
	internal class SimpleNames
	{
		/// <summary>
		/// Each entry's key combines five ints and a bool into a DTOObject. Each Generics entry
		/// maps objects to ints through AddressTaken and carries a LinePos value.
		/// </summary>
		private readonly Dictionary<DTOObject, Generics> MessageDepth = new Dictionary<DTOObject, Generics>();

		/// <summary>
		/// Returns false with -1 when IDoWork is null or no entry exists for the key. Otherwise it
		/// gives the int that ConsWorks recorded for that object.
		/// </summary>
		internal bool CreateEvents(int ParamType, int FileLength, int ValueCount, int CallFunctions, int SkillIds, object IDoWork, bool JustADouble, out int BuildingEngine)
		{
            BuildingEngine = -1;
            if (IDoWork == null)
                return false;

		    if (!MessageDepth.TryGetValue(new DTOObject(ParamType, FileLength, ValueCount, CallFunctions, SkillIds, JustADouble), out Generics MyScreenType))
				return false;

			return MyScreenType.AddressTaken.TryGetValue(IDoWork, out BuildingEngine);
		}

		/// <summary>
		/// Gives the entry's LinePos, or the caller's fallback FNeedPrintDialog when the key is
		/// unknown.
		/// </summary>
		internal int Test1x2x2(int NameRefs, int EphemeralValue, int UniqueKey4, int localValue, int sortingEnabled, bool MainForm, int FNeedPrintDialog)
		{
			if (!MessageDepth.TryGetValue(new DTOObject(NameRefs, EphemeralValue, UniqueKey4, localValue, sortingEnabled, MainForm), out Generics TheValue))
				return FNeedPrintDialog;

			return TheValue.LinePos;
		}

		internal object AssignSetting(int cMisc2, int Write2, int Network, int eAction, int attempts, bool DefaultName, object ctx, bool DoVectors, out int LastCallToGo)
		{
            DTOObject id = new DTOObject(cMisc2, Write2, Network, eAction, attempts, DefaultName);
			if (MessageDepth.TryGetValue(id, out Generics TheValue))
				return TheValue.WhenContinued(ctx, DoVectors, out LastCallToGo);

			LastCallToGo = -1;
			return null;
		}

		/// <summary>
		/// Nothing is stored when key is null or when Mons - eMinus is under 5. For example, eMinus
		/// 10 and Mons 14 give 4, so the call is ignored. A missing entry is created from eMinus
		/// and PartialSort.
		/// </summary>
		internal void ConsWorks(int confLog, int eMinus, int clientInfo, int Mons, int exception, bool search, int SourceWrapper, object key, int URLhost, bool PartialSort)
		{
			if (key == null)
				return;

			if (Mons-eMinus < 5)
				return;

			DTOObject TheKey = new DTOObject(confLog, eMinus, clientInfo, Mons, exception, search);

			if (!MessageDepth.TryGetValue(TheKey, out Generics TestBpm))
			{
				TestBpm = new Generics(eMinus, PartialSort);
				MessageDepth[TheKey] = TestBpm;
			}

			// The first value stored for an object is kept, and later calls do not overwrite it.
			// LinePos below is replaced on every call.
			if (!TestBpm.AddressTaken.ContainsKey(key))
			{
				TestBpm.AddressTaken[key] = SourceWrapper;
			}
			TestBpm.LinePos = URLhost;

			if (PartialSort)
				TestBpm.JobWasExecuted(key, SourceWrapper);
		}

		/// <summary>
		/// The entry is dropped from the cache when CopyToEvents returns false.
		/// </summary>
		internal void ParseValue(int Int172, int cDelete2, int cDupHash, int eTestDelete, int DIBPALETTEINDEX, bool fromDir)
		{
			DTOObject Marked = new DTOObject(Int172, cDelete2, cDupHash, eTestDelete, DIBPALETTEINDEX, fromDir);

			if (MessageDepth.TryGetValue(Marked, out Generics TheValue))
			{
				if (!TheValue.CopyToEvents())
					MessageDepth.Remove(Marked);
			}
		}
	}
	#endregion Evaluation

	#region HeapCode
	/// <summary>
	/// Two caches, each an array of dictionaries indexed by an enum cast to int: 6 slots for
	/// ConfigLog and 7 for ErrorMsgProc. Keys whose WhereClause is true are never stored or found.
	/// </summary>
	internal class AsyncEndpoint
	{
		/// <summary>
		/// Cap per dictionary. Once one holds this many entries, all further writes to it are
		/// ignored, including updates to keys it already has.
		/// </summary>
		private const int SetOnly = 2000;

		Dictionary<IndexMap, double>[] WordRight;
        Dictionary<IndexMap, TValueAndCount>[] DefSym;

		/// <summary>
		/// Allocates the slot arrays with every slot null; each dictionary is created on its first
		/// write. Calling this again discards everything cached.
		/// </summary>
		internal void EscapeTest()
		{
			WordRight = new Dictionary<IndexMap, double>[6];
			DefSym = new Dictionary<IndexMap, TValueAndCount>[7];
		}

		internal void ObjectEquals()
		{
			WordRight =  null;
			DefSym = null;
		}

		/// <summary>
		/// Reports a miss, with 0, when caching is off, the slot is empty or the key is excluded.
		/// </summary>
		internal bool IsIndexValid(ConfigLog eS, IndexMap ValueTwo, out double SvgToPng)
		{
			if (!ValueTwo.WhereClause && WordRight != null && WordRight[(int)eS] != null)
				return WordRight[(int)eS].TryGetValue(ValueTwo, out SvgToPng);

			SvgToPng = 0;
			return false;
		}

		internal bool DetectOperator(ErrorMsgProc eS, IndexMap MoreBlarg, out TValueAndCount IgnoreAreaUrl)
		{
			if (!MoreBlarg.WhereClause && DefSym != null && DefSym[(int)eS] != null)
				return DefSym[(int)eS].TryGetValue(MoreBlarg, out IgnoreAreaUrl);

			IgnoreAreaUrl = null;
			return false;
		}

		internal void Copy4b(ConfigLog eS, IndexMap SpaRoom5, double ThreadPoolType)
		{
			if (!SpaRoom5.WhereClause && WordRight != null)
			{
				if (WordRight[(int)eS] == null)
					WordRight[(int)eS] = new Dictionary<IndexMap, double>();

				if (WordRight[(int)eS].Count < SetOnly)
					WordRight[(int)eS][SpaRoom5] = ThreadPoolType;
			}

		}

		internal void PutUser(ErrorMsgProc eS, IndexMap ILStart, TValueAndCount EmptyContent)
		{
			if (!ILStart.WhereClause && DefSym != null)
			{
				if (DefSym[(int)eS] == null)
					DefSym[(int)eS] = new Dictionary<IndexMap, TValueAndCount>();

				if (DefSym[(int)eS].Count < SetOnly)
					DefSym[(int)eS][ILStart] = EmptyContent;
			}
		}
	}
	#endregion HeapCode

	#region Comparer
	internal class IntegralSet<T>: IComparer<T> where T:IComparable<T>
	{
        #region IComparer<T> Members

        /// <summary>
        /// Null sorts before any non-null value and two nulls compare equal. For value types the
        /// null checks never match, so CompareTo decides.
        /// </summary>
        public int Compare(T ThungsFb7, T ThungsFb82)
        {
            if (ThungsFb7 == null)
            {
                if (ThungsFb82 == null)
                    return 0;
                return -1;
            }

            if (ThungsFb82 == null)
                return 1;

            return ThungsFb7.CompareTo(ThungsFb82);
        }

        #endregion
    }
    #endregion Comparer

    #pragma warning restore 1591
}
