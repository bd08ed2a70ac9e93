using System;
using System.IO;
using FlexCel.Core;
using System.Text;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Xml;

namespace FlexCel.Pdf
{
	internal static class LeafAlias
	{
		private const string NamespaceRdf = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
		private const string NamespaceXmpEvent = "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#";

		internal static void IsMutable(Factory DataStream, NewLineType XRef, int id_Root, int id_Pages, int id_Outlines, int id_AcroForm, int id_Perms, int id_StructTreeRoot, TPdfToken TokenPageMode, bool IsTagged, bool HasOutputIntents, TPdfType PdfType, TPdfProperties Properties, string DocumentId, DateTime MetadataDate, int id_Names, int id_AF)
		{
			// Object numbers for the catalog are taken here, but the OutputIntents and Metadata
			// numbers are only reserved. Those objects are written after the catalog closes,
			// because each object must be finished before the next begins.
			ViewRenderer.GetValueAsLong(XRef, DataStream, id_Root);

			PathIsAbsolute.AddProfile(DataStream);
			PathIsAbsolute.ElementSizeOf(DataStream, TPdfToken.TypeName, TPdfToken.CatalogName);
			PathIsAbsolute.HomeIs(DataStream, TPdfToken.PagesName, ViewRenderer.DelayBind(id_Pages));

			if (id_Outlines >= 0)
				PathIsAbsolute.HomeIs(DataStream, TPdfToken.OutlinesName, ViewRenderer.DelayBind(id_Outlines));

			if (TokenPageMode != TPdfToken.None)
				PathIsAbsolute.ElementSizeOf(DataStream, TPdfToken.PageModeName, TokenPageMode);

			if (id_AcroForm >= 0)
				PathIsAbsolute.HomeIs(DataStream, TPdfToken.AcroFormName, ViewRenderer.DelayBind(id_AcroForm));

			if (id_Perms >= 0)
				PathIsAbsolute.HomeIs(DataStream, TPdfToken.PermsName, ViewRenderer.DelayBind(id_Perms));
			
			if (id_Names >= 0)
				PathIsAbsolute.HomeIs(DataStream, TPdfToken.NamesName, ViewRenderer.DelayBind(id_Names));

			if (id_AF >= 0)
				PathIsAbsolute.HomeIs(DataStream, TPdfToken.AFName, ViewRenderer.DelayBind(id_AF));


			if (IsTagged && id_StructTreeRoot >= 0)
				PathIsAbsolute.HomeIs(DataStream, TPdfToken.StructTreeRootName, ViewRenderer.DelayBind(id_StructTreeRoot));

			if (IsTagged)
			{
				SimpleNode.MakeUop(DataStream, ParameterUtils.GenLocal(TPdfToken.MarkInfoName));
				PathIsAbsolute.AddProfile(DataStream);
				PathIsAbsolute.HomeIs(DataStream, TPdfToken.MarkedName, "true");
				PathIsAbsolute.AsInt32Test(DataStream);
			}
			// Zero is a placeholder; it is read only when HasOutputIntents is true.
			int id_OutputIntent = 0;
			if (HasOutputIntents)
			{
				id_OutputIntent = XRef.AvailableSeats();
				PathIsAbsolute.HomeIs(DataStream, TPdfToken.OutputIntentsName, ViewRenderer.DelayBind(id_OutputIntent));
			}

			int id_PdfaMetadata = (XRef.AvailableSeats());
			PathIsAbsolute.HomeIs(DataStream, TPdfToken.MetadataName, ViewRenderer.DelayBind(id_PdfaMetadata));
			if (!string.IsNullOrEmpty(Properties.Language)) PathIsAbsolute.GivenForm(DataStream, TPdfToken.LangName, Properties.Language);


			PathIsAbsolute.AsInt32Test(DataStream);
			ViewRenderer.DoCompare(DataStream);

			if (HasOutputIntents)
			{
				WriteOutputIntents(DataStream, XRef, id_OutputIntent);
			}

			WriteMetadata(DataStream, XRef, id_PdfaMetadata, PdfType, Properties, DocumentId, MetadataDate, IsTagged);
		}

