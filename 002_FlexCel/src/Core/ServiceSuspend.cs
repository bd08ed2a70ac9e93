/*
 * Two ProviderHelper kinds that fold values into a TValueAndCount: ServiceSuspend adds them up and
 * FeedReader keeps the largest. A value is folded in by ExitReadLock only when its flag is set,
 * LeftJoin does nothing in either kind, and GetAreaName returns the folded Value as the result.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal class ServiceSuspend : ProviderHelper
    {
        internal ServiceSuspend(int DataSubtype, TParsedTokenKind Runner, TFunctionAndCache LowerDashes)
            : base(DataSubtype, Runner, LowerDashes, 1)
        {
        }

        protected override void ExitReadLock(double IsConstructor, bool TypeCharacter, ref TValueAndCount EffectiveName)
        {
            // Only Value grows here; Count is left as it is.
            if (TypeCharacter)
            {
                EffectiveName.Value += IsConstructor;
            }
        }

        protected override void LeftJoin(long IsValidCss, long CryptoKeyStore, ref TValueAndCount EncryptedKey, int VimHost, int Visible, WebApiConfig NoCallback)
        {

        }

        protected override object GetAreaName(TValueAndCount SelectedThread)
        {
            return SelectedThread.Value;
        }


    }
    internal class FeedReader : ProviderHelper
    {
        internal FeedReader(int NewStartTime, TParsedTokenKind ExitToken, TFunctionAndCache FillShape)
            : base(NewStartTime, ExitToken, FillShape, 1)
        {
        }


        protected override void ExitReadLock(double PropertyList, bool IsCool, ref TValueAndCount BrushWidth)
        {
            if (IsCool)
            {
                // Count 0 means nothing has been taken yet, so the first value is stored whatever
                // Value holds; inputs -5 then -3 give -3, and a later -4 is ignored.
                if (PropertyList > BrushWidth.Value || BrushWidth.Count == 0)
                {
                    BrushWidth.Value = PropertyList;
                    BrushWidth.Count = 1;
                }
            }
        }

        protected override void LeftJoin(long BlacklistHosts, long VariableInfo, ref TValueAndCount Contrast, int Variance, int SortFly, WebApiConfig TokenStoreData)
        {

        }

        protected override object GetAreaName(TValueAndCount DoIndent)
        {
            return DoIndent.Value;
        }
    }
}
