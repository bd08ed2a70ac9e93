/*
 * Creates a parser, a drawing surface with fixed settings, and an object obtained from that
 * surface. Dispose releases all three, in the reverse order of their creation.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class InternalLogger: IDisposable
	{

        public readonly IntParser InlineR;
        private readonly FieldsDocument Surface;
        public readonly AttrManyRegSym AttrRe;


		internal InternalLogger()
		{
            InlineR = new IntParser();
            Surface = FieldsDocument.CompareField(FlxConsts.FinallyBlock, TUISmoothingMode.Default, true, TUIInterpolationMode.Default, TUIColor.Empty, 1, 1);
            AttrRe = Surface.InsertNonce();
            AttrRe.TestPolygon2D();
		}

		#region IDisposable Members
		public void Dispose()
		{
            // AttrRe comes from Surface, so it is released before Surface is disposed.
            AttrRe.WithUsingScope();
            Surface.Dispose();
            InlineR.Dispose();
            GC.SuppressFinalize(this);
		}
		#endregion
	}
}
