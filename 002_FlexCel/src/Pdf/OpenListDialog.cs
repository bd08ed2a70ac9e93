/*
 * Bundles two colors, hatch and dash styles, a LispReader, line cap and join, two numbers and a
 * double array, all set at construction.
 */
using FlexCel.Core;

#nullable disable

namespace FlexCel.Pdf
{
    internal class OpenListDialog
    {
        internal readonly TUIColor FastCall;
        internal readonly LispReader FJobDetail;
        internal readonly TUIHatchStyle MaskErrors;
        internal readonly TUIColor CreateHandler;
        internal readonly double BinaryNull;
        internal readonly TUIDashStyle FailOnLoad;
        internal readonly TLineCap DefaultSource;
        internal readonly TLineJoin RemoveFirst;
        internal readonly double Notifications;
        internal double[] SendingSpeed;

        internal OpenListDialog(TUIColor ForceLogLevel, LispReader Humidity, TUIHatchStyle AttributeCount, TUIColor DetailColumn, double ValuePlusOne, TUIDashStyle HashBitLength, TLineCap IsWarning, TLineJoin CanRemove, double Output, double[] DateTimeUtc)
        {
            FastCall = ForceLogLevel;
            MaskErrors = AttributeCount;
            CreateHandler = DetailColumn;
            BinaryNull = ValuePlusOne;
            FJobDetail = Humidity;
            FailOnLoad = HashBitLength;
            DefaultSource = IsWarning;
            RemoveFirst = CanRemove;
            Notifications = Output;
            // Cloning the array keeps later changes by the caller out of this object, and a null
            // argument throws NullReferenceException. The field itself is not readonly, so it can
            // still be reassigned.
            SendingSpeed = (double[])DateTimeUtc.Clone();
        }
    }
}
