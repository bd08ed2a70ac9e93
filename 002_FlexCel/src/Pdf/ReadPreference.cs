/*
 * Writes a PDF catalog plus the objects generated here that it points to: an optional
 * OutputIntents array with its ICC profile stream, and an XMP metadata stream. Negation writes the
 * catalog from the ids and options it receives. It reserves ids from the CatchClause's TestMin for
 * output intents and metadata, so the catalog can reference them before they exist. After the
 * catalog closes, TryRaven and SetCulture write the output intent and profile. UrlEncodeChar then
 * wraps the XMP built by TestOutMerge in a stream whose length goes into a separately written
 * object.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal static class ReadPreference
	{
		/// <summary>
		/// An optional entry is written only when its id is non-negative, its token is not None or
		/// its string is non-null. Ids for OutputIntents and Metadata are taken from TestMin here,
		/// so the catalog can name those objects before they are written after it closes.
		/// </summary>
		internal static void Negation(ComponentDTO Confirm, CatchClause IfMatch, int MsgTypeId, int HttpOnly, int RequestCount, int OffsetWidth, int PrivateBinPath, int ValueDouble, TPdfToken SourceBarValue, TPdfToken KnownKeys, string LoggedInUser, bool NamespaceID, bool DummyProp, TPdfType Coolness, TPdfProperties Length, string Addresses, DateTime FilePattern, int MoveLayerDown, int Privacy)
		{
			//make catalog
			GeneralDTO.Test0x0x0(IfMatch, Confirm, MsgTypeId);
			AQueryClause.RegisterLocal(Confirm);
			AQueryClause.IsComAttribute(Confirm, TPdfToken.TypeName, TPdfToken.CatalogName);

			AQueryClause.IntersectWith(Confirm, TPdfToken.PagesName, GeneralDTO.GetKeyNames(HttpOnly));

			if (RequestCount >= 0)
				AQueryClause.IntersectWith(Confirm, TPdfToken.OutlinesName, GeneralDTO.GetKeyNames(RequestCount));

			if (SourceBarValue != TPdfToken.None)
				AQueryClause.IsComAttribute(Confirm, TPdfToken.PageModeName, SourceBarValue);

			if (KnownKeys != TPdfToken.None)
				AQueryClause.IsComAttribute(Confirm, TPdfToken.PageLayoutName, KnownKeys);

			if (LoggedInUser != null) 
				AQueryClause.IntersectWith(Confirm, TPdfToken.OpenActionName, LoggedInUser);

			if (OffsetWidth >= 0) 
				AQueryClause.IntersectWith(Confirm, TPdfToken.AcroFormName, GeneralDTO.GetKeyNames(OffsetWidth));

			if (PrivateBinPath >= 0) 
				AQueryClause.IntersectWith(Confirm, TPdfToken.PermsName, GeneralDTO.GetKeyNames(PrivateBinPath));

			if (MoveLayerDown >= 0)
				AQueryClause.IntersectWith(Confirm, TPdfToken.NamesName, GeneralDTO.GetKeyNames(MoveLayerDown));

			if (Privacy >= 0)
				AQueryClause.IntersectWith(Confirm, TPdfToken.AFName, GeneralDTO.GetKeyNames(Privacy));

			// StructTreeRoot needs both the NamespaceID flag and a non-negative id. With the flag
			// set but a negative id, only MarkInfo is written.
			if (NamespaceID && ValueDouble >= 0)
				AQueryClause.IntersectWith(Confirm, TPdfToken.StructTreeRootName, GeneralDTO.GetKeyNames(ValueDouble));

			if (NamespaceID) 
			{
				// MarkInfo is written inside the catalog, between ModifyBy and FindMembers, with
				// the single entry Marked true.
				SeatsReserved.ModifyBy(Confirm, TGsubTable.IsVisible(TPdfToken.MarkInfoName));
				AQueryClause.RegisterLocal(Confirm);
				AQueryClause.IntersectWith(Confirm, TPdfToken.MarkedName, "true");
				AQueryClause.FindMembers(Confirm);
			}

			// The id is reserved before the catalog closes, and TryRaven later writes its object
			// under that same id.
			int OldDestColor = 0;
			if (DummyProp) 
			{
				OldDestColor = IfMatch.TestMin();
				AQueryClause.IntersectWith(Confirm, TPdfToken.OutputIntentsName, GeneralDTO.GetKeyNames(OldDestColor));
			}

			// A Metadata id is reserved on every call, so UrlEncodeChar always writes a metadata
			// object.
			int RawColString = IfMatch.TestMin();
			AQueryClause.IntersectWith(Confirm, TPdfToken.MetadataName, GeneralDTO.GetKeyNames(RawColString));

			if (!string.IsNullOrEmpty(Length.Language))
				AQueryClause.RemoveHandlers(Confirm, TPdfToken.LangName, Length.Language);

			AQueryClause.FindMembers(Confirm);

			// The OutputIntents and metadata objects follow the catalog, in that order.
			GeneralDTO.CreatePointer(Confirm);

			if (DummyProp) 
				TryRaven(Confirm, IfMatch, OldDestColor);
			
			UrlEncodeChar(Confirm, IfMatch, RawColString, Coolness,Length,Addresses, FilePattern, NamespaceID);
		}

		/// <summary>
		/// Writes the OutputIntents array holding one dictionary of Type OutputIntent with S
		/// GTS_PDFA1 and sRGB condition strings. Its DestOutputProfile points at an id reserved
		/// first from Forward, which SetCulture then fills with the profile bytes.
		/// </summary>
		private static void TryRaven(ComponentDTO CygwinPath, CatchClause Forward, int GitRepoRoot)
		{
			int NewDestColorSupplementary = Forward.TestMin();

			GeneralDTO.Test0x0x0(Forward, CygwinPath, GitRepoRoot);

			// The array brackets are written raw around the single dictionary.
			SeatsReserved.DeleteFold2(CygwinPath, TGsubTable.IsVisible(TPdfToken.OpenArray));

			AQueryClause.RegisterLocal(CygwinPath);
			AQueryClause.IsComAttribute(CygwinPath, TPdfToken.TypeName, TPdfToken.OutputIntentName);
			AQueryClause.IsComAttribute(CygwinPath, TPdfToken.SName, TPdfToken.GTS_PDFA1Name);
			AQueryClause.RemoveHandlers(CygwinPath, TPdfToken.OutputConditionIdentifierName, TGsubTable.IsVisible(TPdfToken.sRGBId));
			AQueryClause.RemoveHandlers(CygwinPath, TPdfToken.RegistryNameName, "http://www.color.org");
			AQueryClause.RemoveHandlers(CygwinPath, TPdfToken.InfoName, "sRGB IEC61966-2-1 black scaled");
			AQueryClause.IntersectWith(CygwinPath, TPdfToken.DestOutputProfileName, GeneralDTO.GetKeyNames(NewDestColorSupplementary));

			AQueryClause.FindMembers(CygwinPath);

			SeatsReserved.DeleteFold2(CygwinPath, TGsubTable.IsVisible(TPdfToken.CloseArray));

			GeneralDTO.CreatePointer(CygwinPath);

			SetCulture(CygwinPath, Forward, NewDestColorSupplementary);
		}
		
		/// <summary>
		/// Writes the profile stream with N 3. Its Length comes straight from the resource's byte
		/// count, so a 3000-byte resource gives "Length 3000". The bytes are written unchanged
		/// between InvokeCallback and AddBlockMap.
		/// </summary>
		private static void SetCulture(ComponentDTO KeystoreName, CatchClause ContinueLabel, int ExpirationDate)
		{
			GeneralDTO.Test0x0x0(ContinueLabel, KeystoreName, ExpirationDate);
			AQueryClause.RegisterLocal(KeystoreName);
			AQueryClause.IntersectWith(KeystoreName, TPdfToken.NName, "3");
			Byte[] data = IsLiteralMatch();

			SeatsReserved.DeleteFold2(KeystoreName, TGsubTable.IsVisible(TPdfToken.LengthName) + " " + data.Length.ToString());

			AuthModule.LineUp2(KeystoreName);
			AQueryClause.FindMembers(KeystoreName);

			AuthModule.InvokeCallback(KeystoreName);
			// ResponseText is switched off only for the raw write and restored in finally, so an
			// exception from FindTreeNode still leaves it as it was.
			bool OldResponseText = KeystoreName.ResponseText;
			try
			{
				KeystoreName.ResponseText = false;
				KeystoreName.FindTreeNode(data);
			}
			finally
			{
				KeystoreName.ResponseText = OldResponseText;
			}

			AuthModule.AddBlockMap(KeystoreName);

			GeneralDTO.CreatePointer(KeystoreName);
		}

		/// <summary>
		/// Loads the embedded resource into one array sized to the stream's Length and returns the
		/// bytes as stored, without inflating them.
		/// </summary>
		private static byte[] IsLiteralMatch()
		{
			using (Stream ProfileStream = NormHiLoKey.CreateIndexes().GetManifestResourceStream("FlexCel.Pdf.sRGB_IEC61966-2-1_black_scaled.icc.zlib"))
			{
				byte[] Result = new byte[ProfileStream.Length];
				ProfileStream.Read(Result, 0, Result.Length);
				return Result;
			}
		}

		/// <summary>
		/// Writes the metadata stream with Type Metadata and Subtype XML, passing a second reserved
		/// id to AsNotFound. PagePos is read before and after TestOutMerge, and the difference is
		/// then written as the second object. For example, 1200 before and 5400 after writes
		/// "4200".
		/// </summary>
		private static void UrlEncodeChar(ComponentDTO DoIndent, CatchClause StartColor, int BotServices, TPdfType IsLocked, TPdfProperties FloatProperty, string OpenDocuments, DateTime MissingElement, bool Handler)
		{
			GeneralDTO.Test0x0x0(StartColor, DoIndent, BotServices);
			int OldRequestUrl = StartColor.TestMin();

			AuthModule.AsNotFound(DoIndent, OldRequestUrl, false, new TPdfToken[] {TPdfToken.TypeName, TPdfToken.SubtypeName}, new string[] {TGsubTable.IsVisible(TPdfToken.MetadataName), TGsubTable.IsVisible(TPdfToken.XMLName)});	
			long OldPagePos = DoIndent.PagePos;
			bool OldResponseText = DoIndent.ResponseText;
			try
			{
				DoIndent.ResponseText = false;
				TestOutMerge(DoIndent, FloatProperty, IsLocked, OpenDocuments, MissingElement, Handler);
			}
			finally
			{
				DoIndent.ResponseText = OldResponseText;
			}

			long NewPagePos = DoIndent.PagePos;

			AuthModule.AddBlockMap(DoIndent);

			GeneralDTO.CreatePointer(DoIndent);

			GeneralDTO.Test0x0x0(StartColor, DoIndent, OldRequestUrl);

			// InvariantCulture keeps the digits and any sign independent of the current culture.
			SeatsReserved.DeleteFold2(DoIndent, (NewPagePos - OldPagePos).ToString(CultureInfo.InvariantCulture));

			GeneralDTO.CreatePointer(DoIndent);
		}

		/// <summary>
		/// Builds the XMP through the XmlWriter from CreateDbConfig, one block per prefix from
		/// LiftExpression, each closed by its own WriteEndElement, so the end calls must stay in
		/// this order. All dates use the single OnFirstWrite value.
		/// </summary>
		private static void TestOutMerge(ComponentDTO NotifyChange, TPdfProperties Annotations, TPdfType SomeField1, String Operations, DateTime OnFirstWrite, bool NavPage2)
		{
			byte[] LatestSpace;
			using (XmlWriter writer = ConstantCast.CreateDbConfig(NotifyChange))
			{
				ConstantCast.AddBuilder(writer);

				string PDFprefix = ConstantCast.LiftExpression(writer, "pdf", "http://ns.adobe.com/pdf/1.3/");
				if (!string.IsNullOrEmpty(FromDouble.MyMethod()))
					writer.WriteElementString("Producer", PDFprefix, FromDouble.MyMethod());

				if (!string.IsNullOrEmpty(Annotations.Keywords))
					writer.WriteElementString("Keywords", PDFprefix, Annotations.Keywords);

				writer.WriteEndElement(); //PDF

				string DCprefix = ConstantCast.LiftExpression(writer, "dc", "http://purl.org/dc/elements/1.1/");

				writer.WriteElementString("format", DCprefix, "application/pdf");
				ConstantCast.ExecuteAsync(Annotations.Title, "title", writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", DCprefix);
				ConstantCast.ExecuteAsync(Annotations.Subject, "description", writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", DCprefix);
				ConstantCast.GetPayLoad(Annotations.Author, "creator", writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", DCprefix);

				writer.WriteEndElement(); //dc

				string XAPprefix = ConstantCast.LiftExpression(writer, "xmp", "http://ns.adobe.com/xap/1.0/");
				ConstantCast.WriteKeyword(writer, "ModifyDate", XAPprefix, OnFirstWrite);
				ConstantCast.WriteKeyword(writer, "CreateDate", XAPprefix, OnFirstWrite);
				ConstantCast.WriteKeyword(writer, "MetadataDate", XAPprefix, OnFirstWrite);

				if (!string.IsNullOrEmpty(Annotations.Creator))
					writer.WriteElementString("CreatorTool", XAPprefix, Annotations.Creator);

				writer.WriteEndElement(); //xmp

				string XAPMMprefix = ConstantCast.LiftExpression(writer, "xmpMM", "http://ns.adobe.com/xap/1.0/mm/");

				// Operations feeds both DocumentID and InstanceID, prefixed "uuid:". Both are left
				// out when it is null or empty.
				if (!string.IsNullOrEmpty(Operations))
				{
					writer.WriteElementString("DocumentID", XAPMMprefix, "uuid:" + Operations);
					writer.WriteElementString("InstanceID", XAPMMprefix, "uuid:" + Operations);
				}

				writer.WriteStartElement("History", XAPMMprefix);
				writer.WriteStartElement("Seq", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
				writer.WriteStartElement("li", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
				writer.WriteAttributeString("xmlns", "stEvt", null, "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#");
				writer.WriteAttributeString("parseType", "http://www.w3.org/1999/02/22-rdf-syntax-ns#", "Resource");
				writer.WriteElementString("action", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "created");

				// Written in "D" form (hex digits with hyphens) as the event's instanceID for
				// every type except PDFA1.
				Guid guid = PUTAttribute.CreateSocket();

				if (SomeField1 != TPdfType.PDFA1)
					writer.WriteElementString("instanceID", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "uuid:" + guid.ToString("D"));

				ConstantCast.WriteKeyword(writer, "when", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", OnFirstWrite);
				writer.WriteElementString("parameters", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "original PDF file");
				string softwareAgent = FromDouble.MyMethod();
				// A null agent becomes an empty string, so softwareAgent is written even without a
				// value.
				if (string.IsNullOrEmpty(softwareAgent))
					softwareAgent = "";
				writer.WriteElementString("softwareAgent", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", softwareAgent);

				writer.WriteEndElement(); //li
				writer.WriteEndElement(); //Seq
				writer.WriteEndElement(); //History
				writer.WriteEndElement(); //xmpMM


				// Only the three PDF/A types add the pdfaid block; any other type writes no part
				// or conformance.
				switch (SomeField1)
				{
					case TPdfType.PDFA1:
						TestDayOfMonth(writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", NavPage2, 1);
						break;
					case TPdfType.PDFA2:
						TestDayOfMonth(writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", NavPage2, 2);
						break;
					case TPdfType.PDFA3:
						TestDayOfMonth(writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", NavPage2, 3);
						break;
				}
				writer.WriteEndElement(); //Description
				writer.WriteEndElement(); //RDF
			}

			// After the XML, 20 lines (2000 / 100) of 100 spaces plus a newline are written, 2020
			// bytes in all, before Test1Handler.
			int PaddingSize = 2000;
			int LineSize = 100;
			LatestSpace = new byte[LineSize + 1];
			for (int i = 0; i < LatestSpace.Length - 1; i++)
			{
				LatestSpace[i] =(byte)' ';
			}
			LatestSpace[LatestSpace.Length - 1] = (byte)'\n';

			for (int i = 0; i < PaddingSize / LineSize; i++)
			{
				NotifyChange.FindTreeNode(LatestSpace);
			}

			ConstantCast.Test1Handler(NotifyChange);
		}

		/// <summary>
		/// Writes the part number in invariant form, so 2 gives "2", and conformance A when
		/// CanTimeout is true or B otherwise. It then closes the block LiftExpression began.
		/// </summary>
		private static void TestDayOfMonth(XmlWriter HasValues, string NewToken, bool CanTimeout, int EscapeChar)
		{
			string PDFAprefix = ConstantCast.LiftExpression(HasValues, "pdfaid", "http://www.aiim.org/pdfa/ns/id/");
			HasValues.WriteElementString("part", PDFAprefix, EscapeChar.ToString((System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture));
			if (CanTimeout)
				HasValues.WriteElementString("conformance", PDFAprefix, "A");
			else
				HasValues.WriteElementString("conformance", PDFAprefix, "B");

			HasValues.WriteEndElement(); //Description
		}
	}
}
