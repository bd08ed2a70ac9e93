using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	/// <summary>
	/// The data adapters and commands that the SQL of a config sheet runs on, by name. Names ignore case; adding an
	/// existing name replaces it.
	/// </summary>
	internal sealed class MyBindingList
	{
		private readonly Dictionary<string, MyBinding> FBindings;

		internal MyBindingList()
		{
			FBindings = new Dictionary<string, MyBinding>(StringComparer.OrdinalIgnoreCase);
		}

		internal void Add(string name, MyBinding binding)
		{
			FBindings[name] = binding;
		}

		/// <summary>
		/// The adapter or command with this name, or null if there is none.
		/// </summary>
		internal MyBinding this[string name]
		{
			get
			{
				MyBinding result;
				if (FBindings.TryGetValue(name, out result)) return result;
				return null;
			}
		}
	}
}
