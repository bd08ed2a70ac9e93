using System;



#if (FRAMEWORK30 || COMPACTFRAMEWORK || WPF || NETCOREAPP)
#endif
namespace FlexCel.Core
{
    internal sealed class UnwrapCall : BlobReader
    {
        internal UnwrapCall(OAuthProvider Provider, TrampolineSym Symbol, int CountOffset)
            : base(Provider, Symbol, CountOffset)
        {
        }

        internal override object TryGetType(ChangePassword Formula, DoubleOps Context, MisfireHandler Mode, TEvalState Data, CodeTimer Timer)
        {
            object Result = base.TryGetType(Formula, Context, Mode, Data, Timer);
            if (Result is double) return Math.Sqrt((double)Result);

            return Result;
        }
    }
}
