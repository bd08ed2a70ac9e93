/*
 * Loads font bytes into a GDI+ PrivateFontCollection through an unmanaged copy that lives as long
 * as the object.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing.Text;

namespace FlexCel.Draw
{
	[System.Runtime.Versioning.SupportedOSPlatform("windows")]
 internal class TMemoryFont : IDisposable
	{
		private bool disposed = false;

		public readonly PrivateFontCollection Fonts;

        public readonly nint PointerToFont;

		[System.Security.SecurityCritical]
		public TMemoryFont(byte[] fon)
		{
            Fonts = new System.Drawing.Text.PrivateFontCollection();
			// Copies the bytes to unmanaged memory, because AddMemoryFont reads from a native
			// pointer.
			PointerToFont = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(fon.Length);
			System.Runtime.InteropServices.Marshal.Copy(fon, 0, PointerToFont, fon.Length);
			Fonts.AddMemoryFont(PointerToFont, fon.Length);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				// Fonts is disposed before the memory is freed, and only on the explicit path,
				// because it is managed.
				if (disposing)
					Fonts.Dispose();

				// The unmanaged block is freed on both paths, including the finalizer.
				if (PointerToFont != 0)
					System.Runtime.InteropServices.Marshal.FreeCoTaskMem(PointerToFont);

				disposed = true;
			}
		}

		~TMemoryFont()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

	}
}
