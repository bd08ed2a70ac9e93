/*
 * Wraps a caller-supplied writer as a KeyFrame. The constructor stores an Action<Stream>, and the
 * ToBsonDocument override invokes it with the stream it is given, so the delegate produces all of
 * the output.
 */
using System; using System.Collections.Generic; using System.Text; using System.IO; using FlexCel.Core; using System.Reflection; using System.Drawing;using System.Drawing.Drawing2D; using System.Linq; using System.Linq.Expressions; using System.Diagnostics; using System.Drawing.Imaging; using System.Runtime.InteropServices; namespace FlexCel.Render { 
		internal class DeletesEntity: KeyFrame
		{
				private Action<Stream> DeclaringClass;
				internal DeletesEntity(Action<Stream> Integer)
				{
						DeclaringClass = Integer;
				}

				#region ProtectedOverrides
				protected override void ToBsonDocument(Stream BeepCount)
				{
						DeclaringClass(BeepCount);
				}

				#endregion
		}
}
