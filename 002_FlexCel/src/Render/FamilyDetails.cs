/*
 * A KeyFrame that writes one image. It keeps the TUIImage and THtmlImageFormat passed to its
 * constructor, and ToBsonDocument saves that image into the given stream. The format is first
 * passed through CorpubPublish.Delete4 to get the argument that Save takes.
 */
using System; using System.Collections.Generic; using System.Text; using System.IO; using FlexCel.Core; using System.Reflection; using System.Drawing;using System.Drawing.Drawing2D; using System.Linq; using System.Linq.Expressions; using System.Diagnostics; using System.Drawing.Imaging; using System.Runtime.InteropServices; namespace FlexCel.Render { 
		internal class FamilyDetails: KeyFrame
		{
				private TUIImage NonDBFile;
				private THtmlImageFormat CbOldLines;
				internal FamilyDetails(TUIImage ValueIndexes, THtmlImageFormat RequestTracing)
				{
						NonDBFile = ValueIndexes;
						CbOldLines = RequestTracing;
				}

				#region ProtectedOverrides
				protected override void ToBsonDocument(Stream PushedToken)
				{
						NonDBFile.Save(PushedToken, CorpubPublish.Delete4(CbOldLines));
				}

				#endregion
		}
}
