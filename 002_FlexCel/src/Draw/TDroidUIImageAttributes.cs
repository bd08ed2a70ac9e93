/*
 * Holds one Android Paint, created with bitmap filtering on, that image drawing reads through
 * Handle. Disposing this object disposes that Paint.
 */
using FlexCel.Core;
using Android.Graphics;

#nullable disable
namespace FlexCel.Draw
{
	/// <summary>
	/// Android Implementation of UI.
	/// </summary>
	public class TDroidUIImageAttributes : TUIImageAttributes
	{
		private readonly Paint FAtts;
	#region constructors


		internal TDroidUIImageAttributes()
		{
			FAtts = new Paint(PaintFlags.FilterBitmap);
		}
	#endregion

		internal Paint Handle
		{
			get {return FAtts;}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				if (FAtts != null) FAtts.Dispose();
		}
		
	}


}
