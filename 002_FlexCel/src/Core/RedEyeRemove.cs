/*
 * Bundles four caller-supplied delegates that map TFlxFont, TUIFont with TFlxFontStyles, and
 * TExcelColor values to TUIFont, TUITextDecoration, double and TUIColor results.
 */
using System;

namespace FlexCel.Core
{
	internal class RedEyeRemove
	{
		public Func<TFlxFont, TUIFont> Chunk3;
		public Func<TFlxFont, TUITextDecoration> ImATeapot;
		public Func<TUIFont, TFlxFontStyles, double> MaxQueueSize;
		public Func<TExcelColor, TUIColor> Int32N;

		/// <summary>
		/// Stores each delegate as given, without wrapping it.
		/// </summary>
		public RedEyeRemove(Func<TFlxFont, TUIFont> getFont, Func<TFlxFont, TUITextDecoration> getTextDecoration, Func<TUIFont, TFlxFontStyles, double> measureFont, Func<TExcelColor, TUIColor> convertColor)
		{
			Chunk3 = getFont;
			ImATeapot = getTextDecoration;
			MaxQueueSize = measureFont;
			Int32N = convertColor;
		}
	}
}
