/*
 * Pairs a TUIImage with a flag that says whether this holder owns it. Dispose releases the image
 * only when it is owned, and always clears the reference.
 */
using System; using System.Collections.Generic; using System.Text; using System.IO; using FlexCel.Core; using System.Reflection; using System.Drawing;using System.Drawing.Drawing2D; using System.Linq; using System.Linq.Expressions; using System.Diagnostics; using System.Drawing.Imaging; using System.Runtime.InteropServices; namespace FlexCel.Render { 
		internal class KeyProcessor : IDisposable
		{
				private bool AllowOverflow;
				internal TUIImage Optype;
				internal KeyProcessor(TUIImage FastModInsert, bool Bundle)
				{
						this.Optype = FastModInsert;
						AllowOverflow = Bundle;
				}

				#region IDisposable Members

				public void Dispose()
				{
						// Because Optype is set to null afterwards, a second Dispose call does
						// nothing.
						if (AllowOverflow && Optype != null) Optype.Dispose();
						Optype = null;
						GC.SuppressFinalize(this);
				}

				#endregion
		}
}
