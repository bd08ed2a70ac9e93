/*
 * Resolves a dataset by name when built, and on evaluation reports a count from it and, when that
 * count is positive, a value read from it. The constructor throws if the name cannot be resolved,
 * wraps the table in an XunitHelper owned by this object, and turns FilterStart into the index
 * TreeNodes once. TraceTest runs the base step first and then fills DoDeleteTask and ToolbarTop on
 * the caller's CaseStatement. Dispose releases the helper.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class CeilFunction : MarshalInfo
    {
        readonly XunitHelper StateVariables;
        readonly int TreeNodes;

        internal CeilFunction(string TypeArgument, TOneCellValue Surname, string SubstitutionURL, int BlobName, FlexCelReport GrandChildInt, string FilterStart)
           : base(TypeArgument, TValueType.FullDataSetCaptions, BlobName)
        {
            CustomLanguage db = GrandChildInt.DecrementTest(SubstitutionURL);
            // Both checks raise the same error with the dataset name: one for an unknown name and
            // one for a name whose SpaRoom3 table is null.
            if (db == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, SubstitutionURL, string.Empty);
            VirtualDataTable ds = db.SpaRoom3;
            if (ds == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, SubstitutionURL, string.Empty);

            StateVariables = new XunitHelper(SubstitutionURL, ds, GrandChildInt.GetRequest, GrandChildInt.LogsDescr, null, string.Empty, GrandChildInt);
            // The index is resolved once here, so each evaluation reuses it and does not look it
            // up again.
            TreeNodes = StateVariables.StripXriScheme(FilterStart);
        }

        protected override void TraceTest(int Jobtype, int MatcherNames, int Editing, int PostField, CaseStatement EmployeeId)
        {
            base.TraceTest(Jobtype, MatcherNames, Editing, PostField, EmployeeId);

            EmployeeId.DoDeleteTask = StateVariables.StoreJob(TreeNodes);
            // With a count of zero or less, ToolbarTop becomes null and no GetSchema read is made.
            if (EmployeeId.DoDeleteTask > 0)
            {
                EmployeeId.ToolbarTop = StateVariables.IsAmbiguous(StateVariables.GetSchema(EmployeeId.CallbackSwitch, TreeNodes));
            }
            else EmployeeId.ToolbarTop = null;
        }

        protected override void Dispose(bool StackTraceString)
        {
            try
            {
                // Only the helper built in the constructor is released here; the base class still
                // runs in the finally block even if this throws.
                if (StackTraceString && StateVariables != null) StateVariables.Dispose();
            }
            finally
            {
                base.Dispose(StackTraceString);
            }
        }
    }
}