		private static void WriteOutputIntents(Factory DataStream, NewLineType XRef, int id_OutputIntent)
		{
			int id_DestOutputProfile = XRef.AvailableSeats();

			ViewRenderer.GetValueAsLong(XRef, DataStream, id_OutputIntent);
			// OutputIntents is written as an array holding a single dictionary.
			SimpleNode.QueryWithJoin(DataStream, ParameterUtils.GenLocal(TPdfToken.OpenArray));
			PathIsAbsolute.AddProfile(DataStream);
			PathIsAbsolute.ElementSizeOf(DataStream, TPdfToken.TypeName, TPdfToken.OutputIntentName);
			PathIsAbsolute.ElementSizeOf(DataStream, TPdfToken.SName, TPdfToken.GTS_PDFA1Name);
			PathIsAbsolute.GivenForm(DataStream, TPdfToken.OutputConditionIdentifierName, ParameterUtils.GenLocal(TPdfToken.sRGBId));
			PathIsAbsolute.GivenForm(DataStream, TPdfToken.RegistryNameName, "http://www.color.org");
			// The identifier and info text must describe the embedded ICC profile that
			// GetColorProfile loads.
			PathIsAbsolute.GivenForm(DataStream, TPdfToken.InfoName, "sRGB IEC61966-2-1 black scaled");

			// Reserved before this object is written, then filled by WriteColorProfile once the
			// array is closed.
			PathIsAbsolute.HomeIs(DataStream, TPdfToken.DestOutputProfileName, ViewRenderer.DelayBind(id_DestOutputProfile)); 

			PathIsAbsolute.AsInt32Test(DataStream);
			SimpleNode.QueryWithJoin(DataStream, ParameterUtils.GenLocal(TPdfToken.CloseArray));
			ViewRenderer.DoCompare(DataStream);
			WriteColorProfile(DataStream, XRef, id_DestOutputProfile);
		}
		
		private static void WriteColorProfile(Factory DataStream, NewLineType XRef, int id_DestOutputProfile)
		{
			ViewRenderer.GetValueAsLong(XRef, DataStream, id_DestOutputProfile);
			PathIsAbsolute.AddProfile(DataStream);
			// N 3 declares a three-component (RGB) profile.
			PathIsAbsolute.HomeIs(DataStream, TPdfToken.NName, "3");

			byte[] SRGBColorSpace = GetColorProfile();
			// Length is the stored byte count of the resource as embedded, which is already
			// zlib-compressed.
			SimpleNode.QueryWithJoin(DataStream, ParameterUtils.GenLocal(TPdfToken.LengthName) + " " + SRGBColorSpace.Length);
			TFChunkReader.EndRead(DataStream);
			PathIsAbsolute.AsInt32Test(DataStream);

			TFChunkReader.AddTypeMember(DataStream);
			bool oldCompress = DataStream.IsComImport;
			try
			{
				// Compression is turned off while writing, because the bytes are already
				// compressed and the Length written above must match them exactly. The try/finally
				// restores the caller's setting even if the write fails.
				DataStream.IsComImport = false;
				DataStream.ToHumanCase(SRGBColorSpace);
			}
			finally
			{
				DataStream.IsComImport = oldCompress;
			}
			TFChunkReader.DwordDiv(DataStream);
			ViewRenderer.DoCompare(DataStream);
		}

		private static byte[] GetColorProfile()
		{
			// Reads the whole stream with a single Read call, so the resource stream must return
			// every byte at once.
			using (Stream stream = IgeMacMenu.ToXmlDocument().GetManifestResourceStream("FlexCel.Pdf.sRGB_IEC61966-2-1_black_scaled.icc.zlib"))
			{
				byte[] ret = new byte[stream.Length];
				stream.Read(ret, 0, ret.Length);
				return ret;
			}
		}

		private static void WriteMetadata(Factory DataStream, NewLineType XRef, int id_PdfaMetadata, TPdfType PdfaType, TPdfProperties Properties, string DocumentId, DateTime MetadataDate, bool IsTagged)
		{
			ViewRenderer.GetValueAsLong(XRef, DataStream, id_PdfaMetadata);
			// The Length value is written as a separate indirect object, because the XMP size is
			// only known after the packet is written.
			int id_Length = XRef.AvailableSeats();

			TFChunkReader.VisitFieldSig(DataStream, id_Length, false,
				new TPdfToken[] { TPdfToken.TypeName, TPdfToken.SubtypeName },
				new string[] { ParameterUtils.GenLocal(TPdfToken.MetadataName), ParameterUtils.GenLocal(TPdfToken.XMLName) });

			// Start and end positions are measured with compression off, so their difference
			// equals the stream's byte length.
			long xmpStreamStart = DataStream.NullByteArray;
			bool oldCompress = DataStream.IsComImport;
			try
			{
				DataStream.IsComImport = false;
				WriteXmp(DataStream, Properties, PdfaType, DocumentId, MetadataDate, IsTagged);
			}
			finally
			{
				DataStream.IsComImport = oldCompress;
			}
			long xmpStreamEnd = DataStream.NullByteArray;
			TFChunkReader.DwordDiv(DataStream);
			ViewRenderer.DoCompare(DataStream);

			ViewRenderer.GetValueAsLong(XRef, DataStream, id_Length);
			SimpleNode.QueryWithJoin(DataStream, (xmpStreamEnd - xmpStreamStart).ToString(System.Globalization.CultureInfo.InvariantCulture));
			ViewRenderer.DoCompare(DataStream);
		}

