/*
 * Writes the PDF catalog object and then the objects it points to: an output-intent array with its
 * ICC profile stream, and an XMP metadata stream. TestMinKey writes the catalog first. Before
 * doing so it takes object numbers from AnyActionMatch.PeekUpperChar so the catalog can reference
 * objects that are written after it closes. GenVar and SendRaw then write the output-intent
 * objects, and IsInputKey writes the metadata under the numbers already handed out. The metadata
 * stream's length is only known after its XML body is written. It is therefore stored in a
 * separate object that IsInputKey fills in afterwards.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using FlexCel.Render;


namespace FlexCel.Pdf
{
	static class DestObject
	{
		/// <summary>
		/// Every int reference argument except TokenResponse uses a negative value to mean "omit
		/// this entry", so TokenResponse (the Pages reference) is the only reference that is always
		/// written. Publisher adds the structure tree and MarkInfo entries, and IsCancelled adds
		/// OutputIntents. SmtpPassword is written only when it is not null.
		/// </summary>
		internal static void TestMinKey(BaseSource CaretOffset, AnyActionMatch IsFixedSize, int ConnectionMode, int TokenResponse, int LoggedInUser, int ServerHi, int OrderedNodes, int FormIndex, TPdfToken MetaReadRole, TPdfToken QuitMenuItem, string SmtpPassword, bool Publisher, bool IsCancelled, TPdfType VarCallsites, TPdfProperties MainMenu, string CharacterClass, DateTime Variadic, int DefaultModel, int ReturnToken)
		{
			//Header
			TagController.UploadTextFile(IsFixedSize, CaretOffset, ConnectionMode);

			TypeDefTable.RunAsPrompt(CaretOffset);
			TypeDefTable.ToNative(CaretOffset, TPdfToken.TypeName, TPdfToken.CatalogName);
			TypeDefTable.StopService(CaretOffset, TPdfToken.PagesName, TagController.SwitchOverBool(TokenResponse));
			if (LoggedInUser >= 0)
				TypeDefTable.StopService(CaretOffset, TPdfToken.OutlinesName, TagController.SwitchOverBool(LoggedInUser));
			if (MetaReadRole != TPdfToken.None)
				TypeDefTable.ToNative(CaretOffset, TPdfToken.PageModeName, MetaReadRole);
			if (QuitMenuItem != TPdfToken.None)
				TypeDefTable.ToNative(CaretOffset, TPdfToken.PageLayoutName, QuitMenuItem);
			if (SmtpPassword != null)
				TypeDefTable.StopService(CaretOffset, TPdfToken.OpenActionName, SmtpPassword);
			if (ServerHi >= 0)
				TypeDefTable.StopService(CaretOffset, TPdfToken.AcroFormName, TagController.SwitchOverBool(ServerHi));
			if (OrderedNodes >= 0)
				TypeDefTable.StopService(CaretOffset, TPdfToken.PermsName, TagController.SwitchOverBool(OrderedNodes));
			if (DefaultModel >= 0)
				TypeDefTable.StopService(CaretOffset, TPdfToken.NamesName, TagController.SwitchOverBool(DefaultModel));
			if (ReturnToken >= 0)
				TypeDefTable.StopService(CaretOffset, TPdfToken.AFName, TagController.SwitchOverBool(ReturnToken));

			// The structure tree root needs both Publisher set and a non-negative FormIndex, while
			// MarkInfo below depends on Publisher alone.
			if (Publisher && FormIndex >= 0) TypeDefTable.StopService(CaretOffset, TPdfToken.StructTreeRootName, TagController.SwitchOverBool(FormIndex));
			if (Publisher)
			{
				// MarkInfo is written as a nested block holding a single Marked true entry, opened
				// with RunAsPrompt and closed with IsNegative.
				BoxedDateTime.SetStartMode(CaretOffset, TPdfTokens.GetString(TPdfToken.MarkInfoName));
				TypeDefTable.RunAsPrompt(CaretOffset);
				TypeDefTable.StopService(CaretOffset, TPdfToken.MarkedName, "true");
				TypeDefTable.IsNegative(CaretOffset);
			}

			// Stays 0 when IsCancelled is false, in which case GenVar is never called and the
			// value is unused.
			int ManualImageMgmnt = 0;
			if (IsCancelled)
			{
				// The number is reserved here, while the catalog is still open, so the catalog can
				// point to the output-intent object that GenVar writes later under this same
				// number.
				ManualImageMgmnt = IsFixedSize.PeekUpperChar();
				TypeDefTable.StopService(CaretOffset, TPdfToken.OutputIntentsName, TagController.SwitchOverBool(ManualImageMgmnt));
			}

			// Unlike the output intent, the metadata reference is always reserved and written,
			// whatever the flags are.
			int MetadataRef = IsFixedSize.PeekUpperChar();
			TypeDefTable.StopService(CaretOffset, TPdfToken.MetadataName, TagController.SwitchOverBool(MetadataRef));

			if (!string.IsNullOrEmpty(MainMenu.Language)) TypeDefTable.TypeDefField(CaretOffset, TPdfToken.LangName, MainMenu.Language);

			// The catalog is closed before the referenced objects are written, because each of
			// them is written as its own object with UploadTextFile and IsInvocable.
			TypeDefTable.IsNegative(CaretOffset);
			TagController.IsInvocable(CaretOffset);

			//Continue with the OutputIntents data
			if (IsCancelled) GenVar(CaretOffset, IsFixedSize, ManualImageMgmnt);

			//Continue with the metadata
			IsInputKey(CaretOffset, IsFixedSize, MetadataRef, VarCallsites, MainMenu, CharacterClass, Variadic, Publisher);
		}

		#region OutputIntents
		/// <summary>
		/// GoBackToStart is the number the catalog already referenced. A further number is reserved
		/// here for the ICC profile stream, which SendRaw writes right after this object is closed.
		/// </summary>
		private static void GenVar(BaseSource Handle, AnyActionMatch SelectLambda, int GoBackToStart)
		{
			int OutputIntentsRef = SelectLambda.PeekUpperChar();
			TagController.UploadTextFile(SelectLambda, Handle, GoBackToStart);

			// The object body is an array holding a single dictionary. The dictionary's
			// DestOutputProfile entry points to the number reserved above.
			BoxedDateTime.SetProcedures(Handle, TPdfTokens.GetString(TPdfToken.OpenArray));
			TypeDefTable.RunAsPrompt(Handle);
			TypeDefTable.ToNative(Handle, TPdfToken.TypeName, TPdfToken.OutputIntentName);
			TypeDefTable.ToNative(Handle, TPdfToken.SName, TPdfToken.GTS_PDFA1Name);
			TypeDefTable.TypeDefField(Handle, TPdfToken.OutputConditionIdentifierName, TPdfTokens.GetString(TPdfToken.sRGBId));
			TypeDefTable.TypeDefField(Handle, TPdfToken.RegistryNameName, "http://www.color.org");
			TypeDefTable.TypeDefField(Handle, TPdfToken.InfoName, "sRGB IEC61966-2-1 black scaled");
			TypeDefTable.StopService(Handle, TPdfToken.DestOutputProfileName, TagController.SwitchOverBool(OutputIntentsRef));
			TypeDefTable.IsNegative(Handle);

			BoxedDateTime.SetProcedures(Handle, TPdfTokens.GetString(TPdfToken.CloseArray));
			TagController.IsInvocable(Handle);

			//continue with the ICC color profile;
			SendRaw(Handle, SelectLambda, OutputIntentsRef);
		}

		/// <summary>
		/// Writes the profile stream under SendFailureIn. N is 3, the component count of an RGB ICC
		/// profile. Length is the byte count of the embedded resource exactly as stored, because
		/// the bytes are written without being changed here.
		/// </summary>
		private static void SendRaw(BaseSource Footer, AnyActionMatch Column1, int SendFailureIn)
		{
			TagController.UploadTextFile(Column1, Footer, SendFailureIn);

			TypeDefTable.RunAsPrompt(Footer);
			TypeDefTable.StopService(Footer, TPdfToken.NName, "3");

			byte[] IccProfile = CenterViewOn();

			BoxedDateTime.SetProcedures(Footer, TPdfTokens.GetString(TPdfToken.LengthName) + " " + IccProfile.Length.ToString());

			KVPair.OnStart(Footer);
			TypeDefTable.IsNegative(Footer);

			KVPair.StartingWith(Footer);
			// LabeledLatLngs is turned off only while the profile bytes are written. The finally
			// block restores the previous value even if the write throws.
			bool AutoFlush = Footer.LabeledLatLngs; try { Footer.LabeledLatLngs = false;
				Footer.SetMemberValue(IccProfile); 
			} finally { Footer.LabeledLatLngs = AutoFlush; }

			KVPair.PrintVersion(Footer);
			TagController.IsInvocable(Footer);
		}

		/// <summary>
		/// Loads the whole embedded ICC resource into memory. A missing resource is reported
		/// through FlxMessages.ThrowException with ErrInternal instead of falling through to a null
		/// stream.
		/// </summary>
		private static byte[] CenterViewOn()
		{
			using (Stream Stream = Core.AssemblyHelper.GetFlexCelAssembly().GetManifestResourceStream("FlexCel.Pdf.sRGB_IEC61966-2-1_black_scaled.icc.zlib"))
			{
				if (Stream == null) Core.FlxMessages.ThrowException(Core.FlxErr.ErrInternal);
				// The buffer size comes from Stream.Length, so the resource stream must be able to
				// report its length.
				byte[] Ret = new byte[Stream.Length];
				Core.Sh.Read(Stream, Ret, 0, Ret.Length);
				return Ret;
			}
		}
		#endregion
		#region Metadata
		/// <summary>
		/// Writes the metadata stream object FieldOfView. Its Length entry refers to a further
		/// object, MetadataObject, which is written after the stream once the body size is known.
		/// </summary>
		private static void IsInputKey(BaseSource TableName, AnyActionMatch ForToken, int FieldOfView, TPdfType BagType, TPdfProperties TenantName, string IsLast, DateTime Workspaces, bool LastName)
		{
			TagController.UploadTextFile(ForToken, TableName, FieldOfView);

			int MetadataObject = ForToken.PeekUpperChar();

			KVPair.ConvertText(TableName, MetadataObject, false, new TPdfToken[] { TPdfToken.TypeName, TPdfToken.SubtypeName },
				new string[]{ TPdfTokens.GetString(TPdfToken.MetadataName), TPdfTokens.GetString(TPdfToken.XMLName) } );


			// The stream position is recorded before and after ReplyWith. The difference is the
			// body size, including the padding ReplyWith appends.
			long PositionOfLength = TableName.AutoShowDelay;

			bool AutoFlush = TableName.LabeledLatLngs; try { TableName.LabeledLatLngs = false;
			ReplyWith(TableName, TenantName, BagType, IsLast, Workspaces, LastName); }
			finally { TableName.LabeledLatLngs = AutoFlush; }
			
			long MetadataLength = TableName.AutoShowDelay;
			KVPair.PrintVersion(TableName);
			TagController.IsInvocable(TableName);

			TagController.UploadTextFile(ForToken, TableName, MetadataObject);
			// For example, a start position of 1000 and an end of 4200 store "3200".
			// InvariantCulture keeps culture-specific digits and separators out of the number.
			BoxedDateTime.SetProcedures(TableName, (MetadataLength - PositionOfLength).ToString(System.Globalization.CultureInfo.InvariantCulture));
			TagController.IsInvocable(TableName);
		}

		/// <summary>
		/// Builds the XMP packet with an XmlWriter on BytesCopied. Each GetPayLoad call opens a
		/// property block in the given namespace and is matched by a WriteEndElement. Every date
		/// field uses the same ParamType value.
		/// </summary>
		private static void ReplyWith(BaseSource BytesCopied, TPdfProperties Drawable, TPdfType WriteConcern, string StatusBarText, DateTime ParamType, bool ConversationId)
		{
			using (XmlWriter Writer = ModelBind.WriteMaxKey(BytesCopied))
			{
				ModelBind.ParsePageRange(Writer);

				string PdfNamespace = ModelBind.GetPayLoad(Writer, "pdf", "http://ns.adobe.com/pdf/1.3/");
				if (!string.IsNullOrEmpty(TimeOfDay.HasRules())) Writer.WriteElementString("Producer", PdfNamespace, TimeOfDay.HasRules());
				if (!string.IsNullOrEmpty(Drawable.Keywords)) Writer.WriteElementString("Keywords", PdfNamespace, Drawable.Keywords);
				Writer.WriteEndElement();

				string DCNamespace = ModelBind.GetPayLoad(Writer, "dc", "http://purl.org/dc/elements/1.1/");

				Writer.WriteElementString("format", DCNamespace, "application/pdf"); 
				ModelBind.SetAlias(Drawable.Title, "title", Writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", DCNamespace); 
				ModelBind.SetAlias(Drawable.Subject, "description", Writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", DCNamespace); 
				ModelBind.GenerateNewId(Drawable.Author, "creator", Writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", DCNamespace); 

				Writer.WriteEndElement();

				string XmpNamespace = ModelBind.GetPayLoad(Writer, "xmp", "http://ns.adobe.com/xap/1.0/");
			
				ModelBind.TryMasterJoin(Writer, "ModifyDate", XmpNamespace, ParamType);
				ModelBind.TryMasterJoin(Writer, "CreateDate", XmpNamespace, ParamType);
				ModelBind.TryMasterJoin(Writer, "MetadataDate", XmpNamespace, ParamType);
				if (!string.IsNullOrEmpty(Drawable.Creator)) Writer.WriteElementString("CreatorTool", XmpNamespace, Drawable.Creator);
				Writer.WriteEndElement();

				string XmpMediaManagement = ModelBind.GetPayLoad(Writer, "xmpMM", "http://ns.adobe.com/xap/1.0/mm/");
				if (!string.IsNullOrEmpty(StatusBarText))
				{
					// DocumentID and InstanceID share the same value and are both skipped when
					// StatusBarText is null or empty.
					Writer.WriteElementString("DocumentID", XmpMediaManagement, "uuid:" + StatusBarText);
					Writer.WriteElementString("InstanceID", XmpMediaManagement, "uuid:" + StatusBarText);
				}
				// History holds one "created" event: three nested elements, History, Seq and li,
				// closed by the three WriteEndElement calls further down.
				Writer.WriteStartElement("History", XmpMediaManagement);
				Writer.WriteStartElement("Seq", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
				Writer.WriteStartElement("li", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
				Writer.WriteAttributeString("xmlns", "stEvt", null, "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#");
				Writer.WriteAttributeString("parseType", "http://www.w3.org/1999/02/22-rdf-syntax-ns#", "Resource");
				Writer.WriteElementString("action", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "created");
				Guid InstanceID = FailFastLogger.DeleteLayer();

				// The event's instanceID, a freshly generated GUID in "D" format, is left out for
				// PDFA1 output only.
				if (WriteConcern != TPdfType.PDFA1)
					Writer.WriteElementString("instanceID", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "uuid:" + InstanceID.ToString("D"));

				ModelBind.TryMasterJoin(Writer, "when", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", ParamType);
				Writer.WriteElementString("parameters", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "original PDF file");
				string SoftwareAgent = TimeOfDay.HasRules();
				// softwareAgent is always written, as an empty element when there is no producer
				// string.
				if (string.IsNullOrEmpty(SoftwareAgent)) SoftwareAgent="";
				Writer.WriteElementString("softwareAgent", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", SoftwareAgent);
				Writer.WriteEndElement();
				Writer.WriteEndElement();
				Writer.WriteEndElement();

				// Closes the xmpMM block that was opened with GetPayLoad.
				Writer.WriteEndElement();

				// The pdfaid block is written only for the three PDF/A types. Every other TPdfType
				// gets no identification block.
				switch (WriteConcern)
				{
					case TPdfType.PDFA1:
						ValuesEquals(Writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", ConversationId, 1);
						break;
					case TPdfType.PDFA2:
						ValuesEquals(Writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", ConversationId, 2);
						break;
					case TPdfType.PDFA3:
						ValuesEquals(Writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", ConversationId, 3);
						break;
				}
				// These two calls balance the outer elements opened before the first property
				// block.
				Writer.WriteEndElement();
				Writer.WriteEndElement();
			};

			// After the writer is disposed, 20 lines of 100 spaces plus a newline (2020 bytes) are
			// appended. This is the usual XMP packet padding and counts toward the stream length
			// measured in IsInputKey.
			byte[] Space = new byte[101];
			for (int i = 0; i < Space.Length - 1; i++)
				Space[i] = 0x20;
			Space[Space.Length - 1] = 0x0A;
			for (int i = 0; i < 20; i++) BytesCopied.SetMemberValue(Space);

			ModelBind.Unread(BytesCopied);
		}


		/// <summary>
		/// CANCELLED becomes the PDF/A part number. AccountName is the Publisher flag passed down
		/// from TestMinKey, so tagged output claims conformance level A and untagged output level
		/// B.
		/// </summary>
		private static void ValuesEquals(XmlWriter EndPointIndex, string AppliesTo, bool AccountName, int CANCELLED)
		{
			string PdfAidNamespace = ModelBind.GetPayLoad(EndPointIndex, "pdfaid", "http://www.aiim.org/pdfa/ns/id/");
			EndPointIndex.WriteElementString("part", PdfAidNamespace, CANCELLED.ToString(CultureInfo.InvariantCulture));
			if (AccountName)
				EndPointIndex.WriteElementString("conformance", PdfAidNamespace, "A");
			else
				EndPointIndex.WriteElementString("conformance", PdfAidNamespace, "B"); 
			EndPointIndex.WriteEndElement();
		}
		#endregion
	}

}
