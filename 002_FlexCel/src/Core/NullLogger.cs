/*
 * Evaluates a probability from four nonnegative integers: ConfigFile, RangeId, ClientId and
 * BlockCheck. It first checks that they are consistent with one another. Below 1030, ConfigFile
 * goes to MinCapacity, which combines three ArrayFields terms. From 1030 up, SetVerbose builds the
 * distribution without ArrayFields, by summing term ratios outward from its mode and normalizing.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class NullLogger: Article
	{
        internal NullLogger(int TokenAccessKey, TParsedTokenKind IsEnabled, TFunctionAndCache IsRetryable)
            : base(TokenAccessKey, IsEnabled, IsRetryable)
		{
		}

		internal static double SetVerbose(int ShowHelp, int FriendId, int ConnectionMode, int SalePrice)
		{
			double result = 0;
			double mask = 0;
			double epsilon = 1E-12;

			// The product is taken in long so it cannot overflow int before the division. For
			// example, ConnectionMode 50, FriendId 100 and SalePrice 2000 give mode 2.
			int mode = checked((int)((long)ConnectionMode * FriendId / SalePrice));

			// Terms are measured relative to the mode's term, which is fixed at 1. mask collects
			// the term for ShowHelp, and the final mask / result normalizes it.
			result += 1;
			if (mode == ShowHelp) mask += 1;
			double lastResult = 1;
			bool finished = false;
			// Upward walk: each term is the previous one times (FriendId-i+1)(ConnectionMode-i+1)
			// / (i(SalePrice-FriendId-ConnectionMode+i)). The walk stops once a term reaches 1E-12
			// or less, so a ShowHelp beyond that point yields 0.
			for (int i = checked(mode + 1); !finished && i <= ConnectionMode; i = checked(i + 1))
			{
				double thisResult = (lastResult * ((double)FriendId - i + 1) * ((double)ConnectionMode - i + 1)) / ((double)i * checked(SalePrice - FriendId - ConnectionMode + i));
				result += thisResult;
				if (i == ShowHelp) mask += thisResult;
				if (thisResult <= epsilon) finished = true;
				lastResult = thisResult;
			}

			lastResult = 1;
			finished = false;
			// Downward walk from the mode, using the inverse ratio and the same cut-off.
			for (int i = checked(mode - 1); !finished && i >= 0; i = checked(i - 1))
			{
				double thisResult = (lastResult * (i + 1.0) * ((double)SalePrice - FriendId - ConnectionMode + i + 1)) / ((double)checked(FriendId - i) * (double)checked(ConnectionMode - i));
				result += thisResult;
				if (i == ShowHelp) mask += thisResult;
				if (thisResult <= epsilon) finished = true;
				lastResult = thisResult;
			}

			return mask / result;
		}

		private static double MinCapacity(int LuisAction, int Smiley, int ViewBag, int IsModified)
		{
			return SystemManager.ArrayFields(ViewBag, LuisAction)
				* SystemManager.ArrayFields(checked(IsModified - ViewBag), checked(Smiley - LuisAction))
				/ SystemManager.ArrayFields(IsModified, Smiley);
		}

		internal override object Evaluate(TParsedTokenList IncludeMdc, TFormulaCellContext HttpStatusCode, TRangeAggregator MainWindowBusy, TEvalState CorModule, TEvaluationId Milliseconds)
		{
			object arg2 = IncludeMdc.EvaluateNext(HttpStatusCode, CorModule, Milliseconds);
			if (arg2 is TFlxFormulaErrorValue) return arg2;
			TFlxFormulaErrorValue err;
			int ConfigFile; 
			if (!TParsedToken.SpecTestSub(arg2, out ConfigFile, out err)) return err;
			if (ConfigFile < 0) return TFlxFormulaErrorValue.ErrNum;

			object arg3 = IncludeMdc.EvaluateNext(HttpStatusCode, CorModule, Milliseconds);
			if (arg3 is TFlxFormulaErrorValue) return arg3;
			int RangeId; 
			if (!TParsedToken.SpecTestSub(arg3, out RangeId, out err)) return err;
			if (RangeId < 0 || RangeId > ConfigFile) return TFlxFormulaErrorValue.ErrNum;

			object arg4 = IncludeMdc.EvaluateNext(HttpStatusCode, CorModule, Milliseconds);
			if (arg4 is TFlxFormulaErrorValue) return arg4;
			int ClientId; 
			if (!TParsedToken.SpecTestSub(arg4, out ClientId, out err)) return err;
			if (ClientId < 0 || ClientId > ConfigFile) return TFlxFormulaErrorValue.ErrNum;

			object arg5 = IncludeMdc.EvaluateNext(HttpStatusCode, CorModule, Milliseconds);
			if (arg5 is TFlxFormulaErrorValue) return arg5;
			int BlockCheck; 
			if (!TParsedToken.SpecTestSub(arg5, out BlockCheck, out err)) return err;
			// BlockCheck must lie between max(0, ClientId + RangeId - ConfigFile) and
			// min(ClientId, RangeId).
			if (BlockCheck < 0 || BlockCheck > Math.Min(ClientId, RangeId) || BlockCheck < Math.Max(0, checked(ClientId - ConfigFile + RangeId))) return TFlxFormulaErrorValue.ErrNum;


			if (ConfigFile >= 1030)
			{
				return SetVerbose(BlockCheck, ClientId, RangeId, ConfigFile);
			}
			return MinCapacity(BlockCheck, ClientId, RangeId, ConfigFile);
		}
	}
}
