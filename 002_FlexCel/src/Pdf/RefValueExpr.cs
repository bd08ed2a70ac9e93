/*
 * Finds the data file for a font and loads its bytes. A shared lookup maps the font name and style
 * to a resource name, and that lookup runs under a lock. Names that start with the asset prefix
 * are read from the Android application assets; any other name is opened as a file on disk. Either
 * way the result is a BlendConstant sized to the data, with a delegate that reads the bytes into a
 * supplied buffer.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.IO;
using Android.App;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Loads font data from a file or from the application's assets.
    /// </summary>
    internal static class RefValueExpr
    {
        private static CecilMdbAddin EventFilter = new CecilMdbAddin();
        private static object ProjectionId = new object();

        public static BlendConstant TicksPerUnit(TUIFont font, string jmpTable)
        {
			string resourceName = null;
            lock (ProjectionId)
            {
                resourceName = EventFilter.IsNullableInt(jmpTable, font.Name, font.Style);
            }

			// A null name means the lookup found no match, so ErrFontNotFound is thrown with the
			// font name.
			if (resourceName == null)
			{
				PdfMessages.ThrowException(PdfErr.ErrFontNotFound, font.Name);
			}

	        return IsKnownType(resourceName);
        }

        public static BlendConstant IsKnownType(string fileName)
        {
			// The asset prefix is stripped before the name is passed to the asset manager.
			if (fileName.StartsWith(Subscriptions.FixupElement(TPdfToken.AssetId), StringComparison.Ordinal))
			{
				return GetCategory(fileName.Substring(Subscriptions.FixupElement(TPdfToken.AssetId).Length));
			}

            // FileShare.ReadWrite lets the file be opened even while other handles have it open
            // for reading or writing.
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				BlendConstant b = new BlendConstant((int)fs.Length);
                b.Feature(delegate(byte[] data)
				{
					FileSystem.ReadEvents(fs, data, 0, data.Length);
				});
				return b;
			}
        }

        private static BlendConstant GetCategory(string assetName)
        {

			using (Stream glyphStream = Application.Context.Assets.Open(assetName))
            {
				using (MemoryStream ms = new MemoryStream())
				{
					// Copying the asset into memory gives a known length to size the buffer.
					glyphStream.CopyTo(ms);
					BlendConstant b = new BlendConstant((int)ms.Length);
					// Rewinds after the copy; otherwise the reader would start at the end and get
					// no bytes.
					ms.Position = 0;
					b.Feature(delegate(byte[] data)
					{
						FileSystem.ReadEvents(ms, data, 0, data.Length);
					});
					return b;
				}
			}
		}
    }
}
