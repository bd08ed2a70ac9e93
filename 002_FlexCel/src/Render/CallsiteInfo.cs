using System;

using System.Drawing;
using FlexCel.Core;

#if (MONOTOUCH || ANDROID)
using CoordinateImage = System.Byte[] ;
using CoordinatePath = System.Int32;
#else
using CoordinateImage = System.Drawing.Image;
using CoordinatePath = System.Drawing.Drawing2D.GraphicsPath;
#endif


namespace FlexCel.Render
{
	/// <summary>
	/// Holds a cached image info.
	/// </summary>
	internal class CallsiteInfo: IDisposable
	{
        #region PROPIEDADES
		private readonly bool Buttons;

		#endregion

		#region Internal Fields (2)
        internal TUIImage StateDisabled;
		#endregion Internal Fields


		#region Internal Constructors (1)
        internal CallsiteInfo(TUIImage Updated, bool TypeKeyword)
		{
            StateDisabled = Updated;
            Buttons = TypeKeyword;
		}
		#endregion Internal Constructors


		#region IDisposable Members (1)

		/// <summary>
		/// Deletes and releases the underlying image.
		/// </summary>
		public void Dispose()
		{
            if (Buttons && StateDisabled != null)
                StateDisabled.Dispose();

            StateDisabled = null;
			GC.SuppressFinalize(this);
		}

		#endregion IDisposable Members
	}
}
