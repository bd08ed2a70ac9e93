/*
 * Holds a mutable array of MyBinaryReader entries, each a ushort symbol (LetSym) with an Attendee
 * payload, plus a cursor, LastCookie, which nearly every accessor adds its offset to. A second
 * index, MdHideBySig, is where the cursor-moving methods put LastCookie next, and SearchType can
 * push it forward. GetTimeSpan replaces one entry with several, and ConfigureJoin replaces a run
 * with one. Both rebuild the entry array and resize the optional Midpoint link array IpRight along
 * with it. The ThreadScope slots from EventsOfType and the two NodeList arrays from the
 * constructor are kept alongside.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <devdoc>
    /// This is made internal so that the code doesn't expose glyph indexes as ints, to avoid confusion with chars.
    /// </devdoc>
    internal class GenClass
    {
        #region Variables
        /// <summary>
        /// Current position, starting at 0; GetSubSystem, AddNewChunk, ReadValue, StatusMessage4,
        /// TypesEqual, GenerateMethod and AtomNonDigits all index at LastCookie plus their offset.
        /// </summary>
        private int LastCookie;
        private MyBinaryReader[] TheContentType;

        /// <summary>
        /// Next position: CreatePanels and EvenModTwoPow move LastCookie here and then step this by
        /// one up or down, and EndOfLine2 resets the pair to 0 and 1.
        /// </summary>
        private int MdHideBySig = 1;

        private readonly NodeList[] NotReady;
        private readonly NodeList[] BiPowersOfTen;

        #endregion

        #region Constructors

        /// <summary>
        /// Keeps the arrays as given; the cursor starts at 0 and the next stop at 1.
        /// </summary>
        public GenClass(MyBinaryReader[] LeaseStatus, NodeList[] QueueId, NodeList[] RChevron)
        {
            TheContentType = LeaseStatus;
            NotReady = QueueId;
            BiPowersOfTen = RChevron;
        }

        #endregion

        #region Other Methods

        public bool SendGet()
        {
            // True while the cursor is before the end; RunQasm sets it to exactly Length, which
            // makes this false.
            return LastCookie < TaggerFactory;
        }

        public bool OnCodeChanging()
        {
            // After EvenModTwoPow has moved the cursor to 0, MdHideBySig is -1, so the next
            // EvenModTwoPow makes this false.
            return LastCookie >= 0;
        }

        internal void CreatePanels()
        {
            // Forward step: with next stop 3 the cursor becomes 3 and the next stop 4, unless
            // SearchType raised the stop to skip entries.
            LastCookie = MdHideBySig;
            MdHideBySig++;
        }

        internal void EvenModTwoPow()
        {
            LastCookie = MdHideBySig;
            MdHideBySig--;
        }
        internal void EndOfLine2()
        {
            LastCookie = 0;
            MdHideBySig = 1;
        }
        internal void ToTimeStamp()
        {
            // Starts a backward walk with the cursor on the last entry and the next stop one
            // before it; with 3 entries these are 2 and 1.
            LastCookie = TheContentType.Length - 1;
            MdHideBySig = LastCookie - 1;
        }

        internal void RunQasm()
        {
            LastCookie = TheContentType.Length;
        }

        /// <summary>
        /// Only ever raises MdHideBySig. For example, with cursor 4, argument 3 and next stop 5,
        /// the stop becomes 7, so a forward walk skips the entries in between.
        /// </summary>
        internal void SearchType(int IsTraceEnabled)
        {
            int MoveTo = LastCookie + IsTraceEnabled;
            if (MoveTo > MdHideBySig) { MdHideBySig = MoveTo; }
        }

        #endregion

		/// <summary>
		/// Per-entry ThreadScope slots, created by EventsOfType at the entry count of that moment;
		/// GetTimeSpan and ConfigureJoin do not resize them.
		/// </summary>
		private ThreadScope[] SspiHandle;

		/// <summary>
		/// Optional per-entry links, null until CreateListener creates them; once set, the resizing
		/// methods rebuild them alongside TheContentType.
		/// </summary>
		private Midpoint[] IpRight;

		public NodeList[] ScriptName
        {
            get { return NotReady; }
        }

        public NodeList[] BlendMode
        {
            get { return BiPowersOfTen; }
        }

        /// <summary>
        /// Out-of-range offsets return the default link. The range check uses LastCookie plus the
        /// offset, the same index as the read.
        /// </summary>
        public Midpoint TypesEqual(int HandlerStart)
        {
            if (IpRight == null || HandlerStart < 0 || LastCookie + HandlerStart >= IpRight.Length)
            {
                return default(Midpoint);
            }
			else
            {
				var localName = LastCookie + HandlerStart;
				return IpRight[localName];
			}
		}

        public int TaggerFactory
        {
            get { return TheContentType.Length; }
        }

        internal bool GetSubSystem(int Sensors)
        {
            int MoveTo = LastCookie + Sensors;
            // True when the offset lands outside the entries, for example cursor 0 with offset -1,
            // or cursor Length-1 with offset 1.
            return (MoveTo < 0 || MoveTo >= TaggerFactory);
        }

        internal ushort AddNewChunk(int ModFlags)
        {
            // Unlike TypesEqual, this does no range check; GetRegion and GetClassLayout test
            // GetSubSystem before each call.
            return TheContentType[LastCookie + ModFlags].LetSym;
        }

        internal Attendee ReadValue(int TypeElements)
        {
            return TheContentType[LastCookie + TypeElements].NtlmSupport;
        }

        internal void StatusMessage4(int RunCount, ushort CanTransform)
        {
            TheContentType[LastCookie + RunCount].LetSym = CanTransform;
        }

        internal void GetTimeSpan(int UserAgent, ushort[] ClassType)
        {
            // With UserAgent 0, the new entries sit at LastCookie onward, so this puts the next
            // stop just past them.
            SearchType(ClassType.Length);

            // The new length is old + n - 1, because the entry at p = LastCookie + UserAgent
            // becomes n entries. For example, 5 entries, p 2 and n 3 give 7: indexes 0–1 are kept,
            // 2–4 are new, and old 3–4 move to 5–6. An empty ClassType removes the entry at p.
            MyBinaryReader[] NewLockBases = new MyBinaryReader[TheContentType.Length + ClassType.Length - 1];
            Array.Copy(TheContentType, 0, NewLockBases, 0, LastCookie + UserAgent);

            MyBinaryReader OldProp = TheContentType[LastCookie + UserAgent];
            // The old payload is split with GetBodyBytes(i) only when its CaretBrush equals the
            // number of new entries; otherwise every new entry gets payload 0.
            bool SameProp = OldProp.NtlmSupport.CaretBrush == ClassType.Length;
            for (int i = 0; i < ClassType.Length; i++)
            {
                if (SameProp)
                {
                    NewLockBases[LastCookie + UserAgent + i] = new MyBinaryReader(ClassType[i], OldProp.NtlmSupport.GetBodyBytes(i));
                }
                else
                {
                    NewLockBases[LastCookie + UserAgent + i] = new MyBinaryReader(ClassType[i], 0);
                }
            }

            Array.Copy(TheContentType, LastCookie + UserAgent + 1, NewLockBases, LastCookie + UserAgent + ClassType.Length, TheContentType.Length - (LastCookie + UserAgent) - 1);

            TheContentType = NewLockBases;

            if (IpRight != null)
            {
                Midpoint[] NewLockLinks = new Midpoint[IpRight.Length + ClassType.Length - 1];
                Array.Copy(IpRight, 0, NewLockLinks, 0, LastCookie + UserAgent);
                for (int i = 0; i < ClassType.Length; i++)
                {
                    // Every new slot repeats the link that was at p, so each piece carries the
                    // replaced entry's link.
                    NewLockLinks[LastCookie + UserAgent + i] = IpRight[LastCookie + UserAgent];
                }
                Array.Copy(IpRight, LastCookie + UserAgent + 1, NewLockLinks, LastCookie + UserAgent + ClassType.Length, IpRight.Length - (LastCookie + UserAgent) - 1);

                IpRight = NewLockLinks;
            }
        }

        /// <summary>
        /// Replaces the run of ExternalTcpIp entries at p = LastCookie + GuidNull with one entry of
        /// symbol ConnectTimeout, whose payload InflateMember joins. Entries in the run that
        /// PadCharacter.AppendTypeName(symbol, AccountName) accepts are kept, in order, after the
        /// new entry. The others are absorbed, and the first entry is always absorbed.
        /// </summary>
        internal void ConfigureJoin(int GuidNull, int ExternalTcpIp, int ClientState, ushort ConnectTimeout, LiftedOperator PadCharacter, ushort AccountName)
        {
            // The sizes agree only when ClientState equals the number absorbed. For example, 10
            // entries with a run of 4 at p 3 and one kept give ClientState 3 and new length 8; j
            // ends at 2, and the tail from old index 7 goes to 5.
            MyBinaryReader[] NewCompositions = new MyBinaryReader[TheContentType.Length - ClientState + 1];
            int OldIndex = LastCookie + GuidNull;
            Array.Copy(TheContentType, 0, NewCompositions, 0, OldIndex);
            NewCompositions[OldIndex] = new MyBinaryReader(ConnectTimeout, InflateMember(TheContentType, OldIndex, ExternalTcpIp, PadCharacter, AccountName));

            int j = 1;
            int RightLgi = 0;
            ushort LeftGlyph = TheContentType[OldIndex].LetSym;
            if (ExternalTcpIp > ClientState)
            {
                for (int i = 1; i < ExternalTcpIp; i++)
                {
                    ushort RightGlyph = TheContentType[OldIndex + i].LetSym;
                    if (!PadCharacter.AppendTypeName(RightGlyph, AccountName))
                    {
                        // RightLgi counts entries absorbed after the first, and LeftGlyph tracks
                        // the last absorbed symbol; both go into the link CreateListener may store
                        // for the next kept entry.
                        RightLgi++;
                        LeftGlyph = RightGlyph;
                    }
                    else
                    {
                        NewCompositions[OldIndex + j] = TheContentType[OldIndex + i];
                        // j is the kept entry's distance from p in the new array.
                        CreateListener(ExternalTcpIp, ClientState, PadCharacter, NewCompositions, OldIndex, j, RightLgi, LeftGlyph, RightGlyph);
                        j += 1;
                    }
                }

                if (IpRight != null) { AddBody(OldIndex, NewCompositions.Length, ExternalTcpIp, ClientState); }
            }
            else
            {
                // When the whole run is absorbed, only the entry after the run can get a link,
                // placed at p + 1 with count ClientState - 1, the value RightLgi would reach.
                if (OldIndex + ExternalTcpIp < TheContentType.Length)
                {
                    ushort RightGlyph = TheContentType[OldIndex + ExternalTcpIp].LetSym;
                    CreateListener(ExternalTcpIp, ClientState, PadCharacter, NewCompositions, OldIndex, 1, ClientState - 1, LeftGlyph, RightGlyph);
                }
                if (IpRight != null) { AddBody(OldIndex, NewCompositions.Length, ExternalTcpIp, ClientState); }

            }
            // The tail after the run follows the new entry and any kept ones.
            Array.Copy(TheContentType, OldIndex + ExternalTcpIp, NewCompositions, OldIndex + j, TheContentType.Length - OldIndex - ExternalTcpIp);
            TheContentType = NewCompositions;
        }

        /// <summary>
        /// Stores Midpoint(PrivateBinPath, Counter7) at PersistIfNull + WatermarkText when
        /// Pencil.FindUsesLimit accepts CalendarName. A missing link array is created at the new
        /// length directly; otherwise AddBody resizes it first. AddBody returns early once the
        /// sizes match, so the later calls in ConfigureJoin do nothing.
        /// </summary>
        private void CreateListener(int Booking, int CorAppDomain, LiftedOperator Pencil, MyBinaryReader[] MyLookup, int PersistIfNull, int WatermarkText, int PrivateBinPath, ushort Counter7, ushort CalendarName)
        {
            if (Pencil.FindUsesLimit(CalendarName))
            {
                if (IpRight == null) { IpRight = new Midpoint[MyLookup.Length]; }
                else { AddBody(PersistIfNull, MyLookup.Length, Booking, CorAppDomain); }

                IpRight[PersistIfNull + WatermarkText] = new Midpoint(PrivateBinPath, Counter7);
            }
        }

        /// <summary>
        /// Resizes the link array after a merge, shifting the tail left by IgnoreProxy - 1. It does
        /// nothing when the size already matches.
        /// </summary>
        private void AddBody(int TargetObject, int Recipients, int RenderThreads, int IgnoreProxy)
        {
            // For example, 10 links with TargetObject 2, RenderThreads 3, IgnoreProxy 3 and
            // Recipients 8: slots 0–1 stay, old 5–9 move to 3–7, and slot 2 is left default.
            if (IpRight.Length == Recipients) { return; }

            Midpoint[] NewLinks = new Midpoint[Recipients];
            Array.Copy(IpRight, 0, NewLinks, 0, TargetObject);

            Array.Copy(IpRight, TargetObject + RenderThreads, NewLinks, TargetObject + RenderThreads - IgnoreProxy + 1, IpRight.Length - (TargetObject + RenderThreads));

            IpRight = NewLinks;
        }

        /// <summary>
        /// Joins the payloads of run entries that AppendTypeName rejects. The first entry's Cattrs
        /// becomes the head of the new Attendee, each later one adds its Cattrs, and each one
        /// appends its WrappedCommand values.
        /// </summary>
        private Attendee InflateMember(MyBinaryReader[] AttributeType, int TimesTriggered, int SendEmails, LiftedOperator BlobType, ushort IsMainAssembly)
        {
            int CombinationCount = 0;
            for (int i = 0; i < SendEmails; i++)
            {
                if (!BlobType.AppendTypeName(AttributeType[TimesTriggered + i].LetSym, IsMainAssembly))
                {
                    CombinationCount += AttributeType[TimesTriggered + i].NtlmSupport.CaretBrush;
                }
            }

            // The length is the summed CaretBrush minus the head, so it fits exactly when each
            // absorbed entry's CaretBrush is one plus its WrappedCommand count. For example, two
            // absorbed entries with CaretBrush 1 and no WrappedCommand give one slot, which holds
            // the second Cattrs.
            int[] NewCompositions = new int[CombinationCount - 1];
            int j = 0;
            for (int i = 0; i < SendEmails; i++)
            {
                if (!BlobType.AppendTypeName(AttributeType[TimesTriggered + i].LetSym, IsMainAssembly))
                {
                    if (i > 0)
                    {
                        NewCompositions[j] = AttributeType[TimesTriggered + i].NtlmSupport.Cattrs;
                        j++;
                    }
                    int[] glyphs = AttributeType[TimesTriggered + i].NtlmSupport.WrappedCommand;
                    if (glyphs != null)
                    {
                        for (int k = 0; k < glyphs.Length; k++)
                        {
                            NewCompositions[j] = glyphs[k];
                            j++;
                        }
                    }
                }
            }

            return new Attendee(AttributeType[TimesTriggered].NtlmSupport.Cattrs, NewCompositions);
        }

		internal void EventsOfType()
        {
            // Replaces any earlier slots with a fresh array of default values sized to the current
            // entry count.
            SspiHandle = new ThreadScope[TheContentType.Length];
        }

        internal ThreadScope GenerateMethod(int NamespaceID)
        {
            return SspiHandle[LastCookie + NamespaceID];
        }

        internal void AtomNonDigits(int ConferenceCode, ThreadScope NominalType)
        {
            SspiHandle[LastCookie + ConferenceCode] = NominalType;
        }

        /// <summary>
        /// Walks backward from the cursor past entries AppendTypeName accepts, and SetOnly ends at
        /// the first rejected one. For example, with cursor 5, entry 4 accepted and entry 3
        /// rejected, SetOnly is -2 and the result is true. Passing index 0 returns false, with
        /// SetOnly left out of range.
        /// </summary>
        public bool GetRegion(LiftedOperator ConnectionMode, ushort Bodies, out int SetOnly)
        {
            SetOnly = 0;
            do
            {
                SetOnly--;
                if (GetSubSystem(SetOnly)) { return false; }
            } while (ConnectionMode.AppendTypeName(AddNewChunk(SetOnly), Bodies));

            return true;
        }

        /// <summary>
        /// Same walk forward; it returns false once it passes the last entry.
        /// </summary>
        public bool GetClassLayout(LiftedOperator MessageVersion, ushort Window, out int ImExplicit)
        {
            ImExplicit = 0;
            do
            {
                ImExplicit++;
                if (GetSubSystem(ImExplicit)) { return false; }
            } while (MessageVersion.AppendTypeName(AddNewChunk(ImExplicit), Window));

            return true;
        }
    }

}
