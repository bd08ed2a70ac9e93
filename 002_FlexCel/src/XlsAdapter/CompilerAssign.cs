/*
 * Sheet class built on MetadataSystem. It reports itself as a dialog or a worksheet, routes both
 * refresh overrides to a single Refresh call, and writes its parts in a fixed order.
 */
using FlexCel.Core;
using System;

namespace FlexCel.XlsAdapter
{
	internal partial class CompilerAssign : MetadataSystem
    {
        internal CompilerAssign(ServiceAdded NeedDetail, bool HasOverloads, bool FontSize, Guid IsParameter) : base(NeedDetail, HasOverloads, FontSize, IsParameter, false)
        {
            if (RequestBodyKey != null) RequestBodyKey.Linked = true;
        }

        protected override MetadataSystem IsAsynchronous(ServiceAdded LuisServices, bool ValidationData, bool PrimaryKeySql, Guid Adress)
        {
            return new CompilerAssign(LuisServices, ValidationData, PrimaryKeySql, Adress);
        }
        internal override TSheetType Geolocation
        {
            get
            {
                // Reports Dialog only when HueDelta exists and its Ldelema.HttpPath flag is set; a
                // missing HueDelta gives Worksheet.
                if (HueDelta != null && HueDelta.Ldelema.HttpPath) return TSheetType.Dialog;
                return TSheetType.Worksheet;
            }
        }

        internal override void AddProfile()
        {
            base.AddProfile();
        }

        internal override void GetUserAsync(SparkleRepo LastResult, Consts SkipPhrases)
        {
            Refresh(LastResult, SkipPhrases, null);
        }

        /// <summary>
        /// Unlike GetUserAsync, which passes a null range, this override passes the given range on
        /// to Refresh.
        /// </summary>
        internal override void GenerateInc(SparkleRepo LoginLabel, Consts IsFamily, int AliasToken, TXlsCellRange ContentVisible)
        {
            Refresh(LoginLabel, IsFamily, ContentVisible);
        }

        internal override void OnProjections(FileInfoHelper Authors, GuidParser LogFile)
        {
            // Only IsUnmanaged and ExtentWidth are checked before use. The other parts are called
            // right after, in this order, each with the same two arguments.
            if (IsUnmanaged == null || ExtentWidth == null) ClientType.NewObjectId(XlsErr.ErrSectionNotLoaded);

            IsUnmanaged.DecompileEvent(Authors, 0, LogFile);
            HueDelta.IncludeEvent(Authors, LogFile);
            RequestBodyKey.VariadicArgs1(Authors, LogFile);
            FrameworkPath.TestLengthTwo(Authors, LogFile);
            LogEnabled.PhaseTwo(Authors, LogFile);
            LogEnabled.TypeLevel.DisposeAll(Authors, LogFile);
            ExtentWidth.DecompileEvent(Authors, 0, LogFile);
        }

    }
}
