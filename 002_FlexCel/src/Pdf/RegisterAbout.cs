/*
 * Tracks the PDF output of one embedded font: an object number reserved on first use, an optional
 * number-mapping table, and a flag that stops the font from being written twice. OnKeyInputEnd
 * reserves the font's object number and must run before GetTaskWebLink, which otherwise writes
 * nothing. GetTaskWebLink writes the font data stream, its length object and an XMP metadata
 * stream produced by Validate and ConnectSslTo. CreateHost and TestParse fill the table in Writes,
 * which exists only when the constructor's first argument is true.
 */
using System.Collections.Generic;
using System.Xml;
using FlexCel.Core;
using FlexCel.Internal;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
	internal class RegisterAbout
	{
		/// <summary>
		/// Set passed to ExternAliases.SetScrollData by CreateHost; it lives as long as this
		/// object, so it accumulates across calls.
		/// </summary>
		internal System.Collections.Generic.HashSet<int> PreviousCount = new System.Collections.Generic.HashSet<int>();
		/// <summary>
		/// Object number for this font, -1 until OnKeyInputEnd reserves one.
		/// </summary>
		private int EmptyObject;
		/// <summary>
		/// Becomes true once GetTaskWebLink has run, so later calls return immediately.
		/// </summary>
		private bool RegularExit;
		public TPdfType Sha1Secret2;
		internal QuitValue Writes;
        internal readonly GoodSource ExternAliases;

		internal RegisterAbout(bool MasterStatus, GoodSource Usings, TPdfType AuthorAge)
		{
			EmptyObject = -1;
			if (MasterStatus)
			{
				Writes = new QuitValue();
				// Seeds the table with an entry for 0 before any other entry is added.
				Writes.TryRead(0, 0);
			}
			ExternAliases = Usings;
			Sha1Secret2 = AuthorAge;
			RegularExit = false;
		}

		/// <summary>
		/// Reserves the object number on the first call and returns that same number on every later
		/// call.
		/// </summary>
		internal int OnKeyInputEnd(CronTrigger DefaultAnswer, DropModel Deletions)
		{
			if (EmptyObject == -1)
			{
				EmptyObject = Deletions.UnscheduleJobs();

			}
			return EmptyObject;
		}

		/// <summary>
		/// Writes the font stream under the reserved number with Length1 and Metadata keys, plus
		/// Subtype CIDFontType0C when HandlerDef is set, then the stream's length object and the
		/// metadata stream. Two more numbers are reserved here: FirstEventId for the length and
		/// JavaProcessID for the metadata.
		/// </summary>
		internal void GetTaskWebLink(CronTrigger IsDefined, DropModel CamelCaseText, bool ElementTrie, string IsMapReduce)
		{
			if (RegularExit || EmptyObject == -1) return;

			RegularExit = true;
			int FirstEventId = CamelCaseText.UnscheduleJobs();
			int JavaProcessID = CamelCaseText.UnscheduleJobs();

			FakeProducer.MaxLinesTest(CamelCaseText, IsDefined, EmptyObject);
			TChunkByteArray Jsonp = ExternAliases.ToDouble(Writes);

			TPdfToken[] SpecialValues;
			string[] AreObjectsTheSame;

            if (ExternAliases.HandlerDef)
            {
                SpecialValues = new TPdfToken[] { TPdfToken.Length1Name, TPdfToken.MetadataName, TPdfToken.SubtypeName };
                AreObjectsTheSame = new string[] { Jsonp.Length.ToString(System.Globalization.CultureInfo.InvariantCulture), FakeProducer.OnProcessExit(JavaProcessID), TPdfTokens.GetString(TPdfToken.CIDFontType0CName) };
            }
            else
            {
                SpecialValues = new TPdfToken[] { TPdfToken.Length1Name, TPdfToken.MetadataName };
                AreObjectsTheSame = new string[] { Jsonp.Length.ToString(System.Globalization.CultureInfo.InvariantCulture), FakeProducer.OnProcessExit(JavaProcessID) };
            }


            // FutureDate receives FirstEventId because the byte count is known only after the
            // stream is emitted; that count is written later as the body of that object.
            ScopeDocument.FutureDate(IsDefined, FirstEventId, ElementTrie, SpecialValues, AreObjectsTheSame);

            long EventsLength = IsDefined.Finder;
            bool CurrentValue = IsDefined.EncodeMessage;

            try
            {
                // EncodeMessage is switched to ElementTrie only while the bytes are written and is
                // restored in finally even if writing throws.
                IsDefined.EncodeMessage = ElementTrie;
                Jsonp.Walk(delegate(byte[] SkipFinally)
                {
                    IsDefined.WriteAsJson(SkipFinally);
                });
            }
            finally
            {
                IsDefined.EncodeMessage = CurrentValue;
            }

            // Finder positions taken before and after give the bytes actually written to
            // IsDefined, which is what the length object must hold.
            long StreamLength = IsDefined.Finder - EventsLength;

			ScopeDocument.SetSelected(IsDefined);
			FakeProducer.GetMvid(IsDefined);
			// Writes the length object reserved earlier, then the metadata object reserved as
			// JavaProcessID.
			FakeProducer.MaxLinesTest(CamelCaseText, IsDefined, FirstEventId);
			HttpResponse.ParseTens(IsDefined, (StreamLength).ToString(System.Globalization.CultureInfo.InvariantCulture));
			FakeProducer.GetMvid(IsDefined);

			Validate(IsDefined, CamelCaseText, JavaProcessID, IsMapReduce);
		}

        /// <summary>
        /// Writes object ImportFromFile as a stream with Type Metadata and Subtype XML holding the
        /// XMP packet, using the same deferred-length pattern: a new number is reserved for the
        /// length and written after the body.
        /// </summary>
        private void Validate(CronTrigger CancelRoute, DropModel RawOptions, int ImportFromFile, string Checkout)
        {
            FakeProducer.MaxLinesTest(RawOptions, CancelRoute, ImportFromFile);
            int FirstEventId = RawOptions.UnscheduleJobs();


            ScopeDocument.FutureDate(CancelRoute, FirstEventId, false, new TPdfToken[] { TPdfToken.TypeName, TPdfToken.SubtypeName }, new string[] { TPdfTokens.GetString(TPdfToken.MetadataName), TPdfTokens.GetString(TPdfToken.XMLName) });

            long EventsLength = CancelRoute.Finder;
            bool CurrentValue = CancelRoute.EncodeMessage;

            try
            {
                // Metadata is written with EncodeMessage off, and the previous setting is restored
                // afterwards.
                CancelRoute.EncodeMessage = false;
                ConnectSslTo(CancelRoute, Checkout);
            }
            finally
            {
                CancelRoute.EncodeMessage = CurrentValue;
            }

            long StreamLength = CancelRoute.Finder - EventsLength;

            ScopeDocument.SetSelected(CancelRoute);
            FakeProducer.GetMvid(CancelRoute);
            FakeProducer.MaxLinesTest(RawOptions, CancelRoute, FirstEventId);
            HttpResponse.ParseTens(CancelRoute, (StreamLength).ToString(System.Globalization.CultureInfo.InvariantCulture));
            FakeProducer.GetMvid(CancelRoute);
        }

        /// <summary>
        /// Writes the XMP body: a Dublin Core block with title AlsoInPath and rights from
        /// ExternAliases, then an xmpRights block marked True with owner and usage terms. The
        /// WriteEndElement calls close elements opened by the GenericContext helpers, so adding or
        /// removing a block must keep them paired.
        /// </summary>
        private void ConnectSslTo(CronTrigger ExceptionText, string AlsoInPath)
        {
            using (XmlWriter MarkAsRead = GenericContext.LookupMethod(ExceptionText))
            {
                GenericContext.GetBlobRequest(MarkAsRead);

                string TitlePrefix = GenericContext.OnLoggedIn(MarkAsRead, "dc", "http://purl.org/dc/elements/1.1/");
                GenericContext.ParseFilters(AlsoInPath, "title", MarkAsRead, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", TitlePrefix);
                GenericContext.ParseFilters(ExternAliases.MessageCount, "rights", MarkAsRead, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", TitlePrefix);

                MarkAsRead.WriteEndElement();

                //rights
                string RightsPrefix = GenericContext.OnLoggedIn(MarkAsRead, "xmpRights", "http://ns.adobe.com/xap/1.0/rights/");
                MarkAsRead.WriteElementString("Marked", RightsPrefix, "True");
                GenericContext.InvokeCommand(ExternAliases.Dispatched, "Owner", MarkAsRead, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", RightsPrefix);
                GenericContext.ParseFilters(ExternAliases.IsFirstPage, "UsageTerms", MarkAsRead, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", RightsPrefix);
                //rights
                MarkAsRead.WriteEndElement();

                MarkAsRead.WriteEndElement();
                MarkAsRead.WriteEndElement();
            }

            // Runs after the using block has disposed the XmlWriter, so the XML has been flushed
            // first.
            GenericContext.HandleMaximize(ExceptionText);
        }

		/// <summary>
		/// Without a table returns 0. Otherwise it obtains a number for Importer from ExternAliases
		/// and, if the table doesn't hold it yet, maps it to the table's current Secondaries value;
		/// the number from SetScrollData is returned either way.
		/// </summary>
		internal int CreateHost(int Importer)
		{
			if (Writes == null) return 0;
			int OnInspectWhy = ExternAliases.SetScrollData(Importer, true, Sha1Secret2, PreviousCount);
			if (!Writes.InputText(OnInspectWhy))
			{
				Writes.AdjustBy(OnInspectWhy, Writes.Secondaries, new PropertyBase(Importer));
			}
			return OnInspectWhy;
		}
		/// <summary>
		/// Translates MinimumLength through the table: returns the stored value if present,
		/// otherwise records it against the current Secondaries value and returns that; e.g. with
		/// Secondaries 7 an unseen 40 is stored as 40 → 7 and 7 is returned. Without a table the
		/// input comes back unchanged.
		/// </summary>
		internal int TestParse(int MinimumLength, PropertyBase GrandChild)
		{
			if (Writes == null) return MinimumLength;

			int Result; 
			if (Writes.Respond(MinimumLength, out Result))
			{
				return Result;
			}
			else
			{
				int OnPosted = Writes.Secondaries;
				Writes.AdjustBy(MinimumLength, OnPosted, GrandChild);
				return OnPosted;
			}
		}

		/// <summary>
		/// Valid only when the constructor created the table; otherwise it raises an internal error
		/// through FlxMessages.
		/// </summary>
		internal int LowerCaseTest()
		{
			if (Writes == null) FlxMessages.ThrowException(FlxErr.ErrInternal);
			return Writes.TestUpdateInfo();
		}
	}
}
