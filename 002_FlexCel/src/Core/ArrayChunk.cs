/*
 * Helpers for function tokens whose arguments may be single values or arrays. GetVenueAsync turns
 * the next argument into a grid of SpecBaseBase objects, and Test3655 checks one value against the
 * grids stored in an ObservedChange. GenBoxReturn reads a reference argument, and DeleteJobs picks
 * the reference for one cell when that argument produced an array. Subclasses supply ClearRules to
 * fold values into a TValueAndCount and FetchPage to turn it into the result.
 */
using System;
using FlexCel.Core;
#nullable disable

namespace FlexCel.Core
{
	internal abstract class ArrayChunk: TFunctionToken
	{
		protected const TFlxFormulaErrorValue NotAnError = (TFlxFormulaErrorValue)255;

		internal ArrayChunk(int SerializedType, TParsedTokenKind Counter6, TFunctionAndCache ParentTreeView):
			base(SerializedType, Counter6, ParentTreeView)
		{
		}

		protected abstract void ClearRules(double Customer, bool Keyslots, ref TValueAndCount RootVisual);
		protected abstract object FetchPage (TValueAndCount SlidingTimeout);
		protected static TFlxFormulaErrorValue GenBoxReturn(TParsedTokenList Groups, TFormulaCellContext Comparison, TEvalState PathInfo, ref TEvaluationId SwitchSections, ref ParserService CorObjectValue, out object[,] AppDomains)
		{
			TFlxFormulaErrorValue Result = TParsedToken.DecompileNodes(Groups, Comparison, PathInfo, SwitchSections, out CorObjectValue, out AppDomains, Comparison.CurrentSearch);
			if(Result != NotAnError ) return Result;
			return NotAnError; //not error.
		}

		/// <summary>
		/// Returns an array where each cell is a possible function reference. This function will reference the source tokens, so the result must be added right away into the tokens of a new formula, or the array should be copied.
		/// </summary>
		protected static SpecBaseBase[,] GetVenueAsync(TParsedTokenList LocalVarToken, TFormulaCellContext ReservationId, TEvalState Handle, TEvaluationId InStandbyMode, out bool AuthorSummary)
		{
			AuthorSummary = false;
			SpecBaseBase[,] Result = null;
			// The position is saved so that an error result can be rewound with FillProperties
			// before Retrieve is asked; if Retrieve returns false the caller gets null with
			// AuthorSummary set, otherwise the error value goes on and becomes a 1x1 grid.
			int SaveRpnOrg = LocalVarToken.AssignTest();

			object rr = LocalVarToken.EvaluateNext(ReservationId, Handle, InStandbyMode );
			if (rr is TFlxFormulaErrorValue )
			{
				LocalVarToken.FillProperties(SaveRpnOrg);
				if (!LocalVarToken.Retrieve())
				{
					AuthorSummary = true;
					return null;
				}

			}

			object[,] r;
			// An array gives one SpecBaseBase per element in the same shape, e.g. 2x3 in, 2x3 out,
			// each element passing through ReadFile with the 1904 date setting first.
			if (TParsedToken.IsBaseProperty(rr, out r))
			{
				Result = new SpecBaseBase[r.GetLength(0), r.GetLength(1)];
				for (int i = 0; i < r.GetLength(0); i++)
				{
					for (int j = 0; j < r.GetLength(1); ++j)
					{
						object rx = TParsedToken.ReadFile(r[i,j], ReservationId.Dates1904);
						Result[i,j] = SpecBaseBase.Replay(rx, -1, true, ReservationId.Dates1904); 
					}
				}
				return Result;
			}
			rr = TParsedToken.ReadFile(rr, ReservationId.Dates1904);
			Result = new SpecBaseBase[1,1];
			Result[0,0] = SpecBaseBase.Replay(rr, -1, true, ReservationId.Dates1904); 
			return Result;
		}

		/// <summary>
		/// True only if Streamable passes every entry in Width, and true for an empty Width. A 1x1
		/// grid applies at any position; a larger grid uses (ZOrder, NumMessages), and a position
		/// outside it fails the whole check.
		/// </summary>
		protected bool Test3655(ObservedChange ParsedOperator, object Streamable, int ZOrder, int NumMessages)
		{
			foreach (GsaslProperty rl in ParsedOperator.Width)
			{
				if (rl.NullableRoleId.GetLength(0) == 1 && rl.NullableRoleId.GetLength(1) == 1)
				{
					if (!rl.NullableRoleId[0,0].RemoveDocument(Streamable)) return false;
				}
				else
				{
					if (ZOrder >= rl.NullableRoleId.GetLength(0)) return false;
					if (NumMessages >= rl.NullableRoleId.GetLength(1)) return false;
					if (!rl.NullableRoleId[ZOrder, NumMessages].RemoveDocument(Streamable)) return false;
				}
			}
			return true;


		}

        #region ArrayCore GeneralRules
        /// <summary>
        /// With no array, IsCaptured comes back unchanged. An error cell is copied into MaxLines at
        /// the same position and ShowEndOfLine tells the caller that cell is done.
        /// </summary>
        public static ParserService DeleteJobs(object[,] WarningsCount, ParserService IsCaptured, object[,] MaxLines, int NoSkipPrompt, int IsMissing, out bool ShowEndOfLine)
        {
            ShowEndOfLine = false;
			if (WarningsCount != null)
			{
				if (WarningsCount[NoSkipPrompt, IsMissing] is TFlxFormulaErrorValue)
				{
					MaxLines[NoSkipPrompt, IsMissing] = WarningsCount[NoSkipPrompt, IsMissing];
					ShowEndOfLine = true;
					return null;
				}
				else
				{
					TCellRef[] Blist = WarningsCount[NoSkipPrompt, IsMissing] as TCellRef[];
					// A single TCellRef is doubled into a two-entry array, the same shape a
					// TCellRef[] value has.
					if (Blist == null)
					{
						Blist = new TCellRef[2];
						Blist[0] = (TCellRef)WarningsCount[NoSkipPrompt, IsMissing];
						Blist[1] = Blist[0];
					}
					return new ParserService(Blist);
				}
			}
			else
				return IsCaptured;
		}
        #endregion
    }
}
