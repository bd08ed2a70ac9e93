/*
 * Registers ServiceFactory entries under case-insensitive keys. ForceDescr is keyed by internal
 * name, and Implementing is keyed by name only for entries whose name differs from their internal
 * name. ExecuteUndo looks up by internal name. TestLightness looks up by name, so an entry whose
 * name differs cannot be reached through its internal name. GetAccessors removes an entry from
 * both maps.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal sealed class PageHandler
	{
		private readonly Dictionary<string, ServiceFactory> ForceDescr;
		private readonly Dictionary<string, ServiceFactory> Implementing;
		public PageHandler()
		{
			ForceDescr = new Dictionary<string, ServiceFactory>(StringComparer.OrdinalIgnoreCase);
			Implementing = new Dictionary<string, ServiceFactory>(StringComparer.OrdinalIgnoreCase);
		}

		public void GetFirstBatch(ServiceFactory FoldersPath)
		{
			// Dictionary.Add throws on a key that is already registered, ignoring case, so each
			// internal name can be registered only once.
			ForceDescr.Add(FoldersPath.Constants.InternalName, FoldersPath);
			if (FoldersPath.Constants.Name != FoldersPath.Constants.InternalName) Implementing.Add(FoldersPath.Constants.Name, FoldersPath);
		}

		public ServiceFactory ExecuteUndo(string OPIdentifier)
		{
			ServiceFactory value;
			if (!ForceDescr.TryGetValue(OPIdentifier, out value)) return null;
			return value;
		}

		public ServiceFactory TestLightness(string ItemConverter)
		{
			ServiceFactory value;
			if (!Implementing.TryGetValue(ItemConverter, out value))
			{
				if (!ForceDescr.TryGetValue(ItemConverter, out value)) return null;
				// The internal-name map serves as a fallback only for entries whose name matches
				// it; the others must be found through Implementing.
				if (value.Constants.Name != value.Constants.InternalName) return null;
			}

			return value;
		}

		public void DoMatch()
		{
			ForceDescr.Clear();
			Implementing.Clear();
		}

		internal bool GetAccessors(string ForeachToken)
		{
			ServiceFactory Func = ExecuteUndo(ForeachToken);
			if (Func == null) return false;

			// The name entry is removed first so both maps stay in step; an unknown internal name
			// changes nothing and returns false.
			if (Func.Constants.Name != Func.Constants.InternalName) Implementing.Remove(Func.Constants.Name);
			ForceDescr.Remove(ForeachToken);
			return true;
		}
	}
}
