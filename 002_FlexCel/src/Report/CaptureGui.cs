/*
 * Decides once, while the tag is parsed, whether a name is defined, and ExecuteResult later only
 * hands back that stored boolean. A name without DbSeparator is a plain name, looked up in the
 * function table and in three collections of the owning report. A name with DbSeparator is split
 * into source and field and checked as a column. An optional second argument chooses global lookup
 * through the owner's data sources or local lookup along the Config chain.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;

#pragma warning disable 1591

namespace FlexCel.Report
{
	/// <summary>
	/// Returns true if the given name is defined.
	/// </summary>
	internal class CaptureGui: SkipException
	{
		private readonly bool Defined;

		
		internal CaptureGui(TOneCellValue DefaultValue, TRichString TagText, TRichString TagParams, FuncUtil Funcs, FlexCelReport Owner, PowerSetting Config):
			base(TagText.ToString(), TValueType.Defined)
		{
			List<TRichString> Args = new List<TRichString>();
			string ss = TagText.ToString();

			MockBuilder.TestOfTypeB(TagText, TagParams, Args);

			// One or two arguments are accepted: the name, and optionally the global/local switch.
			if (Args.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, ss);
			if (Args.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, ss);
			
			// Global is the default, so a lone name argument is looked up through the owner's data
			// sources.
			bool all = true;
			if (Args.Count >= 2)
			{
				string g2 = LogWriter.RemoveHandlers(Args[1]);
				if (string.Equals(g2, ReportTag.StrDefinedGlobal, StringComparison.OrdinalIgnoreCase)) all = true;
				else if (string.Equals(g2, ReportTag.StrDefinedLocal, StringComparison.OrdinalIgnoreCase)) all = false;
				else FlxMessages.ThrowException(FlxErr.ErrInvalidDefinedGlobal, g2, ReportTag.StrDefinedLocal, ReportTag.StrDefinedGlobal);
			}

			// Evaluated here rather than at execution, so every cell using this tag gets the same
			// answer.
			this.Defined = IsDefined(LogWriter.RemoveHandlers(Args[0]), all, Funcs, Owner, Config);
		}


		protected override void ExecuteResult(int RowBase, int ColBase, int RowOffset, int ColOffset, TimerMessage Result)
		{
			Result.ConvertVisitor = AdtTokenHeader;
			Result.Committed2 = Defined;
		}

		private static bool IsDefined(string name, bool global, FuncUtil funcUtil, FlexCelReport Owner, PowerSetting Config)
		{
			if (name.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal)<0)
			{
				string sLocalName = name;
				// Anything from ParamDelim on is cut off so only the bare name is looked up.
				int delimPos = name.IndexOf(ReportTag.ParamDelim);
				if (delimPos >= 0) sLocalName = sLocalName.Substring(0, delimPos);

				AssetReference nextList = null;
                // With no owner these collections stay null and only the function table is
                // checked.
                if (Owner != null) nextList = Owner.ShowNext;
                Assert precList = null;
                if (Owner != null) precList = Owner.Floatprec;
                NullPointer resultList = null;
                if (Owner != null) resultList = Owner.ResultBar;

				// A hit in any of the four collections means defined; a name found nowhere returns
				// false.
				if (funcUtil.EndOfArray != null && funcUtil.EndOfArray.ContainsKey(sLocalName)) return true;
                if (precList != null && precList.ContainsKey(sLocalName)) return true;
                if (nextList != null && nextList.ContainsKey(sLocalName)) return true;
                if (resultList != null && resultList.ContainsKey(sLocalName)) return true;
                return false;
			}

			return IsColumnDefined(name, global, Config, Owner);
		}


		private static bool IsColumnDefined(string FullName, bool Global, PowerSetting Config, FlexCelReport Owner)
		{
			PowerSetting pt = Config; 

			// Split at the last separator, so the source part keeps any earlier separators and the
			// field is the final segment.
			int sepPos = FullName.LastIndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
			if (sepPos < 0) return false;

			string sProj = FullName.Substring(0, sepPos);
			string sObj = FullName.Substring(sepPos + 1);
			int delimPos = sObj.IndexOf(ReportTag.ParamDelim);
			if (delimPos >= 0) sObj = sObj.Substring(0, delimPos);
			int colN = -1;


			if (Global) 
			{
				ViewController vc = FindDataSource(sProj, Owner);
				if (vc == null) return false;

				colN = vc.Alignment.GetColumn(sObj);
			}
			else
			{
				// Local mode walks the Config chain through EventTimestamp until an entry's
				// DataForSpan matches the source name, ignoring case.
				while (pt != null && !string.Equals(pt.DataForSpan, sProj, StringComparison.OrdinalIgnoreCase))
					pt = pt.EventTimestamp;

				if (pt == null || pt.Int32N == null) return false;

				colN = pt.Int32N.Test2x1x0(sObj);
			}

			// These special field names count as defined for any source that was found, even
			// without a matching column.
			if (string.Equals(sObj, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return true;
            if (sObj.EndsWith("." + ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(sObj, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase)) return true;
            if (sObj.EndsWith("." + ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(sObj, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(sObj, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase)) return true;

			return colN >= 0;
		}

        private static ViewController FindDataSource(string Name, FlexCelReport Owner)
		{
			return Owner.SaveChunk(Name);
		}
	}
}
