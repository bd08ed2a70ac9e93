/*
 * Wraps a BsonTypeMapper in Frequency and re-evaluates it through NoRetry when cell ranges, names
 * or ticks change, caching the evaluation state in an EvalFlags. The public entry points act only
 * while Frequency.IsMultiline is positive, and they lead into ReplaceMode2, WrappedLines or
 * NoRetry directly. Any ETokenException from NoRetry is rethrown as XlsErr.ErrBadChartFormula with
 * its token. OperName drops the cached state so that the next call rebuilds it.
 */
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Render;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	internal class ModuleWriter
	{
		public BsonTypeMapper Frequency;

		private EvalFlags	SubDelimeters; //This only changes when we insert more text into the formula, not when editing.

		internal ModuleWriter()
		{
		}

		internal ModuleWriter(BsonTypeMapper WriterSettings)
		{
			Frequency = WriterSettings;
		}

		/// <summary>
		/// The copy gets a new Frequency from LogMessages but no SubDelimeters, so its first
		/// evaluation starts with a fresh EvalFlags.
		/// </summary>
		internal ModuleWriter			ToBase64String()
		{
			return new ModuleWriter(){Frequency = Frequency.LogMessages()};
		}


		private void ReplaceMode2(TXlsCellRange MainMenu, int UnderlyingName, int Friends, int SomeProperty, int OAuthVersion, CoreTick FailCounter)
		{
			try
			{
				// The cached result is reused only when a cache exists, both SomeProperty and
				// OAuthVersion are zero, and IntRangeTest accepts the range and counts.
				if (SubDelimeters != null
					&& SomeProperty == 0	//if these are 0 the formula hasn't changed.
					&& OAuthVersion == 0	
					&& SubDelimeters.IntRangeTest(MainMenu, FailCounter, UnderlyingName, Friends)) return;

				// An existing EvalFlags is reset with IsSwitchMode rather than replaced.
				if (SubDelimeters == null) SubDelimeters = new EvalFlags();
				else SubDelimeters.IsSwitchMode();

				NoRetry.Setting(Frequency, MainMenu, -1, -1, UnderlyingName, Friends, SomeProperty, OAuthVersion, FailCounter, false, SubDelimeters);
			}
			catch (ETokenException ex)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, ex.Token);
			}			
		}

		private void WrappedLines(TXlsCellRange RoomType, int MessageBuilder, int Stylesheet, CoreTick ActualSize)
		{
			try
			{
				if (SubDelimeters == null) SubDelimeters = new EvalFlags();
				else SubDelimeters.IsSwitchMode();

				NoRetry.ReadVariables(Frequency, RoomType, -1, -1, MessageBuilder, Stylesheet, ActualSize, SubDelimeters);
			}
			catch (ETokenException ex)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, ex.Token);
			}			
		}


		internal void StoreResult(TXlsCellRange ActionName, int IsInstance, int LivePreview, CoreTick XapFile)
		{
			if (Frequency.IsMultiline > 0) ReplaceMode2(ActionName, IsInstance, LivePreview, 0, 0, XapFile);
		}

		internal void CreateDeco(TXlsCellRange MovementType, int ClientPassword, int LazyLoading, CoreTick Flushes)
		{
			if (Frequency.IsMultiline > 0) WrappedLines(MovementType, ClientPassword, LazyLoading, Flushes);
		}

		internal void ReadX64Image(string NeedDetail, string WeeklyToken)
		{
			if (Frequency.IsMultiline > 0) Frequency.SetDropDups(NeedDetail, WeeklyToken);
		}

		internal void CreateNullable(CoreTick SomeOtherParam)
		{
			if (Frequency.IsMultiline == 0) return;

			try
			{
				NoRetry.CountedWrap(Frequency, SomeOtherParam);
			}
			catch (ETokenException ex)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, ex.Token);
			}	
		}

		internal void OperName()
		{
			//We can't reuse last subtrees, except when updating things at what we can
			//consider "same level", same operation, same functions and operands count. For a group is not.
			if (SubDelimeters != null)
			{
				if (SubDelimeters.Octoface !=-1 || SubDelimeters.FpSave!=-1) SubDelimeters = null;
			}
		}

		internal void TestBuildInfo(int TryToken, int CurrentPolicy, CoreTick PossiblyEmpty)
		{
			// Uses the range (0,0,-1,-1) with zero for the first two counts, and passes TryToken
			// and CurrentPolicy as the last two counts. Any non-zero value here therefore forces a
			// full re-evaluation.
			if (Frequency.IsMultiline > 0)	ReplaceMode2(new TXlsCellRange(0,0,-1,-1), 0, 0, TryToken, CurrentPolicy, PossiblyEmpty);
		}

		internal bool CharNoCast()
		{
			try
			{
				return NoRetry.IsDigit2(Frequency, false);
			}
			catch (ETokenException ex)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, ex.Token);
			}	
			// This line is reached only if ThrowException returns without throwing.
			return false;
		}
	}

}
