/*
 * Writes the PDF document catalog and the objects that hang off it: an optional sRGB output intent
 * with its embedded ICC profile, and an XMP metadata stream. AsSingleton writes the catalog first
 * and adds each optional entry only for a non-negative object number. It reserves the
 * output-intent and metadata numbers as it goes. Once the catalog object is closed, it writes
 * those objects one after another. The metadata stream's length is measured from writer positions
 * and then written as its own object.
 */
using System;

namespace FlexCel.Pdf
{
	internal static class Modifiers
	{
		/// <summary>
		/// A negative object number leaves its entry out, and None or null does the same for page
		/// mode, page layout and open action. AllowDropOrder turns on the tagged-PDF entries and
		/// Accessibility turns on the output intent.
		/// </summary>
		internal static void AsSingleton(ExitKind TokenGenerator, Destructor LoadPalette, int ContinueKind, int RetryCount, int BackgroundFill, int IsOverride, int InternalTcpIp, int AverageRating, TPdfToken BodyHandler, TPdfToken BlobName, string TotalIndexSize, bool AllowDropOrder, bool Accessibility, TPdfType LabelToken, TPdfProperties BsonType, string Counter2, DateTime Sub2ProperName, int Handlers, int MapReduce)
		{
			// Begins the catalog as object ContinueKind; SetToolTip closes it after the dictionary
			// is ended.
			RedFixture.InNamespace(LoadPalette, TokenGenerator, ContinueKind);
			JsonTextWriter.SetDeleteRoles(TokenGenerator);
			JsonTextWriter.EnableShutdown(TokenGenerator, TPdfToken.TypeName, TPdfToken.CatalogName);
			JsonTextWriter.ReadLeb128(TokenGenerator, TPdfToken.PagesName, RedFixture.ParsePaths(RetryCount));

			if (BackgroundFill >= 0)
			{
				JsonTextWriter.ReadLeb128(TokenGenerator, TPdfToken.OutlinesName, RedFixture.ParsePaths(BackgroundFill));
			}

			if (BodyHandler != TPdfToken.None) 
			{
				JsonTextWriter.EnableShutdown(TokenGenerator, TPdfToken.PageModeName, BodyHandler);
			}

			if (BlobName != TPdfToken.None)
			{
				JsonTextWriter.EnableShutdown(TokenGenerator, TPdfToken.PageLayoutName, BlobName);
			}

			if (TotalIndexSize != null)
			{
				JsonTextWriter.ReadLeb128(TokenGenerator, TPdfToken.OpenActionName, TotalIndexSize);
			}

			if (IsOverride >= 0)
			{
				JsonTextWriter.ReadLeb128(TokenGenerator, TPdfToken.AcroFormName, RedFixture.ParsePaths(IsOverride));
			}

			if (InternalTcpIp >= 0)
			{
				JsonTextWriter.ReadLeb128(TokenGenerator, TPdfToken.PermsName, RedFixture.ParsePaths(InternalTcpIp));
			}

			if (Handlers >= 0)
			{
				JsonTextWriter.ReadLeb128(TokenGenerator, TPdfToken.NamesName, RedFixture.ParsePaths(Handlers));               
			}

			if (MapReduce >= 0)
			{
				JsonTextWriter.ReadLeb128(TokenGenerator, TPdfToken.AFName, RedFixture.ParsePaths(MapReduce));
			}

			// StructTreeRoot needs both the tagged flag and a valid number, while MarkInfo below
			// depends only on the flag.
			if (AllowDropOrder && AverageRating >= 0)
			{
				JsonTextWriter.ReadLeb128(TokenGenerator, TPdfToken.StructTreeRootName, RedFixture.ParsePaths(AverageRating));
			}

			if (AllowDropOrder)
			{
				// MarkInfo is written inline as a nested dictionary holding Marked true.
				Vector.StubBundle(TokenGenerator, TPdfTokens.GetString(TPdfToken.MarkInfoName));
				JsonTextWriter.SetDeleteRoles(TokenGenerator);
				JsonTextWriter.ReadLeb128(TokenGenerator, TPdfToken.MarkedName, "true");
				JsonTextWriter.TestFindById(TokenGenerator);
			}

			// Stays 0 unless Accessibility is set, and it is used only in that case.
			int StructureIndex = 0;
			if (Accessibility)
			{
				StructureIndex = LoadPalette.SetStrictMode();
				JsonTextWriter.ReadLeb128(TokenGenerator, TPdfToken.OutputIntentsName, RedFixture.ParsePaths(StructureIndex));
			}

			// The metadata object number is always reserved and referenced, whatever the flags.
			int MetadataRef = LoadPalette.SetStrictMode();
			JsonTextWriter.ReadLeb128(TokenGenerator, TPdfToken.MetadataName, RedFixture.ParsePaths(MetadataRef));

			if (!string.IsNullOrEmpty(BsonType.Language)) 
			{
				JsonTextWriter.SetLogFactory(TokenGenerator, TPdfToken.LangName, BsonType.Language);
			}

			JsonTextWriter.TestFindById(TokenGenerator);

			RedFixture.SetToolTip(TokenGenerator);

			// The objects the catalog refers to are written only after SetToolTip has closed the
			// catalog object.
			if (Accessibility)
			{
				BeginExists(TokenGenerator, LoadPalette, StructureIndex);
			}

			MyClassCleanup(TokenGenerator, LoadPalette, MetadataRef, LabelToken, BsonType,
				Counter2, Sub2ProperName, AllowDropOrder);
		}

