namespace FlexCel.Core
{
    internal class CanAssignArray : Client3
    {
        internal CanAssignArray(int NotMapped2, int EmptyGuid)
            : base(0)
        {
            BadRequest= NotMapped2;
            JoinMeeting = EmptyGuid;
        }


        internal override Connection AverageColor
        {
            get
            {
                return Connection.Unescape;
            }
        }

        internal int BadRequest;
        internal int JoinMeeting;

        /// <summary>
        /// Equality also requires the same BadRequest and JoinMeeting values as well as whatever
        /// the base compares.
        /// </summary>
        internal override bool RegisterPing(Client3 FooValueBar)
        {
            if (!base.RegisterPing(FooValueBar)) return false;

            CanAssignArray Other = FooValueBar as CanAssignArray;
            if (Other == null) return false;

            if (Other.BadRequest != BadRequest || Other.JoinMeeting != JoinMeeting) return false;

            return true;
        }

        internal override object HasView(BookSearchItem RouteData, CaseLabel OffsetTable, AfterMapAction Extension, CompileTask BlobContext, ToDoCommonUtil CalculatedSize)
        {
            // Evaluating this token always gives #N/A.
            return TFlxFormulaErrorValue.ErrNA;
        }
    }
}
