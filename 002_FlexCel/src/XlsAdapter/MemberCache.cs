/*
 * Recomputes the row and column references held by one record against the block NewContext and its
 * copy NewContext.Offset(DllStatus, Error), as a set of NamedSecret overrides. PageData and
 * CreateComboBox pick the references to rewrite and pass them to MakeShort; the rest go to
 * AddAssignment. The final local values are reported to OpGroup when it is set. TestAllCount maps
 * the PasswordHash handle through PropLevel.VaryByType, and the two point callbacks share
 * IsSealed.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// This adapter is used for conditional formats. As with defined names, this are always sorted. We don't need to move them on inserts as they will be deleted anyway
    /// If they are the copy fmla.
    /// </summary>
    class MemberCache: NamedSecret
    {
        /// <summary>
        /// NewContext and the four ints are fixed at construction; each method rebuilds the offset
        /// copy from NewContext, DllStatus and Error.
        /// </summary>
        readonly TXlsCellRange NewContext;
        /// <summary>
        /// MountNode and Executed are added to a coordinate before it is wrapped with
        /// RelationalMask, and are also tested for membership in NewContext as ReasonHint.
        /// </summary>
        readonly int MountNode;
        readonly int Executed;
        readonly int DllStatus;
        readonly int Error;
        [Borrower] readonly MvxImageCache PropLevel;
        [Borrower] readonly TypedValue OpGroup;

        #region Constructors
        internal MemberCache(TXlsCellRange Mark, int Limited, int Support, int Executions, int Rating, MvxImageCache Conn, TypedValue PUBLISHED_API)
        {
            NewContext = Mark;
            MountNode = Limited;
            Executed = Support;
            DllStatus = Executions;
            Error = Rating;
            PropLevel = Conn;
            OpGroup = PUBLISHED_API;
        }
        #endregion  

        protected override void TestAllCount(NotFound Formatter, out bool Unread)
        {
            Unread = false;
            // Unread is true only when VaryByType maps PasswordHash to NamespaceStack; without
            // VaryByType nothing is mapped and Unread stays false.
            if (PropLevel.VaryByType != null)
            {
                Unread = PropLevel.VaryByType.AppendPolygon(Formatter.PasswordHash) == PropLevel.NamespaceStack;
                if (OpGroup != null) OpGroup.CompareBinding(PropLevel.VaryByType.ReadElement(Formatter.PasswordHash));
            }
        }

        protected override void SetCharBuffer(NLogger NumLookupCache) {}

        protected override void GetRoutes(CShellLink Chars) {}

        protected override void HasImported(ColdObservable InputAccessor) {}

        protected override void PageData(RootAuto Env, bool DebugMouse) 
        {
            int NameExt = Env.QuickEdit;
            int ClassName = Env.Continuation;
            if (DebugMouse)
            {
                TXlsCellRange sRangeNC = NewContext.Offset(DllStatus, Error);
                // Only rows and columns whose Scientific or CNOTCount flag is clear are wrapped,
                // and only when IsLocalHoliday is set.
                bool wc = Env.IsLocalHoliday && !Env.Scientific;
                bool hc = Env.IsLocalHoliday && !Env.CNOTCount;

                if (wc) NameExt = FlexCel.Core.PropertyRule.DeleteFromAEL(MountNode + NameExt, ExitDelegate.RelationalMask);
                if (hc) ClassName = FlexCel.Core.PropertyRule.CreateMetaInfo(Executed + ClassName, ExitDelegate.RelationalMask);

                // ModuleHint means the referenced cell is inside NewContext; ReasonHint means the
                // point MountNode, Executed is.
                bool ModuleHint = NewContext.HasRow(NameExt) && NewContext.HasCol(ClassName);
                bool ReasonHint = NewContext.HasRow(MountNode) && NewContext.HasCol(Executed);

                // The reference is rewritten if it points into NewContext or anywhere outside the
                // offset copy. One that is already inside the copy but not inside the source goes
                // to AddAssignment instead.
                if (ModuleHint || !sRangeNC.HasRow(NameExt) || !sRangeNC.HasCol(ClassName))
                {
                    // The shift is the distance from NewContext.Top to DllStatus: a block starting
                    // at row 4 with DllStatus 10 moves each row by 6.
                    NameExt = MakeShort(Env, ref Env.QuickEdit, NameExt, 0, DllStatus - NewContext.Top, MountNode, wc, ModuleHint, ReasonHint, FlxConsts.Max_Rows, false);
                    // Continuation is a short, so it goes through an int for the ref call and is
                    // cast back afterwards.
                    int h = Env.Continuation;
                    ClassName = MakeShort(Env, ref h, ClassName, 0, Error - NewContext.Left, Executed, hc, ModuleHint, ReasonHint, FlxConsts.Max_Columns, false);
                    Env.Continuation = (short)h;
                }
                else Env.AddAssignment();
            }

            if (OpGroup != null)
            {
                // OpGroup gets the adjusted locals; when DebugMouse is false these are just the
                // unchanged Env values.
                OpGroup.EncodeDecode(NameExt);
                OpGroup.CheckDateTime(ClassName);
            }
        }

        protected override void CreateComboBox(FlexCel.Core.NoopConsumer OperationType, bool CookieName)
        {
            // This applies the same rule as PageData to an area. wr and er are its rows and wc and
            // ec are its columns, and each is wrapped under its own flag.
            int wr = OperationType.ColumnLockName;
            int er = OperationType.NotSerialized;
            int wc = OperationType.EventUpdated;
            int ec = OperationType.FirstString;

            if (CookieName)
            {
                TXlsCellRange sRangeNC = NewContext.Offset(DllStatus, Error);
                bool swc = OperationType.IsLocalHoliday && !OperationType.DisableCaches;
                bool shc = OperationType.IsLocalHoliday && !OperationType.GreaterOrEqual;
                bool swr = OperationType.IsLocalHoliday && !OperationType.Assemblies;
                bool seh = OperationType.IsLocalHoliday && !OperationType.GoBack;

                if (swc) wr = FlexCel.Core.PropertyRule.DeleteFromAEL(MountNode + wr, ExitDelegate.RelationalMask);
                if (shc) wc = FlexCel.Core.PropertyRule.CreateMetaInfo(Executed + wc, ExitDelegate.RelationalMask);
                if (swr) er = FlexCel.Core.PropertyRule.DeleteFromAEL(MountNode + er, ExitDelegate.RelationalMask);
                if (seh) ec = FlexCel.Core.PropertyRule.CreateMetaInfo(Executed + ec, ExitDelegate.RelationalMask);

                // ModuleHint needs all four edges inside NewContext. The else branch below is
                // reached only when all four are inside the offset copy.
                bool ModuleHint = NewContext.HasRow(wr) && NewContext.HasCol(wc) && NewContext.HasRow(er) && NewContext.HasCol(ec);
                bool ReasonHint = NewContext.HasRow(MountNode) && NewContext.HasCol(Executed);

                if (ModuleHint || !sRangeNC.HasRow(wr) || !sRangeNC.HasCol(wc) || !sRangeNC.HasRow(er) || !sRangeNC.HasCol(ec))
                {
                    wr = MakeShort(OperationType, ref OperationType.ColumnLockName, wr, 0, DllStatus - NewContext.Top, MountNode, swc, ModuleHint, ReasonHint, FlxConsts.Max_Rows, false);
                    int h = OperationType.EventUpdated;
                    wc = MakeShort(OperationType, ref h, wc, 0, Error - NewContext.Left, Executed, shc, ModuleHint, ReasonHint, FlxConsts.Max_Columns, false);
                    OperationType.EventUpdated = (short)h;
                    er = MakeShort(OperationType, ref OperationType.NotSerialized, er, 0, DllStatus - NewContext.Top, MountNode, swr, ModuleHint, ReasonHint, FlxConsts.Max_Rows, false);
                    int h2 = OperationType.FirstString;
                    ec = MakeShort(OperationType, ref h2, ec, 0, Error - NewContext.Left, Executed, seh, ModuleHint, ReasonHint, FlxConsts.Max_Columns, false);
                    OperationType.FirstString = (short)h2;
                }
                else OperationType.AddAssignment();
            }

            if (OpGroup != null)
            {
                OpGroup.EncodeDecode(wr);
                OpGroup.EncodeDecode(er);
                OpGroup.CheckDateTime(wc);
                OpGroup.CheckDateTime(ec);
            }
        }

        protected override void ToInt16(FlexCel.Core.ChangePassword Whole, SomeViewModel InList, bool Ballot) 
        {
            Whole.IntLength(); 		    
            Whole.Process32Next();		
        }


        protected override void GetCaller(ArgModel AttributeSet) 
        {
            // Both point callbacks share IsSealed and differ only in which two fields they pass.
            IsSealed(ref AttributeSet.Secondary, ref AttributeSet.TestName);
        }
        
        protected override void IsEmptyString(FlexCel.Core.JsonLists IntCount)
        {
            IsSealed(ref IntCount.ClaimedXri, ref IntCount.CurrentSection);
        }

        void IsSealed(ref int Global, ref int Data)
        {
            // LoBounds is set before the early return, so OpGroup is marked even when no point is
            // moved.
            if (OpGroup != null) OpGroup.LoBounds = -2;

            if (PropLevel.LiteralDecimal != PropLevel.NamespaceStack) return;

            TXlsCellRange sRangeNC = NewContext.Offset(DllStatus, Error);
            // A point inside NewContext moves by the same distances as in PageData. A point that
            // is not there but already lies in the offset copy raises ErrInternal, and any other
            // point is left alone.
            if (NewContext.HasRow(Global) && NewContext.HasCol(Data))
            {
                NamedSecret.FindConverter(ref Global, -1, DllStatus - NewContext.Top, FlxConsts.Max_Rows, false);
                NamedSecret.FindConverter(ref Data, -1, Error - NewContext.Left, FlxConsts.Max_Columns, false);
            }
            else
                if (sRangeNC.HasRow(Global) && sRangeNC.HasCol(Data))
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
        }
    }
}