        /// <summary>
        /// Writes object Candidates as a one-element array holding the output-intent dictionary. It
        /// reserves another number for the ICC profile stream that the dictionary points to, then
        /// writes that stream through MakeTypedRef.
        /// </summary>
        private static void BeginExists(ExitKind FailureReason, Destructor IsFaulted, int Candidates)
        {
            int WarningCount = IsFaulted.SetStrictMode();
            RedFixture.InNamespace(IsFaulted, FailureReason, Candidates);
            Vector.GetPattern(FailureReason, TPdfTokens.GetString(TPdfToken.OpenArray));
            JsonTextWriter.SetDeleteRoles(FailureReason);
            JsonTextWriter.EnableShutdown(FailureReason, TPdfToken.TypeName, TPdfToken.OutputIntentName);
            JsonTextWriter.EnableShutdown(FailureReason, TPdfToken.SName, TPdfToken.GTS_PDFA1Name);
            JsonTextWriter.SetLogFactory(FailureReason, TPdfToken.OutputConditionIdentifierName,
                TPdfTokens.GetString(TPdfToken.sRGBId));
            JsonTextWriter.SetLogFactory(FailureReason, TPdfToken.RegistryNameName, "http://www.color.org");
            JsonTextWriter.SetLogFactory(FailureReason, TPdfToken.InfoName, "sRGB IEC61966-2-1 black scaled");
            JsonTextWriter.ReadLeb128(FailureReason, TPdfToken.DestOutputProfileName, RedFixture.ParsePaths(WarningCount));
            JsonTextWriter.TestFindById(FailureReason);
            Vector.GetPattern(FailureReason, TPdfTokens.GetString(TPdfToken.CloseArray));

            RedFixture.SetToolTip(FailureReason);

            MakeTypedRef(FailureReason, IsFaulted, WarningCount);
        }

        /// <summary>
        /// Writes the ICC profile stream object. N is 3, the component count of an RGB profile, and
        /// Length is the byte count of the embedded resource, whose bytes follow unchanged.
        /// </summary>
        private static void MakeTypedRef(ExitKind Source, Destructor LParToken, int MinimumLength)
        {
            RedFixture.InNamespace(LParToken, Source, MinimumLength);

            JsonTextWriter.SetDeleteRoles(Source);
            JsonTextWriter.ReadLeb128(Source, TPdfToken.NName, "3");


            byte[] ICCStream = IsUnresolved(); 


            Vector.GetPattern(Source, TPdfTokens.GetString(TPdfToken.LengthName) + " " + ICCStream.Length);
            FormatGroup.GetFieldValue(Source);
            JsonTextWriter.TestFindById(Source);

            FormatGroup.GetDomainBase(Source);

            // Raw bytes must bypass the writer's encoding. The old setting is restored in finally,
            // so later output is unaffected even if the append throws.
            bool OldWriteEncoding = Source.WriteEncoding;

            try
            {
                Source.WriteEncoding = false;
                Source.AppendHeader(ICCStream);
            }
            finally
            {
                Source.WriteEncoding = OldWriteEncoding;
            }

            FormatGroup.WarnException(Source);
            RedFixture.SetToolTip(Source);
        }

        /// <summary>
        /// Reads the whole embedded resource into memory; its length sizes the array and sets the
        /// Length entry above.
        /// </summary>
        private static byte[] IsUnresolved()
        {
            using (System.IO.Stream s = FlexCel.Core.CloudQueue.CloneStream().GetManifestResourceStream("FlexCel.Pdf.sRGB_IEC61966-2-1_black_scaled.icc.zlib"))
            {
                byte[] ICCStream = new byte[s.Length];
                s.Read(ICCStream, 0, ICCStream.Length);
                return ICCStream;
            }
        }

