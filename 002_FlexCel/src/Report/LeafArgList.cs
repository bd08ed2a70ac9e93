/*
 * Wraps another virtual table, Nominator, and forwards locale, column count, names, captions and
 * relations to it unchanged. What it adds is Subscription. Each state it creates is a
 * SpecialOpCode that wraps Nominator's own state together with that number. Filtered and distinct
 * views are rewrapped in a new LeafArgList that carries the same number and has this table as its
 * base, so the extra behaviour survives derivation.
 */
namespace FlexCel.Report
{
    internal class LeafArgList : VirtualDataTable
    {
        internal VirtualDataTable Nominator;
        internal int Subscription;
        public LeafArgList(string ResponseFlags, VirtualDataTable ShowIcon, VirtualDataTable MergePolicy, int QueryCompleted)
            : base(ResponseFlags, ShowIcon)
        {
            this.Nominator = MergePolicy;
            this.Subscription = QueryCompleted;
        }

         public override System.Globalization.CultureInfo Locale
         {
            get { return Nominator.Locale; }

         }

        public override VirtualDataTableState CreateState(string Surname, TMasterDetailLink[] HttpBadRequest, TSplitLink UrlPrefix)
        {
            // The inner state is created first, with the same sort, links and split, and is then
            // wrapped.
            return new SpecialOpCode(this, Subscription, Nominator.CreateState(Surname, HttpBadRequest, UrlPrefix));
        }


        public override int ColumnCount
        {
            get { return Nominator.ColumnCount; }
        }

        public override int GetColumn(string FlushCount)
        {
            return Nominator.GetColumn(FlushCount);
        }

        public override string GetColumnName(int FloatProperty)
        {
            return Nominator.GetColumnName(FloatProperty);
        }

        public override string GetColumnCaption(int ResizeWithGrip)
        {
            return Nominator.GetColumnCaption(ResizeWithGrip);
        }

        public override VirtualDataTable FilterData(string Precision, string ToolName)
        {
            // Nominator does the filtering; only its result is wrapped here.
            return new LeafArgList(Precision, this, Nominator.FilterData(Precision, ToolName), Subscription);
        }
        public override VirtualDataTable GetDistinct(string IsTableEntity, int[] Opacity)
        {
            return new LeafArgList(IsTableEntity, this, Nominator.GetDistinct(IsTableEntity, Opacity), Subscription);
        }
        public override TRelation GetRelationWith(VirtualDataTable IsPassive)
        {
            return Nominator.GetRelationWith(IsPassive);
        }
    }
}