		private static void WriteXmp(Factory DataStream, TPdfProperties Properties, TPdfType PdfType, string DocumentId, DateTime MetadataDate, bool IsTagged)
		{
			using (XmlWriter xmp = ReadPage.AsDelete(DataStream))
			{
				ReadPage.CreationImpl(xmp);

				string NamespacePdf = ReadPage.MetaWraps2(xmp, "pdf", "http://ns.adobe.com/pdf/1.3/");
				if (!string.IsNullOrEmpty(TokenReader.ValidateToken()))
				{
					xmp.WriteElementString("Producer", NamespacePdf, TokenReader.ValidateToken());
				}

				if (!string.IsNullOrEmpty(Properties.Keywords)) xmp.WriteElementString("Keywords", NamespacePdf, Properties.Keywords);
				xmp.WriteEndElement();

				string NamespaceDc = ReadPage.MetaWraps2(xmp, "dc", "http://purl.org/dc/elements/1.1/");
				xmp.WriteElementString("format", NamespaceDc, "application/pdf");
				ReadPage.PauseJobs(Properties.Title, "title", xmp, NamespaceRdf, NamespaceDc);
				ReadPage.PauseJobs(Properties.Subject, "description", xmp, NamespaceRdf, NamespaceDc);
				ReadPage.AtHourOfDay(Properties.Author, "creator", xmp, NamespaceRdf, NamespaceDc);
				xmp.WriteEndElement(); //Description

				string NamespaceXmp = ReadPage.MetaWraps2(xmp, "xmp", "http://ns.adobe.com/xap/1.0/");
				ReadPage.TryHandleChar(xmp, "ModifyDate", NamespaceXmp, MetadataDate);
				ReadPage.TryHandleChar(xmp, "CreateDate", NamespaceXmp, MetadataDate);
				ReadPage.TryHandleChar(xmp, "MetadataDate", NamespaceXmp, MetadataDate);
				
				if (!string.IsNullOrEmpty(Properties.Creator)) xmp.WriteElementString("CreatorTool", NamespaceXmp, Properties.Creator);
				xmp.WriteEndElement();

				string NamespaceXmpMM = ReadPage.MetaWraps2(xmp, "xmpMM", "http://ns.adobe.com/xap/1.0/mm/");

				// DocumentID and InstanceID share the same value, written only when an id is
				// given.
				if (!string.IsNullOrEmpty(DocumentId))
				{
					xmp.WriteElementString("DocumentID", NamespaceXmpMM, "uuid:" + DocumentId);
					xmp.WriteElementString("InstanceID", NamespaceXmpMM, "uuid:" + DocumentId);
				}

				xmp.WriteStartElement("History", NamespaceXmpMM);
				xmp.WriteStartElement("Seq", NamespaceRdf);
				xmp.WriteStartElement("li", NamespaceRdf);
				xmp.WriteAttributeString("xmlns", "stEvt", null, NamespaceXmpEvent);
				xmp.WriteAttributeString("parseType", NamespaceRdf, "Resource");
				xmp.WriteElementString("action", NamespaceXmpEvent, "created");

				Guid instanceId = ArraySpecifier.TestWhereBNot();
				// The history event's instanceID is left out for PDF/A-1.
				if (PdfType != TPdfType.PDFA1)
				{
					xmp.WriteElementString("instanceID", NamespaceXmpEvent, "uuid:" + instanceId.ToString("D"));
				}

				ReadPage.TryHandleChar(xmp, "when", NamespaceXmpEvent, MetadataDate);
				xmp.WriteElementString("parameters", NamespaceXmpEvent, "original PDF file");

				string softwareAgent = TokenReader.ValidateToken();
				if (string.IsNullOrEmpty(softwareAgent)) softwareAgent = "";
				xmp.WriteElementString("softwareAgent", NamespaceXmpEvent, softwareAgent);
				xmp.WriteEndElement(); //li
				xmp.WriteEndElement(); //Seq
				xmp.WriteEndElement(); //History
				xmp.WriteEndElement(); //Description

				switch (PdfType)
				{
					case TPdfType.PDFA1:
						WriteXMPPDFAout(xmp, NamespaceRdf, IsTagged, 1);
						break;

					case TPdfType.PDFA2:
						WriteXMPPDFAout(xmp, NamespaceRdf, IsTagged, 2);
						break;

					case TPdfType.PDFA3:
						WriteXMPPDFAout(xmp, NamespaceRdf, IsTagged, 3);
						break;

					case TPdfType.Standard:
						break;
				}
				xmp.WriteEndElement(); //RDF
				xmp.WriteEndElement();
			}

			// 20 lines of 100 spaces and a newline, 2020 bytes, are written before the closing
			// packet call. This leaves room to edit the XMP in place.
			byte[] padding = new byte[101];
			for (int i = 0; i < padding.Length - 1; i++)
			{
				padding[i] = 32;
			}
			padding[padding.Length - 1] = 10;

			for (int i = 0; i < 20; i++)
			{
				DataStream.ToHumanCase(padding);
			}
			ReadPage.SetSourceValue(DataStream);
		}

