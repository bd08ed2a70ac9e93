/*
 * Parses the two optional numeric arguments of an auto-page-breaks tag and passes them to the
 * evaluation result. GetDataForSlot splits the tag's arguments, rejects more than two, and passes
 * the first and second texts (or null when absent) to the constructor. The constructor checks each
 * one through TestGetIndexes, with defaults of 20 and 95. ConvertTypeAs runs the base evaluation
 * and then stores both numbers on the result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class CapturedScope: EraserTool
	{
		int CachedString;
		int BulkInsertTask; 

		internal CapturedScope(string Values4, TOneCellValue IsCapped, string ConstantValue, string IndexValue)
			: base(Values4, TValueType.AutoPageBreaks, -1)
		{
			BulkInsertTask = TestGetIndexes(ConstantValue, 20, FlxErr.ErrInvalidAutoPageBreaksPercent);
			CachedString = TestGetIndexes(IndexValue, 95, FlxErr.ErrInvalidAutoPageBreaksPageScale);
		}

		/// <summary>
		/// Null or empty text gives the default. Otherwise the text is parsed as an
		/// invariant-culture number and the cast truncates it toward zero, so "12.9" becomes 12 and
		/// "100.7" becomes 100. Any result outside 0 to 100, such as "150", raises the error in
		/// Targets.
		/// </summary>
		private static int TestGetIndexes(string Evaluated, int WithException, FlxErr Targets)
		{
			int i = -1;
			if (Evaluated == null || Evaluated.Length == 0)
				i = WithException;
			else
			{
				double p;
				if (ExitProcessor.GetFieldSetter(Evaluated, CultureInfo.InvariantCulture, out p))
				{
					i = (int)p;
				}
				else 
				{
					FlxMessages.ThrowException(Targets, Evaluated);
				}
			}

			if (i < 0 || i > 100)
				FlxMessages.ThrowException(Targets, Evaluated);

			return i;
		}


		internal static CapturedScope GetDataForSlot(TRichString KeepFileOpen, TOneCellValue ProvenancePath, TRichString FillShape)
		{
			List<TRichString> l = new List<TRichString>();
			CommonTypes.IsPrivate(KeepFileOpen, FillShape, l);

			if (l.Count > 2)
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, KeepFileOpen);
			string sPercentToFit;
			if (l.Count < 1)
				sPercentToFit = null;
			else
				sPercentToFit = SomethingC.TestQueryNotIn(l[0]);

			string sPageScale;
			if (l.Count < 2)
				sPageScale = null;
			else
				sPageScale = SomethingC.TestQueryNotIn(l[1]);

			return new CapturedScope(KeepFileOpen.ToString(), ProvenancePath, sPercentToFit, sPageScale);
		}

		#region Virtuals
		protected override void ConvertTypeAs(int MappingStore, int RenderThreads, int PrimitiveType, int IsConfigurable, BsonString DifferentProp)
		{
			base.ConvertTypeAs(MappingStore, RenderThreads, PrimitiveType, IsConfigurable, DifferentProp);

			// ExecutionCount gets the first argument's value (default 20) and ChunksCount gets the
			// second (default 95).
			DifferentProp.ExecutionCount = BulkInsertTask;
			DifferentProp.ChunksCount = CachedString;
		}
		#endregion
	}
}
