/*
 * Two range-operator tokens, each used through one shared static instance built by a private
 * constructor. WordList intersects every area of its first operand with every area of its second
 * and returns an error, one area or a list of areas. SummaryDialog evaluates two arguments and
 * hands them to the aggregator, and when references are requested it merges its two ranges into
 * the first.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace FlexCel.Core
{
	#region WordList
	/// <summary>
	/// Defines the WordList Formula
	/// </summary>
	class WordList: MainModel
	{
		#region Private Members
		private WordList(){
		}
		
		#endregion
		#region Properties
		internal override TParsedTokenKind TokenKind
		{
			get {return TParsedTokenKind.DefaultMessage;}
		}
		#endregion

		#region Compilation

		/// <summary>
		/// Tries every pair of areas, one from each operand: no overlap at all gives ErrNull,
		/// exactly one overlap gives a bare TCellRef pair, and more give a WithClause holding every
		/// overlap found.
		/// </summary>
		protected override object GetItemInfo(WithClause Duration, WithClause CanUndo)
		{
			List<TCellRef[]> Ret = new List<TCellRef[]>();
			for (int i = 0; i < Duration.IsArbiterOnly; i++)
				for (int j = 0; j < CanUndo.IsArbiterOnly; j++)
				{
					TCellRef[] U = RehabService(Duration[i], CanUndo[j]);
					if (U != null) Ret.Add(U);
				}

			if (Ret.Count == 0) return TFlxFormulaErrorValue.ErrNull;
			if (Ret.Count == 1) return Ret[0];
			return new WithClause(Ret);
		}

		/// <summary>
		/// Intersects two areas given as corner pairs, returning null unless FireMethod and
		/// BuffLength match across both corners of the first and the first corner of the second.
		/// Along each axis the overlap runs from the larger lower bound to the smaller upper bound,
		/// with corners in either order: spans 1..5 and 8..3 give 3..5, while 1..2 and 3..4 give
		/// null.
		/// </summary>
		protected static TCellRef[] RehabService(TCellRef[] TrueStatement, TCellRef[] ServerVariable)
		{
			if (TrueStatement[0].FireMethod != TrueStatement[1].FireMethod) return null;
            if (ServerVariable[0].FireMethod != TrueStatement[1].FireMethod) return null;
			if (TrueStatement[0].FireMethod != ServerVariable[0].FireMethod) return null;

			if (TrueStatement[0].BuffLength != TrueStatement[1].BuffLength) return null;
			if (ServerVariable[0].BuffLength != TrueStatement[1].BuffLength) return null;
			if (TrueStatement[0].BuffLength != ServerVariable[0].BuffLength) return null;

            //Calculate intersection.
            TCellRef[] Ret = new TCellRef[2] 
            { 
                new TCellRef(TrueStatement[0].Defaulto, TrueStatement[0].BuffLength, TrueStatement[0].FireMethod,
                     System.Math.Max(System.Math.Min(TrueStatement[0].GetterRole, TrueStatement[1].GetterRole), System.Math.Min(ServerVariable[0].GetterRole, ServerVariable[1].GetterRole)),
                     System.Math.Max(System.Math.Min(TrueStatement[0].Scrollable, TrueStatement[1].Scrollable), System.Math.Min(ServerVariable[0].Scrollable, ServerVariable[1].Scrollable))),
                 new TCellRef(TrueStatement[0].Defaulto, TrueStatement[0].BuffLength, TrueStatement[0].FireMethod,
                     System.Math.Min(System.Math.Max(TrueStatement[0].GetterRole, TrueStatement[1].GetterRole), System.Math.Max(ServerVariable[0].GetterRole, ServerVariable[1].GetterRole)),
                     System.Math.Min(System.Math.Max(TrueStatement[0].Scrollable, TrueStatement[1].Scrollable), System.Math.Max(ServerVariable[0].Scrollable, ServerVariable[1].Scrollable)))
            };
            
            //[1, 2], [3, 4] do not intersect.
			if (Ret[0].Scrollable > Ret[1].Scrollable || Ret[0].GetterRole > Ret[1].GetterRole) return null;
			return Ret; 
		}

        #endregion

        /// <summary>
        /// Shared instance; the constructor is private, so this is the only one.
        /// </summary>
        internal static readonly WordList Aliases = new WordList();

	}
	#endregion

	#region SummaryDialog
	/// <summary>
	/// Defines the SummaryDialog Formula
	/// </summary>
	class SummaryDialog: Accessor
	{
		#region Private Members
		private SummaryDialog(): base(2)
		{
		}
		
		#endregion

		#region Properties
		internal override TParsedTokenKind TokenKind
		{
			get {return TParsedTokenKind.Filter2;}
		}
		
		#endregion

		#region Compilation
		/// <summary>
		/// Both arguments are evaluated in order and the first error is returned; the aggregator
		/// then combines the two values using the 1904 date flag.
		/// </summary>
		internal override object Evaluate(TParsedTokenList FriendId, TFormulaCellContext ShowLogo, TRangeAggregator Adapter, TEvalState RuleType, TEvaluationId PersistCommit)
		{
			object currencyList = FriendId.EvaluateNextWith(ShowLogo, Adapter, RuleType, PersistCommit);
			if (currencyList is TFlxFormulaErrorValue) return currencyList;

			object baseCurrency = FriendId.EvaluateNextWith(ShowLogo, Adapter, RuleType, PersistCommit);
			if (baseCurrency is TFlxFormulaErrorValue) return baseCurrency;

            return Adapter.GenericMethod(currencyList, baseCurrency, ShowLogo.Dates1904);
		}
        

		/// <summary>
		/// Reference form: reads two ranges and merges the second into the first with
		/// RemoveTrigger; the array outputs of both reads are discarded.
		/// </summary>
		internal override object ReadResolution(TParsedTokenList PrevSibling, TFormulaCellContext ImageFormats, TEvalState AsBsonDocument, TEvaluationId PurgeStorage)
		{

            WithClause range = null;	
			object[,] Parms = null;

			TFlxFormulaErrorValue Err = TParsedToken.DecompileNodes(PrevSibling, ImageFormats, AsBsonDocument, PurgeStorage, out range, out Parms, false);
			if (Err != CalcErrors.None) return Err;

			WithClause rangeItem = null;	
			Err = TParsedToken.DecompileNodes(PrevSibling, ImageFormats, AsBsonDocument, PurgeStorage, out rangeItem, out Parms, false);
			if (Err != CalcErrors.None) return Err;
			range.RemoveTrigger(rangeItem);

			return range;

		}

        #endregion

        /// <summary>
        /// Shared instance; the constructor is private, so this is the only one.
        /// </summary>
        internal static readonly SummaryDialog AccountName = new SummaryDialog();

	}
	#endregion

}
