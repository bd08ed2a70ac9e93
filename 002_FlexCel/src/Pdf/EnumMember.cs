/*
 * Finds an entry in a jagged ReturnSym table and runs it against a ChainPredicate. RemapBlockCopy
 * and GetStaticName size the table, EnqueuWorkItem fills it, and MarshalAsI4 supplies the
 * RgbaFixture array. In JobPaused, FullSize maps one value to the row. ServiceName maps the value
 * at position 0 to an RgbaFixture, whose PipelineCount picks the column and whose DownloadUrl is
 * passed to the entry.
 */
namespace FlexCel.Pdf
{
    internal class EnumMember : CV_int
    {
        #region Properties
        public bool HasExited;
        public FooModel ServiceName;
        public FooModel FullSize;
        private RgbaFixture[] Closing;
        /// <summary>
        /// Indexed [row][column]. Each row must be allocated by GetStaticName before EnqueuWorkItem
        /// writes into it.
        /// </summary>
        private ReturnSym[][] CurrentType;
        #endregion

        #region Variables

        #endregion

        #region Methods
        internal EnumMember(bool InExpression)
        {
            this.HasExited = InExpression;
        }

        internal void RemapBlockCopy(int Relations)
        {
            CurrentType = new ReturnSym[Relations][];
        }

        internal void GetStaticName(int NameSuffix, int ExitToken)
        {
            CurrentType[NameSuffix] = new ReturnSym[ExitToken];
        }
        internal void EnqueuWorkItem(int ClientApp, int EndTimeUtc, ReturnSym FlipVertical)
        {
            CurrentType[ClientApp][EndTimeUtc] = FlipVertical;
        }
        internal void MarshalAsI4(RgbaFixture[] CrossStreet)
        {
            Closing = CrossStreet;
        }

        #endregion

        #region Table Handlers
        /// <summary>
        /// Every index is range-checked, so any miss returns false instead of throwing. Slots that
        /// were never filled are null and would fail at the SumOfQueries call.
        /// </summary>
        public override bool JobPaused(ChainPredicate Images, ArrayCreation HookFormSubmit, int UncheckedToken, int[] IsNLogPresent, int KeepTemp, NullHttp NavPage3, ushort ReadPreference)
		{
			int EscapedUrl;
            // EscapedUrl is the position of the second value, and it is used both for the row
            // lookup and for the final call.
            if (!Images.ThisIsHome(NavPage3, ReadPreference, out EscapedUrl)) return false;

			int IsSingleColByMapping = FullSize.IsNullOrEmpty(Images.SetUri(EscapedUrl));
            if (IsSingleColByMapping < 0 || IsSingleColByMapping >= CurrentType.Length) return false;

			int IsDvColByMapping = ServiceName.IsNullOrEmpty(Images.SetUri(0));
            if (IsDvColByMapping < 0 || IsDvColByMapping >= Closing.Length) return false;

			ushort Y = Closing[IsDvColByMapping].PipelineCount;
            // PipelineCount is unsigned, so only the upper bound needs checking.
            if (Y >= CurrentType[IsSingleColByMapping].Length) return false;
			ReturnSym Lgm = CurrentType[IsSingleColByMapping][Y];
			ReturnSym Sr = Closing[IsDvColByMapping].DownloadUrl;

            Lgm.SumOfQueries(Sr, Images, SimpleCommand.SetCairoColor(Images.SetUri(EscapedUrl), IsNLogPresent), KeepTemp, EscapedUrl);

			return true;
		}

		#endregion
    }
}
