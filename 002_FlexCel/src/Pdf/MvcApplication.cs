/*
 * Keeps an ordered list of ScopedCode entries and forwards each write call to every entry in
 * insertion order. TryReadBoolean gathers the numbers the entries return into one space-separated
 * list, optionally wrapped in array brackets. DeleteAsync and ScriptNames look only for the first
 * SimpleThunk in the list.
 */
using System.Collections.Generic;
using System.Text;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Pdf
{
	internal class MvcApplication
	{
		private List<ScopedCode> FoldDataRaw;

		internal MvcApplication()
		{
			FoldDataRaw = new List<ScopedCode>();
		}

		internal int HasWarnings
		{
			// Callers treat 0 as nothing to write.
			get { return FoldDataRaw.Count; }
		}

		internal string TryReadBoolean(JsonArray FireInstanceId, MetaDataImport BlobType, bool SubNarf)
		{
			StringBuilder defs = new StringBuilder();
			int cnt = HasWarnings;
			for (int i = 0; i < cnt; i++)
			{
				int number = FoldDataRaw[i].PrintBoolean(FireInstanceId, BlobType, SubNarf);
				// A negative number means the entry has nothing to reference, so it is skipped.
				if (number < 0) continue;
				if (defs.Length > 0) defs.Append(" ");
				defs.Append(MySpecificDto.EntireBuffer(number));
			}

			// Returns empty when no entry produced a number, even with SubNarf false, so empty
			// brackets are never written.
			if (defs.Length == 0) return string.Empty;
			if (SubNarf) return defs.ToString();
			return CustomPolicy.GetLine(TPdfToken.OpenArray) + defs.ToString() + CustomPolicy.GetLine(TPdfToken.CloseArray);
		}

		internal void ReadAsDecimal(JsonArray RangeStart, MetaDataImport HttpBadGateway, CSharp779 InQueryString)
		{
			int cnt = HasWarnings;
			for (int i = 0; i < cnt; i++)
			{
				FoldDataRaw[i].CallReset(RangeStart, HttpBadGateway, InQueryString);
			}
		}

		internal void RunCommandAs(JsonArray Comments)
		{
			int cnt = HasWarnings;
			for (int i = 0; i < cnt; i++)
			{
				FoldDataRaw[i].ScanProperties(Comments);
			}
		}

		internal void Recalculate(ScopedCode Writers)
		{
			FoldDataRaw.Add(Writers);
		}

		internal bool DeleteAsync()
		{
			foreach (var v in FoldDataRaw)
			{
				if (v is SimpleThunk) return true;
			}

			return false;
		}

		internal int ScriptNames(JsonArray ReleaseDate, MetaDataImport ExplicitHeight)
		{
			foreach (var v in FoldDataRaw)
			{
				SimpleThunk SimpleThunk = v as SimpleThunk;
				if (SimpleThunk != null) return SimpleThunk.GetPartition(ReleaseDate, ExplicitHeight);
			}
			// -1 when the list holds no SimpleThunk.
			return -1;
		}

	}
}
