/*
 * Owns a small drawing canvas from TUIGraphicsCreator, with a string format already created on it,
 * and a Provenance instance. Dispose releases all three.
 */
#region Using directives

using System;

using FlexCel.Core;

#endregion

namespace FlexCel.Render
{
    internal class ErrorLogger: IDisposable
	{
        public readonly Provenance OperationState = new Provenance();


		private readonly TUIGraphicsCreator GraphicsCreator;
		public readonly IFlxGraphics ReleaseAccess;

        internal ErrorLogger()
        {
            GraphicsCreator = TUIGraphicsCreator.Create(FlxConsts.DpiForImages, TUISmoothingMode.FlexCelDefault, true, TUIInterpolationMode.FlexCelDefault, TUIColor.Empty, 1, 1);
            ReleaseAccess = GraphicsCreator.GetCanvas();
            ReleaseAccess.CreateSFormat();
        }

        #region IDisposable Members

        public void Dispose()
        {
            // The string format is destroyed before its creator is disposed, so ReleaseAccess must
            // not be used after Dispose.
            ReleaseAccess.DestroySFormat();
            GraphicsCreator.Dispose();
            OperationState.Dispose();
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
