/*
 * A data table's TABLE record holds a table range (two rows, two columns), up to two input cells
 * (each a row and column pair) and a flag word. It is built from its 16 stored bytes or from given
 * values. It is shifted by PerformTest, adjusted for inserted cells by MinimiseClick, moved by
 * ReadDictionary, and written back by SaveToStream. An input cell counts as missing when its
 * column is negative. Bits 0x10 and 0x20 of PreserveSig mark the first and second input cell as
 * missing, and once a bit is set every later check keeps that cell at -1. Shifts that push the
 * table range off the sheet throw, while input cells that leave it just become missing.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The TABLE record (566) of a data table: the range of cells it fills, its flags and the input cells it substitutes.
	/// </summary>
	internal class TDataTableRecord: TBaseRecord
	{
        /// <summary>
        /// Record id passed in at load or construction; returned by RecordId and written back as
        /// the record header id.
        /// </summary>
        private readonly int LoadedJobs;

        /// <summary>
        /// Flag word of the record. Bits 0x10 and 0x20 mark a missing first or second input cell,
        /// and bits 8 and 4 are read by the last two properties.
        /// </summary>
        internal int PreserveSig;
        /// <summary>
        /// PublicField and DumpResponse2 are the first and last rows of the table range, checked
        /// against Max_Rows; AbStreams and CallConvMask are its columns, checked against
        /// Max_Columns.
        /// </summary>
        internal int PublicField;
        internal int DumpResponse2;
        internal int AbStreams;
        internal int CallConvMask;
        /// <summary>
        /// Row and column of the first input cell; ResourceRole and SubTypes are the second one. A
        /// column of -1 means the cell is missing.
        /// </summary>
        internal int LengthLimit;
        internal int MultipleStatus;
        internal int ResourceRole;
        internal int SubTypes;

        /// <summary>
        /// Bits of PreserveSig that mark the first (AwaitBlock) or second (AskForDetail) input cell
        /// as missing.
        /// </summary>
        internal const int AwaitBlock = 0x0010;
        internal const int AskForDetail = 0x0020;

		private TDataTableRecord(int ToplevelTypes, byte[] GeneratedCss)
		{
            LoadedJobs = ToplevelTypes;
            PublicField = FlexCel.Core.ByteArrayConverter.GetUInt16(GeneratedCss, 0);  
            DumpResponse2 = FlexCel.Core.ByteArrayConverter.GetUInt16(GeneratedCss, 2);
            AbStreams = GeneratedCss[4];
            CallConvMask = GeneratedCss[5];
            // The bit with value 2 is dropped when the record is read from bytes.
            PreserveSig = FlexCel.Core.ByteArrayConverter.GetUInt16(GeneratedCss, 6)&(~2);
            LengthLimit = FlexCel.Core.ByteArrayConverter.GetUInt16(GeneratedCss, 8);
            MultipleStatus = FlexCel.Core.ByteArrayConverter.GetUInt16(GeneratedCss, 10);
            ResourceRole = FlexCel.Core.ByteArrayConverter.GetUInt16(GeneratedCss, 12);  
            SubTypes = FlexCel.Core.ByteArrayConverter.GetUInt16(GeneratedCss, 14);
      
			// A stored column above 255 or below zero marks the first reference as missing: both
			// parts become -1 and bit 0x10 is set in PreserveSig.
			GenerateDocker(ref LengthLimit, ref MultipleStatus, 255, AwaitBlock);
			GenerateDocker(ref ResourceRole, ref SubTypes, 255, AskForDetail);
		}

        /// <summary>
        /// The parameter order differs from the field order: the fourth argument is the first
        /// column and the fifth the last row. The values are stored unchecked, unlike the byte
        /// constructor, which runs GenerateDocker.
        /// </summary>
        internal TDataTableRecord(int QueueCount, int IsOnProvider, int CountyName, int PreField, int DataType, int Poweroutput, int FirstInWins, int HasDynamic, int GotoToken, int IsBsonDateTime)
        {
            LoadedJobs = QueueCount;
            PreserveSig = IsOnProvider;
            PublicField = CountyName;
            DumpResponse2 = DataType;
            AbStreams = PreField;
            CallConvMask = Poweroutput;
            LengthLimit = FirstInWins;
            MultipleStatus = HasDynamic;
            ResourceRole = GotoToken;
            SubTypes = IsBsonDateTime;
        }

        /// <summary>
        /// The data must hold at least 16 bytes, because the last field is read at offset 14.
        /// </summary>
        internal static TDataTableRecord ByteArrays(int OutlineWidth, byte[] Centimeters)
        {
            return new TDataTableRecord(OutlineWidth, Centimeters);
        }

        #region Properties
        internal override int RecordId
        {
            get
            {
                return LoadedJobs;
            }
        }
		#endregion

        /// <summary>
        /// Moves the whole record by a row and a column offset. The table range throws if it leaves
        /// the sheet, while an input cell that leaves it is marked missing. For example, a first
        /// row of 10 moved by -12 gives -2, and SetEventProps throws.
        /// </summary>
        internal void PerformTest(int HasBeenFlushed, int MenuOrder)
        {
            SetEventProps(ref PublicField, HasBeenFlushed, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
            SetEventProps(ref DumpResponse2, HasBeenFlushed, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
            SetEventProps(ref AbStreams, MenuOrder, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
            SetEventProps(ref CallConvMask, MenuOrder, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);

            SetMetaInfo(ref LengthLimit, ref MultipleStatus, HasBeenFlushed, AwaitBlock);
            SetMetaInfo(ref ResourceRole, ref SubTypes, HasBeenFlushed, AskForDetail);
            ReturnNode(ref LengthLimit, ref MultipleStatus, MenuOrder, AwaitBlock);
            ReturnNode(ref ResourceRole, ref SubTypes, MenuOrder, AskForDetail);
            
        }

        /// <summary>
        /// Insertion of cells at range, shifting by DataTypeValue rows and CurrentContent columns.
        /// Rows of the table move only when range spans both of its columns and the row is at or
        /// below range.Top; columns move in the same way. An input cell moves only when range
        /// covers its column or row and the cell lies at or after the inserted cells.
        /// </summary>
        internal void MinimiseClick(TXlsCellRange ThirdOne, int DataTypeValue, int CurrentContent)
        {
            if (ThirdOne.HasCol(AbStreams) && ThirdOne.HasCol(CallConvMask))
            {
                if (PublicField >= ThirdOne.Top)
                {
                    SetEventProps(ref PublicField, DataTypeValue, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
                }

                if (DumpResponse2 >= ThirdOne.Top)
                {
                    SetEventProps(ref DumpResponse2, DataTypeValue, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
                }
            }

            if (ThirdOne.HasRow(PublicField) && ThirdOne.HasRow(DumpResponse2))
            {
                if (AbStreams >= ThirdOne.Left)
                {
                    SetEventProps(ref AbStreams, CurrentContent, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
                }

                if (CallConvMask >= ThirdOne.Left)
                {
                    SetEventProps(ref CallConvMask, CurrentContent, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
                }
            }

            if (ThirdOne.HasCol(MultipleStatus) && LengthLimit >= ThirdOne.Top)
            {
                SetMetaInfo(ref LengthLimit, ref MultipleStatus, DataTypeValue, AwaitBlock);
            }

            if (ThirdOne.HasCol(SubTypes) && ResourceRole >= ThirdOne.Top)
            {
                SetMetaInfo(ref ResourceRole, ref SubTypes, DataTypeValue, AskForDetail);
            }

            if (ThirdOne.HasRow(LengthLimit) && MultipleStatus >= ThirdOne.Left)
            {
                ReturnNode(ref LengthLimit, ref MultipleStatus, CurrentContent, AwaitBlock);
            }

            if (ThirdOne.HasRow(ResourceRole) && SubTypes >= ThirdOne.Left)
            {
                ReturnNode(ref ResourceRole, ref SubTypes, CurrentContent, AskForDetail);
            }
        }

        /// <summary>
        /// Moves the cells of FilterStart so that its top left lands on (ShouldReset,
        /// JoinIdentifier). The offsets are the destination minus the range's top and left.
        /// </summary>
        internal void ReadDictionary(TXlsCellRange FilterStart, int ShouldReset, int JoinIdentifier)
        {
            //if range is completly inside, we need to move the whole range.
            if (FilterStart.HasCol(AbStreams) && FilterStart.HasCol(CallConvMask) && FilterStart.HasRow(PublicField) && FilterStart.HasRow(DumpResponse2))
            {
                SetEventProps(ref PublicField, checked(ShouldReset - FilterStart.Top), FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
                SetEventProps(ref DumpResponse2, checked(ShouldReset - FilterStart.Top), FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
                SetEventProps(ref AbStreams, checked(JoinIdentifier - FilterStart.Left), FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
                SetEventProps(ref CallConvMask, checked(JoinIdentifier - FilterStart.Left), FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
            }
            else
                //if part of a range is included but not the whole range, like moving a column in a table, the move is not allowed.
            if (FilterStart.HasCol(AbStreams) || FilterStart.HasCol(CallConvMask) || FilterStart.HasRow(PublicField) || FilterStart.HasRow(DumpResponse2))
            {
                // This throws whenever the range spans any one of the table's rows or columns
                // without covering the whole table range.
                XlsMessages.ThrowException(XlsErr.ErrCantMovePartOfTable);
            }

            //similar with the second area
            if (FilterStart.HasRow(LengthLimit) && FilterStart.HasCol(MultipleStatus))
            {
                SetMetaInfo(ref LengthLimit, ref MultipleStatus, checked(ShouldReset - FilterStart.Top), AwaitBlock);
                ReturnNode(ref LengthLimit, ref MultipleStatus, checked(JoinIdentifier - FilterStart.Left), AwaitBlock);
            }

            if (FilterStart.HasRow(ResourceRole) && FilterStart.HasCol(SubTypes))
            {
                SetMetaInfo(ref ResourceRole, ref SubTypes, checked(ShouldReset - FilterStart.Top), AskForDetail);
                ReturnNode(ref ResourceRole, ref SubTypes, checked(JoinIdentifier - FilterStart.Left), AskForDetail);
            }
        }
		
		/// <summary>
		/// Adds the offset and throws if the result leaves 0..TestStream. The error is given the
		/// value plus 1 and the limit plus 1.
		/// </summary>
		private static void SetEventProps(ref int ClientName, int SpaRoom5, int TestStream, XlsErr LocalInstance)
		{
			ClientName = checked(ClientName + SpaRoom5);
			if (ClientName<0 || ClientName>TestStream) XlsMessages.ThrowException(LocalInstance, checked(ClientName + 1), TestStream + 1);
		}

		/// <summary>
		/// Marks an input cell missing (both parts -1, flag bit set) when its column is above
		/// IsExtracted or negative, or when its flag bit is already set. For example, a stored
		/// column of 300 with a limit of 255 gives -1, -1 and sets 0x10.
		/// </summary>
		private void GenerateDocker(ref int Discount, ref int VariableType, int IsExtracted, int PrivateData)
		{
			if (VariableType > IsExtracted || VariableType < 0 || (PreserveSig & PrivateData) != 0)
			{
				Discount = -1;
				VariableType = -1;
				PreserveSig |= PrivateData;
			}
		}

		private void ReturnNode (ref int FaultedMessage, ref int RouteUrl, int CallMethod, int SomeField2)
		{
			// A missing input cell (column -1) is left untouched, so its row is not shifted
			// either.
			if (RouteUrl < 0)return;
			RouteUrl = checked(RouteUrl + CallMethod);
			GenerateDocker(ref FaultedMessage, ref RouteUrl, FlxConsts.Max_Columns, SomeField2);
		}

        /// <summary>
        /// The same test as GenerateDocker, but applied to the row, and used with row limits.
        /// </summary>
        private void CtorGoodXri(ref int RetryToolTip, ref int FooterView, int IncludeMdc, int CurrentManager)
		{
            if (RetryToolTip > IncludeMdc || RetryToolTip < 0 || (PreserveSig & CurrentManager) != 0)
			{
				RetryToolTip = -1;
				FooterView = -1;
				PreserveSig |= CurrentManager;
			}
		}

		private void SetMetaInfo(ref int HandleColumn, ref int LetKeyword, int AsString, int PossiblyEmpty)
		{
			// The check is again on the column, so the row of a missing cell stays -1.
			if (LetKeyword < 0)return;
			HandleColumn = checked(HandleColumn + AsString);
			CtorGoodXri(ref HandleColumn, ref LetKeyword, FlxConsts.Max_Rows, PossiblyEmpty);
		}

		/// <summary>
		/// True when the first input cell is missing.
		/// </summary>
		internal bool e300ac45ae0ad493c80c763d5be6c3e19
		{
			get
			{
				return MultipleStatus<0;
			}
		}

        /// <summary>
        /// True when the second input cell is missing.
        /// </summary>
        internal bool gcfbfdaaf67f94172bdf1a72573444bef
		{
			get
			{
				return SubTypes<0;
			}
		}

		internal bool p51da34c8d3cf46b98689f93c51ddd796
		{
			get
			{
				return (PreserveSig & 8)!=0;
			}
		}

		internal bool ve99feb4804944b219a43d229efa74119
		{
			get
			{
				return (PreserveSig & 4)!=0;
			}
		}

		/// <summary>
		/// Every field is an int, so the clone shares no state with this record.
		/// </summary>
		protected override TBaseRecord DoCopy(TCopyContext CommentTags)
		{
			return (TBaseRecord)MemberwiseClone();	//does not need deep clone
		}


        internal override int TotalDataSize()
        {
            // The data is 2+2+1+1 bytes for the table range, 2 for flags and 4 × 2 for the input
            // cells: 16 bytes.
            return 4 + 12;
        }

        internal override int TotalStreamSize()
        {
            // The extra 4 bytes are the record header written by MakeVariable: the id and the
            // size.
            return checked(TotalDataSize() + 4);
        }

        internal override void SaveToStream(IXlsStreamWriter IsOperator, TSaveData AccessCode, int PrimaryKeySql)
        {
            checked
            {
                IsOperator.MakeVariable((ushort)LoadedJobs, (ushort) TotalDataSize());
            }

            IsOperator.TryGetFilePath(PublicField);
            IsOperator.TryGetFilePath(DumpResponse2);
            IsOperator.SetDependency(AbStreams);
            IsOperator.SetDependency(CallConvMask);
            // The range checks below may set missing bits for the written copy only. The finally
            // block restores the flags, so saving does not change the record.
            int oldMask = PreserveSig;
            try
            { 
	            int formBarLevel = LengthLimit;
	            int relationCount = MultipleStatus;
	            // The input cells are checked against the 65535 row and 255 column limits of the
	            // record format. A cell beyond either limit is written as 0xFFFF with its bit set.
	            CtorGoodXri(ref formBarLevel, ref relationCount, 65535, AwaitBlock);
	            GenerateDocker(ref formBarLevel, ref relationCount, 255, AwaitBlock);
	            int contriesString = ResourceRole;
	            int removeAccess = SubTypes;
	            CtorGoodXri(ref contriesString, ref removeAccess, 65535, AskForDetail);
	            GenerateDocker(ref contriesString, ref removeAccess, 255, AskForDetail);
	            // The flags are written after both checks, so the bits set for either input cell
	            // reach the file.
	            IsOperator.ExpandNodes((ushort)PreserveSig);
            
	            IsOperator.ExpandNodes((ushort)formBarLevel);
	            IsOperator.ExpandNodes((ushort)relationCount);
	            IsOperator.ExpandNodes((ushort)contriesString);
	            IsOperator.ExpandNodes((ushort) removeAccess);
            }
            finally
            {
                PreserveSig = oldMask;
            }
        }
	}
}
