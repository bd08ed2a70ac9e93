/*
 * Abstract base that subclasses extend by supplying the five abstract members. BindText returns a
 * separate copy of a byte array. The six virtual hooks do nothing unless a subclass overrides
 * them.
 */
using System;
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
	internal abstract class RedEyeRemove
	{
        internal abstract void ToUint(ExistsCommand NameToken, FubuRuntime AvatarUrl, int OnLabel);
        internal abstract int CreateShape();
        internal abstract RedEyeRemove CommitNext();
        public abstract ReadPage CanRemove { get; }
        internal abstract bool OnSyntaxError();

        /// <summary>
        /// Copies every byte into a new array of the same length, so changes to the result do not
        /// reach the input. A null input returns null and an empty input returns a new empty array.
        /// </summary>
        internal static byte[] BindText(byte[] NewListName)
        {
            if (NewListName == null) return null;
            byte[] ActualResult = new byte[NewListName.Length];
            Array.Copy(NewListName, 0, ActualResult, 0, NewListName.Length);
            return ActualResult;
        }

        /// <summary>
        /// This hook and the five after it are empty by default, so calling them on a subclass that
        /// does not override them has no effect.
        /// </summary>
        internal virtual void CachedValues(int DbProvider, int Writers, FooLayout LoggingRules)
        {
        }

        internal virtual void TryGetValues(TXlsCellRange ServiceTypes, int LChevronToken, int HasBeenSeeked, FooLayout DateOfBirth)
        {
        }

        internal virtual void WriteCharBytes(TXlsCellRange NullableDate, int ResetEmailSent, int CtorParams, FooLayout RichStatus)
        {
        }

        internal virtual void VisitChildren(string FloatValue, string IsGeneric)
        {
        }

        internal virtual void SendMsgMessage(FooLayout BuiltInClient)
        {
        }

        internal virtual void OnCodeChanging(ActionEndpoint APIToken)
        {
        }
	}
}
