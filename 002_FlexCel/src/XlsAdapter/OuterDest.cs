/*
 * Holds a table's bounding area (first and last row, first and last column), an option mask and
 * two optional cell references, each a row/column pair, read from and written back to a 16-byte
 * record body. IntSize, AddToSet and TestString shift these values. The bounds go through
 * SetEventProps, which throws when a value leaves the sheet. The references go through SetMetaInfo
 * and ReturnNode, which instead set both parts to -1 and set the reference's own mask bit.
 * GetIdAsync applies file limits to copies and restores the mask afterwards, so saving does not
 * change the object.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// El registro que define los topes de una tabla o rango de celdas, es decir el comienzo y el final. Es usado para tablas.
	/// </summary>
	internal class OuterDest: Shortie
	{
        /// <summary>
        /// Record id passed in at construction; Collation returns it and GetIdAsync writes it as
        /// the header.
        /// </summary>
        private readonly int LoadedJobs;

        /// <summary>
        /// Option mask. Bit 0x10 or 0x20 marks the first or second cell reference as invalid; bits
        /// 8 and 4 are read by AdjustContent and SomeBoolean.
        /// </summary>
        internal int ScriptContent;
        internal int VersionElement;
        internal int SharedCache;
        internal int CartIdPrompt;
        internal int MessageText;
        internal int CommandResult;
        internal int SendAs;
        internal int Signaled;
        internal int PaddingPattern;

        /// <summary>
        /// Invalid-flag bit for the first reference (CommandResult, SendAs); AskForDetail is the
        /// bit for the second (Signaled, PaddingPattern).
        /// </summary>
        internal const int AwaitBlock = 0x0010;
        internal const int AskForDetail = 0x0020;

		/// <summary>
		/// Parses the body as little-endian fields: four 16-bit values, bytes 0-3 and 6-15, and two
		/// single bytes at offsets 4 and 5.
		/// </summary>
		private OuterDest(int ToplevelTypes, byte[] GeneratedCss)
		{
            LoadedJobs = ToplevelTypes;
            VersionElement = FlexCel.Core.LittleEndian.GetUInt16(GeneratedCss, 0);  
            SharedCache = FlexCel.Core.LittleEndian.GetUInt16(GeneratedCss, 2);
            CartIdPrompt = GeneratedCss[4];
            MessageText = GeneratedCss[5];
            // Bit 2 is cleared from the loaded mask, so it is never kept in memory.
            ScriptContent = FlexCel.Core.LittleEndian.GetUInt16(GeneratedCss, 6)&(~2);
            CommandResult = FlexCel.Core.LittleEndian.GetUInt16(GeneratedCss, 8);
            SendAs = FlexCel.Core.LittleEndian.GetUInt16(GeneratedCss, 10);
            Signaled = FlexCel.Core.LittleEndian.GetUInt16(GeneratedCss, 12);  
            PaddingPattern = FlexCel.Core.LittleEndian.GetUInt16(GeneratedCss, 14);
      
			// A reference whose column is above 255 or negative, or whose flag bit is already set
			// in the loaded mask, becomes -1/-1 here.
			GenerateDocker(ref CommandResult, ref SendAs, 255, AwaitBlock);
			GenerateDocker(ref Signaled, ref PaddingPattern, 255, AskForDetail);
		}

        /// <summary>
        /// Takes raw values with no validation. The fourth argument becomes the first column and
        /// the fifth the last row, so argument order differs from field order.
        /// </summary>
        internal OuterDest(int QueueCount, int IsOnProvider, int CountyName, int PreField, int DataType, int Poweroutput, int FirstInWins, int HasDynamic, int GotoToken, int IsBsonDateTime)
        {
            LoadedJobs = QueueCount;
            ScriptContent = IsOnProvider;
            VersionElement = CountyName;
            SharedCache = DataType;
            CartIdPrompt = PreField;
            MessageText = Poweroutput;
            CommandResult = FirstInWins;
            SendAs = HasDynamic;
            Signaled = GotoToken;
            PaddingPattern = IsBsonDateTime;
        }

        internal static OuterDest SetFullName(int OutlineWidth, byte[] Centimeters)
        {
            return new OuterDest(OutlineWidth, Centimeters);
        }

        #region Properties
        internal override int Collation
        {
            get
            {
                return LoadedJobs;
            }
        }
		#endregion

        /// <summary>
        /// Shifts the whole area by a row offset and a column offset. For the bounds, SetEventProps
        /// throws if a result leaves the sheet. References that leave the limits become invalid
        /// instead.
        /// </summary>
        internal void IntSize(int HasBeenFlushed, int MenuOrder)
        {
            SetEventProps(ref VersionElement, HasBeenFlushed, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
            SetEventProps(ref SharedCache, HasBeenFlushed, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
            SetEventProps(ref CartIdPrompt, MenuOrder, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
            SetEventProps(ref MessageText, MenuOrder, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);

            SetMetaInfo(ref CommandResult, ref SendAs, HasBeenFlushed, AwaitBlock);
            SetMetaInfo(ref Signaled, ref PaddingPattern, HasBeenFlushed, AskForDetail);
            ReturnNode(ref CommandResult, ref SendAs, MenuOrder, AwaitBlock);
            ReturnNode(ref Signaled, ref PaddingPattern, MenuOrder, AskForDetail);
            
        }

        /// <summary>
        /// Adjusts for rows or columns inserted at the range's top or left edge. Example: a range
        /// with Top 10 and 3 rows, over columns that include both table columns, turns table rows
        /// 12..20 into 15..23. Rows 8..20 become 8..23, so the table grows.
        /// </summary>
        internal void AddToSet(TXlsCellRange ThirdOne, int DataTypeValue, int CurrentContent)
        {
            if (ThirdOne.HasCol(CartIdPrompt) && ThirdOne.HasCol(MessageText))
            {
                // Only bounds at or after the insertion row move; a first row above it stays put.
                if (VersionElement >= ThirdOne.Top)
                {
                    SetEventProps(ref VersionElement, DataTypeValue, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
                }

                if (SharedCache >= ThirdOne.Top)
                {
                    SetEventProps(ref SharedCache, DataTypeValue, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
                }
            }

            if (ThirdOne.HasRow(VersionElement) && ThirdOne.HasRow(SharedCache))
            {
                if (CartIdPrompt >= ThirdOne.Left)
                {
                    SetEventProps(ref CartIdPrompt, CurrentContent, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
                }

                if (MessageText >= ThirdOne.Left)
                {
                    SetEventProps(ref MessageText, CurrentContent, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
                }
            }

            // A reference moves down when the range covers its column and its row is at or below
            // the range's top.
            if (ThirdOne.HasCol(SendAs) && CommandResult >= ThirdOne.Top)
            {
                SetMetaInfo(ref CommandResult, ref SendAs, DataTypeValue, AwaitBlock);
            }

            if (ThirdOne.HasCol(PaddingPattern) && Signaled >= ThirdOne.Top)
            {
                SetMetaInfo(ref Signaled, ref PaddingPattern, DataTypeValue, AskForDetail);
            }

            // A reference moves right when the range covers its row and its column is at or right
            // of the range's left edge.
            if (ThirdOne.HasRow(CommandResult) && SendAs >= ThirdOne.Left)
            {
                ReturnNode(ref CommandResult, ref SendAs, CurrentContent, AwaitBlock);
            }

            if (ThirdOne.HasRow(Signaled) && PaddingPattern >= ThirdOne.Left)
            {
                ReturnNode(ref Signaled, ref PaddingPattern, CurrentContent, AskForDetail);
            }
        }

        /// <summary>
        /// Moves the cells of FilterStart so its top-left corner lands at row ShouldReset, column
        /// JoinIdentifier.
        /// </summary>
        internal void TestString(TXlsCellRange FilterStart, int ShouldReset, int JoinIdentifier)
        {
            //if range is completly inside, we need to move the whole range.
            if (FilterStart.HasCol(CartIdPrompt) && FilterStart.HasCol(MessageText) && FilterStart.HasRow(VersionElement) && FilterStart.HasRow(SharedCache))
            {
                // The offset is destination minus source. Example: moving rows starting at 5 to
                // row 9 adds 4 to both row bounds.
                SetEventProps(ref VersionElement, checked(ShouldReset - FilterStart.Top), FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
                SetEventProps(ref SharedCache, checked(ShouldReset - FilterStart.Top), FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
                SetEventProps(ref CartIdPrompt, checked(JoinIdentifier - FilterStart.Left), FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
                SetEventProps(ref MessageText, checked(JoinIdentifier - FilterStart.Left), FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
            }
            else
                //if part of a range is included but not the whole range, like moving a column in a table, the move is not allowed.
            if (FilterStart.HasCol(CartIdPrompt) || FilterStart.HasCol(MessageText) || FilterStart.HasRow(VersionElement) || FilterStart.HasRow(SharedCache))
            {
                // Reached only when some but not all table bounds lie inside the moved range.
                XlsMessages.ThrowException(XlsErr.ErrCantMovePartOfTable);
            }

            //similar with the second area
            if (FilterStart.HasRow(CommandResult) && FilterStart.HasCol(SendAs))
            {
                // A reference moves only when the moved range contains its cell. SetMetaInfo and
                // ReturnNode skip it if it is already invalid.
                SetMetaInfo(ref CommandResult, ref SendAs, checked(ShouldReset - FilterStart.Top), AwaitBlock);
                ReturnNode(ref CommandResult, ref SendAs, checked(JoinIdentifier - FilterStart.Left), AwaitBlock);
            }

            if (FilterStart.HasRow(Signaled) && FilterStart.HasCol(PaddingPattern))
            {
                SetMetaInfo(ref Signaled, ref PaddingPattern, checked(ShouldReset - FilterStart.Top), AskForDetail);
                ReturnNode(ref Signaled, ref PaddingPattern, checked(JoinIdentifier - FilterStart.Left), AskForDetail);
            }
        }
		
		/// <summary>
		/// Adds the offset and checks the result against 0..TestStream.
		/// </summary>
		private static void SetEventProps(ref int ClientName, int SpaRoom5, int TestStream, XlsErr LocalInstance)
		{
			ClientName = checked(ClientName + SpaRoom5);
			// The error gets one-based numbers. Example: a value of 2 shifted by -5 gives -3,
			// which is reported as -2.
			if (ClientName<0 || ClientName>TestStream) XlsMessages.ThrowException(LocalInstance, checked(ClientName + 1), TestStream + 1);
		}

		/// <summary>
		/// Validates a reference by its column. A column above IsExtracted, a negative column or an
		/// already-set flag bit makes both parts -1 and sets the bit.
		/// </summary>
		private void GenerateDocker(ref int Discount, ref int VariableType, int IsExtracted, int PrivateData)
		{
			if (VariableType > IsExtracted || VariableType < 0 || (ScriptContent & PrivateData) != 0)
			{
				Discount = -1;
				VariableType = -1;
				ScriptContent |= PrivateData;
			}
		}

		/// <summary>
		/// Shifts a reference's column; a negative column means the reference is invalid and is
		/// left alone.
		/// </summary>
		private void ReturnNode (ref int FaultedMessage, ref int RouteUrl, int CallMethod, int SomeField2)
		{
			if (RouteUrl < 0)return;
			RouteUrl = checked(RouteUrl + CallMethod);
			GenerateDocker(ref FaultedMessage, ref RouteUrl, FlxConsts.Max_Columns, SomeField2);
		}

        /// <summary>
        /// Same as GenerateDocker, except that it checks the row (first argument) instead of the
        /// column.
        /// </summary>
        private void CtorGoodXri(ref int RetryToolTip, ref int FooterView, int IncludeMdc, int CurrentManager)
		{
            if (RetryToolTip > IncludeMdc || RetryToolTip < 0 || (ScriptContent & CurrentManager) != 0)
			{
				RetryToolTip = -1;
				FooterView = -1;
				ScriptContent |= CurrentManager;
			}
		}

		/// <summary>
		/// Shifts a reference's row, skipped when the reference is invalid. An out-of-range row
		/// then invalidates it.
		/// </summary>
		private void SetMetaInfo(ref int HandleColumn, ref int LetKeyword, int AsString, int PossiblyEmpty)
		{
			if (LetKeyword < 0)return;
			HandleColumn = checked(HandleColumn + AsString);
			CtorGoodXri(ref HandleColumn, ref LetKeyword, FlxConsts.Max_Rows, PossiblyEmpty);
		}

		/// <summary>
		/// True when the first reference has been invalidated.
		/// </summary>
		internal bool IsNLogPresent
		{
			get
			{
				return SendAs<0;
			}
		}

        /// <summary>
        /// True when the second reference has been invalidated.
        /// </summary>
        internal bool AsBsonDateTime
		{
			get
			{
				return PaddingPattern<0;
			}
		}

		internal bool AdjustContent
		{
			get
			{
				return (ScriptContent & 8)!=0;
			}
		}

		internal bool SomeBoolean
		{
			get
			{
				return (ScriptContent & 4)!=0;
			}
		}

		/// <summary>
		/// Every field is an int, so a shallow copy is already independent of the source.
		/// </summary>
		protected override Shortie MovePrevious(MvxImageCache CommentTags)
		{
			return (Shortie)MemberwiseClone();	//does not need deep clone
		}


        internal override int InvokeCompiler()
        {
            // Body length in bytes, matching the 16 bytes read by the private constructor.
            return 4 + 12;
        }

        internal override int WhenLoop()
        {
            // Body length plus 4 bytes for the id and length written by InitAttributes.
            return checked(InvokeCompiler() + 4);
        }

        internal override void GetIdAsync(PlainStylizer IsOperator, ProdTypeB AccessCode, int PrimaryKeySql)
        {
            checked
            {
                // The checked block makes a negative or oversized id throw instead of wrapping
                // when cast to ushort.
                IsOperator.InitAttributes((ushort)LoadedJobs, (ushort) InvokeCompiler());
            }

            IsOperator.BreakLease(VersionElement);
            IsOperator.BreakLease(SharedCache);
            IsOperator.ParseAstType(CartIdPrompt);
            IsOperator.ParseAstType(MessageText);
            // The checks below can set flag bits in ScriptContent, which is written with them set;
            // the finally block restores the mask so saving does not change the object.
            int oldMask = ScriptContent;
            try
            { 
	            int formBarLevel = CommandResult;
	            int relationCount = SendAs;
	            // Copies of the references are checked against the file limits, row 65535 and
	            // column 255, so the fields themselves keep their values.
	            CtorGoodXri(ref formBarLevel, ref relationCount, 65535, AwaitBlock);
	            GenerateDocker(ref formBarLevel, ref relationCount, 255, AwaitBlock);
	            int contriesString = Signaled;
	            int removeAccess = PaddingPattern;
	            CtorGoodXri(ref contriesString, ref removeAccess, 65535, AskForDetail);
	            GenerateDocker(ref contriesString, ref removeAccess, 255, AskForDetail);
	            // The mask is written after the checks above, so any reference they invalidated is
	            // flagged in the output.
	            IsOperator.MakeUsingScope((ushort)ScriptContent);
            
	            IsOperator.MakeUsingScope((ushort)formBarLevel);
	            IsOperator.MakeUsingScope((ushort)relationCount);
	            IsOperator.MakeUsingScope((ushort)contriesString);
	            IsOperator.MakeUsingScope((ushort) removeAccess);
            }
            finally
            {
                ScriptContent = oldMask;
            }
        }
	}
}
