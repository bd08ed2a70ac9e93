using System;
using System.Collections.Generic;


namespace FlexCel.Report
{
	/// <summary>
	/// Missing keys return null instead of throwing.
	/// </summary>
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
			// Enumeration gives key/value pairs, which are not IDisposable, so these casts never
			// succeed and the People values are never disposed here.
			foreach(object Some in this)
			{
				IDisposable Yes = Some as IDisposable;
				if (Yes != null) Yes.Dispose();
			}

			GC.SuppressFinalize(this);
		}
	}
}
