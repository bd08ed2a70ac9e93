/*
 * Records where each numbered object starts and writes the cross-reference data for those objects,
 * either as a plain text table or as a binary stream object, followed by the trailer and the
 * startxref/EOF lines. Object numbers are 1-based positions in OnSave: numbers are reserved first
 * with a placeholder address of -1 and filled in later by VisitField or TypedCreate. Both writers
 * stop with an internal error if any placeholder is still there. Both store the output position in
 * startxref, which LookupBlock then prints, so LookupBlock must run after them.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class V1Loader : ChildClass
    {
        private List<LocationsBag> OnSave;
        private long startxref;

        internal V1Loader()
        {
            OnSave = new List<LocationsBag>();
        }

        internal int DestroyIcon()
        {
            // The new entry's number equals the count after adding: with four entries, this
            // reserves and returns 5.
            OnSave.Add(new LocationsBag(-1)); //We dont know the actual address, so we'll just add dummy data.
            return OnSave.Count;
        }

        internal int DoSearch(int Int32Property)
        {
            if (Int32Property <= 0) return -1;
            int Result = OnSave.Count;
            for (int i = 0; i < Int32Property; i++) OnSave.Add(new LocationsBag(-1)); //We dont know the actual address, so we'll just add dummy data.
            // Reserves a run of numbers and returns the first: with 5 entries, reserving 3 adds 6,
            // 7 and 8 and returns 6; zero or a negative count reserves nothing and returns -1.
            return Result + 1;
        }

        internal void VisitField(int DeclaredKeys, NullResolver InitialCatalog)
        {
            // Object numbers are 1-based, so number n is stored at index n-1; the current output
            // position becomes the object's address.
            OnSave[DeclaredKeys - 1] = new LocationsBag(InitialCatalog.Iterators);
        }

        internal void TypedCreate(int UniqueId, int CurrentDomain, int WaitingForLock)
        {
            OnSave[UniqueId - 1] = new LocationsBag(CurrentDomain, (byte)WaitingForLock);
        }

        public long SelectionBrush
        {
            get { return startxref; }
        }

        public int AfterRequest
        {
            get { return OnSave.Count; }
        }

        internal void FindMethod(NullResolver RegexType)
        {
            startxref = RegexType.Iterators;

            // Generation zero and "n" for in-use; with the 10-digit address, e.g. 1234 becomes
            // "0000001234 00000 n ".
            string s = " 00000 n ";

            TextAnchor.Annotation(RegexType, ManualQueue.MapField(TPdfToken.XRef));
            // The count covers object 0 as well, so 7 reserved objects give "0 8".
            TextAnchor.Annotation(RegexType, "0 " + (OnSave.Count + 1).ToString(CultureInfo.InvariantCulture));
            int c = OnSave.Count;

            //Adds a first free entry to the xref.
            TextAnchor.Annotation(RegexType, "0000000000 65535 f ");

            for (int i = 0; i < c; i++)
            {
                // An address still at -1 means a reserved number was never filled in.
                if (OnSave[i].UsingAliases < 0) PdfMessages.ThrowException(PdfErr.ErrInternal);
                TextAnchor.Annotation(RegexType, OnSave[i].UsingAliases.ToString("0000000000", CultureInfo.InvariantCulture) + s);
            }
        }

        internal void GetInterfaces(NullResolver CurrentResults, bool Repository, int IsPublic, int TooltipText, string IsGeneral)
        {
            startxref = CurrentResults.Iterators;

            // Reserves a number for this stream object itself, so its own entry is among those
            // listed.
            int TrailerNumber = DestroyIcon();

			PngSerializer.OpenWriteAsync(this, CurrentResults, TrailerNumber);
			PropertyNode.PostFile(CurrentResults);
			PropertyNode.HasInterfaces(CurrentResults, TPdfToken.TypeName, TPdfToken.XRefName); //No filters on xref.
			// The 1 added to AfterRequest counts object 0 in Size.
			FloatConstant.RemoveField(CurrentResults, this, 1, IsPublic, TooltipText, IsGeneral);

			// The /W array becomes [1 N 1]: one type byte, N address bytes, one byte from
			// LineNumberSize.
			int ByteCount = UnsetPrelight();
			PropertyNode.ItemQuestion3(CurrentResults, TPdfToken.WName, ManualQueue.MapField(TPdfToken.OpenArray) + "1 " + ByteCount.ToString(CultureInfo.InvariantCulture) + " 1" + ManualQueue.MapField(TPdfToken.CloseArray));

			byte[] MaxChildCount = SetSelected(Repository, ByteCount);

			PropertyNode.SwitchTo(CurrentResults, TPdfToken.LengthName, MaxChildCount.Length);
            if (Repository) OpenIdLogin.Array2(CurrentResults);

			PropertyNode.CreateMatch(CurrentResults);
			OpenIdLogin.Overflow(CurrentResults);

            // NumPages is restored in the finally block, so it is set back even if NotSupported
            // throws.
            bool BadFileNumPages = CurrentResults.NumPages;
            try
            {
                CurrentResults.NumPages = false; //Do not count the xref in the number of pages, because the header was already written.
                CurrentResults.NotSupported(MaxChildCount);
            }
            finally
            {
                CurrentResults.NumPages = BadFileNumPages;
            }

            OpenIdLogin.RenderTile(CurrentResults);

			PngSerializer.WithSchedule(CurrentResults);
			FloatConstant.LookupBlock(CurrentResults, this);
        }

        private int UnsetPrelight()
        {
            // Searches backwards for the last entry with RpAssociations clear and sizes the
            // address field from its address; when there is none, 2 bytes are used.
            for (int i = OnSave.Count - 1; i >= 0; i--)
            {
                if (!OnSave[i].RpAssociations)
                    return CombinedAsset(OnSave[i].UsingAliases);
            }
            return 2;
        }

        private int CombinedAsset(long FidOrder)
        {
            // Address 300 needs 2 bytes, 70000 needs 4, and 5000000000 needs 8.
            if (FidOrder < 65535L) return 2;
            if (FidOrder < 4294967295L) return 4;
            return 8;
        }

        private byte[] SetSelected(bool HasFile, int PurgingStorage)
        {
            if (HasFile) return SetDisplayName(PurgingStorage);
            return CheckBuffer(PurgingStorage);
        }

        private byte[] CheckBuffer(int Variables)
        {
            using (MemoryStream Xref = new MemoryStream())
            {
                // The leading Variables+2 zero bytes form the entry for object 0: type 0, a zero
                // address and a zero last byte.
                for (int i = 0; i < Variables + 2; i++)
                    Xref.WriteByte(0);
                int count = OnSave.Count;
                for (int i = 0; i < count; i++)
                {
                    if (OnSave[i].UsingAliases < 0) PdfMessages.ThrowException(PdfErr.ErrInternal);
                    // Entries with RpAssociations set are written with type 2, all others with
                    // type 1.
                    if (OnSave[i].RpAssociations)
                        Xref.WriteByte(2);
                    else
                        Xref.WriteByte(1);
                    // For a width of 2, address 300 gives bytes 01 2C, so the full entry is 01,
                    // 01, 2C, followed by the LineNumberSize byte.
                    Xref.Write(Create(OnSave[i].UsingAliases, Variables), 0, Variables);
                    Xref.WriteByte(OnSave[i].LineNumberSize);
                }
                return Xref.ToArray();
            }
        }

        private byte[] SetDisplayName(int Exponent)
        {
            // One-byte buffer reused for each entry's LineNumberSize, so no new array is made per
            // entry.
            byte[] ZeroBytes = new byte[1];
            byte[] OneByte = new byte[1];
            OneByte[0] = 1;
            byte[] Two = new byte[1];
            Two[0] = 2;
			using (CorMethodAttr Zlib = new CorMethodAttr())
			using (MemoryStream Xref = new MemoryStream())
			{
                // Builds the same entry bytes as CheckBuffer, but sends them through the
                // CorMethodAttr object; PopLast must run before ToArray so that all of its output
                // is in Xref.
                Zlib.ManyToOne();
				int count = OnSave.Count;
                Zlib.DwordDivMod(new byte[Exponent + 2], 0, Xref);
				for (int i = 0; i < count; i++)
				{
					if (OnSave[i].UsingAliases < 0) PdfMessages.ThrowException(PdfErr.ErrInternal);
                    if (OnSave[i].RpAssociations)
                    {
                        Zlib.DeleteJobs(Two, 0, 1, Xref);
                    }
                    else
                    {
                        Zlib.DeleteJobs(OneByte, 0, 1, Xref);
                    }
                    Zlib.DeleteJobs(Create(OnSave[i].UsingAliases, Exponent), 0, Exponent, Xref);
					ZeroBytes[0] = OnSave[i].LineNumberSize;
				    Zlib.DeleteJobs(ZeroBytes, 0, 1, Xref);
				}

                Zlib.PopLast(Xref);
                return Xref.ToArray();
			}

        }

        private byte[] Create(long SeatInfoId, int Permanant)
        {
            byte[] Ret = new byte[Permanant];
            for (int i = 0; i < Permanant; i++)
            {
                // Writes the low Permanant bytes of the value, most significant first: 0x012C with
                // 2 gives [0x01, 0x2C]; higher bytes are dropped.
                Ret[Permanant - i - 1] = (byte)(SeatInfoId >> (i * 8));
            }
            return Ret;
        }
    }

    internal static class FloatConstant
    {
        internal static void EndFile(NullResolver NumberReturned, V1Loader PipelineItems, int Packages, int Subscriptions, string SubName)
		{
			TextAnchor.Annotation(NumberReturned, ManualQueue.MapField(TPdfToken.Trailer));
			PropertyNode.PostFile(NumberReturned);

			// The same fields are used in the xref-stream dictionary, so the classic trailer and
			// the stream dictionary match.
			RemoveField(NumberReturned, PipelineItems, 1, Packages, Subscriptions, SubName);

			PropertyNode.CreateMatch(NumberReturned);

			LookupBlock(NumberReturned, PipelineItems);
        }

        public static void RemoveField(NullResolver TheBool2, V1Loader MimeType, int Remaining, int UndoPrimitives, int TypeIsArray, string HasRows)
        {
            PropertyNode.SwitchTo(TheBool2, TPdfToken.SizeName, MimeType.AfterRequest + Remaining);

            PropertyNode.ItemQuestion3(TheBool2, TPdfToken.RootName, PngSerializer.GetString(UndoPrimitives));
            PropertyNode.ItemQuestion3(TheBool2, TPdfToken.InfoName, PngSerializer.GetString(TypeIsArray));

            // Both ID entries are the same HasRows string.
            PropertyNode.ItemQuestion3(TheBool2, TPdfToken.IDName, ManualQueue.MapField(TPdfToken.OpenArray) + HasRows + " " + HasRows + ManualQueue.MapField(TPdfToken.CloseArray));
        }

        public static void LookupBlock(NullResolver IsValueType, V1Loader Plugin)
        {
            TextAnchor.Annotation(IsValueType, ManualQueue.MapField(TPdfToken.StartXRef));
            // Prints the position saved by FindMethod or GetInterfaces; before either has run it
            // prints 0.
            TextAnchor.Annotation(IsValueType, Plugin.SelectionBrush.ToString(CultureInfo.InvariantCulture));
            TextAnchor.Annotation(IsValueType, ManualQueue.MapField(TPdfToken.Eof));
        }

		public static System.Guid SaveToMemory()
        {
            System.Guid g = System.Guid.NewGuid();
			return g;
        }

		public static string GenTestForInts(System.Guid Culture)
		{
			byte[] fzo = Culture.ToByteArray();
			// Converts the GUID's 16 bytes with Publicize.ReadMemory.
			return Publicize.ReadMemory(fzo, true);
		}


    }

    internal struct OneController
    {
        public readonly int LastName;
        public readonly long IsFrozen;

        public OneController(int BaseAdress, long NoMatches)
        {
            LastName = BaseAdress;
            IsFrozen = NoMatches;
        }
    }

    internal struct CV_integral
    {
        public string[] CsDemo1;
        public int InlineI;

        public CV_integral(string[] AllValues, int IsCLSCompliant)
        {
            CsDemo1 = AllValues;
            InlineI = IsCLSCompliant;
        }

        internal static FlexCel.Core.TUIFontStyle AppendResults(int IsCSSHack)
        {
            FlexCel.Core.TUIFontStyle Result = FlexCel.Core.TUIFontStyle.Regular;

            // Each bit is tested on its own: 262144 gives Bold, 64 gives Italic, 262208 gives
            // both, and anything else gives Regular.
            if ((IsCSSHack & 262144) != 0) Result = Result | FlexCel.Core.TUIFontStyle.Bold;
            if ((IsCSSHack & 64) != 0) Result = Result | FlexCel.Core.TUIFontStyle.Italic;

            return Result;
        }
    }

    internal class Instance2 : System.IComparable
    {
        internal int Successors;
        internal int LastWord;
        internal Instance2(int CryptoKeyStore, int GrandChildInt) { Successors = CryptoKeyStore; LastWord = GrandChildInt; }

        public int CompareTo(object Operation)
        {
            Instance2 _Op = Operation as Instance2;
            // Any object that is not an Instance2, null included, is treated as larger, so -1 is
            // returned.
            if (_Op == null) return -1;
            // Ordering uses Successors alone, so two items with equal Successors but different
            // LastWord compare as equal.
            return Successors.CompareTo(_Op.Successors);
        }
    }

    internal class CV_LABEL_TYPE : System.IComparable
    {
        internal uint NotEqualValues;
        internal uint MethodDefOrRef;
        internal uint CorType;
        internal uint RemoteUrl;
        internal uint ThrowOnStart;

        internal CV_LABEL_TYPE(uint QueryOperators, uint DateProperty, uint RawOptions, uint SkipLockedRows, uint ZoomToWindow)
        {
            NotEqualValues = QueryOperators;
            MethodDefOrRef = DateProperty;
            CorType = RawOptions;
            RemoteUrl = SkipLockedRows;
            ThrowOnStart = ZoomToWindow;
        }

        public int CompareTo(object Highlight)
        {
            CV_LABEL_TYPE HighLight = Highlight as CV_LABEL_TYPE;
            if (HighLight == null) return -1;
            // Only MethodDefOrRef is compared; the other four fields do not affect sorting or
            // searching.
            return MethodDefOrRef.CompareTo(HighLight.MethodDefOrRef);
        }
    }

    internal sealed class JsonPosition : System.Collections.Generic.Dictionary<int, int>
    {
    }

    internal sealed class ToUnixTime : System.Collections.Generic.Dictionary<uint, int>
    {
    }

    internal class DataBag : List<char>
    {
        /// <summary>
        /// The new list starts with a copy of the given characters, in the order the collection
        /// returns them.
        /// </summary>
        internal DataBag(ICollection<char> YOffset)
            : base(YOffset)
        {
        }
    }
}
