/*
 * Keeps an ordered list of NullHttp entries appended by InferWithType and exposes a count and
 * index access. The first Dispose call disposes every non-null entry.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
 internal class NodeEndPoints: IDisposable
{
	#region Private Fields
	readonly List<NullHttp> ModifierKeys = new List<NullHttp>();
	private bool Keyboard;
	#endregion

	#region Properties
	internal void InferWithType(THyperLink ShortcutKey, TXlsCellRange Employee, TOneCellValue ShowRoot, TOneCellValue ShouldIgnore, TOneCellValue LoadedJobs, int IsCool)
	{
		ModifierKeys.Add(new NullHttp(ShortcutKey, Employee, ShowRoot, ShouldIgnore, LoadedJobs, IsCool));
	}

	internal int IsGetter
	{
		get
		{
			return ModifierKeys.Count;
		}
	}

	internal NullHttp this[int StreetName]
	{
		get
		{
            // An index outside 0 to IsGetter - 1 throws from the list.
            return ModifierKeys[StreetName];
		}
	}
	#endregion

	#region IDisposable Members
	protected virtual void Dispose(bool KeyNonceStore)
	{
		// Keyboard marks disposal as done, so later calls do nothing; Dispose(false) sets it
		// without touching the entries.
		if (Keyboard) return;
		if (KeyNonceStore)
		{
            for (int i = 0; i < ModifierKeys.Count; i++)
			{
                if (ModifierKeys[i] != null) ((IDisposable)ModifierKeys[i]).Dispose();
			}
		}
		Keyboard = true;
	}
	#endregion

	#region IDisposable Members

	public void Dispose()
	{
		Dispose(true);
	}

	#endregion
}
}
