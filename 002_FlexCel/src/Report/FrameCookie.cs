/*
 * Serves as an abstract base for nodes that read from a Snippet at a stored position, with an
 * optional value expression (Female) and an optional filter expression (ReferenceRegex). Input6
 * evaluates Female when present; otherwise it reads TestMapUInt16 at the index from UseSetting.
 * WriteToCache evaluates the filter, requires a boolean, and reports whether the current item is
 * filtered out.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    internal abstract class FrameCookie : WhitespaceNode //do not make sealed
    {
        #region Tokens
        protected int QuestionMark;
        protected Snippet DeviceImpl;
        protected SubDest2 Female;
        protected SubDest2 ReferenceRegex;
        protected string BulkIndex;
        #endregion

        protected FrameCookie(string IfToken, TOneCellValue TypeToValidate, Snippet Elements, int PrefSize, SubDest2 AcceptUrl, SubDest2 ShowMinimized, string WatermarkColor, TValueType TokenSecret)
            : base(IfToken, TokenSecret, -1)
        {
            this.QuestionMark = PrefSize;
            this.DeviceImpl = Elements;
            this.Female = AcceptUrl;
            this.ReferenceRegex = ShowMinimized;
            this.BulkIndex = WatermarkColor;
        }

		protected object Input6(DebugModeFlag CompileUnits, int OwnerName, int IsAutoLayout, int ModuleCompiled, int FieldCount, ErrorDialog NameFullPath)
        {
			if (this.Female != null) return this.Female.SafePeekString(OwnerName, IsAutoLayout, ModuleCompiled, FieldCount, NameFullPath.InstanceName, NameFullPath.OutIdx);
            int idx = UseSetting(NameFullPath);
            return CompileUnits.TestMapUInt16(idx);
        }

        protected int UseSetting(ErrorDialog ExpiresIn)
        {
            // A negative QuestionMark is returned unchanged; otherwise the current OutIdx is
            // added, so QuestionMark 2 with OutIdx 3 gives index 5.
            int idx = (QuestionMark < 0) ? QuestionMark : QuestionMark + ExpiresIn.OutIdx;
            return idx;
        }

        protected bool WriteToCache(DebugModeFlag ListItemValue, int SubProp, int ChannelName, int ModelBinders, int Plugins, ErrorDialog SomeProp)
        {
            // Without a filter expression nothing is excluded.
            if (ReferenceRegex == null) return false;
            object HasRequireSsl = ReferenceRegex.SafePeekString(SubProp, ChannelName, ModelBinders, Plugins, SomeProp.InstanceName, SomeProp.OutIdx);
            bool ret;
            // A non-boolean filter result throws ErrAggFilterMustReturnABooleanValue naming
            // BulkIndex.
            if (!SimpleAnchor.UrlRequired(HasRequireSsl, out ret)) FlxMessages.ThrowException(FlxErr.ErrAggFilterMustReturnABooleanValue, BulkIndex);
            // The result is inverted: a filter that evaluates to false returns true.
            return !ret;
        }
    }
}
