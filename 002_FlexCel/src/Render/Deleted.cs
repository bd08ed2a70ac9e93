/*
 * Holds one attribute of a cached fill element as a kind tag plus one value, a color, a number or
 * a string, depending on which constructor built it. Value equality and hashing over all four
 * fields let arrays of these sit inside dictionary keys. DivideBySize turns the kind into an
 * attribute name, AddColumns gives its namespace, and ParseBuffer turns the stored value into
 * attribute text. The kind must therefore be paired with the constructor whose field ParseBuffer
 * reads for it.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    //It would have been easier to use object instead of this, but this way we avoid boxings.
    //This object is all we need to concatenate several objects into a key.
    internal struct Deleted
    {
        public readonly Wrapper Waiters;
        public readonly TUIColor OnKey;
        public readonly double FieldMapped;
        public readonly string EqualityMask;

		#region Constructors
		/// <summary>
		/// The this() call zeroes every field first, so here FieldMapped stays 0 and EqualityMask
		/// null; the three constructors differ only in which value field they fill.
		/// </summary>
		public Deleted(Wrapper NumberToReturn, TUIColor Databases)
            : this() 
        {
            Waiters = NumberToReturn;
            OnKey = Databases;
        }

        public Deleted(Wrapper OrderItem, double FloatRect)
            : this()
        {
            Waiters = OrderItem;
            OnKey = TUIColor.Empty;
            FieldMapped = FloatRect;
        }

        public Deleted(Wrapper IsExtracted, string RemovedItems)
            : this()
        {
            Waiters = IsExtracted;
            OnKey = TUIColor.Empty;
            EqualityMask = RemovedItems;
        }
		#endregion

		#region Generated Equatables
		/// <summary>
		/// All four fields take part, including unused defaults, and strings compare by content, so
		/// two attributes are equal when kind and stored value match.
		/// </summary>
		public static bool operator ==(Deleted TextSnapshot, Deleted KnownKeys)
		{
			return (TextSnapshot.Waiters == KnownKeys.Waiters) &&
				(TextSnapshot.OnKey == KnownKeys.OnKey) &&
				(TextSnapshot.FieldMapped == KnownKeys.FieldMapped) &&
				(TextSnapshot.EqualityMask == KnownKeys.EqualityMask);
		}

		public static bool operator !=(Deleted TextSnapshot, Deleted KnownKeys)
		{
			return !(TextSnapshot == KnownKeys);
		}

		public override bool Equals(object CorFunction)
		{
			// Any other type yields false instead of failing on the cast.
			if (!(CorFunction is Deleted)) return false;
			return (Deleted)CorFunction == this;
		}

		public override int GetHashCode()
		{
			// The color and number constructors leave EqualityMask null, which maps to 0 here so
			// no method is called on null.
			int hashDouble = EqualityMask == null ? 0 : EqualityMask.GetHashCode();
            return NoOpJob.AddPInvokeInfo(this.Waiters.GetHashCode(), this.OnKey.GetHashCode(), this.FieldMapped.GetHashCode(), hashDouble);
		}
		#endregion

        #region Methods
        /// <summary>
        /// Maps the kind to its attribute name, e.g. CopyIdHeader gives x1 and Durability gives
        /// patternUnits; an unlisted kind raises ErrInternal through FlxMessages.
        /// </summary>
        internal string DivideBySize()
        {
            switch (Waiters)
            {
                case Wrapper.StringObj: return "offset";
                case Wrapper.ShowEndOfLine: return "stop-color";
                case Wrapper.SslSettings: return "stop-opacity";
                case Wrapper.RequestHeaders: return "x";
                case Wrapper.LoopSym: return "y";
                case Wrapper.CopyIdHeader: return "x1";
                case Wrapper.EnvVarKey: return "y1";
                case Wrapper.PrOnVar: return "x2";
                case Wrapper.YyNames: return "y2";
                case Wrapper.LineTerminator: return "gradientTransform";
                case Wrapper.ShowWarnings: return "gradientUnits";
                case Wrapper.BannerStyle: return "patternTransform";
                case Wrapper.Projections: return "width";
                case Wrapper.Ptable: return "height";
                case Wrapper.Durability: return "patternUnits";
                case Wrapper.CurrentStatus: return "href";
                case Wrapper.ExpiresUtc: return "fill";
                case Wrapper.Event8: return "fill-opacity";
                case Wrapper.SumName: return "stroke-width";
                case Wrapper.ResourceXslt: return "stroke";
                case Wrapper.TheDictionary: return "stroke-opacity";
                default: FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal); return null;
            }
        }

        /// <summary>
        /// Only the href kind belongs to the XLink namespace; every other kind returns null,
        /// meaning no namespace.
        /// </summary>
        internal string AddColumns()
        {
            if (Waiters == Wrapper.CurrentStatus)
                return "http://www.w3.org/1999/xlink";

            return null;
        }

        /// <summary>
        /// Coordinates, sizes, offsets and opacities read FieldMapped through DoAsserts, colors
        /// read OnKey through MatchLastAndBr, and transforms, units and href return EqualityMask as
        /// stored. A kind built with another constructor reads that field's default, such as 0 or
        /// null.
        /// </summary>
        internal string ParseBuffer()
        {
            switch (Waiters)
            {
                case Wrapper.StringObj:
                case Wrapper.SslSettings:
                case Wrapper.RequestHeaders:
                case Wrapper.LoopSym:
                case Wrapper.CopyIdHeader:
                case Wrapper.EnvVarKey:
                case Wrapper.PrOnVar:
                case Wrapper.YyNames:
                case Wrapper.Projections:
                case Wrapper.Ptable:
                case Wrapper.Event8:
                case Wrapper.SumName:
                case Wrapper.TheDictionary:
                    return FloatParser.DoAsserts(this.FieldMapped);
                case Wrapper.ShowEndOfLine:
                case Wrapper.ExpiresUtc:
                case Wrapper.ResourceXslt:
                    return FloatParser.MatchLastAndBr(this.OnKey);
                case Wrapper.LineTerminator:
                case Wrapper.ShowWarnings:
                case Wrapper.BannerStyle:
                case Wrapper.Durability:
                case Wrapper.CurrentStatus: return this.EqualityMask;
                default: FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal); return null;
            }
        }
        #endregion
    }
}
