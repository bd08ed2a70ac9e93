/*
 * Writes an XMP metadata packet through an XmlWriter. The constants are the namespace URIs of the
 * RDF and other schemas it uses. ComputeHash creates the writer over the token's stream, and
 * UIHasLoaded opens the packet. ClassFinish opens each rdf:Description, and the property helpers
 * write values into it. InitObj2's trailer bytes are written straight to the token, not through
 * the writer.
 */
using System;
using System.Text;
using System.Xml;

namespace FlexCel.Pdf
{
	internal class FakeView
	{
		// XMP dictionary keyNames.
		public const string SelectVarCount = @"http://www.w3.org/1999/02/22-rdf-syntax-ns#";
		public const string Geometries = @"http://ns.adobe.com/pdf/1.3/";
		public const string OrbitalIndices = @"http://purl.org/dc/elements/1.1/";
		public const string RequestedUrl = @"http://ns.adobe.com/xap/1.0/";
		public const string HashProv = @"http://ns.adobe.com/xap/1.0/mm/";
		public const string Precedence = @"http://www.aiim.org/pdfa/ns/id/";
		public const string Durability = @"http://ns.adobe.com/xap/1.0/rights/";

		/// <summary>
		/// Formats the date with invariant culture as yyyy-MM-dd, a literal T, the time, and a
		/// +hh:mm offset. For example, 14:05:00 local time at UTC+1 ends in T14:05:00+01:00.
		/// </summary>
		public static void OnTimerTick(XmlWriter CurrentContext, string PictureUrl, string SomeInt, DateTime IsMono)
		{
			CurrentContext.WriteElementString(PictureUrl, SomeInt, IsMono.ToString(@"yyyy-MM-dd""T""HH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Null or empty text writes nothing. Otherwise it writes the property element holding an
		/// rdf:Alt with one li tagged xml:lang="x-default", all three elements being closed again.
		/// </summary>
		public static void GetAllCommits(string RequestTracing, string IsDestructor, XmlWriter ConnectionType, string SpaRoom12, string Cronexpression)
		{
			if (!string.IsNullOrEmpty(RequestTracing))
			{
				ConnectionType.WriteStartElement(IsDestructor, Cronexpression);
				ConnectionType.WriteStartElement("Alt", SpaRoom12);
				ConnectionType.WriteStartElement("li", SpaRoom12);
				ConnectionType.WriteAttributeString("xml", "lang", null, "x-default");
				ConnectionType.WriteValue(RequestTracing);
				ConnectionType.WriteEndElement();
				ConnectionType.WriteEndElement();
				ConnectionType.WriteEndElement();
			}
		}

		/// <summary>
		/// Writes an ordered Seq array holding a single item.
		/// </summary>
		public static void DeleteSeat(string AllEvents1, string PrimaryAddress, XmlWriter IsDebugging, string StartCalled, string HasBeenStopped)
		{
			AsyncNewObject("Seq", AllEvents1, PrimaryAddress, IsDebugging, StartCalled, HasBeenStopped);
		}

		/// <summary>
		/// Writes an unordered Bag array holding a single item.
		/// </summary>
		public static void FindFieldNode(string RegisterValue, string Capped, XmlWriter StreamRevision, string BarValue2, string UserState)
		{
			AsyncNewObject("Bag", RegisterValue, Capped, StreamRevision, BarValue2, UserState);
		}

		/// <summary>
		/// Shared body for Seq and Bag. A null or empty value is skipped. Otherwise it writes
		/// property, then container, then one li with the value, and closes all three.
		/// </summary>
		private static void AsyncNewObject(string Bibliography, string FieldOfView, string IsAggregate, XmlWriter DnsSafeHost, string StartsWithAny, string TrackingNumber)
		{
			if (!string.IsNullOrEmpty(FieldOfView))
			{
				DnsSafeHost.WriteStartElement(IsAggregate, TrackingNumber);
				DnsSafeHost.WriteStartElement(Bibliography, StartsWithAny);
				DnsSafeHost.WriteStartElement("li", StartsWithAny);
				DnsSafeHost.WriteValue(FieldOfView);
				DnsSafeHost.WriteEndElement();
				DnsSafeHost.WriteEndElement();
				DnsSafeHost.WriteEndElement();
			}
		}

		public static void InitObj2(Int32JsonToken CopyMerged)
		{
			// The closing processing instruction is written as UTF-8 bytes directly to the token.
			CopyMerged.SetKeyColumns(Encoding.UTF8.GetBytes(@"<?xpacket end=""w""?>"));
		}

		internal static XmlWriter ComputeHash(Int32JsonToken InPath)
		{
			XmlWriterSettings ws = new XmlWriterSettings();
			// CloseOutput false leaves the token's stream open when the writer is closed, so more
			// data can follow.
			ws.CloseOutput = false;
			// UTF8Encoding(false) writes no byte-order mark, and the XML declaration is left out
			// so the output starts with the xpacket instruction.
			ws.Encoding = new UTF8Encoding(false);
			ws.OmitXmlDeclaration = true;
			ws.NewLineChars = TPdfTokens.NewLine;
			return XmlWriter.Create(InPath.ShowText(), ws);
		}

		internal static void UIHasLoaded(XmlWriter AreChanged)
		{
			// The begin attribute holds the U+FEFF character, and the id is a fixed packet
			// identifier.
			AreChanged.WriteProcessingInstruction("xpacket", "begin=\"\uFEFF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"");
			// x:xmpmeta and rdf:RDF are left open here, so the caller must close both.
			AreChanged.WriteStartElement("x", "xmpmeta", @"adobe:ns:meta/");
			AreChanged.WriteStartElement("rdf", "RDF", FakeView.SelectVarCount);
		}

		internal static string ClassFinish(XmlWriter ServiceBus, string FooterView, string MinusOne)
		{
			ServiceBus.WriteStartElement("rdf", "Description", FakeView.SelectVarCount);
			// Writes an empty rdf:about attribute on the description.
			ServiceBus.WriteAttributeString("about", FakeView.SelectVarCount, "");
			// Declares prefix FooterView for namespace MinusOne on this element and returns that
			// namespace for the caller's property calls.
			ServiceBus.WriteAttributeString("xmlns", FooterView, null, MinusOne);
			return MinusOne;
		}
	}
}
