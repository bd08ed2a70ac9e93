/*
 * A range variant of HelpActions with four coordinates, each paired with its own flag. The
 * constructor converts each coordinate through RenderStatus according to its flag, and ChangeValue
 * shifts only coordinates whose flag is clear. The two lookup overrides sum offsets in checked
 * arithmetic for the unflagged case, and GetBaseAddress copies the token.
 */
namespace FlexCel.Core
{
    internal sealed class Scheduler : HelpActions 
    {
        #region Alloc/Init 
        /// <summary>
        /// Start and end values pass through BeginPutBlock and GetDriveRoots with their own flags
        /// before reaching HelpActions.
        /// </summary>
        internal Scheduler(Hresult SystemCore, int SymbolWriter, int CaretOpacity, int DoFlowAnalysis, bool Mapped, bool Binary, int Mechanism, int IntoVariable, bool MoveLayerDown, bool Weights, QueueStats ToFormat) : base(SystemCore, SymbolWriter, RenderStatus.BeginPutBlock( CaretOpacity, Mapped, ToFormat), RenderStatus.GetDriveRoots( DoFlowAnalysis, Binary, ToFormat), Mapped, Binary, RenderStatus.BeginPutBlock( Mechanism, MoveLayerDown, ToFormat), RenderStatus.GetDriveRoots( IntoVariable, Weights, ToFormat), MoveLayerDown, Weights) { }
        #endregion Alloc/Init 

        /// <summary>
        /// Start and end coordinates shift by the same ItemsSource and Whatever amounts. The short
        /// casts are checked, so a shifted value outside the short range throws OverflowException.
        /// </summary>
        internal override void ChangeValue(int ItemsSource, int Whatever, QueueStats MemberType)
        {
            if (!InputStates)
            NewAlias = RenderStatus.BeginPutBlock(checked(NewAlias + ItemsSource), InputStates, MemberType);

            if (!Captures)
            GridFile = checked((short)RenderStatus.GetDriveRoots(checked(GridFile + Whatever), Captures, MemberType));

            if (!KnownTypeTable)
            CommonStates = RenderStatus.BeginPutBlock(checked(CommonStates + ItemsSource), KnownTypeTable, MemberType);

            if (!WindDelta)
            LastMouseClick = checked((short)RenderStatus.GetDriveRoots(checked(LastMouseClick + Whatever), WindDelta, MemberType));
        }

        /// <summary>
        /// With IsStruct false, the three values are added in checked arithmetic and normalized by
        /// EnsureLoaded; otherwise the base computes the result.
        /// </summary>
        internal override int UpdateSearch(int CanceledText, bool IsStruct, bool NamespaceName, int StrokeColor, int EmailContent)
        {
            if (IsStruct)
            return base.UpdateSearch(CanceledText, IsStruct, NamespaceName, StrokeColor, EmailContent);
            else
            {
                return RenderStatus.EnsureLoaded(checked(CanceledText + StrokeColor + EmailContent), QueueStats.PromptNow);
            }
        }

        /// <summary>
        /// Same pattern as UpdateSearch, normalized with TestRemoveAt instead.
        /// </summary>
        internal override int Process32First(int IsInternal, bool EndRegexType, bool FileNames, int Controls, int Object2)
        {
            if (EndRegexType)
            return base.Process32First(IsInternal, EndRegexType, FileNames, Controls, Object2);
            else
            {
                return RenderStatus.TestRemoveAt(checked(IsInternal + Controls + Object2), QueueStats.PromptNow);
            }
        }

        internal override bool IsPartial
        {
            get { return true; }
        }

        internal override ConvCast GetBaseAddress()
        {
            return new Scheduler(AllLower, PasswordFormat, NewAlias, GridFile, InputStates, Captures, CommonStates, LastMouseClick, KnownTypeTable, WindDelta, QueueStats.PromptNow);
        }
    }
}
