/*
 * Concrete series kind that adds one series-wide value, Terminating, read from the key -1 pie
 * slice distance on import and written back through HexToBinary with the shared fill and line on
 * export. Copies go through RemoveChunks, so the base fields are cloned as well.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class SessionTypes:TargetUri
    {
        #region Fields
        internal long Terminating;
        #endregion

        #region Properties
        #endregion

        #region Methods
        public override void
            RemoveChunks(FlushFn TextLengths)
        {
            base.RemoveChunks(TextLengths);

            ((SessionTypes)TextLengths)
			.Terminating = Terminating;
        }

        public SessionTypes GetPrimaryKeys()
        {
            SessionTypes OutByCount = new SessionTypes
				();

            RemoveChunks(OutByCount);

            return OutByCount;
        }

        public override FlushFn BindTake()
        {
            return new SessionTypes
			();
        }

        protected override ChartSeriesOptions TestAmbiguous()
        {
            // Terminating is never null, so series-wide pie options are always produced; a value
            // above int.MaxValue exports as 0.
            return ChartSeriesOptions.ParseIf(-1, SerializeList(QuestionMark, false),
                                              RemoveApiKey(QuestionMark), HexToBinary(Terminating)
                , null, null, true
				);
        }

        protected override void
            CountChunks(ChartSeriesOptions tv)
        {
            base.CountChunks(tv);

            if (tv != null && tv.PieOptions != null)
            {
                Terminating = tv.PieOptions.SliceDistance;
            }
        }
        #endregion

        protected override bool BeginAbortCopy()
        {
            // Passed as the first misc-options argument for every per-point entry that AddToEnd
            // rebuilds.
            return true;
        }

        protected override void
            GetData(bool EmptyBool)
        {
        }
    }
}