        /// <summary>
        /// Writes the metadata stream as object SqlDbType. The stream's byte count is not known
        /// until the stream has been written, so it goes into a separately reserved object.
        /// </summary>
        private static void MyClassCleanup(ExitKind ResponseText, Destructor ErrorPrinter, int SqlDbType, 
            TPdfType WriteRole, TPdfProperties Longitude, string LastWriteTime, DateTime Identifiers, bool IncludeMdc)
		{
			RedFixture.InNamespace(ErrorPrinter, ResponseText, SqlDbType);
            int MetadataID = ErrorPrinter.SetStrictMode();
            // MetadataID is reserved here and passed with the Type and Subtype entries; the same
            // number is reused at the end for the object holding the byte count.
            FormatGroup.RenderLink(ResponseText, MetadataID, false,
				new TPdfToken[] { TPdfToken.TypeName, TPdfToken.SubtypeName},
				new string[] { TPdfTokens.GetString(TPdfToken.MetadataName), TPdfTokens.GetString(TPdfToken.XMLName)});


			// OptionValues is read before and after as a position, so the difference is every byte
			// written for the metadata, padding included.
			long oldPos = ResponseText.OptionValues;
			bool oldWriteEncoding = ResponseText.WriteEncoding;
			try
			{
				ResponseText.WriteEncoding = false;

				RemoveStart(ResponseText, Longitude, WriteRole,  
					LastWriteTime, Identifiers, IncludeMdc);
			}
			finally
			{
				ResponseText.WriteEncoding = oldWriteEncoding;
			}
			long NewPos = ResponseText.OptionValues;

			FormatGroup.WarnException(ResponseText);
			RedFixture.SetToolTip(ResponseText);

			// Writes object MetadataID holding only the count; for example, 3500 bytes written
			// gives the text 3500, formatted in the invariant culture.
			RedFixture.InNamespace(ErrorPrinter, ResponseText, MetadataID);
			Vector.GetPattern(ResponseText, (NewPos - oldPos).ToString(System.Globalization.CultureInfo.InvariantCulture));
			RedFixture.SetToolTip(ResponseText);
		}

