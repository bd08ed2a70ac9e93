namespace FlexCel.Core
{
    /// <summary>
    /// These tokens hand evaluation to the BookSearchItem they receive, rather than computing a
    /// value themselves.
    /// </summary>
    internal abstract class Checked : Client3
    {
        protected Checked(int LastName)
            : base(LastName)
        { }


        internal override object HasView(BookSearchItem DownloadPath, CaseLabel TargetProperty, AfterMapAction SelectedIndex, CompileTask InvalidXri, ToDoCommonUtil DeclaringType)
        {
            return DownloadPath.AddAssignment(TargetProperty, SelectedIndex, InvalidXri, DeclaringType);
        }

        internal override object ClearTypeMap(BookSearchItem Subtype, CaseLabel DivisibleBy, CompileTask TrackingNumber, ToDoCommonUtil ParentAssembly)
        {
            return Subtype.GetBase(DivisibleBy, TrackingNumber, ParentAssembly);
        }

        internal override bool Compute(BookSearchItem ModifierToken)
        {
            // The result comes from the item returned by AddAlias, not from this token.
            return ModifierToken.AddAlias().Compute(ModifierToken);
        }
    }

}
