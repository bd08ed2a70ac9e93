/*
 * Links two positions of an OpenIdLogin sequence. The first value and the value at the position
 * found by BalanceLeft each pick a KeyRole entry, and SetBreakpoint on the second entry's NumFails
 * receives the first entry's DefaultCulture.
 */
namespace FlexCel.Pdf
{
    internal class WindowSettings: LazyLogger
    {
        #region Variables

        BsonToken[] KeyRole;
        #endregion
    
        #region Internal Methods (3)


        /// <summary>
        /// Sizes KeyRole; GetGetMethod and GetLabel then set the two fields of each entry.
        /// </summary>
        internal void IgnoreOutput(int FullUrl)
        {
            KeyRole = new BsonToken[FullUrl];
        }

        internal void GetGetMethod(int DnsSafeHost, XmlBamlText AssignmentsId)
        {
            KeyRole[DnsSafeHost].DefaultCulture = AssignmentsId;
        }

        
        internal void GetLabel(int ToolTip, XmlBamlText IsAuthorized)
        {
            KeyRole[ToolTip].NumFails = IsAuthorized;
        }
        #endregion Internal Methods

        #region Public Methods (1)

        public override bool WriteLiteralTo(OpenIdLogin EmployerIds, WorkerRole NSDiag, int CurrentKey, int[] LayoutNames, int SystemState, PixelOp PipelineHooks, ushort LockHandler)
        {
            int id = Verisign.DocInfo(EmployerIds.LookupAlias(0));
            if (id < 0 || id >= KeyRole.Length) return false;
            int EndOfSpa;
            // BalanceLeft returns the second position, EndOfSpa, in its out parameter; if it
            // fails, nothing matches.
            if (!EmployerIds.BalanceLeft(PipelineHooks, LockHandler, out EndOfSpa)) return false;
            int PrevIndex = Verisign.DocInfo(EmployerIds.LookupAlias(EndOfSpa));
            // Both indexes come from the static DocInfo lookup and are range-checked the same way;
            // if either check fails, nothing is changed.
            if (PrevIndex < 0 || PrevIndex >= KeyRole.Length) return false;
            KeyRole[PrevIndex].NumFails.SetBreakpoint(KeyRole[id].DefaultCulture, EmployerIds, OraFormat.BuildNew(EmployerIds.LookupAlias(EndOfSpa),LayoutNames), SystemState, EndOfSpa);
            return true;
        }
        #endregion Public Methods

    }
}
