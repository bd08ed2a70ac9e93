/*
 * Picks a result from condition/result pairs. WriteCompleted splits the arguments, requires an
 * even count of at least two, and compiles each odd argument as a result expression; each even
 * argument becomes a condition and is also kept as a text label. On evaluation, VisualMode2 tests
 * the conditions in argument order and returns the result of the first one that holds, and
 * ToSubdomain evaluates that result into the same context. When no condition holds, the result is
 * #N/A. Dispose releases the compiled results.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Process IFS(<condition>;<expression>[;<condition>;<expression>...])
	/// </summary>
	internal class FieldBinder: SpecialModel
	{
		/// <summary>
		/// One entry per pair: the condition text, the compiled condition, and the compiled result
		/// value.
		/// </summary>
		private NodeEvent[] Applies;

		internal FieldBinder(string StartCalled, TOneCellValue PeopleCustom, NodeEvent[] EpochPosition): base(StartCalled, TValueType.IFS, -1)
		{
			Applies = EpochPosition;
		}

		internal static FieldBinder WriteCompleted(ExcelFile OriginalName, RouteAttribute ButtonWidget, int UpdatedTime, SsaVariable MessageHandler, FlexCelReport UserValidator, TOneCellValue Resident, TRichString GetIsSpecified, TRichString Nester)
		{
			List<TRichString> L = new List<TRichString>();
			UserSource.HasValidRule(GetIsSpecified, Nester, L);
            // Two or more arguments with an even count are required, so each condition has a
            // result; four arguments make two pairs, and three raise ErrArgsMustBeEven.
            if (L.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, GetIsSpecified);
			if (L.Count % 2 != 0) FlxMessages.ThrowException(FlxErr.ErrArgsMustBeEven, GetIsSpecified);
			
			NodeEvent[] parts = new NodeEvent[L.Count / 2];
			
			for (int i = 0; i < parts.Length; i ++)
			{
				parts[i].OutputValues = L[i * 2].ToString();
				parts[i].StartOffset = new CMODType(L[i * 2].ToString(), OriginalName, MessageHandler, UserValidator, ButtonWidget);

				// ToMont takes the position by ref, so it is reset to UpdatedTime for every pair.
				int endString = UpdatedTime;
				parts[i].LoadCalled = UserSource.Decompile(UserSource.ToMont(OriginalName, L[i * 2 + 1], ref endString), OriginalName, ButtonWidget, endString, MessageHandler, UserValidator);
			}
			return new FieldBinder(GetIsSpecified.ToString(), Resident, parts);
		}
	

		protected override void Dispose(bool TextEffects)
		{
			try
			{
				if (TextEffects)
					if (Applies != null)
					{
						for (int i = 0; i < Applies.Length; i ++)
						{
							// Only the compiled results are disposed here, and base.Dispose runs
							// in the finally block even if one of them throws.
							if (Applies[i].LoadCalled != null) Applies[i].LoadCalled.Dispose();
						}
					}
			}
			finally
			{
				base.Dispose(TextEffects);
			}
		}


		protected override void ToSubdomain(int LocalInfo, int AsInt32, int RenderThreads, int RequestQueue, Controller1 StreamsToSend)
		{
			base.ToSubdomain(LocalInfo, AsInt32, RenderThreads, RequestQueue, StreamsToSend);
			TOneCellValue param = VisualMode2(LocalInfo, AsInt32, RenderThreads, RequestQueue, StreamsToSend.StatsPeriodEnv, StreamsToSend.IsAtLineBegin);
			if (param == null) 
			{
				StreamsToSend.TheSettings = TFlxFormulaErrorValue.ErrNA;
				return;
			}
			param.Success(LocalInfo, AsInt32, RenderThreads, RequestQueue, StreamsToSend);
		}

		internal override TOneCellValue VisualMode2(int VersionString, int CorValue, int GotoToken, int IndexSize, Customer CommandSuffix, int FolderSize)
		{
			// Conditions after the first true one are never evaluated, and CommandSuffix, when
			// present, receives the matching condition's text.
			for (int i = 0; i < Applies.Length; i ++)
			{
				if (Applies[i].StartOffset.CheckIndices(VersionString, CorValue, GotoToken, IndexSize, CommandSuffix, FolderSize))
				{
					if (CommandSuffix != null) CommandSuffix.ReleaseObject(Applies[i].OutputValues, true);
					return Applies[i].LoadCalled;
				}
			}
			return null;
		}
	}
}
