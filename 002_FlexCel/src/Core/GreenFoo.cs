/*
 * A reference token with two coordinates, FieldValue and NumLoBounds. Each coordinate has a flag,
 * FlipHorizontal or QueryBuilder, that decides whether it is converted and shifted. The
 * constructor converts both through RenderStatus, and the two lookup overrides add offsets in
 * checked arithmetic when their flag is clear.
 */
namespace FlexCel.Core
{
    internal sealed class GreenFoo : CodeException 
    {
        #region Alloc/Init 
        internal GreenFoo(Hresult Forwarders, int IsHideBySig, int WasDisposed, int OpenImpl, bool ResponseStatus, bool NewPassword, QueueStats Substitution):base(Forwarders, IsHideBySig, RenderStatus.BeginPutBlock( WasDisposed, ResponseStatus, Substitution), RenderStatus.GetDriveRoots( OpenImpl, NewPassword, Substitution), ResponseStatus, NewPassword){}
        #endregion Alloc/Init 

        /// <summary>
        /// When UrlData is false, the three values are summed in checked arithmetic, so an int
        /// overflow throws, and the sum is normalized by EnsureLoaded. Otherwise the base computes
        /// the result.
        /// </summary>
        internal override int UpdateSearch(int SpecialFolders, bool UrlData, bool IsChildContext, int Transparent, int Expando)
        {
            if (UrlData)
            return base.UpdateSearch(SpecialFolders, UrlData, IsChildContext, Transparent, Expando);
            else
            {
                return RenderStatus.EnsureLoaded(checked(SpecialFolders + Transparent + Expando), QueueStats.PromptNow);
            }
        }

        internal override int Process32First(int Jobgroup, bool AnotherThing, bool IfMatchETag, int MinHistory, int ConsumerKey)
        {
            if (AnotherThing)
            return base.Process32First(Jobgroup, AnotherThing, IfMatchETag, MinHistory, ConsumerKey);
            else
            {
                return RenderStatus.TestRemoveAt(checked(Jobgroup + MinHistory + ConsumerKey), QueueStats.PromptNow);
            }
        }

        internal override bool IsPartial
        {
            get { return true; }
        }

        /// <summary>
        /// Each coordinate is shifted only while its flag is clear. The second is cast back to
        /// short inside checked, so a result outside the short range throws OverflowException.
        /// </summary>
        internal override void ChangeValue(int IndentChar, int NeedDetail, QueueStats DataTypeValue)
        {
            if (!FlipHorizontal)
            FieldValue = RenderStatus.BeginPutBlock((checked(FieldValue + IndentChar)), FlipHorizontal, DataTypeValue);

            if (!QueryBuilder)
            NumLoBounds = checked((short)RenderStatus.GetDriveRoots((NumLoBounds + NeedDetail), QueryBuilder, DataTypeValue));
        }

        /// <summary>
        /// Copies the token with the same coordinates and flags.
        /// </summary>
        internal override ConvCast GetBaseAddress()
        {
            return new GreenFoo(AllLower, Millisecond, FieldValue, NumLoBounds, FlipHorizontal, QueryBuilder, QueueStats.PromptNow);
        }
    }
}
