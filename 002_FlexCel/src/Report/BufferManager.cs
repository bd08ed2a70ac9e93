/*
 * Text source that, for each cell, evaluates its stored expression with the cell's position
 * arguments, then writes the result and the ImportCss size into the fill.
 */
using System;

using FlexCel.Core;

namespace FlexCel.Report
{
	internal class BufferManager: TextSourceView
	{
		internal BufferManager(string nonces, TOneCellValue infoMessages, TreeTraversal withException)
			: base(nonces, TValueType.Evaluate, -1)
		{
			LoadedTriggers = withException;
		}

		protected override void GetArgCount(int x, int width, int maxHeight, int horzOffset, DotClass resizable)
		{
			resizable.Rolling = LoadedTriggers.Replace(x, width, maxHeight, horzOffset, resizable.TextBlock, resizable.EscapePressed);
			resizable.AllocSize = ImportCss;
		}

		private TreeTraversal LoadedTriggers;
	}
}
