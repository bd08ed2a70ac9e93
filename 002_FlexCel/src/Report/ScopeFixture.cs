/*
 * Chooses a result by comparing one expression against listed values. TestBlobSAS compiles the
 * first argument as the switch expression, then pairs each following value with the result after
 * it. A last unpaired argument becomes the default, with no compiled value. VisualMode2 evaluates
 * the expression into a fresh context and compares it with each value in order. It returns the
 * result of the first match, or of the default, and ToSubdomain evaluates that result into the
 * caller's context. When nothing matches, the result is #N/A.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Process SWITCH(<expression>;<value>;<result>[;<value>;<result>...][;<default>])
	/// </summary>
	internal class ScopeFixture: SpecialModel
	{
		private TOneCellValue AuthDigest401;
		private NodeEvent[] NumStloc;
		/// <summary>
		/// The workbook's 1904 date setting, used when both sides of a comparison are converted.
		/// </summary>
		private bool TraceLevel;

		internal ScopeFixture(string CreationDate, TOneCellValue OAuthConsumers, TOneCellValue PrivateBinPath, NodeEvent[] TokenIssuer, bool TypeInstance):
			base(CreationDate, TValueType.SWITCH, -1)
		{
			AuthDigest401 = PrivateBinPath;
			NumStloc = TokenIssuer;
			TraceLevel = TypeInstance;
		}

		internal static ScopeFixture TestBlobSAS(ExcelFile PreviousTool, RouteAttribute IsBsonMinKey, int ExtraParsers, SsaVariable Contents, FlexCelReport Street2, TOneCellValue IsSentinel, TRichString MaxQueueSize, TRichString IncludeOutput)
		{
			List<TRichString> Sections = new List<TRichString>();
			UserSource.HasValidRule(MaxQueueSize, IncludeOutput, Sections);
			if (Sections.Count < 3) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, MaxQueueSize);

			// With n arguments there are n / 2 entries. For n = 4 (expression, value, result,
			// default), entry 0 pairs arguments 1 and 2, and entry 1 gets j = 3, which is not
			// below 3, so argument 3 becomes the default. For n = 5 both entries are pairs.
			NodeEvent[] parts = new NodeEvent[Sections.Count / 2];
			
			int i;
            for (i = 0; i < parts.Length; i++)
            {
                int j = 1 + i * 2;
                if (j < Sections.Count - 1)
                {
                    parts[i].OutputValues = Sections[j].ToString();
                    parts[i].StartOffset = new CMODType(Sections[j].ToString(), PreviousTool, Contents, Street2, IsBsonMinKey);
                    j ++;
                }
                else
                {
                    parts[i].OutputValues = "(default)";
                }

                int endString = ExtraParsers;
                parts[i].LoadCalled = UserSource.Decompile(UserSource.ToMont(PreviousTool, Sections[j], ref endString), PreviousTool, IsBsonMinKey, endString, Contents, Street2);
            }

			int endParam = ExtraParsers;
			return new ScopeFixture(MaxQueueSize.ToString(), IsSentinel, UserSource.Decompile(UserSource.ToMont(PreviousTool, Sections[0], ref endParam), PreviousTool, IsBsonMinKey, endParam, Contents, Street2), parts, PreviousTool.OptionsDates1904);
		}

		protected override void Dispose(bool FirstInWins)
		{
			try
			{
				if (FirstInWins)
				{
					// The switch expression and every compiled result are disposed; base.Dispose
					// runs in the finally block regardless.
					if (AuthDigest401 != null) AuthDigest401.Dispose();
					if (NumStloc != null)
					{
						for (int i = 0; i < NumStloc.Length; i++)
						{
							if (NumStloc[i].LoadCalled != null) NumStloc[i].LoadCalled.Dispose();
						}
					}
				}
			}
			finally
			{
				base.Dispose(FirstInWins);
			}
		}

		protected override void ToSubdomain(int Tagline, int TypeIsArray, int BlobName, int IsNestedFamily, Controller1 AppDomains)
		{
			base.ToSubdomain(Tagline, TypeIsArray, BlobName, IsNestedFamily, AppDomains);
			TOneCellValue param = VisualMode2(Tagline, TypeIsArray, BlobName, IsNestedFamily, AppDomains.StatsPeriodEnv, AppDomains.IsAtLineBegin);
			if (param == null) 
			{
				AppDomains.TheSettings = TFlxFormulaErrorValue.ErrNA;
				return;
			}
			param.Success(Tagline, TypeIsArray, BlobName, IsNestedFamily, AppDomains);
		}

		internal override TOneCellValue VisualMode2(int LastAccessDate, int RemovedText, int IsFooBarred, int UniqueKey, Customer Radius, int TargetForm)
		{
			Controller1 ctx = new Controller1(Radius);

			AuthDigest401.Success(LastAccessDate, RemovedText, IsFooBarred, UniqueKey, ctx);

			for (int i = 0; i < NumStloc.Length; i++)
			{
				// A default entry has no compiled value and so always matches; since it is last,
				// it is reached only after every value fails.
				if (NumStloc[i].StartOffset == null || HighlightUpTo(ctx.TheSettings, NumStloc[i].StartOffset.QuoteWraps(LastAccessDate, RemovedText, IsFooBarred, UniqueKey, Radius, TargetForm)))
				{
					if (Radius != null) Radius.ReleaseObject("(switch)" + JpegFormat.ReplyNotFound(ctx.TheSettings) + " = " + NumStloc[i].OutputValues, true);
					return NumStloc[i].LoadCalled;
				}
			}
			return null;
		}

		private bool HighlightUpTo(object UserMapper, object Comparison)
		{
			// Both sides are converted before comparing; a comparison that yields an error value
			// counts as no match, and 0 means equal.
			object val = XshdKeywords.BuildParameter(TExcelTypes.ConvertToAllowedObject(UserMapper, TraceLevel), TExcelTypes.ConvertToAllowedObject(Comparison, TraceLevel));

			if (val is TFlxFormulaErrorValue) return false;
			return ((int)val) == 0;
		}
	}
}
