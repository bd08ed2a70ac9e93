/*
 * Holds a value at offset 0 of a 2-byte buffer, plus three strings and an int kept only in fields.
 * ADouble tests that value, and HostBuilder uses it to decide whether to include the record.
 * GetSpanSafe carries the fields over when the record is duplicated.
 */
namespace FlexCel.XlsAdapter
{
    internal class TimerMessage : BsonException
    {
        internal string CloudOwnerSync;
        internal string Lookup36;
        internal string CommandKind;
        internal int RetryNoSubject;
        internal TimerMessage(int splashType, byte[] SpecialCasesList, MongoGridFS DoubleExp)
            :
            base(splashType, SpecialCasesList, DoubleExp)
        {
        }

        internal TimerMessage()
            : this(19, new byte[2], null)
        {
        }

        internal TimerMessage(int Inst)
            : this()
        {
            LengthShouldBe(0, Inst);
        }

        internal TimerMessage(string HtmlDesktopDock, string CatalogManifest, string SecManagedDirs, int ButtonComment)
            : this()
        {
            CloudOwnerSync = HtmlDesktopDock;
            Lookup36 = CatalogManifest;
            CommandKind = SecManagedDirs;
            RetryNoSubject = ButtonComment;
        }

        /// <summary>
        /// Clears every field-only value, then stores at offset 0 the text's Test1x0 result, or 0
        /// for null or empty text.
        /// </summary>
        internal void Collation(string Buttons)
        {
            CloudOwnerSync = null;
            Lookup36 = null;
            CommandKind = null;
            RetryNoSubject = 0;
            if (Buttons == null || Buttons.Length == 0)
                LengthShouldBe(0, 0);
            else
                LengthShouldBe(0, FieldDirection.Test1x0(Buttons));
        }

        internal int AddToCache()
        {
            return ToEntry(0);
        }

        internal bool ADouble
        {
            get
            {
                return ToEntry(0) != 0;
            }
        }

        internal bool IsRendering
        {
            get
            {
                return !string.IsNullOrEmpty(Lookup36);
            }
        }

        /// <summary>
        /// True if offset 0 is nonzero or Lookup36 has text, so a record with value 0 still counts
        /// when Lookup36 is set.
        /// </summary>
        internal bool ContainerPath
        {
            get
            {
                return ADouble || IsRendering;
            }
        }

        /// <summary>
        /// The four fields live outside the buffer, so they are copied onto the object returned by
        /// the base. A new field needs a line here too.
        /// </summary>
        protected override ContinueType GetSpanSafe(SampleDialog info)
        {
            TimerMessage nhc = (TimerMessage)base.GetSpanSafe(info);

            nhc.CloudOwnerSync = CloudOwnerSync;
            nhc.Lookup36 = Lookup36;
            nhc.CommandKind = CommandKind;
            nhc.RetryNoSubject = RetryNoSubject;

            return nhc;
        }
    }
}