        /// <summary>
        /// Builds the XMP packet with an XmlWriter over the PDF writer. Each schema (pdf, dc, xmp,
        /// xmpMM and, for PDF/A types, pdfaid) is opened by JsonLists.StartOf and closed by
        /// WriteEndElement. Padding is then appended and DeleteTrigger is called.
        /// </summary>
        private static void RemoveStart(ExitKind CanShutdown, TPdfProperties FilterStart, TPdfType Friends, 
            string CascadeMode, DateTime ToPath, bool FloatValue)
		{
			byte[] MetadataPadding;

			using (System.Xml.XmlWriter MetadataWriter = JsonLists.AfterInstall(CanShutdown))
			{
				JsonLists.GetPropSig(MetadataWriter);

				#region pdf schema
				string pdfPrefix = JsonLists.StartOf(MetadataWriter, "pdf", "http://ns.adobe.com/pdf/1.3/");
				// Producer is written only when DivideBySize returns text; the same value is
				// reused below as softwareAgent, with an empty string in place of null.
				if (!string.IsNullOrEmpty(YieldStatement.DivideBySize()))
				{
					MetadataWriter.WriteElementString("Producer", pdfPrefix, YieldStatement.DivideBySize());
				}
				if (!string.IsNullOrEmpty(FilterStart.Keywords))
				{
					MetadataWriter.WriteElementString("Keywords", pdfPrefix, FilterStart.Keywords);
				}
				MetadataWriter.WriteEndElement();
				#endregion

				#region dc schema
				string dcPrefix = JsonLists.StartOf(MetadataWriter, "dc", "http://purl.org/dc/elements/1.1/");
				MetadataWriter.WriteElementString("format", dcPrefix, "application/pdf");
					

				string rdfSchema = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
				JsonLists.DoSomething(FilterStart.Title, "title", MetadataWriter, rdfSchema, dcPrefix);
				JsonLists.DoSomething(FilterStart.Subject, "description", MetadataWriter, rdfSchema, dcPrefix);
				JsonLists.VerifyInternal(FilterStart.Author, "creator", MetadataWriter, rdfSchema, dcPrefix);
				MetadataWriter.WriteEndElement();
				#endregion

				#region xmp schema
				string xmpPrefix = JsonLists.StartOf(MetadataWriter, "xmp", "http://ns.adobe.com/xap/1.0/");	
				// One date serves as the modify, create and metadata date.
				JsonLists.WithOptions(MetadataWriter, "ModifyDate", xmpPrefix, ToPath);
				JsonLists.WithOptions(MetadataWriter, "CreateDate", xmpPrefix, ToPath);
				JsonLists.WithOptions(MetadataWriter, "MetadataDate", xmpPrefix, ToPath);

				if (!string.IsNullOrEmpty(FilterStart.Creator))
				{
					MetadataWriter.WriteElementString("CreatorTool", xmpPrefix, FilterStart.Creator);
				}
				MetadataWriter.WriteEndElement();
				#endregion

				#region xmpMM schema
				string xmpMMPrefix = JsonLists.StartOf(MetadataWriter, "xmpMM", "http://ns.adobe.com/xap/1.0/mm/");
				// DocumentID and InstanceID share one value and are both omitted when it is null
				// or empty.
				if (!string.IsNullOrEmpty(CascadeMode))
				{
					MetadataWriter.WriteElementString("DocumentID", xmpMMPrefix, "uuid:" + CascadeMode);
					MetadataWriter.WriteElementString("InstanceID", xmpMMPrefix, "uuid:" + CascadeMode);
				}
				MetadataWriter.WriteStartElement("History", xmpMMPrefix);
				MetadataWriter.WriteStartElement("Seq", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
				MetadataWriter.WriteStartElement("li", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
				MetadataWriter.WriteAttributeString("xmlns", "stEvt", null, "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#");
				MetadataWriter.WriteAttributeString("parseType", "http://www.w3.org/1999/02/22-rdf-syntax-ns#", "Resource");
					
				MetadataWriter.WriteElementString("action", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "created");
				// A new instance id is made on each call, but it is not written for PDF/A-1.
				Guid instanceID = FieldName.MultiplyTest();
				if (Friends != TPdfType.PDFA1)
				{
					MetadataWriter.WriteElementString("instanceID", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "uuid:" + instanceID.ToString("D"));
				}
				JsonLists.WithOptions(MetadataWriter, "when", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", ToPath);
				MetadataWriter.WriteElementString("parameters", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "original PDF file");
				string NewCreator = YieldStatement.DivideBySize();
				if (string.IsNullOrEmpty(NewCreator))
				{
					NewCreator = "";
				}
				MetadataWriter.WriteElementString("softwareAgent", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", NewCreator);
				// These four calls close li, Seq, History and the xmpMM schema element, in that
				// order.
				MetadataWriter.WriteEndElement();
				MetadataWriter.WriteEndElement();
				MetadataWriter.WriteEndElement();
				MetadataWriter.WriteEndElement();
                #endregion
				
				#region pdfa schema
				// Only PDF/A types get a pdfaid schema, with part 1, 2 or 3 matching the type.
				switch (Friends)
				{
					case TPdfType.PDFA1:
						EnumFieldsTest(MetadataWriter,rdfSchema, FloatValue, 1);
						break;

					case TPdfType.PDFA2:
						EnumFieldsTest(MetadataWriter,rdfSchema, FloatValue, 2);
						break;

					case TPdfType.PDFA3:
						EnumFieldsTest(MetadataWriter,rdfSchema, FloatValue, 3);
						break;

					default:
						break;
				}
                #endregion

                // The last two calls close the elements still open from before the first schema.
                MetadataWriter.WriteEndElement();
				MetadataWriter.WriteEndElement();
				
			}

			//Padding
			MetadataPadding = new byte[101];
			// Each 101-byte line is 100 spaces and a newline; writing it 20 times adds 2020 bytes
			// of whitespace after the XML.
			for (int i = 0; i < MetadataPadding.Length - 1; i++)
			{
				MetadataPadding[i] = (byte)' ';
			}
			MetadataPadding[MetadataPadding.Length - 1] = (byte)'\n';
			for (int i = 0; i < 20; i++)
			{
				CanShutdown.AppendHeader(MetadataPadding);
			}

			JsonLists.DeleteTrigger(CanShutdown);
		}

        /// <summary>
        /// Conformance is A when the tagged flag passed down from AsSingleton is true, and B
        /// otherwise.
        /// </summary>
        private static void EnumFieldsTest(System.Xml.XmlWriter IsWarnEnabled, string HandlerType, bool Opened, int ReplicaSetName)
        {
            String Prefix = JsonLists.StartOf(IsWarnEnabled, "pdfaid", "http://www.aiim.org/pdfa/ns/id/");

            IsWarnEnabled.WriteElementString("part", Prefix, ReplicaSetName.ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (Opened)
            {
                IsWarnEnabled.WriteElementString("conformance", Prefix, "A");
            }
            else
            {
                IsWarnEnabled.WriteElementString("conformance", Prefix, "B");
            }

            IsWarnEnabled.WriteEndElement();

        }
    }
}
