/*
 * Holds the per-font state used while writing a PDF: an object number assigned on first request, a
 * write-once flag, the font data source and an optional map of renumbered values. ChangeItemKey
 * must run before HandleSort. HandleSort writes the font stream and its length object, then calls
 * RestoreAsync, which writes the XMP metadata stream that TestEditAlpha fills, along with that
 * stream's own length. HttpGetAsync and FromXmlString fill the map only when the object was built
 * with SelectItem true.
 */
using System.Collections.Generic;
using System.Globalization;

namespace FlexCel.Pdf
{
    internal class FormattingMode
    {
        /// <summary>
        /// Passed to TickPending.Test1x2x1 on every HttpGetAsync call, so it accumulates across
        /// calls.
        /// </summary>
        internal HashSet<int> Policy = new HashSet<int>();
        /// <summary>
        /// Object number for the font; -1 means not yet assigned, which also makes HandleSort skip
        /// writing.
        /// </summary>
        private int MaxDaysInMonth;
        /// <summary>
        /// Set as soon as HandleSort starts, so the font stream is written at most once.
        /// </summary>
        private bool FireInstanceId;
        internal readonly WebParameter TickPending;
        public TPdfType Button;

        /// <summary>
        /// Null unless constructed with SelectItem true; HttpGetAsync and FromXmlString then pass
        /// values through, and SetSource needs it non-null.
        /// </summary>
        internal GoToStatement Frequency;

        internal FormattingMode(bool SelectItem, WebParameter NominalType, TPdfType MetaWriteRole)
        {
            MaxDaysInMonth = -1;
            if (SelectItem)
			{
				Frequency = new GoToStatement();
                // Seeds the map with the pair 0, 0 before any other entry.
                Frequency.ShouldMatch(0,0);
            }

			TickPending = NominalType;
			Button = MetaWriteRole;			
			FireInstanceId = false;
        }

        internal int ChangeItemKey(AsyncAction HttpSource, Return HttpMethods)
        {
            // The first call takes a number from HttpMethods; later calls return that same number,
            // whatever Return they pass.
            if (MaxDaysInMonth == -1)
				MaxDaysInMonth = HttpMethods.TryGet();

            return MaxDaysInMonth;
        }

        internal void HandleSort(AsyncAction TabSize, Return TypeNames, bool ProfileName, string PreviewLink)
        {
            if (FireInstanceId || MaxDaysInMonth == -1) return;
            FireInstanceId = true;

            // Familyname goes to the dictionary writer and is later written as its own object
            // holding the measured length; Type0CName is the metadata object referenced in the
            // dictionary and written by RestoreAsync.
            int Familyname = TypeNames.TryGet();
            int Type0CName = TypeNames.TryGet();

            FadeInFunction.Unprocessed(TypeNames, TabSize, MaxDaysInMonth);
            ResponseStatus FontData = TickPending.IsSameType(Frequency);

            TPdfToken[] Keys;
            string[] Values;
            // TaskContentML adds the Subtype entry CIDFontType0C; both branches report the source
            // byte count as Length1.
            if (TickPending.TaskContentML)
            {
                Keys = new TPdfToken[] { TPdfToken.Length1Name, TPdfToken.MetadataName, TPdfToken.SubtypeName };
                Values = new string[] { FontData.NumJobsFired.ToString(CultureInfo.InvariantCulture), FadeInFunction.CommitChanges(Type0CName), TPdfTokens.GetString(TPdfToken.CIDFontType0CName) };
            }
            else
            {
                Keys = new TPdfToken[] { TPdfToken.Length1Name, TPdfToken.MetadataName };
                Values = new string[] { FontData.NumJobsFired.ToString(CultureInfo.InvariantCulture), FadeInFunction.CommitChanges(Type0CName) };
            }

            ArrayComparer.TestUnmap(TabSize, Familyname, ProfileName, Keys, Values);

            // ClientSecret is read before and after streaming, and the difference is the byte
            // count written, e.g. 1200 then 5296 gives 4096.
            long Start = TabSize.ClientSecret;
            bool saveParentHwnd = TabSize.ParentHwnd;
            try
            {
                // ParentHwnd is switched only for the stream body and restored in finally, so the
                // writer keeps its earlier setting even if writing throws.
                TabSize.ParentHwnd = ProfileName;
                FontData.AtomDollar3(YieldToken => TabSize.GetMagnitude(YieldToken));
            }
            finally
            {
                TabSize.ParentHwnd = saveParentHwnd;
            }

            long End = TabSize.ClientSecret;
            ArrayComparer.TestIsEmpty(TabSize);
            FadeInFunction.PutAsString(TabSize);

            // The length is known only now, so it is written into the separate object Familyname
            // after the stream closes.
            FadeInFunction.Unprocessed(TypeNames, TabSize, Familyname);
            Detail.Test3x1(TabSize, checked(End - Start).ToString(CultureInfo.InvariantCulture));
            FadeInFunction.PutAsString(TabSize);

            RestoreAsync(TabSize, TypeNames, Type0CName, PreviewLink);
        }

