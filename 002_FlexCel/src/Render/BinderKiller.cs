/*
 * Holds one attribute of an SVG element as a name plus a typed value, and turns it into the
 * attribute name, optional namespace and value text used when the element is written. Each
 * constructor fills one of Color, Value or XmlValue and leaves the other two at Empty, 0 or null.
 * GetValue then reads only the field that suits Name, so an entry built with a constructor that
 * doesn't fit its name yields that default.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal struct BinderKiller
    {
        /// <summary>
        /// Selects the attribute; GetName, GetNamespace and GetValue all switch on it.
        /// </summary>
        public readonly InkSketchData Name;
        public readonly TUIColor Color;
        public readonly double Value;
        public readonly string XmlValue;

        public BinderKiller(InkSketchData name, TUIColor color)
        {
            Name = name;
            Color = color;
            Value = 0;
            XmlValue = null;
        }

        public BinderKiller(InkSketchData name, double value)
        {
            Name = name;
            Color = TUIColor.Empty;
            Value = value;
            XmlValue = null;
        }

        public BinderKiller(InkSketchData name, string xmlValue)
        {
            Name = name;
            Color = TUIColor.Empty;
            Value = 0;
            XmlValue = xmlValue;
        }

        /// <summary>
        /// Compares all four fields, the same fields GetHashCode reads, so equal entries also hash
        /// alike.
        /// </summary>
        public static bool operator ==(BinderKiller left, BinderKiller right)
        {
            return left.Name == right.Name &&
                left.Color == right.Color &&
                left.Value == right.Value &&
                left.XmlValue == right.XmlValue;
        }

        public static bool operator !=(BinderKiller left, BinderKiller right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Overrided. See base class.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is BinderKiller)) return false;
            return (BinderKiller)obj == this;
        }

        /// <summary>
        /// Overrided. See base class.
        /// </summary>
        public override int GetHashCode()
        {
            // XmlValue is null for entries built from a color or a number, so it contributes 0
            // instead of calling GetHashCode on null; the four hashes then go to
            // BadDest.PushObject.
            int i = XmlValue == null ? 0 : XmlValue.GetHashCode();
            return BadDest.PushObject(Name.GetHashCode(),Color.GetHashCode(),Value.GetHashCode(),i);
        }

        /// <summary>
        /// Maps Name to the SVG attribute name, e.g. Noconstruct gives offset and Indices gives
        /// fill; any unlisted name goes to FlxMessages.ThrowException with ErrInternal.
        /// </summary>
        internal string GetName()
        {
            switch (Name)
            {
                case InkSketchData.Noconstruct: return "offset";
                case InkSketchData.VanityUriSsl: return "stop-color";
                case InkSketchData.InheritedMaps: return "stop-opacity";
                case InkSketchData.RESERVERD: return "x";
                case InkSketchData.DefaultShown: return "y";
                case InkSketchData.Clauses: return "x1";
                case InkSketchData.Consumers: return "y1";
                case InkSketchData.Writing: return "x2";
                case InkSketchData.InvokeAccessor: return "y2";
                case InkSketchData.ContentControl: return "gradientTransform";
                case InkSketchData.DockablePane: return "gradientUnits";
                case InkSketchData.ReturnLabel: return "patternTransform";
                case InkSketchData.PropertyMaps: return "width";
                case InkSketchData.Accelerometer: return "height";
                case InkSketchData.LogsDefault: return "patternUnits";
                case InkSketchData.CancelButton: return "href";
                case InkSketchData.Indices: return "fill";
                case InkSketchData.TargetSize: return "fill-opacity";
				case InkSketchData.ContextMock: return "stroke-width";
				case InkSketchData.Awaiters: return "stroke";
                case InkSketchData.VariableB: return "stroke-opacity";
                default: FlxMessages.ThrowException(FlxErr.ErrInternal); return null;
            }
        }



        /// <summary>
        /// Only href (CancelButton) gets the XLink namespace; every other attribute returns null.
        /// </summary>
        internal string GetNamespace()
        {
            switch (Name)
            {
                case InkSketchData.CancelButton: return "http://www.w3.org/1999/xlink";
                default: return null;
            }
        }

        /// <summary>
        /// Picks the field to format by Name: stop-color, fill and stroke pass Color to
        /// Resource.CtorFull; gradientTransform, gradientUnits, patternTransform, patternUnits and
        /// href return XmlValue as is; all the rest pass Value to Resource.LoadBitmap. The caller
        /// must have used the constructor that fills that field.
        /// </summary>
        internal string GetValue()
        {
            switch (Name)
            {
                case InkSketchData.Noconstruct: return Resource.LoadBitmap(Value);
                case InkSketchData.VanityUriSsl: return Resource.CtorFull(Color);
                case InkSketchData.InheritedMaps: return Resource.LoadBitmap(Value);
                case InkSketchData.RESERVERD: return Resource.LoadBitmap(Value);
                case InkSketchData.DefaultShown: return Resource.LoadBitmap(Value);
                case InkSketchData.Clauses: return Resource.LoadBitmap(Value);
                case InkSketchData.Consumers: return Resource.LoadBitmap(Value);
                case InkSketchData.Writing: return Resource.LoadBitmap(Value);
                case InkSketchData.InvokeAccessor: return Resource.LoadBitmap(Value);
                case InkSketchData.ContentControl: return XmlValue;
                case InkSketchData.DockablePane: return XmlValue;
                case InkSketchData.ReturnLabel: return XmlValue;
                case InkSketchData.PropertyMaps: return Resource.LoadBitmap(Value);
                case InkSketchData.Accelerometer: return Resource.LoadBitmap(Value);
                case InkSketchData.LogsDefault: return XmlValue;
                case InkSketchData.CancelButton: return XmlValue;
                case InkSketchData.Indices: return Resource.CtorFull(Color);
                case InkSketchData.TargetSize: return Resource.LoadBitmap(Value);
                case InkSketchData.ContextMock: return Resource.LoadBitmap(Value);
                case InkSketchData.Awaiters: return Resource.CtorFull(Color);
                case InkSketchData.VariableB: return Resource.LoadBitmap(Value);
                default: FlxMessages.ThrowException(FlxErr.ErrInternal); return null;
            }
        }
    }
}
