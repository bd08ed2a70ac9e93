/*
 * Finds a font file through a shared lookup, then loads its bytes into a VisualLineText. A path
 * with the asset prefix is read from the Android application assets; any other path is read from
 * the file system.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.IO;
using FlexCel.Core;
using Android.App;

namespace FlexCel.Pdf
{
	internal static class ConnectionData
	{
		private static readonly FixedStatement fontPack = new FixedStatement();
		/// <summary>
		/// The lookup object is static and shared, so calls to it are serialized.
		/// </summary>
		private static readonly object fontsLock = new object();

		public static VisualLineText PutAsString(TUIFont font, string fontsFolder, TPdfFontFolderNotFoundAction action)
		{
			string fontPath = null;
			lock (fontsLock)
				fontPath = fontPack.DelayAction(fontsFolder, font.Name, font.Style, action);

			// A missing font throws with the font's name.
			if (fontPath == null) PdfMessages.ThrowException(PdfErr.ErrFontNotFound, font.Name);
            return SelectIndex(fontPath);
		}

		public static VisualLineText SelectIndex(string typeMap)
		{
			// The prefix check is ordinal, and the text after the prefix is used as the asset
			// name.
			if (typeMap.StartsWith(SizeOf.CreateMiniNode(TPdfToken.AssetId), StringComparison.Ordinal))
			{
				return OpenAssetFont(typeMap.Substring(SizeOf.CreateMiniNode(TPdfToken.AssetId).Length));
			}

			// FileShare.ReadWrite lets the file be read even while another process has it open for
			// writing.
			using (FileStream fs = new FileStream(typeMap, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				VisualLineText OpenFont = new VisualLineText((int)fs.Length);

				OpenFont.FindTypeMember(buff => HostControl.GetLCID(fs, buff, 0, buff.Length));

				return OpenFont;
			}
		}

		private static VisualLineText OpenAssetFont(string fontName)
		{
			using (Stream fs = Application.Context.Assets.Open(fontName))
			{
				using (MemoryStream ms = new MemoryStream())
				{
					// The asset is copied into memory first so its length is known; Position is
					// reset to 0 before reading it back.
					fs.CopyTo(ms);
					VisualLineText OpenFont = new VisualLineText((int)ms.Length);
					ms.Position = 0;
					OpenFont.FindTypeMember(buff => HostControl.GetLCID(ms, buff, 0, buff.Length));

					return OpenFont;
				}
			}		
		}
	}
}
