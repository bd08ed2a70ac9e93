/*
 * Writes the PDF metadata. One object is reserved up front through CreateBlob, and LookupAll later
 * fills it once with a stream built from Indexes and Chars. That stream links to a second XML
 * stream written by ShouldBe. Stream lengths are written as separate objects after each stream,
 * computed from the writer's position before and after the body. CreateList and ReadFatSection
 * keep a mapping in Chars, which exists only when the constructor's flag is true.
 */
using System.Globalization;


namespace FlexCel.Pdf
{
	/// <summary>
	/// Writes the metadata streams of the pdf file.
	/// </summary>
    internal class TreeFlattener
	{
		#region Variables
		//We will cache the result in case we use the same string twice (for example a font name). Since we are changing the file extensively, we may move
		//the string
		private int DefaultVerSize;
        /// <summary>
        /// Null unless ShowModifiers was true; CreateList and ReadFatSection then skip the mapping.
        /// </summary>
        internal PdbSlot Chars;
		internal readonly DockGroup Indexes;
        private bool IsExpression;
		#endregion

        #region Constructors
        internal TreeFlattener(bool ShowModifiers, DockGroup IgnoreIfNull)
		{
			DefaultVerSize = -1;
			
			if (ShowModifiers)
			{
                Chars = new PdbSlot();
                Chars.Decompile(0, 0);
			}
			
			Indexes = IgnoreIfNull;
            IsExpression = false;
 		}
		#endregion

		#region Functions

		/// <summary>
		/// Reserves the object number only on the first call and returns the same number on every
		/// later call. -1 means nothing has been reserved yet.
		/// </summary>
		internal int CreateBlob(PartialInvoker PreRequest, StartReader NaughtyStuff)
		{
			if(DefaultVerSize == -1) DefaultVerSize = NaughtyStuff.GetImports();
            return DefaultVerSize;
		}

        /// <summary>
        /// Does nothing unless CreateBlob was called, and it writes only once.
        /// </summary>
        internal void LookupAll(PartialInvoker County, StartReader Address2, bool ParseUseMaster, string NextStatement)
		{
            if (IsExpression || DefaultVerSize == -1) return;
            IsExpression = true;

            int metadataPos = Address2.GetImports(); //We will update the metadata later. We just leave space here.
            int itemRef = Address2.GetImports();     //We will update that object later to be a reference.
            ExitStatement.IntField(Address2, County, DefaultVerSize);

            // The stream body is what Indexes produces from the Chars mapping.
            byte[] Bytes = Indexes.UsingJobData(Chars);

            Ruleset.GetRealObject(County, metadataPos, ParseUseMaster,
                new TPdfToken[] { TPdfToken.Length1Name, TPdfToken.MetadataName },
                new string[] { Bytes.Length.ToString(CultureInfo.InvariantCulture), ExitStatement.CompareUnary(itemRef) });

            // Writer positions before and after the body give the byte count that goes into the
            // length object.
            long OriginalBytes = County.OrderDate;
            bool OriginalPacked = County.NegativeOne;
            try
            {
                // NegativeOne is set only while the body is written, and the finally block
                // restores it even if writing fails.
                County.NegativeOne = ParseUseMaster;
                County.EnsureDateTime(Bytes);
            }
            finally
            {
                County.NegativeOne = OriginalPacked;
            }
            long NextIconSize = County.OrderDate;

            Ruleset.GetNameForSize(County);
            ExitStatement.ButtonClick(County);

            // The length object is written after the stream, because the byte count is only known
            // once the body is out.
            ExitStatement.IntField(Address2, County, metadataPos); 
            OraFormat.EndExecute(County, (NextIconSize - OriginalBytes).ToString(CultureInfo.InvariantCulture));

            ExitStatement.ButtonClick(County);
            // Writes the XML metadata under itemRef, the number already placed in this stream's
            // Metadata entry.
            ShouldBe(County, Address2, itemRef, NextStatement);
		}