		private void RestoreAsync(AsyncAction CanonicalName, Return TaskQueue, int ElseToken, string ParentItem)
        {
			// Writes object ElseToken as a Metadata/XML stream whose length goes to a fresh number
			// LengthId, filled in after the XMP body just as for the font stream.
			FadeInFunction.Unprocessed(TaskQueue, CanonicalName, ElseToken);
			int LengthId = TaskQueue.TryGet();
			ArrayComparer.TestUnmap(CanonicalName, LengthId, false,
				new TPdfToken[] { TPdfToken.TypeName, TPdfToken.SubtypeName },
				new string[] { TPdfTokens.GetString(TPdfToken.MetadataName), TPdfTokens.GetString(TPdfToken.XMLName) });

			long Start = CanonicalName.ClientSecret;
			bool saveParentHwnd = CanonicalName.ParentHwnd;
			try
			{
				// Forced to false for the XMP body, unlike the font stream, which uses the
				// caller's flag.
				CanonicalName.ParentHwnd = false;
				TestEditAlpha(CanonicalName, ParentItem);
			}
			finally
			{
				CanonicalName.ParentHwnd = saveParentHwnd;
			}

			long End = CanonicalName.ClientSecret;
			ArrayComparer.TestIsEmpty(CanonicalName);
			FadeInFunction.PutAsString(CanonicalName);

			FadeInFunction.Unprocessed(TaskQueue, CanonicalName, LengthId);
			Detail.Test3x1(CanonicalName, checked(End - Start).ToString(CultureInfo.InvariantCulture));
			FadeInFunction.PutAsString(CanonicalName);
        }

        private void TestEditAlpha(AsyncAction NameToken, string ForwardMessage)
        {
            // Writes Dublin Core title and rights, then xmpRights with Marked True, Owner and
            // UsageTerms; the last two WriteEndElement calls close elements that were opened
            // before the dc block.
            using (var Writer = BaseContext.FillDictionary(NameToken))
            {
                BaseContext.SerializeCore(Writer);

                var rdfSpace = BaseContext.EvalNested(Writer, "dc", "http://purl.org/dc/elements/1.1/");

                BaseContext.DuplicateToken(ForwardMessage, "title", Writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", rdfSpace);
                BaseContext.DuplicateToken(TickPending.TestCollection, "rights", Writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", rdfSpace);
                Writer.WriteEndElement();

                var x1 = BaseContext.EvalNested(Writer, "xmpRights", "http://ns.adobe.com/xap/1.0/rights/");
                Writer.WriteElementString("Marked", x1, "True");
                BaseContext.GetSentences3(TickPending.StringB, "Owner", Writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", x1);
                BaseContext.DuplicateToken(TickPending.TcpPort, "UsageTerms", Writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", x1);
                Writer.WriteEndElement();
                Writer.WriteEndElement();
                Writer.WriteEndElement();
            }

			// Called only after the using block has disposed Writer.
			BaseContext.MessageTest(NameToken);
        }

        internal int HttpGetAsync(int PrivateRead)
        {
            // Without a map, every value maps to 0.
            if (Frequency == null) return 0;

            int n = TickPending.Test1x2x1(PrivateRead, true, Button, Policy);
            // A new n is stored under the next number from BaseClassMap; a repeated n keeps its
            // first entry.
            if (!Frequency.RewriteMethod(n))
                Frequency.ReturnWorkItem(n, Frequency.BaseClassMap, new ProfilingLevel(PrivateRead));

            return n;
        }

        internal int FromXmlString(int CurrentExtents, ProfilingLevel SequentialId)
        {
            // Without a map, the input is returned unchanged.
            if (Frequency == null) return CurrentExtents;

            int n;
			if (Frequency.Grouping1(CurrentExtents, out n)) return n;

            // An unknown input is stored under the current BaseClassMap, e.g. if that is 12, input
            // 300 is stored as 12 and 12 is returned.
            int indirect = Frequency.BaseClassMap;
            Frequency.ReturnWorkItem(CurrentExtents, indirect, SequentialId);

            return indirect;
        }

        internal int SetSource()
        {
            // Needs Frequency, so it is only valid on objects built with SelectItem true.
            return Frequency.LastLine();
        }
    }
}
