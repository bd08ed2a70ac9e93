using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// One SVG attribute. The name selects which of color, number or text holds the value. The
    /// unused fields are set to empty or zero so that equality and hashing compare all four fields
    /// the same way.
    /// </summary>
    internal struct TSVGFillAttribute
    {
        public readonly ReadEventsBody ColumnStrProp3;
        public readonly TUIColor  OwningRuntime;
        public readonly double  CheckBlue;
        public readonly string        ThunkFields;
        public TSVGFillAttribute(ReadEventsBody name, TUIColor color)
        {
            ColumnStrProp3 = name;
            OwningRuntime = color;
            CheckBlue = 0;
            ThunkFields = "";
        }

        public TSVGFillAttribute(ReadEventsBody name, double value)
        {
            ColumnStrProp3 = name;
            OwningRuntime = TUIColor.Empty;
            CheckBlue = value;
            ThunkFields = "";
        }

        public TSVGFillAttribute(ReadEventsBody name, String text)
        {
            ColumnStrProp3 = name;
            OwningRuntime = TUIColor.Empty;
            CheckBlue = 0;
            ThunkFields = text;
        }

        #region Eq
        public static bool operator ==(TSVGFillAttribute x, TSVGFillAttribute y)
        {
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
            // This guard lets the string constructor's null text hash without throwing.
            int a = (ThunkFields == null) ? 0 : ThunkFields.GetHashCode();
            return SepiaEffect.OnBeginClose(((int)ColumnStrProp3).GetHashCode(), OwningRuntime.GetHashCode(), CheckBlue.GetHashCode(), a);
        }
        #endregion

        /// <summary>
        /// Maps the attribute kind to its SVG attribute name. An unlisted kind raises an internal
        /// error, so any new kind needs a case here.
        /// </summary>
        internal string FindElement()
        {

            switch (ColumnStrProp3)
            {
                case ReadEventsBody.DefaultWeight:
                    return "offset";

                case ReadEventsBody.ResultFoo:
                    return "stop-color";

                case ReadEventsBody.Truncator:
                    return "stop-opacity";

                case ReadEventsBody.RootRole:
                    return "x";

                case ReadEventsBody.InSingleQuote:
                    return "y";

                case ReadEventsBody.TooBig:
                    return "x1";

                case ReadEventsBody.ShowFullPaths:
                    return "y1";

                case ReadEventsBody.Holes:
                    return "x2";

                case ReadEventsBody.IgnoredObject:
                    return "y2";

                case ReadEventsBody.BlobIndex:
                    return "gradientTransform";

                case ReadEventsBody.Binders:
                    return "gradientUnits";

                case ReadEventsBody.NameLabel:
                    return "patternTransform";

                case ReadEventsBody.Soap12:
                    return "width";

                case ReadEventsBody.KeyValueForm:
                    return "height";

                case ReadEventsBody.CallerFilePath:
                    return "patternUnits";

                case ReadEventsBody.UrlGenerator:
                    return "href";

                case ReadEventsBody.MockAdapter:
                    return "fill";

                case ReadEventsBody.BlockType:
                    return "fill-opacity";

                case ReadEventsBody.CancelMessages:
                    return "stroke-width";

                case ReadEventsBody.Local:
                    return "stroke";

                case ReadEventsBody.MaxSpin:
                    return "stroke-opacity";

                case ReadEventsBody.SavedIdx:
                    return "cx";

                case ReadEventsBody.NoCodec:
                    return "cy";

                case ReadEventsBody.BindingMap:
                    return "r";
            }
            FlxMessages.ThrowException(FlxErr.ErrInternal);
            return "";
        }
        /// <summary>
        /// Only href needs a namespace, the xlink one. Every other attribute returns "" for no
        /// namespace.
        /// </summary>
        internal string GetFormToken()
        {
            if (ColumnStrProp3 == ReadEventsBody.UrlGenerator)
                return "http://www.w3.org/1999/xlink";

             return "";
        }
        /// <summary>
        /// Formats the value from whichever field the kind uses. This list must stay in step with
        /// the constructor chosen for each kind at the call sites, or the output will read an empty
        /// field.
        /// </summary>
        internal string BackquotesWork()
        {
            switch (ColumnStrProp3)
            {
                case ReadEventsBody.DefaultWeight:
                case ReadEventsBody.Truncator:
                case ReadEventsBody.RootRole:
                case ReadEventsBody.InSingleQuote:
                case ReadEventsBody.TooBig:
                case ReadEventsBody.ShowFullPaths:
                case ReadEventsBody.Holes:
                case ReadEventsBody.IgnoredObject:
                case ReadEventsBody.Soap12:
                case ReadEventsBody.KeyValueForm:
                case ReadEventsBody.BlockType:
                case ReadEventsBody.CancelMessages:
                case ReadEventsBody.MaxSpin:
                case ReadEventsBody.SavedIdx:
                case ReadEventsBody.NoCodec:
                case ReadEventsBody.BindingMap:
                    return MongoRegex.MapVirtualKey(CheckBlue);

                case ReadEventsBody.ResultFoo:
                case ReadEventsBody.MockAdapter:
                case ReadEventsBody.Local:
                    return MongoRegex.CreateLookupX(OwningRuntime);

                case ReadEventsBody.BlobIndex:
                case ReadEventsBody.Binders:
                case ReadEventsBody.NameLabel:
                case ReadEventsBody.CallerFilePath:
                case ReadEventsBody.UrlGenerator:
                    return ThunkFields;

            }
            FlxMessages.ThrowException(FlxErr.ErrInternal);
            return "";
        }
    }
}
