/*
 * Keeps a stack of fonts. ConvertToArray removes the most recently pushed font and copies it into
 * the given font; if the stack is empty, that font is left unchanged.
 */
using System;
using System.Collections;

using FlexCel.Core;
using System.Drawing.Drawing2D;

using System.Runtime.ExceptionServices;

namespace FlexCel.Core
{
	[UpdateFlags]
	internal class ResponseFlags
	{
        internal System.Collections.Generic.Stack<TFlxFont> Extension;

		internal ResponseFlags()
		{
            Extension = new System.Collections.Generic.Stack<TFlxFont>();
		}
		
        internal void ConvertToArray(TFlxFont Compilation)
        {
            if (Extension.Count > 0)
            {
                Extension.Pop().CopyTo(Compilation);
            }
        }
	}
}
