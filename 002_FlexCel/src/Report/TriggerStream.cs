/*
 * A dictionary from int to People whose indexer returns null for a missing key. Dispose disposes
 * every value that implements IDisposable.
 */
using System;
using System.Collections.Generic;


namespace FlexCel.Report
{
	internal class TriggerStream:Dictionary<int, People>, IDisposable
	{
		public People this[int IsEventBus]
		{
			get
			{
				People Obj;
				if (!TryGetValue(IsEventBus, out Obj)) return null;
				else return Obj;
			}

			set
			{
				base[IsEventBus] = value;
			}
		}

		public void Dispose()
		{
			foreach(object Some in this.Values)
			{
				IDisposable Yes = Some as IDisposable;
				if (Yes != null) Yes.Dispose();
			}

			GC.SuppressFinalize(this);
		}
	}
}
