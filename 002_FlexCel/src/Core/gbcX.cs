using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.Core
{
	/// <summary>
	/// Maps each key to the properties already built for it, so a repeated image is looked up here
	/// instead of being processed again.
	/// </summary>
	internal class ChainsawTarget : Dictionary<CompileAsset, TObjectProperties> //This class is to avoid processing images multiple times that are repeated.
	{
		public Dictionary<int, RgbColor> LastLineEnd = new Dictionary<int, RgbColor>();
	}
}