        private void ShouldBe(PartialInvoker DateTimeUtc, StartReader MatchIndex, int CacheHits, string IfMatchETag)
        {
            ExitStatement.IntField(MatchIndex, DateTimeUtc, CacheHits);

            int metadataPos = MatchIndex.GetImports(); //We will update the metadata later. We just leave space here.
            Ruleset.GetRealObject(DateTimeUtc, metadataPos, false,
                new TPdfToken[] { TPdfToken.TypeName, TPdfToken.SubtypeName },
                new string[] { HttpParameter.TestEqual(TPdfToken.MetadataName), HttpParameter.TestEqual(TPdfToken.XMLName) });

            //The metadata would produce a different byte position in the file, as it is containing a date.
            //As we already stored the position for xref, we need to discount the change in length introduced by the date.
            long OriginalBytes = DateTimeUtc.OrderDate;
            // NegativeOne is false while the XML is written and is restored afterwards.
            bool OriginalPacked = DateTimeUtc.NegativeOne;
            try
            {
                DateTimeUtc.NegativeOne = false;
                EndUndoGroup(DateTimeUtc, IfMatchETag);
            }
            finally
            {
                DateTimeUtc.NegativeOne = OriginalPacked;
            }
            long NextIconSize = DateTimeUtc.OrderDate;

            Ruleset.GetNameForSize(DateTimeUtc);
            ExitStatement.ButtonClick(DateTimeUtc);

            ExitStatement.IntField(MatchIndex, DateTimeUtc, metadataPos);
            OraFormat.EndExecute(DateTimeUtc, (NextIconSize - OriginalBytes).ToString(CultureInfo.InvariantCulture));

            ExitStatement.ButtonClick(DateTimeUtc);
        }

        /// <summary>
        /// Writes the XML metadata with a dc block (title and rights) and an xmpRights block
        /// (Marked, Owner and UsageTerms).
        /// </summary>
        private void EndUndoGroup(PartialInvoker TestProperty1, string MainModule)
        {
            //This is really painful.
            //http://www.digitalpreservation.gov/formats/content/pdfmeta.shtml
            //http://partners.adobe.com/public/developer/xml/index_arch.html
            using (System.Xml.XmlWriter Controller = StatController.OnRowDeleted(TestProperty1))
            {
                StatController.AddLocation(Controller);

                string dcPrefix = StatController.TestSetFields(Controller, "dc", "http://purl.org/dc/elements/1.1/");
                StatController.Route0(MainModule, "title", Controller, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dcPrefix);
                StatController.Route0(Indexes.Accepts, "rights", Controller, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dcPrefix);

                // Each prefix block is closed by the WriteEndElement that follows it, and the
                // final two close the outer elements; adding a block needs a matching close.
                Controller.WriteEndElement();

                string xmpRightsPrefix = StatController.TestSetFields(Controller, "xmpRights", "http://ns.adobe.com/xap/1.0/rights/");

                Controller.WriteElementString("Marked", xmpRightsPrefix, "True");
                StatController.IsObject(Indexes.ReadWriteProp, "Owner", Controller, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", xmpRightsPrefix);
                StatController.Route0(Indexes.BuilderStack, "UsageTerms", Controller, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", xmpRightsPrefix);

                Controller.WriteEndElement();

                Controller.WriteEndElement();
                Controller.WriteEndElement();
            }
            StatController.MultipleTags(TestProperty1);
        }



      
		/// <summary>
		/// Gets a number for Models from Indexes and records Models under it in Chars when
		/// RemoveJob reports it as absent. Without Chars it returns 0.
		/// </summary>
		internal int CreateList(int Models)
		{
			if (Chars == null) return 0;
			int NewLabel = Indexes.ToStartup(Models, true);
			if (!Chars.RemoveJob(NewLabel)) Chars.GenProto(NewLabel, Chars.SourceTypeID, Models);
			return NewLabel;
		}

		/// <summary>
		/// Maps HasImage to a stable number: an existing mapping is reused, otherwise the next
		/// SourceTypeID is recorded together with HasMarshalInfo. Without Chars the input is
		/// returned unchanged.
		/// </summary>
		internal int ReadFatSection(int HasImage, int HasMarshalInfo)
		{
			if (Chars == null) return HasImage;
			int Existing; if (Chars.GetWriter(HasImage, out Existing)) return Existing;

			int Result = Chars.SourceTypeID;
			Chars.GenProto(HasImage, Result, HasMarshalInfo);
			return Result;
		}

        /// <summary>
        /// Reads from Chars, so it needs the constructor's flag to have been true.
        /// </summary>
        internal int NullableValue()
        {
            return Chars.IsRequired();
        }

		#endregion
	}
}
