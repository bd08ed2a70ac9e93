/*
 * Tracks each font embedded in the PDF and writes its font program together with an XMP metadata
 * stream. OtherMap locates the font bytes and keeps one Server per font and subset flag. A Server
 * hands out its object id when first referenced and remaps glyph indexes when subsetting. It
 * writes its streams once, through LengthRange, which outputs nothing unless the id was requested
 * earlier.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class Server
	{
		private int _objectId;
		private bool _saved;
		/// <summary>
		/// Only created when subsetting; each glyph method treats null as no subsetting.
		/// </summary>
		internal CommonUtils Refanytype;
		internal readonly NameMatcher Repositories;

		internal Server(bool subset, NameMatcher fontData)
		{
			_objectId = -1;
			if (subset)
			{
				Refanytype = new CommonUtils();
				Refanytype.SetSummary(0, 0);
			}
			Repositories = fontData;
			_saved = false;
		}

		/// <summary>
		/// Allocates the object id on the first call and returns the same id afterwards.
		/// </summary>
		internal int SetIndexerTest(Factory writer, NewLineType session)
		{
			if (_objectId == -1)
			{
				_objectId = session.AvailableSeats();
			}
			return _objectId;
		}

		internal void LengthRange(Factory writer, NewLineType session, bool compress, string title)
		{
			// Writes nothing when the font was never referenced (no id) or has already been
			// written, so repeated calls do not duplicate the stream.
			if (_saved || _objectId == -1)
			{
				return;
			}
			_saved = true;
			// The stream length is written as a separate object after the data, because the byte
			// count is only known once the possibly compressed data has been written.
			int lengthId = session.AvailableSeats();
			int metadataId = session.AvailableSeats();
			ViewRenderer.GetValueAsLong(session, writer, _objectId);
			byte[] data = Repositories.FindTypeOrNull(Refanytype);
			// Length1 holds the uncompressed font size, while end minus start below measures the
			// bytes actually written.
			TFChunkReader.VisitFieldSig(writer, lengthId, compress, new TPdfToken[] { TPdfToken.Length1Name, TPdfToken.MetadataName },
				new string[] { data.Length.ToString(CultureInfo.InvariantCulture), ViewRenderer.DelayBind(metadataId) });
			long start = writer.NullByteArray;
			bool savedCompress = writer.IsComImport;
			// Compression is switched only for the data and restored in finally, so an exception
			// does not leave the writer compressing later output.
			try
			{
				writer.IsComImport = compress;
				writer.ToHumanCase(data);
			}
			finally
			{
				writer.IsComImport = savedCompress;
			}
			long end = writer.NullByteArray;
			TFChunkReader.DwordDiv(writer);
			ViewRenderer.DoCompare(writer);
			ViewRenderer.GetValueAsLong(session, writer, lengthId);
			SimpleNode.QueryWithJoin(writer, (end - start).ToString(CultureInfo.InvariantCulture));
			ViewRenderer.DoCompare(writer);
			WriteMetadata(writer, session, metadataId, title);
		}

		/// <summary>
		/// Same layout as the font stream, but the XMP packet is never compressed and carries Type
		/// Metadata and Subtype XML.
		/// </summary>
		private void WriteMetadata(Factory writer, NewLineType session, int metadataId, string title)
		{
			ViewRenderer.GetValueAsLong(session, writer, metadataId);
			int lengthId = session.AvailableSeats();
			TFChunkReader.VisitFieldSig(writer, lengthId, false, new TPdfToken[] { TPdfToken.TypeName, TPdfToken.SubtypeName },
				new string[] { ParameterUtils.GenLocal(TPdfToken.MetadataName), ParameterUtils.GenLocal(TPdfToken.XMLName) });
			long start = writer.NullByteArray;
			bool savedCompress = writer.IsComImport;
			try
			{
				writer.IsComImport = false;
				WriteXmp(writer, title);
			}
			finally
			{
				writer.IsComImport = savedCompress;
			}
			long end = writer.NullByteArray;
			TFChunkReader.DwordDiv(writer);
			ViewRenderer.DoCompare(writer);
			ViewRenderer.GetValueAsLong(session, writer, lengthId);
			SimpleNode.QueryWithJoin(writer, (end - start).ToString(CultureInfo.InvariantCulture));
			ViewRenderer.DoCompare(writer);
		}

		/// <summary>
		/// Writes the title and rights under the dc prefix, then Marked True, Owner and UsageTerms
		/// under the xmpRights prefix. Each WriteEndElement call closes the element left open by
		/// the calls before it.
		/// </summary>
		private void WriteXmp(Factory writer, string title)
		{
			using (XmlWriter xml = ReadPage.AsDelete(writer))
			{
				ReadPage.CreationImpl(xml);
				string dcPrefix = ReadPage.MetaWraps2(xml, "dc", "http://purl.org/dc/elements/1.1/");
				ReadPage.PauseJobs(title, "title", xml, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dcPrefix);
				ReadPage.PauseJobs(Repositories.IsStruct, "rights", xml, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dcPrefix);
				xml.WriteEndElement();
				string rightsPrefix = ReadPage.MetaWraps2(xml, "xmpRights", "http://ns.adobe.com/xap/1.0/rights/");
				xml.WriteElementString("Marked", rightsPrefix, "True");
				ReadPage.SetTags(Repositories.OnExpression, "Owner", xml, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", rightsPrefix);
				ReadPage.PauseJobs(Repositories.WrappedMap, "UsageTerms", xml, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", rightsPrefix);
				xml.WriteEndElement();
				xml.WriteEndElement();
				xml.WriteEndElement();
			}
			ReadPage.SetSourceValue(writer);
		}

		/// <summary>
		/// Without subsetting every glyph maps to 0. Otherwise the index comes from the font data
		/// and is entered in the subset map, together with the glyph, only when TestMaxValue
		/// reports it absent.
		/// </summary>
		internal int PlusEq(int glyph)
		{
			if (Refanytype == null)
			{
				return 0;
			}
			int index = Repositories.CheckedRead(glyph, true);
			if (!Refanytype.TestMaxValue(index))
			{
				Refanytype.ThunkField(index, Refanytype.BindName, glyph);
			}
			return index;
		}

		/// <summary>
		/// Without subsetting the glyph is returned unchanged. An already mapped glyph returns its
		/// stored result. Otherwise the glyph gets the next index that BindName reports, is stored
		/// with value, and that index is returned.
		/// </summary>
		internal int InsertImpl(int glyph, int value)
		{
			if (Refanytype == null)
			{
				return glyph;
			}
			int result;
			if (Refanytype.GetPayLoad(glyph, out result))
			{
				return result;
			}
			int newIndex = Refanytype.BindName;
			Refanytype.ThunkField(glyph, newIndex, value);
			return newIndex;
		}

		/// <summary>
		/// Requires subsetting, since Refanytype is null otherwise.
		/// </summary>
		internal int BindModel()
		{
			return Refanytype.EndDelete();
		}
	}

	internal sealed class OtherMap : Dictionary<string, Server>
	{
		/// <summary>
		/// Static, so once reading the system folder raises a SecurityException, no later lookup in
		/// the process tries it again.
		/// </summary>
		private static bool NoSystemFolderAccess;
		#region Public
		public Server OnTextEntering(TUIFont font, NameValue fontEvents, bool subset, bool fontOption, TPdfType pdfType, out TUIFontStyle missingStyle)
		{
			Server tt;
			byte[] fontData = GetFontData(font, fontEvents);
            NameMatcher n = new NameMatcher(fontData, font.Name, fontOption, pdfType);
			missingStyle = TUIFontStyle.Regular;
            // missingStyle holds the styles that were requested but that the face lacks; a bold
            // request on a regular face gives Bold.
            TUIFontStyle actual = WarpData.GetTest(n.ValueOne);
			if (font.Italic && (actual & TUIFontStyle.Italic) == 0)
			{
				missingStyle |= TUIFontStyle.Italic;
			}
			if (font.Bold && (actual & TUIFontStyle.Bold) == 0)
			{
				missingStyle |= TUIFontStyle.Bold;
			}
			// The key is prefixed with 1 or 0, so a subset embedding and a full embedding of the
			// same font are cached as separate Servers.
			string index = n.IsMethodOwned;
			if (subset)
			{
				index = "1" + index;
			}
			else
			{
				index = "0" + index;
			}
			if (TryGetValue(index, out tt)) return tt;
			tt = new Server(subset, n);
			base[index] = tt;
			return tt;
		}

		#endregion

		#region Font

		/// <summary>
		/// Tries the sources in order: the font's own bytes, its TrueType tables, the GetFontData
		/// event, then a file found in a font folder. Throws ErrFontNotFound if all of them fail.
		/// </summary>
		private static byte[] GetFontData(TUIFont font, NameValue fontEvents)
		{
			byte[] ff;
            ff = font.GetBytes();
			if (ff != null) return ff;
			if (font.SupportsTTFTables())
			{
                return NameMatcher.WithTimeout(id => font.GetTTFTable(id), font.Name);
			}

			if (fontEvents.CreateMarker())
			{
				GetFontDataEventArgs aarg = new GetFontDataEventArgs(font);
				fontEvents.RepairDatabase(aarg);
				if (aarg.Applied)
					ff = aarg.FontData;
			}
			if (ff == null)
			{
				string fp = null;
				try
				{
					if (!NoSystemFolderAccess)
					{
						fp = Environment.GetFolderPath(Environment.SpecialFolder.System);
						fp = System.IO.Path.Combine(System.IO.Path.Combine(fp, ParameterUtils.GenLocal( TPdfToken.UpDir)), ParameterUtils.GenLocal( TPdfToken.FontFolder));
					}
				}
				catch (System.Security.SecurityException)
				{
					fp = null;
					NoSystemFolderAccess = true;
				}

				// The GetFontFolder event sees the computed folder, which may be null, and can
				// replace it.
				if (fontEvents.Split2())
				{
					GetFontFolderEventArgs ea = new GetFontFolderEventArgs(font, fp);
					fontEvents.BaseTestMethod(ea);
					if (ea.Applied) fp = ea.FontPath;
				}

				// With no folder, uses the Linux font folder if it exists, else a font folder next
				// to the assembly's location.
				if (fp == null || fp.Length == 0)
				{
					if (System.IO.Directory.Exists(ParameterUtils.GenLocal(TPdfToken.LinuxFontFolder)))
						fp = ParameterUtils.GenLocal(TPdfToken.LinuxFontFolder);
					else
						fp = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(IgeMacMenu.ToXmlDocument().Location), ParameterUtils.GenLocal(TPdfToken.FontFolder));
				}
				// Adds a trailing separator unless the path starts with the AssetId token or
				// already ends in a separator.
				if (fp != null && fp.Length > 0 && !fp.StartsWith(ParameterUtils.GenLocal(TPdfToken.AssetId), StringComparison.Ordinal) && fp[fp.Length - 1] != System.IO.Path.DirectorySeparatorChar) fp = fp + System.IO.Path.DirectorySeparatorChar;

				ff = AXmlParser.OnAttached(font, fp);
			}

			if (ff == null)
			{
				PdfMessages.ThrowException(PdfErr.ErrFontNotFound, new Object[] {font.Name});
			}
			return ff;
		}
		#endregion
	}
}
