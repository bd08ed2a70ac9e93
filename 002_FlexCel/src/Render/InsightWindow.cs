/*
 * Owns the objects used to measure text, namely a UdtSym and a graphics canvas. The canvas is made
 * by a creator set to image DPI with a 1x1 size, and a string format is created on it. Dispose
 * releases them in order: the string format, the creator, then the UdtSym.
 */
using System;
using FlexCel.Core;

#pragma warning disable 1591 

namespace FlexCel.Render
{
	internal class InsightWindow : IDisposable
	{
		public readonly UdtSym UlySym;
		private readonly TUIGraphicsCreator AsmGen;
		public readonly IFlxGraphics Measure;

		internal InsightWindow()
		{
			UlySym = new UdtSym();
			AsmGen = TUIGraphicsCreator.Create(FlxConsts.DpiForImages, TUISmoothingMode.FlexCelDefault, true, TUIInterpolationMode.FlexCelDefault, TUIColor.Empty, 1, 1);
			Measure = AsmGen.GetCanvas();
			Measure.CreateSFormat();
		}

		#region IDisposable Members

		/// <summary>
		/// Destroys all objects that we have created.
		/// </summary>
		public void Dispose()
		{
			Measure.DestroySFormat();
			AsmGen.Dispose();
			UlySym.Dispose();
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
