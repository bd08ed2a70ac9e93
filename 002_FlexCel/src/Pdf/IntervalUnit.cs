/*
 * Per-font state for an embedded font file. CreateMany takes a reference once and keeps it.
 * JsonAndHtml then writes the font stream, its length and an XMP metadata stream, at most once and
 * only if CreateMany was called first. When mapping is enabled, TestTake2 and RegisterSkills also
 * translate glyph ids through EntityId; the map built that way is handed to the font data when its
 * output is produced.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal class IntervalUnit
	{
		/// <summary>
		/// Stays -1 until CreateMany runs; JsonAndHtml writes nothing while it is -1.
		/// </summary>
		private int addingIndex;
		/// <summary>
		/// Set once the font is written, so a second JsonAndHtml call returns immediately.
		/// </summary>
		private bool canceled;
		public TPdfType DefaultCharSet;
		internal readonly CollectionInfo MaxDepth;
        internal HashSet<int> PackagesFile = new HashSet<int>();
		internal NewInitialize EntityId;

		internal IntervalUnit(bool UseMapping, CollectionInfo FontData, TPdfType FontType)
		{
			addingIndex = -1;
			// EntityId exists only when mapping is requested; otherwise the glyph methods skip
			// mapping.
			if (UseMapping)
			{
				EntityId = new NewInitialize();
				EntityId.MixinImportant(0, 0);
			}
			MaxDepth = FontData;
			DefaultCharSet = FontType;
			canceled = false;
		}

		internal int CreateMany(AddNoiseEffect DataStream, StringPair XRef)
		{
            if (addingIndex == -1)
            {
                addingIndex = XRef.ConvertTime();
            }
            return addingIndex;
		}

		internal void JsonAndHtml(AddNoiseEffect DataStream, StringPair XRef, bool Compress, string Title)
		{
			if (canceled || addingIndex == -1)
            {
                return;
            }
            canceled = true;

			// Two more values are taken: one for the stream length object and one for the metadata
			// stream.
			int fontReference = XRef.ConvertTime();
			int metadataReference = XRef.ConvertTime();

			MvxTraceLevel.FindAnyProject(XRef, DataStream, addingIndex);

			VisualLineText output = MaxDepth.WhenPaused(EntityId);

            TPdfToken[] keys;
            string[] values;
            // When ResultString is true, a Subtype of CIDFontType0C is added to Length1 and
            // Metadata; Length1 is the Component1 value, formatted with the invariant culture.
            if (MaxDepth.ResultString)
            {
                keys = new TPdfToken[]{TPdfToken.Length1Name, TPdfToken.MetadataName, TPdfToken.SubtypeName};
                values = new string[]{output.Component1.ToString(System.Globalization.CultureInfo.InvariantCulture), MvxTraceLevel.FromMember(metadataReference), SizeOf.CreateMiniNode(TPdfToken.CIDFontType0CName)};
            }
            else
            {
                keys = new TPdfToken[]{TPdfToken.Length1Name, TPdfToken.MetadataName};
                values = new string[]{output.Component1.ToString(System.Globalization.CultureInfo.InvariantCulture), MvxTraceLevel.FromMember(metadataReference)};
            }
			Parsers.NewDocument(DataStream, fontReference, Compress, keys, values);

			// The byte count between contLen and contEnd is the stream length; it is known only
			// after writing, so it goes into the separate fontReference object.
			long contLen = DataStream.Objects;

			bool oldCompress = DataStream.Version2;
			// The finally block restores the stream's compression setting even if writing fails.
			try
			{
				DataStream.Version2 = Compress;
				output.FindTypeMember(buff => DataStream.SetEnabled(buff));
			}
			finally
			{
				DataStream.Version2 = oldCompress;
			}

			long contEnd = DataStream.Objects;
			Parsers.StartRPC(DataStream);
			MvxTraceLevel.TestDivideInt(DataStream);

			MvxTraceLevel.FindAnyProject(XRef, DataStream, fontReference);

            DatabaseSchema.TestRgba(DataStream, (contEnd - contLen).ToString(System.Globalization.CultureInfo.InvariantCulture));

			MvxTraceLevel.TestDivideInt(DataStream);
			WriteMetadata(DataStream, XRef, metadataReference, Title);
		}

		private void WriteMetadata(AddNoiseEffect DataStream, StringPair XRef, int MetadataReference, string Title)
		{
			MvxTraceLevel.FindAnyProject(XRef, DataStream, MetadataReference);
			int lengthReference = XRef.ConvertTime();
			Parsers.NewDocument(DataStream, lengthReference, false, new TPdfToken[]{TPdfToken.TypeName, TPdfToken.SubtypeName}, new string[]{SizeOf.CreateMiniNode(TPdfToken.MetadataName), SizeOf.CreateMiniNode(TPdfToken.XMLName)});

			long contLen = DataStream.Objects;

			bool oldCompress = DataStream.Version2;
			try
			{
				// Metadata is always written uncompressed, whatever the caller's setting.
				DataStream.Version2 = false;
				WriteXmp(DataStream, Title);
			}
			finally
			{
				DataStream.Version2 = oldCompress;
			}

			long contEnd = DataStream.Objects;
			Parsers.StartRPC(DataStream);
			MvxTraceLevel.TestDivideInt(DataStream);
			MvxTraceLevel.FindAnyProject(XRef, DataStream, lengthReference);

			DatabaseSchema.TestRgba(DataStream, (contEnd - contLen).ToString(System.Globalization.CultureInfo.InvariantCulture));

			MvxTraceLevel.TestDivideInt(DataStream);
		}

		private void WriteXmp(AddNoiseEffect DataStream, string Title)
		{
			using (System.Xml.XmlWriter xw = ExplainPlan.AskTaskContent(DataStream))
			{
				ExplainPlan.VisitSource(xw);

				// Writes the title and rights under the Dublin Core namespace, then the marked
				// flag, owner and usage terms under the XMP rights namespace.
				string dc = ExplainPlan.NewTestEvent(xw, "dc", "http://purl.org/dc/elements/1.1/");
				ExplainPlan.ResourceTypeIs(Title, "title", xw, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dc);
				ExplainPlan.ResourceTypeIs(MaxDepth.Recovering, "rights", xw, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dc);
				xw.WriteEndElement();

				string xmpRights = ExplainPlan.NewTestEvent(xw, "xmpRights", "http://ns.adobe.com/xap/1.0/rights/");
				xw.WriteElementString("Marked", xmpRights, "True");
				ExplainPlan.BatchInsertAPM(MaxDepth.ProviderTypes, "Owner", xw, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", xmpRights);
				ExplainPlan.ResourceTypeIs(MaxDepth.HasScopes, "UsageTerms", xw, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", xmpRights);
				xw.WriteEndElement();

				xw.WriteEndElement();
				xw.WriteEndElement();
			}

			ExplainPlan.GetUnixTime(DataStream);
		}

		internal int TestTake2(int Location)
		{
			// Without mapping, every location maps to 0.
			if (EntityId == null) return 0;

			int ToReturn = MaxDepth.GetKeyword(Location, true, DefaultCharSet, PackagesFile);
			// A glyph not yet in the map is registered with the current IsUnreadOnly value and the
			// original location.
			if (!EntityId.CanDrag(ToReturn))
			{
				EntityId.ProcessLogin(ToReturn, EntityId.IsUnreadOnly, new ColorPoint(Location));
			}
			return ToReturn;
		}

		internal int RegisterSkills(int Glyph, ColorPoint Point)
		{
			// Without mapping, the glyph passes through unchanged.
			if (EntityId == null) return Glyph;
			int Temp;
			// An existing mapping is reused; otherwise the glyph gets the current IsUnreadOnly
			// value as its new id.
			if (EntityId.DefWindowProc(Glyph, out Temp)) return Temp;

			int ToReturn = EntityId.IsUnreadOnly;
			EntityId.ProcessLogin(Glyph, ToReturn, Point);
			return ToReturn;
		}

		internal int BeginChange()
		{
			// Only valid when mapping was enabled, since EntityId is used without a null check.
			return EntityId.AllTaskGroups();
		}
	}
}
