/*
 * Keeps a sequence of RefSym entries with a movable cursor, and lets callers read, replace, split
 * and merge entries at offsets relative to that cursor. WithTimeout steps forward and BuildCreator
 * steps backward, each moving the cursor to the pending position held in Initialize;
 * AcceptElements and GeoNearAs set up those passes. SendMail widens one entry into several and
 * EndOfWord1 folds a span into one. Each of them rebuilds the array and resizes the optional
 * LogHost side array to match. DoCompare allocates a separate MetadataSystem slot for each entry.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
   internal class CircularList
   {
      /// <summary>
      /// Cursor index into RefType; every offset passed to the accessors below is added to it.
      /// </summary>
      private int CaretBrush;
      private RefSym[] RefType;
      private DbImage[] RemainingSeats;
      private DbImage[] ClusterSizeCmd;
      private MetadataSystem[] Amazon;

      /// <summary>
      /// Per-entry LogHost values, null until AddJob first needs one; SendMail and EndOfWord1
      /// resize it to the new entry count.
      /// </summary>
      private LogHost[] SchedName;
		/// <summary>
		/// Position the cursor moves to on the next step; starting at 1, the first WithTimeout
		/// after AcceptElements lands on entry 1.
		/// </summary>
		private int Initialize = 1;

      public CircularList(RefSym[] WriteRole, DbImage[] DefaultRadius2, DbImage[] EndCount)
      {
         RefType = WriteRole;
         RemainingSeats = DefaultRadius2;
         ClusterSizeCmd = EndCount;
      }

		/// <summary>
		/// True while the cursor is before the end, so a forward pass can call WithTimeout until
		/// this fails.
		/// </summary>
		public bool SafeConvert()
		{
			return CaretBrush < JobKey;
		}
		/// <summary>
		/// Backward counterpart of SafeConvert: true while the cursor has not gone below entry 0.
		/// </summary>
		public bool SetSave()
		{
			return CaretBrush >= 0;
		}
		#region Macro
		internal void WithTimeout()
		{
			CaretBrush = Initialize;
			Initialize++;
		}

		internal void BuildCreator()
		{
			CaretBrush = Initialize;
			Initialize--;
		}

		internal void AcceptElements()
		{
			CaretBrush = 0;
			Initialize = 1;
		}

		/// <summary>
		/// Sets up a backward pass with the cursor on the last entry and the next step on the one
		/// before it; with 4 entries the cursor is 3 and Initialize is 2.
		/// </summary>
		internal void GeoNearAs()
		{
			CaretBrush = RefType.Length - 1;
			Initialize = CaretBrush - 1;
		}

		/// <summary>
		/// Puts the cursor one past the end, so SafeConvert reports false.
		/// </summary>
		internal void IsIntermediate()
		{
			CaretBrush = RefType.Length;
		}

		/// <summary>
		/// Raises the pending position to at least cursor plus the count and keeps it if it is
		/// already larger, so entries just inserted at the cursor are passed over by the next
		/// forward step.
		/// </summary>
		internal void CanBeEqual(int NewRangeStart)
		{
			int ni = CaretBrush + NewRangeStart;
			if (ni > Initialize)
			{
				Initialize = ni;
			}
		}
		#endregion



		public DbImage[] Translator
		{
			get { return RemainingSeats; }
		}

		public DbImage[] SupportedTypes
		{
			get { return ClusterSizeCmd; }
		}

      /// <summary>
      /// The bounds check uses CaretBrush + Venues.
      /// </summary>
      public LogHost LastLine(int Venues)
      {
         // A missing SchedName, a negative offset or a position past its end gives a default
         // LogHost, whose Contexts reads -1.
         if (SchedName == null || Venues < 0 || CaretBrush + Venues >= SchedName.Length)
            return new LogHost();

         return SchedName[CaretBrush + Venues];
      }
      public int JobKey
      {
         get
         {
            return RefType.Length;
         }
      }

      /// <summary>
      /// True when the offset points outside the entries; WriteMembers and WaitForCopy use it to
      /// stop scanning.
      /// </summary>
      internal bool TestOneDouble(int FloatProperty)
      {
         int Pos = CaretBrush + FloatProperty;
         return Pos < 0 || Pos >= JobKey;
      }

      internal ushort TestOrWithAll(int Unlucky)
      {
         return RefType[CaretBrush + Unlucky].NonMethod;
      }

      internal CorDebug TestBuildInfo(int TypeArgument)
      {
			return RefType[CaretBrush + TypeArgument].MultiplyRole;
      }

      internal void Release(int ParentControl, ushort InvokeMethod)
      {
         RefType[CaretBrush + ParentControl].NonMethod = InvokeMethod;
      }

      /// <summary>
      /// Replaces the entry at the offset with one entry per value. With 5 entries, cursor 1,
      /// offset 0 and three values, the result has 7 entries: entry 0 is kept, slots 1..3 are new,
      /// old entries 2..4 move to 4..6, and the pending position becomes 4.
      /// </summary>
      internal void SendMail(int OnlyFor, ushort[] FillColor)
      {
			CanBeEqual(FillColor.Length);
         RefSym[] o = new RefSym[RefType.Length + FillColor.Length - 1];
         System.Array.Copy(RefType, 0, o, 0, CaretBrush + OnlyFor);
         RefSym cp = RefType[CaretBrush + OnlyFor];
         // Each new entry takes TestCreation(i) of the replaced entry's MultiplyRole only when its
         // TraceOutput equals the number of values; otherwise each new entry gets 0.
         bool ctu = cp.MultiplyRole.TraceOutput == FillColor.Length;
         for (int i = 0; i < FillColor.Length; i++)
         {
            if (ctu)
            {
               o[CaretBrush + OnlyFor + i] = new RefSym(FillColor[i], cp.MultiplyRole.TestCreation(i));
            }
            else
            {
               o[CaretBrush + OnlyFor + i] = new RefSym(FillColor[i], 0);
            }
         }
         System.Array.Copy(RefType, CaretBrush + OnlyFor + 1, o, CaretBrush + OnlyFor + FillColor.Length, RefType.Length - (CaretBrush + OnlyFor) - 1);
         RefType = o;

         if (SchedName != null)
         {
            LogHost[] l = new LogHost[SchedName.Length + FillColor.Length - 1];
            System.Array.Copy(SchedName, 0, l, 0, CaretBrush + OnlyFor);
            for (int i = 0; i < FillColor.Length; i++)
            {
               // Each new slot copies the LogHost of the replaced entry.
               l[CaretBrush + OnlyFor + i] = SchedName[CaretBrush + OnlyFor];
            }
            System.Array.Copy(SchedName, CaretBrush + OnlyFor + 1, l, CaretBrush + OnlyFor + FillColor.Length, SchedName.Length - (CaretBrush + OnlyFor) - 1);
            SchedName = l;
         }
      }

      /// <summary>
      /// Folds ConnectionId entries starting at the offset into one entry built from LockStatistics
      /// and GetBlendOp. The entries in the span for which ComboBox.CreateLogger returns true are
      /// kept right after it. The new array is IdentifierType - 1 shorter, so the copies fill it
      /// exactly only when ConnectionId - IdentifierType entries are kept.
      /// </summary>
      internal void EndOfWord1(int Street, int ConnectionId, int IdentifierType, ushort LockStatistics, BrowserContext ComboBox, ushort ExceptionText)
      {
         RefSym[] ps = new RefSym[RefType.Length - IdentifierType + 1];
         int O = CaretBrush + Street;
         System.Array.Copy(RefType, 0, ps, 0, O);
         ps[O] = new RefSym(LockStatistics, GetBlendOp(RefType, O, ConnectionId, ComboBox, ExceptionText));
         int Previous = 1;
         int BackupCount = 0;
         ushort bU = RefType[O].NonMethod;
         // BackupCount counts the entries folded so far and bU holds the last folded value, so
         // each kept entry can record how many folded entries precede it.
         if (ConnectionId > IdentifierType)
         {
            for (int i = 1; i < ConnectionId; i++)
            {
               ushort x = RefType[O + i].NonMethod;
               if (!ComboBox.CreateLogger(x, ExceptionText))
               {
                  BackupCount++;
                  bU = x;
                  continue;
               }
               ps[O + Previous] = RefType[O + i];
               AddJob(ConnectionId, IdentifierType, ComboBox, ps, O, Previous, BackupCount, bU, x);
               Previous++;
            }

            if (SchedName != null)
               GetPart(O, ps.Length, ConnectionId, IdentifierType);
         }
         else
         {
            // Here the whole span becomes one entry. The entry after the span gets a LogHost of
            // IdentifierType - 1 with the first entry's value, if AddJob's test accepts that
            // entry.
            if (O + ConnectionId < RefType.Length)
            {
               ushort x = RefType[O + ConnectionId].NonMethod;
               AddJob(ConnectionId, IdentifierType, ComboBox, ps, O, 1, IdentifierType - 1, bU, x);
            }
            if (SchedName != null)
               GetPart(O, ps.Length, ConnectionId, IdentifierType);
         }
         System.Array.Copy(RefType, O + ConnectionId, ps, O + Previous, RefType.Length - O - ConnectionId);
         RefType = ps;
      }

      /// <summary>
      /// Records a LogHost for the output slot only when GetLocalCount accepts the value. On first
      /// use it creates SchedName at the output length; otherwise it resizes SchedName through
      /// GetPart.
      /// </summary>
      private void AddJob(int SerializeJson, int IsAggregate, BrowserContext CurrentRuleSet, RefSym[] IgnoreAreaUrl, int CurrentExtents, int Indices, int TryBlock, ushort IsSpecialName, ushort ValueProvider)
      {
         if (CurrentRuleSet.GetLocalCount(ValueProvider))
         {
            if (SchedName == null)
            {
               SchedName = new LogHost[IgnoreAreaUrl.Length];
            }
            else
            {
               GetPart(CurrentExtents, IgnoreAreaUrl.Length, SerializeJson, IsAggregate);
            }
            SchedName[CurrentExtents + Indices] = new LogHost(TryBlock, IsSpecialName);
         }
      }

      /// <summary>
      /// Resizes SchedName to CurrentKey, shifting the tail left by UseProperties - 1. Does nothing
      /// when the size already matches.
      /// </summary>
      private void GetPart(int ILRange, int CurrentKey, int Capped, int UseProperties)
      {
         if (SchedName.Length == CurrentKey)
            return;

         // With 10 slots, ILRange 2, Capped 3, UseProperties 3 and CurrentKey 8, slots 0..1 stay,
         // old slots 5..9 move to 3..7, and slot 2 is left default for the merged entry.
         LogHost[] prevComp = new LogHost[CurrentKey];
         System.Array.Copy(SchedName, 0, prevComp, 0, ILRange);
         System.Array.Copy(SchedName, ILRange + Capped, prevComp, ILRange + Capped - UseProperties + 1, SchedName.Length - (ILRange + Capped));
         SchedName = prevComp;
      }

      /// <summary>
      /// Combines the MultiplyRole data of the span entries for which CreateLogger returns false.
      /// The head value is the first entry's JavaLegacy. From the entry at i = 0 the list gets only
      /// its GetCache values; from each later entry it gets JavaLegacy followed by its GetCache
      /// values. The list is sized to the TraceOutput sum minus one.
      /// </summary>
      private CorDebug GetBlendOp(RefSym[] PapePolicies, int IsExpando, int ADouble, BrowserContext CurrentSize, ushort SelectionStart)
      {
         int tco = 0;
         for (int i = 0; i < ADouble; i++)
         {
            if (!CurrentSize.CreateLogger(PapePolicies[IsExpando + i].NonMethod, SelectionStart))
            {
               tco += PapePolicies[IsExpando + i].MultiplyRole.TraceOutput;
            }
         }

         int[] o = new int[tco - 1];
         int cnt = 0;

         for (int i = 0; i < ADouble; i++)
         {
            if (!CurrentSize.CreateLogger(PapePolicies[IsExpando + i].NonMethod, SelectionStart))
            {
               if (i > 0)
               {
                  o[cnt] = PapePolicies[IsExpando + i].MultiplyRole.JavaLegacy;
                  cnt++;
               }
               int[] s = PapePolicies[IsExpando + i].MultiplyRole.GetCache;
               if (s != null)
               {
                  for (int j = 0; j < s.Length; j++)
                  {
                     o[cnt] = s[j];
                     cnt++;
                  }
               }
            }
         }
         return new CorDebug(PapePolicies[IsExpando].MultiplyRole.JavaLegacy, o);
      }

      /// <summary>
      /// Sized to the current entry count; SendMail and EndOfWord1 do not resize it.
      /// </summary>
      internal void DoCompare()
      {
         Amazon = new MetadataSystem[RefType.Length];
      }

      internal MetadataSystem SetAuthor(int Passives)
      {
         return Amazon[CaretBrush + Passives];
      }

      internal void StartPeek(int LineTotal, MetadataSystem JobStoreType)
      {
         Amazon[CaretBrush + LineTotal] = JobStoreType;
      }

      /// <summary>
      /// Steps backward from the cursor while CreateLogger returns true. It yields the negative
      /// offset of the first entry where it returns false, or returns false once the start is
      /// passed.
      /// </summary>
      public bool WriteMembers(BrowserContext TestClient, ushort UrlPath, out int Factories)
      {
         Factories = 0;
         do
         {
            Factories--;
            if (TestOneDouble(Factories))
            {
               return false;
            }
         } while (TestClient.CreateLogger(TestOrWithAll(Factories), UrlPath));

         return true;
      }

      /// <summary>
      /// Forward counterpart of WriteMembers: it tries offsets 1, 2 and so on until CreateLogger
      /// returns false or the end is passed.
      /// </summary>
      public bool WaitForCopy(BrowserContext TabStrip, ushort DownVotes, out int TypeUnderTest)
      {
         TypeUnderTest = 0;
         do
         {
            TypeUnderTest++;
            if (TestOneDouble(TypeUnderTest))
            {
               return false;
            }
         } while (TabStrip.CreateLogger(TestOrWithAll(TypeUnderTest), DownVotes));
         return true;
      }
   }
}
