/*
 * Owns an InputModel, a 1x1 SearchPane built with fixed default settings, and an OrderStatus
 * obtained from that pane. Dispose releases all three.
 */
using System;
using FlexCel.Core;

using FlexCel.Render.Drawing;

namespace FlexCel.Render
{
    internal class DisposeHandler : IDisposable
    {
        public readonly InputModel UrlOverride;
        private readonly SearchPane TempImage;
        public readonly OrderStatus Constant;

        internal DisposeHandler()
        {
            UrlOverride = new InputModel();

            TempImage = SearchPane.VariadicArgs3b(FlxConsts.CommentType, TUISmoothingMode.FlexCelDefault, true, TUIInterpolationMode.FlexCelDefault, TUIColor.Empty, 1, 1);

            Constant = TempImage.TestFirebird();
            Constant.GetEndRegion();

        }

        public void Dispose()
        {
            // Constant was obtained from TempImage, so it is handled before TempImage is disposed.
            Constant.LookupIndexers();

            TempImage.Dispose();
            UrlOverride.Dispose();
            GC.SuppressFinalize(this);

        }


    }
}
