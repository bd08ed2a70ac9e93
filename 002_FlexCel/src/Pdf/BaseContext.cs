#region Using directives

using System;
using System.IO;
using System.Text;
using FlexCel.Core;
using System.Xml;

#if (MONOTOUCH || COCOA)
using MonoTouch.UIKit;
using MonoTouch.CoreGraphics;
using MonoTouch.Foundation;
#endif


#endregion

namespace FlexCel.Pdf
{
	internal class BaseContext
	{
		public const string CustomerID = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
		public const string Scanned = "http://ns.adobe.com/pdf/1.3/";
		public const string Outputs = "http://purl.org/dc/elements/1.1/";
		public const string BoxedTrue = "http://ns.adobe.com/xap/1.0/";
		public const string ReadDeferred = "http://ns.adobe.com/xap/1.0/mm/";
		public const string TabControl1 = "http://www.aiim.org/pdfa/ns/id/";
		public const string Reflection = "http://ns.adobe.com/xap/1.0/rights/";

		public static void GetFirstBatch(XmlWriter NoElement, string ZipFileName, string AverageColor, DateTime SelectionLayer)
		{
			NoElement.WriteElementString(ZipFileName, AverageColor, SelectionLayer.ToString("yyyy-MM-dd\"T\"HH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture));
		}

		public static void DuplicateToken(string InsertMode, string DequeueCount, XmlWriter IsOverridable, string ReplaceBanner, string AllDayLower)
		{
			if (!String.IsNullOrEmpty(InsertMode))
			{
				IsOverridable.WriteStartElement(DequeueCount, AllDayLower);
					IsOverridable.WriteStartElement("Alt", ReplaceBanner);
						IsOverridable.WriteStartElement("li", ReplaceBanner);
						IsOverridable.WriteAttributeString("xml", "lang", null, "x-default");
						IsOverridable.WriteValue(InsertMode);
						IsOverridable.WriteEndElement();
					IsOverridable.WriteEndElement();
				IsOverridable.WriteEndElement();
			}
		}

		public static void CanShow(string Combine, string Details, XmlWriter OrderbyToken, string MapBsonArrayTo, string BucketColumn)
		{
			TestMin("Seq", Combine, Details, OrderbyToken, MapBsonArrayTo, BucketColumn);
		}
        
		public static void GetSentences3(string LeftExpression, string ImageFormats, XmlWriter BaseText, string InStream, string HasOverrides)
		{
			TestMin("Bag", LeftExpression, ImageFormats, BaseText, InStream, HasOverrides);
		}

		private static void TestMin(string Annotations, string OrderBy, string Nested, XmlWriter IsFamily, string NotNullOne, string TriggerKey)
		{
			if (!String.IsNullOrEmpty(OrderBy))
			{
				IsFamily.WriteStartElement(Nested, TriggerKey);
					IsFamily.WriteStartElement(Annotations, NotNullOne);
						IsFamily.WriteStartElement("li", NotNullOne);
						IsFamily.WriteValue(OrderBy);
						IsFamily.WriteEndElement();
					IsFamily.WriteEndElement();
				IsFamily.WriteEndElement();
			}
		}

		public static void MessageTest(AsyncAction DataSubtypeId)
		{
			DataSubtypeId.GetMagnitude(Encoding.UTF8.GetBytes("<?xpacket end=\"w\"?>"));
		}

		internal static XmlWriter FillDictionary(AsyncAction ToplevelTypes)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.CloseOutput = false;
			settings.Encoding = new UTF8Encoding(false);
			settings.OmitXmlDeclaration = true;
			settings.NewLineChars = HostMetaProxy.WorkerBuses;

			return XmlWriter.Create(ToplevelTypes.GetMembersImpl(), settings);
		}

		internal static void SerializeCore(XmlWriter CreatingStream)
		{
			CreatingStream.WriteProcessingInstruction("xpacket", "begin=\"\uFEFF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"");
			
			CreatingStream.WriteStartElement("x", "xmpmeta", "adobe:ns:meta/");

			CreatingStream.WriteStartElement("rdf", "RDF", CustomerID);
		}

		internal static string EvalNested(XmlWriter SeatName, string Public, string Quantity)
		{
			SeatName.WriteStartElement("rdf", "Description", CustomerID);
			SeatName.WriteAttributeString("about", CustomerID, "");
			SeatName.WriteAttributeString("xmlns", Public, null, Quantity);
			return Quantity;
		}
	}



}
