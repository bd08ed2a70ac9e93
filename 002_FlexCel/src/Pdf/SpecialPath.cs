/*
 * Holds the state shared by every font object that uses the same font data and subset mode: one
 * lazily assigned object number, an optional subset map and the RootType set passed to
 * Modulo.TestNow. RenameTeam assigns Id on first use. CreateFile later writes the font data stream
 * exactly once, then a metadata stream through SaveMetadata and AppendMetadata. NoCycle and
 * ParseInt32 translate positions and CIDs through the subset map, and without subsetting they
 * return 0 or the input unchanged.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Xml;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class SpecialPath
	{ 
		/// <summary>
		/// -1 until RenameTeam assigns a number; CreateFile writes nothing while it stays -1.
		/// </summary>
		private int Id;
		/// <summary>
		/// Guards CreateFile so the stream is written at most once.
		/// </summary>
		private bool Saved;
		public TPdfType DispatchFn;
		internal FavoriteSite ScrollViewport;
		internal readonly NLogXmlElement Modulo;
		internal HashSet<int> RootType = new HashSet<int>();

		internal SpecialPath(bool Subset, NLogXmlElement FontTag, TPdfType SubsetPrefix)
		{
			Id = -1;
			if (Subset)
			{
				// Created only for subsetting, with a 0-to-0 entry added first; its null state
				// marks non-subset fonts in NoCycle and ParseInt32.
				ScrollViewport = new FavoriteSite();
				ScrollViewport.TestNotNull(0, 0);
			}

			Modulo = FontTag;
			DispatchFn = SubsetPrefix;
			Saved = false;
		}

		/// <summary>
		/// Takes a number from Img.BrokenMethod on the first call only; later calls return the same
		/// Id.
		/// </summary>
		internal int RenameTeam(OptionType Buf, CV_Line_Flags Img)
		{
			if (Id == -1)
			{
				Id = Img.BrokenMethod();
			}
			
			return Id;
		}

		internal void CreateFile(OptionType Buf, CV_Line_Flags Img, bool ForReading, string NameVersion)
		{
			if (Saved || Id == -1) return;
			Saved = true;
            
			// Two more numbers are reserved before writing: DLen for the length object and
			// MetadataObj for the metadata stream.
			int DLen = Img.BrokenMethod();
			int MetadataObj = Img.BrokenMethod();
			HeapBuffer.GetSizeInBytes(Img, Buf, Id);
			
			DraftOrderItem FontData = Modulo.Singularize(ScrollViewport);
			TPdfToken[] ToAdd;
			string[] ToAddV;
			// When IsMainAssembly is true, one more dictionary entry adds the subtype token.
			if (Modulo.IsMainAssembly)
			{
				ToAdd = new[] {TPdfToken.Length1Name, TPdfToken.MetadataName, TPdfToken.SubtypeName};
				ToAddV = new[] {FontData.LOGOUT.ToString(System.Globalization.CultureInfo.InvariantCulture), HeapBuffer.DataTypesTest(MetadataObj), TPdfTokens.GetString(TPdfToken.CIDFontType0CName)};
			}
			else
			{
				ToAdd = new[] {TPdfToken.Length1Name, TPdfToken.MetadataName};
				ToAddV = new[] {FontData.LOGOUT.ToString(System.Globalization.CultureInfo.InvariantCulture), HeapBuffer.DataTypesTest(MetadataObj)};
			}
			ScriptResult.DoKeyPress(Buf, DLen, ForReading, ToAdd, ToAddV);

			// The stream length is measured as the difference of Buf.FilterString before and after
			// the data is written.
			long StartFs = Buf.FilterString;
			bool IsReadOnly = Buf.IsReadOnly;
			try
			{
                // IsReadOnly is set to ForReading only while the data is written, and the finally
                // block restores it even if writing throws.
                Buf.IsReadOnly = ForReading;

                FontData.SetException((LocalFileName) =>
                {
                    Buf.InsertNull(LocalFileName);
                });
			}
			finally
			{
				Buf.IsReadOnly = IsReadOnly;
			}

			long EndFs = Buf.FilterString;

			ScriptResult.OnLogMessage(Buf);
			HeapBuffer.ProcessChange(Buf);

			// After the stream closes, object DLen receives the measured byte count, which is
			// known only at this point.
			HeapBuffer.GetSizeInBytes(Img, Buf, DLen);
			HostControl.ReadToken(Buf, (EndFs - StartFs).ToString(System.Globalization.CultureInfo.InvariantCulture));
			HeapBuffer.ProcessChange(Buf);

			SaveMetadata(Buf, Img, MetadataObj, NameVersion);
		}

		/// <summary>
		/// Follows the same pattern as the font stream: dictionary, measured content, then the
		/// count in its own object LengthObj. IsReadOnly is forced false while the XML is written.
		/// </summary>
		private void SaveMetadata(OptionType Buf, CV_Line_Flags Img, int MetadataObj, string Title)
		{
			HeapBuffer.GetSizeInBytes(Img, Buf, MetadataObj);
			int LengthObj = Img.BrokenMethod();
			ScriptResult.DoKeyPress(Buf, LengthObj, false, new[] {TPdfToken.TypeName, TPdfToken.SubtypeName}, new[] { TPdfTokens.GetString(TPdfToken.MetadataName), TPdfTokens.GetString(TPdfToken.XMLName) });

			long StartMs = Buf.FilterString;

			bool IsReadOnly = Buf.IsReadOnly;
			try
			{
				Buf.IsReadOnly = false;
				AppendMetadata(Buf, Title);
			}
			finally
			{
				Buf.IsReadOnly = IsReadOnly;
			}

			long EndMs = Buf.FilterString;

			ScriptResult.OnLogMessage(Buf);
			HeapBuffer.ProcessChange(Buf);

			HeapBuffer.GetSizeInBytes(Img, Buf, LengthObj);
			HostControl.ReadToken(Buf, (EndMs - StartMs).ToString(System.Globalization.CultureInfo.InvariantCulture));
			HeapBuffer.ProcessChange(Buf);
		}

		/// <summary>
		/// Writes the title from FileName, the rights from Modulo.DataSize, a Marked flag, and the
		/// owner and usage terms from Modulo; each WriteEndElement must stay balanced with the
		/// elements opened by the SortByDocument helpers.
		/// </summary>
		private void AppendMetadata(OptionType Buf, string FileName)
		{
            using (XmlWriter wr = SortByDocument.HasRules(Buf))
            {
                SortByDocument.NameParameter(wr);
                string dc = SortByDocument.Descendants(wr, "dc", "http://purl.org/dc/elements/1.1/");

                SortByDocument.ParseComment(FileName, "title", wr, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dc);
                SortByDocument.ParseComment(Modulo.DataSize, "rights", wr, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dc);
                wr.WriteEndElement();

                string xmpRights = SortByDocument.Descendants(wr, "xmpRights", "http://ns.adobe.com/xap/1.0/rights/");

                wr.WriteElementString("Marked", xmpRights, "True");
                SortByDocument.OnDetaching(Modulo.UserID, "Owner", wr, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", xmpRights);
                SortByDocument.ParseComment(Modulo.Bodytype, "UsageTerms", wr, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", xmpRights);
                wr.WriteEndElement();

                wr.WriteEndElement();
                wr.WriteEndElement();
            }

            SortByDocument.PromptToLogin(Buf);
		}

		/// <summary>
		/// Returns 0 when not subsetting. Otherwise it gets a Cid from Modulo.TestNow and registers
		/// it in the subset map, with BinaryData and the position, when SetBatchSize(Cid) returns
		/// false.
		/// </summary>
		internal int NoCycle(int Pos)
		{
			if (ScrollViewport == null) return 0;

			int Cid = Modulo.TestNow(Pos, true, DispatchFn, RootType);

            if (!ScrollViewport.SetBatchSize(Cid))
            {
                ScrollViewport.UnsafeError(Cid, ScrollViewport.BinaryData, new SelectQuery(Pos));
            }
						
			return Cid;
		}

		/// <summary>
		/// Maps a CID to a char code.
		/// </summary>
		internal int ParseInt32(int Cid, SelectQuery UnicodeValue)
		{
			// Without subsetting, the CID is returned unchanged.
			if (ScrollViewport == null) return Cid;

			int DecValue;
			if (ScrollViewport.OnViewCreate(Cid, out DecValue)) return DecValue;

			// A CID with no mapping yet is registered with the value of BinaryData, and that value
			// is returned.
			int UnicodeInChars = ScrollViewport.BinaryData;
			ScrollViewport.UnsafeError(Cid, UnicodeInChars, UnicodeValue);
			return UnicodeInChars;
		}

		internal int ToClrType()
		{
			return ScrollViewport.MapMember();
		}
	}

}
