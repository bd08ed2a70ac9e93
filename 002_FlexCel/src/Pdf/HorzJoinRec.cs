/*
 * Signs PDF data as a detached CMS (PKCS#7) signature and writes the pieces of an XMP metadata
 * packet. HorzJoinRec buffers every chunk passed to Write in memory. When GetSignature is called,
 * it signs the whole buffer with its CmsSigner and then releases the buffer. Action3 holds the XMP
 * namespace URIs and static writers: GetFileBytes creates an XmlWriter over the JsonArray's
 * stream, AbortCopyImpl opens the packet and rdf:RDF, and OrTest opens an rdf:Description. The
 * property writers add values inside that Description, and IsSatisfied appends the closing xpacket
 * marker as raw bytes. Elements these helpers open are left open for the caller to close.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.IO;

namespace FlexCel.Pdf
{
#region Signature
internal class HorzJoinRec : TPdfSigner
{
  /// <summary>
  /// Collects all bytes handed to Write, in order; it becomes null once GetSignature or Dispose
  /// releases it.
  /// </summary>
  private MemoryStream Ready;
  private CmsSigner BtnColor;
  internal HorzJoinRec(CmsSigner FillDoc)
  {
    Ready = new MemoryStream();
    BtnColor = FillDoc;
  }

  public CmsSigner LastEventId
  {
    get
    {
      return BtnColor;
    }
  }

  public override void Write(byte[] caption, int target, int number)
  {
    Ready.Write(caption, target, number);
  }

  public override byte[] GetSignature()
  {
	byte[] merged = Ready.ToArray();

	ContentInfo ASelectionEnd2 = new ContentInfo(merged);

	// The second argument marks the signature as detached, so the encoded result carries the
	// signature and certificates but not the signed bytes.
	SignedCms WeightInfo = new SignedCms(ASelectionEnd2, true);
	Ready.Close(); //Save some memory here.
	Ready = null;
	
	// Passing true for silent means no prompt is shown to pick a certificate, so the signer must
	// already be complete. Because the buffer was released above, a second call to GetSignature
	// fails.
	WeightInfo.ComputeSignature(BtnColor, true);
	return WeightInfo.Encode();
  }

/// <summary>
/// Returns an estimation of the maximum length of the signature. 
/// We can't sign the document twice, so this is only an estimation.
/// </summary>
  public override int EstimateLength()
  {
	// With detached content the signed bytes are left out of the encoding, so signing three
	// throwaway bytes gives a length that depends mainly on the signer and its certificates.
	byte[] dummy = new byte[] { 1, 2, 3};
	ContentInfo ASelectionEnd2 = new ContentInfo(dummy);

	SignedCms WeightInfo = new SignedCms(ASelectionEnd2, true);
	WeightInfo.ComputeSignature(BtnColor, true);
	
	byte[] sign = WeightInfo.Encode();
	return sign.Length;
  }

  protected override void Dispose(bool ChartAxis)
  {
	base.Dispose (ChartAxis);
	if (ChartAxis)
	{
		// Covers the case where GetSignature was never called and the buffer is still held.
		if (Ready != null) Ready.Close();
		Ready = null;
	}

  }
}
#endregion

#region XmpR
#region StructGen
  
/// <summary>
/// Represents all the required parts of an XMP packet required for a pdfa/1 file.
/// </summary>
	internal class Action3
	{
		#region constants

		public const string IsNullable = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";

		public const string PendingError = "http://ns.adobe.com/pdf/1.3/";
		public const string InnerPal = "http://purl.org/dc/elements/1.1/";
		public const string NotExtended = "http://ns.adobe.com/xap/1.0/";
		public const string ByteArray = "http://ns.adobe.com/xap/1.0/mm/";

		public const string AfterStart = "http://www.aiim.org/pdfa/ns/id/";
		public const string RootNamespace = "http://ns.adobe.com/xap/1.0/rights/";
		#endregion constants
		#region Description

		public static void PrimitiveVoid(System.Xml.XmlWriter writer, string row, string PromptAfter, DateTime AcceptButton)
		{
			// Writes yyyy-MM-ddTHH:mm:ss followed by the UTC offset, such as +02:00, using the
			// invariant culture so the output doesn't depend on machine settings.
			writer.WriteElementString(row, PromptAfter, AcceptButton.ToString("yyyy-MM-dd\"T\"HH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture));
		}
		
		public static void TestUnaryPlus(string Description, string localizedErr, System.Xml.XmlWriter SkipTraversal, string accessLib, string SkipTraversal0)
		{
			// A null or empty description writes nothing. Otherwise the property element in
			// namespace SkipTraversal0 wraps an Alt container with one li carrying
			// xml:lang="x-default" and the text; accessLib is the namespace of Alt and li.
			if (!string.IsNullOrEmpty(Description))
			{
				SkipTraversal.WriteStartElement(localizedErr, SkipTraversal0);
        SkipTraversal.WriteStartElement("Alt", accessLib);
				SkipTraversal.WriteStartElement("li", accessLib);
				SkipTraversal.WriteAttributeString("xml", "lang", null, "x-default");
				SkipTraversal.WriteValue(Description);
				SkipTraversal.WriteEndElement();
				SkipTraversal.WriteEndElement();
				SkipTraversal.WriteEndElement();
			}
		}

    public static void LoadType(string accessContext, string accessMethod, System.Xml.XmlWriter CastExpr, string accessName, string accessUrl)
		{
      System.Xml.XmlWriter SkipTraversal0 = CastExpr;
      // Seq makes the value an ordered RDF container.
      AddBorder("Seq", accessContext, accessMethod, SkipTraversal0, accessName, accessUrl);
		}

    public static void GridMouseEnter(string local, string topName, System.Xml.XmlWriter weburl, string atpr, string format)
		{
      System.Xml.XmlWriter timeoutProc = weburl;
      // Bag makes the value an unordered RDF container.
      AddBorder("Bag", local, topName, timeoutProc, atpr, format);
		}

    private static void AddBorder(string FAITH, string S1, string OleRender, System.Xml.XmlWriter placementOpt, string NAB5, string drawableEGA8)
		{
      // A null or empty value writes nothing; otherwise the property holds a container with
      // exactly one li item.
      if (string.IsNullOrEmpty(S1) == false)
			{
				placementOpt.WriteStartElement(OleRender, drawableEGA8);
				placementOpt.WriteStartElement(FAITH, NAB5);
				placementOpt.WriteStartElement("li", NAB5);
				placementOpt.WriteValue(S1);
				placementOpt.WriteEndElement();
				placementOpt.WriteEndElement();
				placementOpt.WriteEndElement();
			}
		}
		#endregion
		#region Main

  public static void IsSatisfied(JsonArray Bar14)
		{
      // Written straight to the JsonArray as UTF-8 bytes, not through an XmlWriter.
      Bar14.GetToken(System.Text.Encoding.UTF8.GetBytes("<?xpacket end=\"w\"?>"));
		}
		
		internal static System.Xml.XmlWriter GetFileBytes(JsonArray CheckXmp)
		{
			System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
			// CloseOutput is false so that disposing the writer leaves the JsonArray's stream
			// open. The encoding is UTF-8 without a byte order mark, and no XML declaration is
			// written, because the packet starts with the xpacket processing instruction.
			settings.CloseOutput = false;
			settings.Encoding = new System.Text.UTF8Encoding(false);
			settings.OmitXmlDeclaration = true;
			settings.NewLineChars = CustomPolicy.CreatedMocks;
      return System.Xml.XmlWriter.Create(CheckXmp.VisitRuleSet(), settings);
		}

		internal static void AbortCopyImpl(System.Xml.XmlWriter w)
		{
      // The begin attribute holds the U+FEFF character, which the UTF-8 writer emits as its
      // three-byte form; x:xmpmeta and rdf:RDF stay open after return.
      w.WriteProcessingInstruction("xpacket", "begin=\"\uFEFF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"");
      w.WriteStartElement("x", "xmpmeta", "adobe:ns:meta/");
      w.WriteStartElement("rdf", "RDF", IsNullable);
		}

		//Returns the namespace we will use.
		internal static string OrTest(System.Xml.XmlWriter w, string prefix, string ns)
		{
      // rdf:about is set to an empty string and the prefix is declared on this element, which is
      // left open for the property writers.
      w.WriteStartElement("rdf", "Description", IsNullable);
      w.WriteAttributeString("about", IsNullable, "");
			w.WriteAttributeString("xmlns", prefix, null, ns);
			return ns;
		}
		
		#endregion
	}

  #endregion
#endregion
}
