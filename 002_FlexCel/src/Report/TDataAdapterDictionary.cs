using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	/// <summary>
	/// The data adapters and commands that the SQL of a config sheet runs on, by name. Names ignore case; adding an
	/// existing name replaces it.
	/// </summary>
	internal sealed class TDataAdapterDictionary
	{
		private readonly Dictionary<string, TDataAdapterInfo> FBindings;

		internal TDataAdapterDictionary()
		{
			FBindings = new Dictionary<string, TDataAdapterInfo>(StringComparer.OrdinalIgnoreCase);
		}

		internal void Add(string name, TDataAdapterInfo binding)
		{
			FBindings[name] = binding;
		}

		/// <summary>
		/// The adapter or command with this name, or null if there is none.
		/// </summary>
		internal TDataAdapterInfo this[string name]
		{
			get
			{
				TDataAdapterInfo result;
				if (FBindings.TryGetValue(name, out result)) return result;
				return null;
			}
		}
	}
}
