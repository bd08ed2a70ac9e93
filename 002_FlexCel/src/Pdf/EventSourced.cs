/*
 * Writes the PDF document catalog and then the objects built here that it points to: an output
 * intent with its embedded color profile, and an XMP metadata stream. Object numbers for pages,
 * outlines, forms and similar come from the caller. The output intent and metadata numbers are
 * taken from the SimpleMessage while the catalog is open, and the objects themselves are written
 * only after the catalog object is closed. The metadata stream's length is written as a separate
 * object after the XML, because the byte count is known only then. The XMP text records producer,
 * properties, dates, document ids and, for PDF/A types, the part and conformance level.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Pdf
{
	internal static class EventSourced
	{
		#region Template Methods
		/// <summary>
		/// Writes the catalog as object Scores. Negative numbers and TPdfToken.None mark optional
		/// entries to leave out, and HasLayoutInfo is written as given when it is not null. Durable
		/// adds the structure tree reference (when Flushes is non-negative) and a MarkInfo entry.
		/// HasYield adds an output intent reference. A metadata reference is always added.
		/// </summary>
		internal static void CreateDatabase(PortFinder SelectedItem, SimpleMessage Desription, int Scores, int IntentName, int IsConnected, int IpAddress, int HasSymbols, int Flushes, TPdfToken Neighborhood, TPdfToken OriginalString, string HasLayoutInfo, bool Durable, bool HasYield, TPdfType ValidatorType, TPdfProperties ResultPaths, string HasUsers, System.DateTime CountryType, int PublicAccess, int MatchCase) //calculated all values before
		{
            ZoomTool.CreateAsync(Desription, SelectedItem, Scores); 
            {
                CaseStatement.ResumeJob(SelectedItem);
                CaseStatement.JsonInput3(SelectedItem, TPdfToken.TypeName, TPdfToken.CatalogName);
                CaseStatement.EnumTest(SelectedItem, TPdfToken.PagesName, ZoomTool.TriggerFired(IntentName)); 
                if (IsConnected >= 0)
                {
                    CaseStatement.EnumTest(SelectedItem, TPdfToken.OutlinesName, ZoomTool.TriggerFired(IsConnected)); 
                }
                if (Neighborhood != TPdfToken.None)
                {
                    CaseStatement.JsonInput3(SelectedItem, TPdfToken.PageModeName, Neighborhood); 
                }
                if (OriginalString != TPdfToken.None)
                {
                    CaseStatement.JsonInput3(SelectedItem, TPdfToken.PageLayoutName, OriginalString); 
                }
                if (HasLayoutInfo != null)
                {
                    CaseStatement.EnumTest(SelectedItem, TPdfToken.OpenActionName, HasLayoutInfo); 
                }
                if (IpAddress >= 0)
                {
                    CaseStatement.EnumTest(SelectedItem, TPdfToken.AcroFormName, ZoomTool.TriggerFired(IpAddress)); 
                }
                if (HasSymbols >= 0)
                {
                    CaseStatement.EnumTest(SelectedItem, TPdfToken.PermsName, ZoomTool.TriggerFired(HasSymbols)); 
                }
                if (PublicAccess >= 0)
                {
                    CaseStatement.EnumTest(SelectedItem, TPdfToken.NamesName, ZoomTool.TriggerFired(PublicAccess)); 
                }
                if (MatchCase >= 0)
                {
                    CaseStatement.EnumTest(SelectedItem, TPdfToken.AFName, ZoomTool.TriggerFired(MatchCase)); 
                }
                if (Durable && Flushes >= 0)
                {
                    CaseStatement.EnumTest(SelectedItem, TPdfToken.StructTreeRootName, ZoomTool.TriggerFired(Flushes)); 
                }


                if (Durable)
                {
                    // MarkInfo is written as a dictionary nested inside the catalog, not as a
                    // reference to another object.
                    _FILETIME.CharNoCast(SelectedItem, TPdfTokens.GetString(TPdfToken.MarkInfoName));
                    {
                        CaseStatement.ResumeJob(SelectedItem);
                        CaseStatement.EnumTest(SelectedItem, TPdfToken.MarkedName, "true");
                        CaseStatement.ChooseNextTest(SelectedItem);
                    }
                }

                // List below is a summary of the additional info required for PDF/A-1 files, as described in
                // Annex H of PDF32000:2008
                int iRefOutputIntent = 0;
                // The output intent number is taken only when HasYield is set; otherwise the
                // variable stays 0 and is never used.
                if (HasYield)
                {
                    iRefOutputIntent = Desription.GitLocalConfig();
                    CaseStatement.EnumTest(SelectedItem, TPdfToken.OutputIntentsName, ZoomTool.TriggerFired(iRefOutputIntent)); //OR H.3
                }

                // A metadata number is taken on every call, so every catalog written here
                // references a metadata stream.
                int iRefMetadata = Desription.GitLocalConfig(); 
                CaseStatement.EnumTest(SelectedItem, TPdfToken.MetadataName, ZoomTool.TriggerFired(iRefMetadata)); //OR H.6

                if (!string.IsNullOrEmpty(ResultPaths.Language))
                {
                    CaseStatement.InState(SelectedItem, TPdfToken.LangName, ResultPaths.Language);
                }

                CaseStatement.ChooseNextTest(SelectedItem); //close catalog dictionary.
                ZoomTool.TestFindModulo(SelectedItem); //close catalog object.




                // These objects are written after the catalog is closed, under the numbers
                // reserved while it was open. ReplaceChar4 takes one more number from Desription
                // for the color profile.
                if (HasYield)
                {
                    ReplaceChar4(SelectedItem, Desription, iRefOutputIntent);
                }

                GetCommandFor(SelectedItem, Desription, iRefMetadata, ValidatorType, ResultPaths, HasUsers, CountryType, Durable);                
            }
		}

        /// <summary>
        /// Writes object MsgTypeId as a one-element array holding an OutputIntent dictionary of
        /// subtype GTS_PDFA1 for the sRGB profile. The profile's own number is taken first, so the
        /// DestOutputProfile reference and the object written by NoEndComment share it.
        /// </summary>
        private static void ReplaceChar4(PortFinder EmptySubject, SimpleMessage ConnectionType, int MsgTypeId)
        {
            int iRefICC = ConnectionType.GitLocalConfig(); 
        	ZoomTool.CreateAsync(ConnectionType, EmptySubject, MsgTypeId);
            {
                _FILETIME.FromExpression(EmptySubject, TPdfTokens.GetString(TPdfToken.OpenArray)); 
                {
                    CaseStatement.ResumeJob(EmptySubject);
                    CaseStatement.JsonInput3(EmptySubject, TPdfToken.TypeName, TPdfToken.OutputIntentName);
                    CaseStatement.JsonInput3(EmptySubject, TPdfToken.SName, TPdfToken.GTS_PDFA1Name);
                    CaseStatement.InState(EmptySubject, TPdfToken.OutputConditionIdentifierName, TPdfTokens.GetString(TPdfToken.sRGBId));
                    CaseStatement.InState(EmptySubject, TPdfToken.RegistryNameName, "http://www.color.org");
                    CaseStatement.InState(EmptySubject, TPdfToken.InfoName, "sRGB IEC61966-2-1 black scaled");
                    CaseStatement.EnumTest(EmptySubject, TPdfToken.DestOutputProfileName, ZoomTool.TriggerFired(iRefICC));
                    CaseStatement.ChooseNextTest(EmptySubject);
                }
                _FILETIME.FromExpression(EmptySubject, TPdfTokens.GetString(TPdfToken.CloseArray));
                ZoomTool.TestFindModulo(EmptySubject);
                NoEndComment(EmptySubject, ConnectionType, iRefICC);
            }
        }

        /// <summary>
        /// Writes the embedded profile as stream object RotationY, with N set to 3 color components
        /// and Length equal to the byte count of the stored resource.
        /// </summary>
        private static void NoEndComment(PortFinder Fields, SimpleMessage AccessorFirst, int RotationY)
        {
       		ZoomTool.CreateAsync(AccessorFirst, Fields, RotationY); 
            {
                CaseStatement.ResumeJob(Fields);
                CaseStatement.EnumTest(Fields, TPdfToken.NName, "3");
                byte[] ICCProfile = CheckTimeout(); 
                _FILETIME.FromExpression(Fields, TPdfTokens.GetString(TPdfToken.LengthName) + " " + ICCProfile.Length.ToString());
                GoodDest.SaveStreamHead(Fields);
                CaseStatement.ChooseNextTest(Fields);

                GoodDest.NDCBottomTest(Fields);
                // Length is already written from ICCProfile.Length, so the bytes are written with
                // the CurrentType flag cleared. The finally block restores it even if Generate
                // throws, so later streams are unaffected.
                bool savedCanCompress = Fields.CurrentType;
                try
                {
                    Fields.CurrentType = false;
                    Fields.Generate(ICCProfile);
                }
                finally
                {
                    Fields.CurrentType = savedCanCompress;
                }
                GoodDest.GenerateClass(Fields);
                ZoomTool.TestFindModulo(Fields);
            }
        }

        /// <summary>
        /// Reads the whole embedded resource into one array sized from the stream length. A missing
        /// resource raises an internal error through FlxMessages.
        /// </summary>
        private static byte[] CheckTimeout()
        {
            using (System.IO.Stream strm = AssemblyHelper.GetFlexCelAssembly().GetManifestResourceStream("FlexCel.Pdf.sRGB_IEC61966-2-1_black_scaled.icc.zlib"))
            {
                if (strm == null)
                {
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                }

                byte[] ICCProfile = new byte[strm.Length];
                Sh.Read(strm, ICCProfile, 0, ICCProfile.Length);
                return ICCProfile;
            }
        }        

		/// <summary>
		/// Writes the XMP stream as object ModuleType. Its length is unknown until the XML is
		/// written, so the header points to a second number taken here, and that number is then
		/// written as its own object holding the byte count.
		/// </summary>
		private static void GetCommandFor(PortFinder Boundary, SimpleMessage AdoOptions, int ModuleType, TPdfType SpaMassage, TPdfProperties FileSize, string XrdsAutoAnswer, System.DateTime Ordered, bool IsCacheValid) //calculated all values before
		{
            ZoomTool.CreateAsync(AdoOptions, Boundary, ModuleType);
            {
                int iRefMetadata = AdoOptions.GitLocalConfig();

                // The header gives Type Metadata and Subtype XML and sends its length to
                // iRefMetadata, which here is the length object, not the metadata object from
                // CreateDatabase.
                GoodDest.EndInvoke(Boundary, iRefMetadata, false, new TPdfToken[] { TPdfToken.TypeName, TPdfToken.SubtypeName }, new string[] { TPdfTokens.GetString(TPdfToken.MetadataName), TPdfTokens.GetString(TPdfToken.XMLName) });
				// The position is read after the header, so only the XML body is counted;
				// positions 1200 and 4700 would make the length object contain 3500.
				long savedPos = Boundary.IsStarted;
				bool savedCanCompress = Boundary.CurrentType;
				try
				{
					// Same pattern as in NoEndComment: the flag is cleared while the XML is
					// written and restored in finally.
					Boundary.CurrentType = false;
					Logical2(Boundary, FileSize, SpaMassage, XrdsAutoAnswer, Ordered, IsCacheValid);
				}
				finally 
				{
					Boundary.CurrentType = savedCanCompress;
				}
				long curPos = Boundary.IsStarted;
				GoodDest.GenerateClass(Boundary);
				ZoomTool.TestFindModulo(Boundary);
            	ZoomTool.CreateAsync(AdoOptions, Boundary, iRefMetadata);
				// checked makes an overflowing difference throw instead of writing a wrong length,
				// and invariant culture keeps the number in plain digits.
				_FILETIME.FromExpression(Boundary, checked(curPos - savedPos).ToString(System.Globalization.CultureInfo.InvariantCulture));
                ZoomTool.TestFindModulo(Boundary);
            }
        }

        /// <summary>
        /// Writes the XMP packet as a series of schema blocks. Each SetTypeface call opens one
        /// block, which the caller must close with a WriteEndElement. Trailing padding follows.
        /// GetCommandFor calls this with the CurrentType flag cleared.
        /// </summary>
        private static void Logical2(PortFinder LastEventId, TPdfProperties CountryRegion, TPdfType BufferPool, string SomeOtherValue, System.DateTime HasInput, bool Probability)
        {
            byte[] xmlBuffer;

            using (System.Xml.XmlWriter writer = EditTextBox.LastError(LastEventId))
            {
                // List below is a summary of the additional info required for PDF/A-1 files, as described in
                // Annex 6 of PDF/A in a Nutshell 2.1 (http://www.pdfa.org/doku.php?id=pdfa:en:start)
                // Look for XML Metadata Mapping Table on the page.

                EditTextBox.GetProcessID(writer);

                //PDFAProducer
                string ns = EditTextBox.SetTypeface(writer, "pdf", "http://ns.adobe.com/pdf/1.3/");
                // Producer is added only when Disconnect returns a non-empty string, and Keywords
                // only when they are set.
                if (!string.IsNullOrEmpty(RopeTextReader.Disconnect()))
                {
                    writer.WriteElementString("Producer", ns, RopeTextReader.Disconnect());
                }
                if (!string.IsNullOrEmpty(CountryRegion.Keywords))
                {
                    writer.WriteElementString("Keywords", ns, CountryRegion.Keywords);
                }
                writer.WriteEndElement();

                //DublinCoreSchema
                string nsdc = EditTextBox.SetTypeface(writer, "dc", "http://purl.org/dc/elements/1.1/");
                // The dc block always declares the application/pdf format. Title and description
                // go through AddMethodLists and the author through TriggerExists, each with the
                // RDF namespace.
                writer.WriteElementString("format", nsdc, "application/pdf");
                EditTextBox.AddMethodLists(CountryRegion.Title, "title", writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", nsdc);
                EditTextBox.AddMethodLists(CountryRegion.Subject, "description", writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", nsdc);
                EditTextBox.TriggerExists(CountryRegion.Author, "creator", writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", nsdc);
                writer.WriteEndElement();

                //XMPSchemaBasic
                string ns2 = EditTextBox.SetTypeface(writer, "xmp", "http://ns.adobe.com/xap/1.0/");
                // All three dates get the same value, HasInput, so the modification, creation and
                // metadata times match.
                EditTextBox.AddToEnd(writer, "ModifyDate", ns2, HasInput);
                EditTextBox.AddToEnd(writer, "CreateDate", ns2, HasInput);
                EditTextBox.AddToEnd(writer, "MetadataDate", ns2, HasInput);
                if (!string.IsNullOrEmpty(CountryRegion.Creator))
                {
                    writer.WriteElementString("CreatorTool", ns2, CountryRegion.Creator);
                }
                writer.WriteEndElement();

                //XMPMediaManagementSchema
                string ns3 = EditTextBox.SetTypeface(writer, "xmpMM", "http://ns.adobe.com/xap/1.0/mm/");
                // DocumentID and InstanceID are both built from SomeOtherValue with a uuid:
                // prefix; if it is null or empty, neither is written.
                if (!string.IsNullOrEmpty(SomeOtherValue))
                {
                    writer.WriteElementString("DocumentID", ns3, "uuid:" + SomeOtherValue);
                    writer.WriteElementString("InstanceID", ns3, "uuid:" + SomeOtherValue);
                }

                // History holds a single created event inside an RDF Seq, and the stEvt prefix is
                // declared on the li element itself.
                writer.WriteStartElement("History", ns3);
                writer.WriteStartElement("Seq", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                {
                    writer.WriteStartElement("li", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                    writer.WriteAttributeString("xmlns", "stEvt", null, "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#");
                    writer.WriteAttributeString("parseType", "http://www.w3.org/1999/02/22-rdf-syntax-ns#", "Resource");
                    writer.WriteElementString("action", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "created");
                    // A new GUID is made on each call, but its instanceID is written only for
                    // types other than PDFA1.
                    Guid SessionID = CreateBug.CheckFrozen();
                    if (BufferPool != TPdfType.PDFA1)
                    {
                        writer.WriteElementString("instanceID", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "uuid:" + SessionID.ToString("D"));
                    }
                    EditTextBox.AddToEnd(writer, "when", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", HasInput);
                    writer.WriteElementString("parameters", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "original PDF file");
                    string creator = RopeTextReader.Disconnect();

                    // softwareAgent is always written; it is an empty string when there is no
                    // producer string.
                    if (string.IsNullOrEmpty(creator))
                    {
                        creator = "";
                    }

                    writer.WriteElementString("softwareAgent", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", creator);
                    writer.WriteEndElement();
                }
                // These three calls close Seq, History and the xmpMM block opened by SetTypeface;
                // the li element was already closed above.
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();

                //pdfaid
                switch(BufferPool)
                {
                    // Only the three PDF/A types get a pdfaid block, with part 1, 2 or 3; any
                    // other type writes none.
                    case TPdfType.PDFA1:
                    TestGreenInfo(writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", Probability, 1); 
                    break;
                
                    case TPdfType.PDFA2:
                    TestGreenInfo(writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", Probability, 2); 
                    break;
                
                    case TPdfType.PDFA3:
                    TestGreenInfo(writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", Probability, 3); 
                    break;

                    default:
                    break;
                }



                writer.WriteEndElement(); //RDF rdf
                writer.WriteEndElement(); //x:xmpmeta
            }

            // After the writer is disposed, 20 lines of 100 spaces and a newline each, 2020 bytes
            // in all, are written to the same stream before HandleCreated, leaving whitespace room
            // at the end of the packet.
            xmlBuffer = new byte[101];
            for (int i = 0; i < xmlBuffer.Length - 1; i++)
            {
                xmlBuffer[i] = 0x20;
            }

            xmlBuffer[xmlBuffer.Length - 1] = (byte)'\n'; 

            for (int i = 0; i < 20; i++)
            {
                LastEventId.Generate(xmlBuffer);
            }
            EditTextBox.HandleCreated(LastEventId);
        }

        /// <summary>
        /// Writes the pdfaid block with the part number as invariant digits and conformance A when
        /// Initializers is true, B otherwise, then closes the block opened by SetTypeface.
        /// </summary>
        private static void TestGreenInfo(System.Xml.XmlWriter IntoKeyword, string Details, bool Initializers, int ResultUrl)
        {
            string nsp = EditTextBox.SetTypeface(IntoKeyword, "pdfaid", "http://www.aiim.org/pdfa/ns/id/");
            IntoKeyword.WriteElementString("part", nsp, ResultUrl.ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (Initializers)
            {
                IntoKeyword.WriteElementString("conformance", nsp, "A");
            }
            else
            {
                IntoKeyword.WriteElementString("conformance", nsp, "B");                
            }

            IntoKeyword.WriteEndElement();
        }
        #endregion

      
    }
}
