#if MONOTOUCH
using MonoTouch.Foundation;
using System.Drawing;
#elif ANDROID
using Graphics=Android.Graphics;
#else
using System.Drawing;
#endif


namespace FlexCel.Pdf
{
    internal class LoggedEndpoint
    {
        #region Variables


        internal readonly FlexCel.Core.TUIColor LightResource;
        internal readonly OrderDtoInt RequestFormat;
        internal readonly FlexCel.Core.TUIHatchStyle Scoped;
        internal readonly FlexCel.Core.TUIColor QuadPart;
        internal readonly double Assign;
        internal readonly FlexCel.Core.TUIDashStyle UserOnly;
        internal readonly FlexCel.Core.TLineCap InpcProperty;
        internal readonly FlexCel.Core.TLineJoin NonAjax;
        internal readonly double ImageWidth;
        internal double[] Refanytype;
        #endregion

        #region Constructors
        internal LoggedEndpoint(FlexCel.Core.TUIColor UsingStatement, OrderDtoInt SendCallbacks, FlexCel.Core.TUIHatchStyle IdentifierType, FlexCel.Core.TUIColor IsUnreachable, double LocalVarToken, FlexCel.Core.TUIDashStyle IsDisposed, FlexCel.Core.TLineCap IsBoolean, FlexCel.Core.TLineJoin Library, double NeedTime, double[] SequenceID)
        {
             LightResource = UsingStatement;
            Scoped = IdentifierType;
             QuadPart = IsUnreachable;
            Assign = LocalVarToken;
            RequestFormat = SendCallbacks;
            UserOnly = IsDisposed;
            InpcProperty = IsBoolean;
            NonAjax = Library;
            ImageWidth = NeedTime;
            Refanytype = (double[])SequenceID.Clone();
        }

        #endregion
    }
}
