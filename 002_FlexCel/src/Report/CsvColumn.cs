/*
 * Implements an IFS-style choice over pairs of condition and value, where the first condition that
 * holds supplies the result. GetPoints3 splits the arguments into pairs, keeps each condition both
 * as text and as a ResolveContext, and compiles each value. AppendChange walks the pairs in order
 * and returns the chosen value. MyMethod then evaluates that value into the caller's context, or
 * stores #N/A when no condition holds.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class CsvColumn: FuncBuilder
	{
		private OverridesFor[] ParentModels;

		internal CsvColumn(string Converted, TOneCellValue IsInitOnly, OverridesFor[] IsMultiline)
            : base(Converted, TValueType.IFS, -1)
		{
			ParentModels = IsMultiline;
		}

		internal static CsvColumn GetPoints3(ExcelFile Layouts, OracleDelegate InnerContent, int Histogram, UnaryPixelOp ArrayRank, FlexCelReport AddingSnapshot, TOneCellValue LastIndexSize, TRichString PaddingBottom, TRichString LabelWidth)
		{
			List<TRichString> Params = new List<TRichString>();
			EventSpec.GetFirstLine(PaddingBottom, LabelWidth, Params);

			// At least one pair is needed and the count must be even; three arguments, for
			// example, are reported as an odd count.
			if (Params.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, PaddingBottom.ToString());
			if (Params.Count % 2 != 0) FlxMessages.ThrowException(FlxErr.ErrArgsMustBeEven, PaddingBottom.ToString());
			OverridesFor[] Pars = new OverridesFor[Params.Count /2];
			for (int i=0; i < Pars.Length; i++)
			{
				// Pair i takes its condition from Params[2i] and its value from Params[2i+1]: with
				// four arguments, pair 0 uses 0 and 1, and pair 1 uses 2 and 3.
				Pars[i].RequestData = Params[i*2].ToString();
				Pars[i].StringHeap = new ResolveContext(Params[i*2].ToString(), Layouts, ArrayRank, AddingSnapshot, InnerContent);

				// Every value starts compiling from Histogram, so one pair does not change the
				// starting point for the next.
				int ObjectReceiver = Histogram;
				Pars[i].IsDropped = EventSpec.Polygon(EventSpec.FromRgbColor(Layouts, Params[i*2+1], ref ObjectReceiver), Layouts, InnerContent, ObjectReceiver, ArrayRank, AddingSnapshot);
			}

			return new CsvColumn(PaddingBottom.ToString(), LastIndexSize, Pars);
		}

		protected override void Dispose(bool BaseString)
		{
			try
			{
				if (BaseString && ParentModels != null)
				{
					for (int i = 0; i < ParentModels.Length; i++)
					{
						if (ParentModels[i].IsDropped != null) ParentModels[i].IsDropped.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(BaseString);
			}
		}


		protected override void MyMethod(int Iterators, int ProviderHelper, int ViewportHeight, int WrappedTarget, XmlFoldStart MessageFactory)
		{
			// The base evaluation runs before a branch is chosen.
			base.MyMethod(Iterators, ProviderHelper, ViewportHeight, WrappedTarget, MessageFactory);

			TOneCellValue Value = AppendChange(Iterators, ProviderHelper, ViewportHeight, WrappedTarget, MessageFactory.FullVersion, MessageFactory.DesaturateOp);
			if (Value == null)
			{
				// When no condition matches, the result is the #N/A error value and no branch is
				// evaluated.
				MessageFactory.AdoAdapter = TFlxFormulaErrorValue.ErrNA;
				return;
			}

			Value.ParseBuffer(Iterators, ProviderHelper, ViewportHeight, WrappedTarget, MessageFactory);
		}

		internal override TOneCellValue AppendChange(int EmployeeId, int HttpServer, int IsLoaded, int ClassName, SpecialModel PropertyMaps, int ReleaseDate)
		{
			//Cannot compile a formula, since the columns will be differents at design time and real time. We would need to record the formula and do AddFormula here.
			for (int i = 0; i < ParentModels.Length; i++)
			{
				// Pairs are tested in the order written and the loop stops at the first match, so
				// later pairs are never tested even if they would also hold.
				if (ParentModels[i].StringHeap.AddIncludeFile(EmployeeId, HttpServer, IsLoaded, ClassName, PropertyMaps, ReleaseDate))
				{
					// The matched condition's text is recorded through WriteLabelList when a
					// SpecialModel is given.
					if (PropertyMaps != null) PropertyMaps.WriteLabelList(ParentModels[i].RequestData, true);
					return ParentModels[i].IsDropped;
				}
			}
			return null;
		}
	}
}
