/*
 * Wraps a TUIImage and disposes it only when the constructor flag was true. The reference is
 * cleared either way, so a second Dispose does nothing further.
 */
namespace FlexCel.Render
{
	using System;

	internal class XmlExtensions : IDisposable
	{
		private bool LockSlim;
		internal FlexCel.Core.TUIImage EventsRate;

		internal XmlExtensions(FlexCel.Core.TUIImage ReadOnlyProxy, bool SerializedType)
		{
			EventsRate = ReadOnlyProxy;
			LockSlim = SerializedType;
		}

		#region IDisposable Members

		public void Dispose()
		{
			if (LockSlim && EventsRate != null) EventsRate.Dispose();
			EventsRate = null;
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
