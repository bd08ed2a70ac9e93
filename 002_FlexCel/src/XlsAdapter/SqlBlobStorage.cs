#if (MONOTOUCH || ANDROID)
using FlxFont = System.Object;
#else
using FlxFont = System.Drawing.Font;
#endif
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
using ExcelInternal;
using ExcelInternal.Constants;

    internal struct SqlBlobStorage
	{
		public Caching ConfigLoaded;
		public int GripSize;

		public SqlBlobStorage(Caching VerticalRuler, int Following)
		{
			ConfigLoaded = VerticalRuler;
			GripSize = Following;
		}
	}
}
