using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Base of every brush the renderers fill with. The Create methods of the derived classes
	/// return the brush of this build's graphics (GDI+). Dispose a brush when done with it.
	/// </summary>
	public abstract class TUIBrush: IDisposable
	{
		#region IDisposable Members
		/// <summary>
		/// Frees the native brush.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Derived brushes free their native objects here.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
		}
		#endregion
	}
}
