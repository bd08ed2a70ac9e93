/*
 * Models one named entry that is either built-in, with a type number in Alignment2 (0 or higher)
 * and an optional level, or custom, with Alignment2 at -1, and handles its name checks and binary
 * output. Entries come from the factory methods or are parsed from a record buffer, and every name
 * path runs through ChangeColor's rules. ScrollDown writes a main record with header id 659 and,
 * when the type is above 9 or extra bytes are held, an extension record through CheckSwitch.
 * ChannelGetter and LengthWorks report the sizes of those writes, so the two must change together.
 * CompareTo orders entries by name, ignoring case.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using FlexCel.Core;
using FlexCel.Utils;
using System.Numerics;

#pragma warning disable 162,219      // Disable assigned but value never used and unreachable code.

namespace FlexCel.XlsAdapter
{
#region FormatInfo
   internal class AuthInfo : LogOnModel, IComparable
   {
      #region Variables
      private string Accents;
      internal int SelectMeeting;
      internal int Alignment2;

      internal int HasNothing;

      /// <summary>
      /// Together with ParameterValue and the built-in flag, this is packed into the low byte of
      /// the extension record's flags word.
      /// </summary>
      internal bool FireMethod;
      internal bool ParameterValue;
      private TStyleCategory DriverDelegate;
      /// <summary>
      /// Raw extra bytes that are copied after the name in the extension record; when this is null,
      /// 4 zero bytes are written instead.
      /// </summary>
      internal byte[] FileExtension;
      /// <summary>
      /// When set, the entry is skipped entirely by ScrollDown and counts as 0 bytes in both size
      /// methods.
      /// </summary>
      internal bool JobFiles;

      internal InputMessage WelcomeMessage; 
      #endregion

      #region Constructor
      internal AuthInfo(string CanAccept, int String3, int SignUpCommand,int ExtentHeight, bool TestDatabase, bool HttpSession, TStyleCategory HadErrors)
      {
                Accents = CutRange(CanAccept);
         SelectMeeting = String3;
         Alignment2 = SignUpCommand;
                HasNothing = ExtentHeight;
         FireMethod = TestDatabase;
         ParameterValue = HttpSession;
         DriverDelegate = HadErrors;
      } 

      internal AuthInfo(int IsGuid, byte[] HasScopes, XmlMockAdapter StartMode, System.Text.Encoding OriginalString)
      {
         // Only the low 12 bits of the value at offset 0 form the id, and StartMode may then remap
         // it.
         SelectMeeting = FlexCel.Core.Preferences.CreateField(HasScopes, 0) & 0xFFF;
         if (StartMode != null) SelectMeeting = StartMode.PrintMessage(SelectMeeting);

          // Bit 0x80 of byte 1 marks a built-in entry. Bytes 2 and 3 are then its type and level,
          // and the name is derived from them, not read.
          if ((HasScopes[1] & 0x80) != 0)
         {
            Alignment2 = HasScopes[2];
            HasNothing = HasScopes[3];

            // A level byte of 0xFF means no level, but the raw byte is still used to build the
            // name on the next line.
            if (HasNothing == 0xFF) HasNothing = -1;
               Accents = FatalException.MarkAsInvalid(HasScopes[2], HasScopes[3]);
         }
         else
         {
            Alignment2 = -1;
            HasNothing = -1;

            // A custom name is read from offset 2, with the given encoding when there is one or
            // through AssertSet otherwise.
            if (OriginalString != null)
            {
               Accents = JsonMessage.SetRole(false, HasScopes, 2, OriginalString);
            }
            else
            {
               String Name;
               long MaxLength;
               JsonMessage.AssertSet(true, HasScopes, 2, false, 0, out Name, out MaxLength);
               Accents = Name;
            }
         }
      } 

      internal void IsDigit1(GenClass RegistrantName)
      {

         // This is an exact, case-sensitive comparison, while the owning dictionary looks names up
         // ignoring case.
         if (Accents != RegistrantName.Sprites) return;         

         FireMethod = RegistrantName.Reputation;
         ParameterValue = RegistrantName.FixedInstances;
         DriverDelegate = RegistrantName.ArrivalTime;

         // Without NewAction the entry becomes custom (Alignment2 -1), which also turns off
         // RetryToolTip and IsElement.
         if (RegistrantName.NewAction)
            Alignment2 = RegistrantName.LastCheckpoint;
         else
            Alignment2 = -1;

         FileExtension = RegistrantName.NeedDetail;
      } 
      #endregion

      #region Properties

      [Keep]
      internal string Name
      {
         get { return Accents; }
         // CutRange is called only to throw on an invalid name; its result is discarded, and the
         // stored string is the value as given.
         set { CutRange(value); Accents = value;}
      }

      internal void Generate(WhereChildA Localities)
      {
         InputMessage.AddStatement(ref WelcomeMessage, Localities);
      }

      internal int PostField
      {
         // Maps "no level" (-1) to 255; a level of 3 stays 3.
         get { return (HasNothing >= 0) ? HasNothing : 255;}
      }

      #endregion

      #region Static Methods
      internal static AuthInfo AppendRow(int SortDirection, int SpaWaxing, int NullableGuid)
      {
         // The built-in name comes from the type and level, for example type 1 with level 0, and
         // the category comes from the type.
         return new AuthInfo(FatalException.MarkAsInvalid((byte)SortDirection, NullableGuid), SpaWaxing, SortDirection, NullableGuid, false, false, FatalException.OpenReadAsync(SortDirection));
      }

      internal static AuthInfo GetStackDepth(string DomainWildcard, int DebugMessages, bool SelectedNodes)
      {            
         return new AuthInfo(DomainWildcard, DebugMessages, -1, -1, SelectedNodes, false, TStyleCategory.Custom);
      }

      internal static AuthInfo StringLength(string ShowVersion, int SUCCEEDED, int FooValueBar, int ABoolean, bool AddressLine1, bool OptionalValue)
      {
         TStyleCategory aSC = FatalException.OpenReadAsync(FooValueBar);
         return new AuthInfo(GetCreator(FooValueBar, ShowVersion, ABoolean), SUCCEEDED, FooValueBar, ABoolean, AddressLine1, OptionalValue, aSC);
      }
        #endregion

      #region Static Helpers

        internal static string CutRange(string EnumProperty)
        {
            FlxErr ErrorCode;
            object[] Args;
            string Result = ChangeColor(EnumProperty, out ErrorCode, out Args);
            if (Result == null)
            {
                FlxMessages.ThrowException(ErrorCode, Args);
            }

            return Result;
        }

        internal static string DoSerialize(string OnMissing)
        {
            FlxErr ErrorCode;
            object[] Args;

            return ChangeColor(OnMissing, out ErrorCode, out Args);
        }

        internal static string ChangeColor(string IsMain, out FlxErr ShippingCode, out object[] ActivityType)
        {
            ActivityType = null;

            if (IsMain == null)
            {
                ShippingCode = FlxErr.ErrInvalidEmptyName;
                return null;
            }
            
            // TestBsonMinKey requires a length of 1, so with a length of 0 it is false and every
            // empty string is rejected here.
            if (IsMain.Length == 0 && !TestBsonMinKey(IsMain))
            {
                ShippingCode = FlxErr.ErrInvalidEmptyName;
                return null;
            }

            if (IsMain.Length > 255)
            {
                ShippingCode = FlxErr.ErrNameTooLong;
                ActivityType = new object[]{255};
                return null;
            }

            // ErrInternal is only a placeholder, because callers read ShippingCode only when the
            // result is null.
            ShippingCode = FlxErr.ErrInternal;
            return IsMain;
        }

        private static bool TestBsonMinKey(string JoinVariable)
        {
            return JoinVariable.Length == 1 && JoinVariable[0] < 32;
        } 
        #endregion

    #endregion

    protected override LogOnModel BuildList(CoreTick PrefixString)
        {
            // MemberwiseClone is shallow, so the clone shares the FileExtension array and the
            // WelcomeMessage reference with this entry.
            return (AuthInfo)MemberwiseClone();
        }

        #region Write to file
        internal override int CuisinesGerman
        {
            get { return 659; }
        }

        internal bool RetryToolTip
        {
            get
            {
                // Only types 0 through 9 take the short built-in form; a type of 10 is written by
                // name and also triggers the extension record.
                return Alignment2 >= 0 && Alignment2 <= 9;
            }
        }

        internal static string GetCreator(int ContentToShow, string UpdatedTime, int ServerVersion)
        {
            // A non-negative type always wins over the supplied name, so built-in entries can't
            // carry a custom name.
            return (ContentToShow >= 0) ? FatalException.MarkAsInvalid((byte)ContentToShow, ServerVersion) : UpdatedTime;
        }

        internal override void ScrollDown(MongoUtils ToDoSynonym, CV_PMFR32_NVMA OPIdentifier, int LoginLinkText)
        {          
            if (JobFiles) return;                        
            
            ToDoSynonym.Diamond(659, (ushort)AsClose());            

            // The id is mapped through OPIdentifier's table before it is written; bit 0x8000 of
            // the same word marks the short built-in form.
            int Font1 = OPIdentifier.TotalFileSize[SelectMeeting];
            ObjChain3.CompareSelect(Font1);

            int Base0 = RetryToolTip ? 0x8000 : 0;
            ToDoSynonym.Extract((ushort)(Font1 | Base0));
            
            if (RetryToolTip)
            {
                ushort Algorithm = RetryToolTip ? (ushort)Alignment2 : (ushort)0xFFFF;
                // The high byte carries the level only for types 1 and 2 and is 0xFF otherwise;
                // for example, type 1 level 3 gives 0x0301 and type 0 gives 0xFF00.
                if (Alignment2 == 1 || Alignment2 == 2)
                    Algorithm |= (ushort)(PostField << 8);
                else
                    Algorithm |= 0xFF00;

                ToDoSynonym.Extract(Algorithm);
            }
            else
            {
                // A custom entry writes its name through TypeSearchMode; the buffer is sized by
                // SiteNameStatic, which AsClose also uses, so the header size matches.
                TypeSearchMode ParameterDelegate = new TypeSearchMode(ToolBoxPad.TooBig, Accents, (TRTFRun[])null, false); 
                byte[] Flags = new byte[ParameterDelegate.SiteNameStatic()];
                ParameterDelegate.RequestAsync(Flags, 0, true);
                ToDoSynonym.HasCondition(Flags, Flags.Length);
            }

            if (Existing) CheckSwitch(ToDoSynonym);
        }

        internal bool Existing
        {
            get {return Alignment2 > 9 || FileExtension != null;}
        }

        private void CheckSwitch(MongoUtils RootUrl)
        {
            // The declared size must equal the bytes written below: the id word (2), 10 zero
            // bytes, three words (6) and the name, plus the extra bytes or 4 zeros. That gives 18
            // plus the name bytes plus the tail, as CatchToken computes.
            RootUrl.Diamond(2194, (ushort)CatchToken);            
            
            RootUrl.Extract(2194);

            RootUrl.HasCondition(new byte[10], 10);

            // The low byte holds the packed boolean flags and the high byte holds the category.
            RootUrl.Extract((ushort)(FlexCel.Core.Preferences.AddDependency(new [] {IsElement(), FireMethod, ParameterValue}) | (byte)DriverDelegate << 8));
            RootUrl.Extract((ushort)(Alignment2 | PostField << 8));
            byte[] FontName = System.Text.Encoding.Unicode.GetBytes(Accents);
            // The length is written in UTF-16 characters, so the byte count is halved; for
            // example, "Good" is 8 bytes and written as 4.
            RootUrl.Extract((ushort)(FontName.Length/2));
            RootUrl.HasCondition(FontName, FontName.Length);
            if (FileExtension != null) RootUrl.HasCondition(FileExtension, FileExtension.Length);
            else RootUrl.CalculateSize(new byte[4], 0, 4);
        }

        internal int IsDefaultPort
        {
            // Adds the 4-byte header (id and size) that comes before the extension record.
            get {return CatchToken + 4;}
        }

        internal int CatchToken
        {
            get
            {
                int SignList = (FileExtension == null) ? 4 : FileExtension.Length;
                int TestBefore = System.Text.Encoding.Unicode.GetByteCount(Accents);
                // For example, a 4-character name with no extra bytes gives 18 + 8 + 4 = 30.
                return 18 /*MIN SIZE*/ + TestBefore + SignList;  
            }
        }

        private int AsClose()
        {            
            // A built-in entry's payload is two words: the id word and the type/level word.
            if (RetryToolTip) return 4;

            TypeSearchMode Description = new TypeSearchMode(ToolBoxPad.TooBig, Accents, (TRTFRun[])null, false);
            // That is 2 for the id word written first in ScrollDown, plus the serialized name that
            // follows it.
            return 2/*Name Length short int*/ + Description.SiteNameStatic();
        }

        internal override int ChannelGetter()
        {
            if (JobFiles) return 0;

            // Total bytes including headers: the main record's 4-byte header plus the extension
            // record with its own header. For example, a built-in type 3 with no extra bytes gives
            // 4 + 4 = 8.
            return AsClose() + 4/*TdpType*/ + (Existing? IsDefaultPort : 0);
        }

        internal override int LengthWorks()
        {
            if (JobFiles) return 0;
            // Same as ChannelGetter but without either record header; the built-in type 3 example
            // gives 4.
            return AsClose() + (Existing? CatchToken : 0);//Rec4 size
        }
        #endregion

        #region IComparable Members

        public int CompareTo(object StringC)
        {
            AuthInfo Info = StringC as AuthInfo;
            // Anything that is not an AuthInfo, null included, sorts before this entry.
            if (Info == null) return 1;
            return string.Compare(this.Name, Info.Name, true, CultureInfo.InvariantCulture);
        }

        #endregion

        /// <summary>
        /// Returns true if this is an element with a static ID.
        /// </summary>
        internal bool IsElement()
        {
            // A true result blocks renaming and deleting in ColdObservable.
            return Alignment2 >= 0;
        }
    }
}
