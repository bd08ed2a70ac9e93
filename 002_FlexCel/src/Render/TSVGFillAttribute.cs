/*
 * Holds one SVG attribute of a fill definition as a name plus a value. Depending on the
 * constructor, the value is a color, a number or a text, and the other two value fields are left
 * at the empty color, 0 and "". FindElement gives the SVG attribute name, GetFormToken its
 * namespace, and BackquotesWork the value as text. A name none of them handles falls through to
 * FlxErr.ErrInternal. Value equality and a matching hash let RawFileCopier recognize identical
 * fills.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// All fields are readonly, so an attribute never changes after it becomes part of a dictionary
    /// key.
    /// </summary>
    internal struct TSVGFillAttribute
    {
        /// <summary>
        /// ColumnStrProp3 selects both the SVG attribute name and which of the three value fields
        /// BackquotesWork reads.
        /// </summary>
        public readonly TSVGFillAttributeName ColumnStrProp3;
        public readonly TUIColor  OwningRuntime;
        public readonly double  CheckBlue;
        public readonly string        ThunkFields;
        public TSVGFillAttribute(TSVGFillAttributeName name, TUIColor color)
        {
            ColumnStrProp3 = name;
            OwningRuntime = color;
            CheckBlue = 0;
            ThunkFields = "";
        }

        /// <summary>
        /// The unused fields get fixed defaults, so two numeric attributes with the same name and
        /// value compare and hash alike.
        /// </summary>
        public TSVGFillAttribute(TSVGFillAttributeName name, double value)
        {
            ColumnStrProp3 = name;
            OwningRuntime = TUIColor.Empty;
            CheckBlue = value;
            ThunkFields = "";
        }

        public TSVGFillAttribute(TSVGFillAttributeName name, String text)
        {
            ColumnStrProp3 = name;
            OwningRuntime = TUIColor.Empty;
            CheckBlue = 0;
            ThunkFields = text;
        }

        #region Eq
        public static bool operator ==(TSVGFillAttribute x, TSVGFillAttribute y)
        {
            // All four fields must match. The defaults each constructor writes make the unused
            // fields equal between attributes built the same way.
            return (x.ColumnStrProp3 == y.ColumnStrProp3 && x.OwningRuntime == y.OwningRuntime && x.CheckBlue == y.CheckBlue && x.ThunkFields == y.ThunkFields);
        }

        public static bool operator !=(TSVGFillAttribute x, TSVGFillAttribute y)
        {
            return !(x == y);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is TSVGFillAttribute))
                return false;

            return ((TSVGFillAttribute)obj) == this;
        }

        public override int GetHashCode()
        {
            // Only the text constructor can leave ThunkFields null, and that case hashes as 0.
            int a = (ThunkFields == null) ? 0 : ThunkFields.GetHashCode();
            return HashCombiner.OnBeginClose(((int)ColumnStrProp3).GetHashCode(), OwningRuntime.GetHashCode(), CheckBlue.GetHashCode(), a);
        }
        #endregion

        internal string FindElement()
        {

            // Maps each name to its SVG attribute, for example DefaultWeight to offset, BindingMap
            // to r and UrlGenerator to href.
            switch (ColumnStrProp3)
            {
                case TSVGFillAttributeName.DefaultWeight:
                    return "offset";

                case TSVGFillAttributeName.ResultFoo:
                    return "stop-color";

                case TSVGFillAttributeName.Truncator:
                    return "stop-opacity";

                case TSVGFillAttributeName.RootRole:
                    return "x";

                case TSVGFillAttributeName.InSingleQuote:
                    return "y";

                case TSVGFillAttributeName.TooBig:
                    return "x1";

                case TSVGFillAttributeName.ShowFullPaths:
                    return "y1";

                case TSVGFillAttributeName.Holes:
                    return "x2";

                case TSVGFillAttributeName.IgnoredObject:
                    return "y2";

                case TSVGFillAttributeName.BlobIndex:
                    return "gradientTransform";

                case TSVGFillAttributeName.Binders:
                    return "gradientUnits";

                case TSVGFillAttributeName.NameLabel:
                    return "patternTransform";

                case TSVGFillAttributeName.Soap12:
                    return "width";

                case TSVGFillAttributeName.KeyValueForm:
                    return "height";

                case TSVGFillAttributeName.CallerFilePath:
                    return "patternUnits";

                case TSVGFillAttributeName.UrlGenerator:
                    return "href";

                case TSVGFillAttributeName.MockAdapter:
                    return "fill";

                case TSVGFillAttributeName.BlockType:
                    return "fill-opacity";

                case TSVGFillAttributeName.CancelMessages:
                    return "stroke-width";

                case TSVGFillAttributeName.Local:
                    return "stroke";

                case TSVGFillAttributeName.MaxSpin:
                    return "stroke-opacity";

                case TSVGFillAttributeName.SavedIdx:
                    return "cx";

                case TSVGFillAttributeName.NoCodec:
                    return "cy";

                case TSVGFillAttributeName.BindingMap:
                    return "r";
            }
            FlxMessages.ThrowException(FlxErr.ErrInternal);
            return "";
        }
        internal string GetFormToken()
        {
            // Only href needs a namespace, the XLink one; every other attribute returns "" for no
            // namespace.
            if (ColumnStrProp3 == TSVGFillAttributeName.UrlGenerator)
                return "http://www.w3.org/1999/xlink";

             return "";
        }
        internal string BackquotesWork()
        {
            // Numbers are formatted with TSVGGraphics.MapVirtualKey and colors with
            // TSVGGraphics.CreateLookupX. Transforms, unit keywords and href text are returned
            // exactly as stored.
            switch (ColumnStrProp3)
            {
                case TSVGFillAttributeName.DefaultWeight:
                case TSVGFillAttributeName.Truncator:
                case TSVGFillAttributeName.RootRole:
                case TSVGFillAttributeName.InSingleQuote:
                case TSVGFillAttributeName.TooBig:
                case TSVGFillAttributeName.ShowFullPaths:
                case TSVGFillAttributeName.Holes:
                case TSVGFillAttributeName.IgnoredObject:
                case TSVGFillAttributeName.Soap12:
                case TSVGFillAttributeName.KeyValueForm:
                case TSVGFillAttributeName.BlockType:
                case TSVGFillAttributeName.CancelMessages:
                case TSVGFillAttributeName.MaxSpin:
                case TSVGFillAttributeName.SavedIdx:
                case TSVGFillAttributeName.NoCodec:
                case TSVGFillAttributeName.BindingMap:
                    return TSVGGraphics.MapVirtualKey(CheckBlue);

                case TSVGFillAttributeName.ResultFoo:
                case TSVGFillAttributeName.MockAdapter:
                case TSVGFillAttributeName.Local:
                    return TSVGGraphics.CreateLookupX(OwningRuntime);

                case TSVGFillAttributeName.BlobIndex:
                case TSVGFillAttributeName.Binders:
                case TSVGFillAttributeName.NameLabel:
                case TSVGFillAttributeName.CallerFilePath:
                case TSVGFillAttributeName.UrlGenerator:
                    return ThunkFields;

            }
            // Reached only for a name missing from every case above.
            FlxMessages.ThrowException(FlxErr.ErrInternal);
            return "";
        }
    }
}
