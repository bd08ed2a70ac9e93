/*
 * Owns a ValidFilter and a GroupBy canvas taken from a 1 by 1 SourceRecorder made with
 * FlxConsts.FNaked, default smoothing and interpolation and an empty color, and keeps all three
 * alive together.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class ErrorCodeProc: IDisposable
    {
        public readonly ValidFilter ProjectionId;
        private readonly SourceRecorder ImageRecorder;
        public readonly GroupBy PQTermType;



        #region Ctor
        internal ErrorCodeProc()
        {
            ProjectionId = new ValidFilter();
            ImageRecorder = SourceRecorder.DefineProxy(FlxConsts.FNaked, TUISmoothingMode.FlexCelDefault, true, TUIInterpolationMode.FlexCelDefault, TUIColor.Empty, 1,1);
            PQTermType = ImageRecorder.ReadBinary();
            PQTermType.DrawBorder();
        }
        #endregion

        #region Public
        /// <summary>
        /// Calls Test1x2x0 on the canvas before disposing the recorder that produced it, then
        /// disposes the filter, undoing the constructor steps in reverse order.
        /// </summary>
        public void Dispose()
        {
            PQTermType.Test1x2x0();
            ImageRecorder.Dispose();
            ProjectionId.Dispose();
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
