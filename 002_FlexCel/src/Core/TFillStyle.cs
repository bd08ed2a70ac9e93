using System;

namespace FlexCel.Core
{
	/// <summary>
	/// How a drawing is filled. Each kind of fill is a class that derives from this one.
	/// </summary>
	public abstract class TFillStyle : ICloneable
	{
		/// <summary>The kind of fill.</summary>
		public abstract TFillStyleType FillStyleType { get; }

		/// <summary>
		/// Returns a copy of this fill.
		/// </summary>
		public virtual object Clone()
		{
			return MemberwiseClone();
		}
	}
}
