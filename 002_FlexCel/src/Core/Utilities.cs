namespace FlexCel.Core
{
	internal class Utilities
	{
		internal readonly byte[] Disposed;
		internal readonly string ErrorOccurred;
		internal readonly string HasAny;
		internal readonly TBlipTransformList IterationCode;

		/// <summary>
		/// With PathExample true, the bytes and transform list are cloned; otherwise the caller's
		/// objects are shared.
		/// </summary>
		public Utilities(byte[] Anchor, string ElementNames, string ResponseType, TBlipTransformList NumberToLimit, bool PathExample)
		{
			this.ErrorOccurred = ElementNames;
			HasAny = ResponseType;

			if (Anchor != null)
			{
				this.Disposed = PathExample ? (byte[])Anchor.Clone() : Anchor;
			}
			else
			{
				this.Disposed = null;
			}

			IterationCode = null;
			if (NumberToLimit != null)
			{
				this.IterationCode = PathExample ? NumberToLimit.Clone() : NumberToLimit;
			}
		}

		/// <summary>
		/// Always makes a deep copy of the bytes and transforms.
		/// </summary>
		internal Utilities HasNestedTypes()
		{
			return new Utilities(Disposed, ErrorOccurred, HasAny, IterationCode, true);
		}
	}
}