		/// <summary>
		/// Parameter level selects conformance A (tagged) rather than B.
		/// </summary>
		private static void WriteXMPPDFAout(XmlWriter xmp, string NamespaceRdf, bool level, int epart)
		{
			string NamespacePDFA = ReadPage.MetaWraps2(xmp, "pdfaid", "http://www.aiim.org/pdfa/ns/id/");
			xmp.WriteElementString("part", NamespacePDFA, epart.ToString(System.Globalization.CultureInfo.InvariantCulture));
			if (level) 
				xmp.WriteElementString("conformance", NamespacePDFA, "A");
			else
				xmp.WriteElementString("conformance", NamespacePDFA, "B");
			xmp.WriteEndElement();
		}
	}

	internal abstract class SimpleNode
	{

		#region Fields and constants

		internal static readonly Encoding RelatedFinder = Wrapping.CustomProperty;

		#endregion Fields and constants

		#region Constructors

		protected SimpleNode()
		{
		}

		#endregion Constructors

		public static void MakeUop(Factory DataStream, string s)
		{
			byte[] array = RelatedFinder.GetBytes(s);
			DataStream.ToHumanCase(array);
		}
		
		public static void QueryWithJoin(Factory DataStream, string s)
		{
			MakeUop(DataStream, s + ParameterUtils.RetryAfter);
		}
		/// <summary>
		/// Any character above 127 switches the whole string to UTF-16BE with a byte-order mark.
		/// Otherwise it is written with RelatedFinder. Both paths go through
		/// CustomDateTime.UnmapMember before writing.
		/// </summary>
		public static void ListSections(Factory DataStream, string s)
		{
			bool isUnicode = false;
			for (int i = 0; i < s.Length; i++) if ((int)s[i] > 127) isUnicode = true;
			WriteEncryptedString(DataStream, s, isUnicode, "\xFEFF");
		}
		
		private static void WriteEncryptedString(Factory DataStream, string s, bool isUnicode, string byteOrderMark)
		{
			byte[] converted = null;
			if (isUnicode) 
			{
				converted = Encoding.BigEndianUnicode.GetBytes(byteOrderMark + s);
			}
			else
			{
				converted = RelatedFinder.GetBytes(s);
			}
			
			byte[] encryped = CustomDateTime.UnmapMember(converted);

			DataStream.ToHumanCase(encryped);
		}

		public static void CreateDataDto(Factory DataStream, string seq, StringLower charCast)
		{
			byte[] converted = null;
			converted = charCast.ValidateTypes(seq);

			byte[] encryped = CustomDateTime.UnmapMember(converted);

			DataStream.ToHumanCase(encryped);
		}
	}

	internal class PathIsAbsolute : SimpleNode
	{
		public static void AddProfile(Factory DataStream)
		{
			MakeUop(DataStream, ParameterUtils.GenLocal(TPdfToken.StartDictionary));
		}
		
		public static void AsInt32Test(Factory DataStream)
		{
			QueryWithJoin(DataStream, ParameterUtils.GenLocal(TPdfToken.EndDictionary));
		}
		public static void HomeIs(Factory DataStream, TPdfToken key, string value)
		{
			MakeUop(DataStream, ParameterUtils.GenLocal(key) + " " + value);
		}
		
		public static void GivenForm(Factory DataStream, TPdfToken key, string value)
		{
			MakeUop(DataStream, ParameterUtils.GenLocal(key) + ParameterUtils.GenLocal(TPdfToken.OpenString));
			ListSections(DataStream, value);
			MakeUop(DataStream, ParameterUtils.GenLocal(TPdfToken.CloseString));
		}
		
		public static void TestQueryNin(Factory DataStream, TPdfToken key, int value)
		{
			HomeIs(DataStream, key, HostSettings.AddOnce(value));
		}
		/// <summary>
		/// A name value begins with '/', so no separator is needed. Any other value gets a space
		/// after the key.
		/// </summary>
		internal static void ElementSizeOf(Factory DataStream, TPdfToken key, TPdfToken value)
		{
			string keyText = ParameterUtils.GenLocal(key); 
			string valueText = ParameterUtils.GenLocal(value); 

			if (valueText[0] != '/') keyText += " "; 
			MakeUop(DataStream, keyText + valueText);
		}
	}
}
