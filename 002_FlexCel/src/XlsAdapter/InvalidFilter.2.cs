/*
 * Base for elements that keep a list of child items plus the attributes read from the source
 * element. GetFolder captures those attributes, ToFullUrl writes the element back with them and
 * its children, and RunCodeGen copies the whole object through the subclass factory UseNamespace;
 * the other methods pass their arguments on to each non-null child.
 */
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal abstract class InvalidFilter<T> where T : TypeSchema
	{
		private SystemStart[] HTRIGHT;
		protected List<T> WasSelected;

		internal abstract long OutputFiles{get;}

		internal abstract InvalidFilter<T> UseNamespace();

		protected InvalidFilter()
		{
			WasSelected = new List<T>();
		}

		/// <summary>
		/// Keeps every attribute except id, invalid, refreshOnLoad and upgradeOnRefresh; when
		/// IsConstrained is set, invalid="true" is added first. The last two are written back only
		/// through the flag in ToFullUrl, so they cannot appear twice.
		/// </summary>
		protected void GetFolder(PortableServer Callstack, bool IsConstrained)
		{
			List<SystemStart> OutFormat = new List<SystemStart>();
			if (IsConstrained) OutFormat.Add(new SystemStart("", "invalid", "true", ""));

			foreach (SystemStart RouteId in Callstack.Int128Mul())
			{
				if (RouteId.QueryTimeout != "id" && RouteId.QueryTimeout != "invalid" && RouteId.QueryTimeout != "refreshOnLoad" && RouteId.QueryTimeout != "upgradeOnRefresh") OutFormat.Add(RouteId);
			}


			HTRIGHT = OutFormat.ToArray();
		}


		internal void ToFullUrl(MasterWithList AsRegex, string Drawable, bool ReceivedEvents)
		{
			// Nothing is written unless GetFolder has run.
			if (HTRIGHT == null) return;

			AsRegex.StatusMessage8(Drawable, true);
			foreach (SystemStart attr in HTRIGHT)
			{
				// Namespace declarations are skipped, and cacheId is always written with the
				// current OutputFiles value instead of the stored one.
				if (attr.NodeStartIndex == "http://www.w3.org/2000/xmlns/") continue;

				if (attr.QueryTimeout == "cacheId") AsRegex.GetCallee("cacheId", OutputFiles);
				else AsRegex.StringAndNull(attr.KeyField, attr.NodeStartIndex, attr.QueryTimeout, attr.DataContext);
			}
			if (ReceivedEvents)
			{
				AsRegex.FindOneAs("refreshOnLoad", true);
				AsRegex.FindOneAs("upgradeOnRefresh", true);
			}

			foreach (T val in WasSelected)
			{
				val.ToSingle(AsRegex);
			}


			AsRegex.HashAssemblies();

		}

		internal void GetPdbFileName(TXlsCellRange InterestedIn, int IsoDateUtc, int PrimalityTest, YamlParseUtil RotateCW)
		{
			for (int i = 0; i < WasSelected.Count; i++)
			{
				T val = WasSelected[i];
				if (val != null) val.GetTooltip(InterestedIn, IsoDateUtc, PrimalityTest, RotateCW);
			}
		}

		internal void SetFieldProps(TXlsCellRange SourceBarValue, int MediaBlocks, int JobHasFired, YamlParseUtil ValueIndexes)
		{
			for (int i = 0; i < WasSelected.Count; i++)
			{
				T val = WasSelected[i];
				if (val != null) val.NoSemiColon1(SourceBarValue, MediaBlocks, JobHasFired, ValueIndexes);
			}
		}

		internal void PrintFloat(string Layers, string AutoCrop)
		{
			for (int i = 0; i < WasSelected.Count; i++)
			{
				T val = WasSelected[i];
				if (val != null) val.OnRestore(Layers, AutoCrop);
			}
		}

		internal void DummyEvent(int DownloadedPath, int LockToken, BsonElement UnknownSender)
		{
			for (int i = 0; i < WasSelected.Count; i++)
			{
				T val = WasSelected[i];
				if (val != null) val.MatchMethod(DownloadedPath, LockToken, UnknownSender);
			}
		}

		internal virtual InvalidFilter<T> RunCodeGen(YamlParseUtil Numbers)
		{
			var rt = UseNamespace();

			for (int i = 0; i < WasSelected.Count; i++)
			{
				T val = WasSelected[i];
				// Null items are dropped, so the copy's list can be shorter than this one.
				if (val != null) rt.WasSelected.Add((T)SensorData.GetModuleKind(val, Numbers));
			}

			if (HTRIGHT != null)
            {
				// The attribute array is copied into a new array, so the copy does not share it.
				rt.HTRIGHT = new SystemStart[HTRIGHT.Length];
				for (int i = 0; i < HTRIGHT.Length; i++)
                {
					rt.HTRIGHT[i] = HTRIGHT[i];
                }
            }

			return rt;
		}

	}
}
