/*
 * Token for a single cell given by a row in LocalVars and a column in Descriptor, each with a flag
 * that decides whether it is taken as is. Evaluate and ReadResolution resolve both against the
 * formula context, check them with WarningEnable, and convert them from zero-based to one-based
 * positions.
 */
using FlexCel.Core;

namespace FlexCel.Core;

internal class ReplayProxy : DatasSym32
{
	internal int LocalVars;

	internal short Descriptor;

	internal bool UtcNow;

	internal bool ScriptEngine;

	internal ReplayProxy(TParsedTokenKind TheCookie, int StockCount, int Exterior, bool TopFrames, bool Boolean1)
		: base(0, TheCookie)
	{
		LocalVars = StockCount;
		Descriptor = (short)Exterior;
		UtcNow = TopFrames;
		ScriptEngine = Boolean1;
	}

	internal override object Evaluate(TParsedTokenList TenantName, TFormulaCellContext OptionValue, TRangeAggregator IsTopLevel, TEvalState IsMasterResult, TEvaluationId IsHoisted)
	{
		if (GetRowType())
		{
			return TFlxFormulaErrorValue.ErrRef;
		}
		// UtcNow is passed for both flags; with the base GetLine, a true flag keeps LocalVars and
		// a false one adds the context's OrderTotal.
		int row = TestNoId(LocalVars, UtcNow, UtcNow, OptionValue);
		int col = Intersects(Descriptor, ScriptEngine, ScriptEngine, OptionValue);
		if (!DatasSym32.WarningEnable(OptionValue, OptionValue.Sheet, row, col))
		{
			return TFlxFormulaErrorValue.ErrRef;
		}
		// The range passed has the same start and end, so the aggregator sees one cell; row 0
		// becomes row 1.
		return IsTopLevel.OnFailed(OptionValue, "", OptionValue.Sheet, OptionValue.Sheet, row + 1, col + 1, row + 1, col + 1, IsMasterResult, IsHoisted);
	}

	internal override object ReadResolution(TParsedTokenList Recover, TFormulaCellContext NancyEngine, TEvalState MeetingInfo, TEvaluationId GroupKeyword)
	{
		if (GetRowType())
		{
			return TFlxFormulaErrorValue.ErrRef;
		}
		int row = TestNoId(LocalVars, UtcNow, UtcNow, NancyEngine);
		int col = Intersects(Descriptor, ScriptEngine, ScriptEngine, NancyEngine);
		if (!DatasSym32.WarningEnable(NancyEngine, NancyEngine.Sheet, row, col))
		{
			return TFlxFormulaErrorValue.ErrRef;
		}
		return new TCellRef(NancyEngine.Workbook, NancyEngine.Sheet, row + 1, col + 1);
	}

	internal override bool GetCursorPos(TParsedToken GrandParent)
	{
		if (!base.GetCursorPos(GrandParent))
		{
			return false;
		}
		ReplayProxy replayProxy = GrandParent as ReplayProxy;
		if (replayProxy == null)
		{
			return false;
		}
		if (replayProxy.LocalVars != LocalVars || replayProxy.Descriptor != Descriptor || replayProxy.UtcNow != UtcNow || replayProxy.ScriptEngine != ScriptEngine)
		{
			return false;
		}
		return true;
	}

	internal int AsString(int InlineCssFiles)
	{
		// Because of the trailing 0, the base GetLine returns LocalVars unchanged when the row is
		// not absolute and ignores InlineCssFiles; FooBar's override adds it.
		return GetLine(LocalVars, UtcNow, UtcNow, InlineCssFiles, 0);
	}

	internal int ReadAttributes(int ModelResult)
	{
		return GetInt32(Descriptor, ScriptEngine, ScriptEngine, ModelResult, 0);
	}

	internal override void DeleteAsync()
	{
		if (GetRowType())
		{
			return;
		}
		BloggerTab += 6;
	}

	internal void FixtureSetup(int FontHeight, int IsCharSetAnsi, int OriginalXri, bool Frontbrakes)
	{
		OnNewLine(ref LocalVars, FontHeight, IsCharSetAnsi, OriginalXri, Frontbrakes);
	}

	internal void CreateTest(int YesterdayLower, int Terminal, int CurrentContext, bool ExitFlag)
	{
		// OnNewLine takes a ref int, so the short column goes through a local and is written back;
		// when IsSeperator fires, the value is left unchanged.
		int col = Descriptor;
		OnNewLine(ref col, YesterdayLower, Terminal, CurrentContext, ExitFlag);
		Descriptor = (short)col;
	}

	internal override TParsedToken TestNoLock()
	{
		return new ReplayProxy(BloggerTab, LocalVars, Descriptor, UtcNow, ScriptEngine);
	}
}
