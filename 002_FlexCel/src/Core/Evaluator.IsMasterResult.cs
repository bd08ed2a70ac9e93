/*
 * Calls a function over several ranges or arrays in parallel, giving one result cell per position.
 * Evaluate reads the function, then fills Api with Location - 1 sources, from the last slot back
 * to the first, and records each source's size. The result takes the largest row and column
 * counts. Positions beyond the smallest source get ErrNA. Every other position calls the function
 * with one value from each source, passed in slot order and wrapped in NullSafeTrim and
 * GetSessionID.
 */
using System;

namespace FlexCel.Core
{
	sealed class IsMasterResult : TFunctionToken
	{
		#region Constructor
		internal IsMasterResult(int AllowDropOrder, TParsedTokenKind IncludeDeleted, TFunctionAndCache IsInDesignTool) :
			base(AllowDropOrder, IncludeDeleted, IsInDesignTool) {}
		#endregion

		internal override object Evaluate(TParsedTokenList ControllerName, TFormulaCellContext AdjustContent, TRangeAggregator TypeArgument, TEvalState Venues, TEvaluationId KeyToken)
		{
			FnExpr Add = ControllerName.EvaluateNext(AdjustContent, Venues, KeyToken) as FnExpr;
			if (Add == null)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			TableJoin[] Api = new TableJoin[checked(Location - 1)];
			int ProfileID = 0;
			int ProjectID = 0;

			int SearchTerm = -1;
			int UserFirstName = -1;
			for (int MinorVersion = checked(Api.Length - 1); MinorVersion >= 0; MinorVersion = checked(MinorVersion - 1))
			{
				int Versions = 0;
				int ValueSetting = 0;
				// Each slot gets either a range (Calls and Typind) or an array (Prefixes); a slot
				// with neither gives ErrValue.
				TFlxFormulaErrorValue SignOut = TParsedToken.GetStackValue(ControllerName, AdjustContent, Venues, KeyToken, out Api[MinorVersion].Calls, out Api[MinorVersion].Typind, out Api[MinorVersion].Prefixes, TFlxFormulaErrorValue.ErrValue, true, false, false);
				if (SignOut != (TFlxFormulaErrorValue)0xFF)
				{
					return SignOut;
				}
				if (Api[MinorVersion].Calls != null)
				{
					// Both range ends must share FireMethod. Sizes use absolute differences, so
					// either corner may come first.
					if (Api[MinorVersion].Calls.FireMethod != Api[MinorVersion].Typind.FireMethod)
					{
						return TFlxFormulaErrorValue.ErrValue;
					}
					ValueSetting = checked(Math.Abs(Api[MinorVersion].Typind.GetterRole - Api[MinorVersion].Calls.GetterRole) + 1);
					Versions = checked(Math.Abs(Api[MinorVersion].Typind.Scrollable - Api[MinorVersion].Calls.Scrollable) + 1);
				}
				else if (Api[MinorVersion].Prefixes != null)
				{
					ValueSetting = Api[MinorVersion].Prefixes.GetLength(0);
					Versions = Api[MinorVersion].Prefixes.GetLength(1);
				}
				else
				{
					return TFlxFormulaErrorValue.ErrValue;
				}

				// Sources of 2 by 3 and 3 by 1 give a 3 by 3 result. The minimums are 2 rows and 1
				// column, so only rows 0 and 1 of column 0 are computed.
				if (ValueSetting > ProjectID)
				{
					ProjectID = ValueSetting;
				}
				if (Versions > ProfileID)
				{
					ProfileID = Versions;
				}
				if (UserFirstName < 0 || ValueSetting < UserFirstName)
				{
					UserFirstName = ValueSetting;
				}
				if (SearchTerm < 0 || Versions < SearchTerm)
				{
					SearchTerm = Versions;
				}
			}

			// These stay 0 when Api is empty, which happens when Location is 1, or when an array
			// has a zero length.
			if (ProjectID == 0 || ProfileID == 0)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			object[,] Additional = new object[ProjectID, ProfileID];

			for (int BlockList = 0; BlockList < ProjectID; BlockList = checked(BlockList + 1))
			{
				for (int Setup = 0; Setup < ProfileID; Setup = checked(Setup + 1))
				{
					if (BlockList >= UserFirstName || Setup >= SearchTerm)
					{
						Additional[BlockList, Setup] = TFlxFormulaErrorValue.ErrNA;
						continue;
					}
					// Each source contributes one value, read at the same row and column through
					// AddToLog.
					GetCommand[] AddToWorkspace = new GetCommand[Api.Length];
					for (int MobileModem = 0; MobileModem < Api.Length; MobileModem = checked(MobileModem + 1))
					{
						AddToWorkspace[MobileModem] = new GetCommand(null, AddToLog(Venues, KeyToken, Api[MobileModem].Prefixes, Api[MobileModem].Calls, Api[MobileModem].Typind, BlockList, Setup));
					}

					Venues.VersionField.NullSafeTrim(AddToWorkspace);
					try
					{
						Additional[BlockList, Setup] = TParsedToken.Answer(Add.ResolvePrefix(AdjustContent, TypeArgument, Venues, KeyToken));
					}
					finally
					{
						Venues.VersionField.GetSessionID();
					}
				}
			}

			return Additional;
		}
	}
}
