/*
 * Keeps an ordered, list-based collection of UserBlendOp entries. Each entry is an immutable
 * record that holds one ColdObservable reference, three integers and a string, all set once by its
 * constructor.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal sealed class BlobReadStream : List<UserBlendOp>
    {
    }

    internal sealed class UserBlendOp
    {
        [Borrower]
        internal readonly ColdObservable MethodSpec;
        internal readonly int UnknownError;
        internal readonly int StopReading;
        internal readonly int PluginName;
        internal readonly string MagicHeader;

        internal UserBlendOp(ColdObservable IsAccessor, int TestValue, int Md5HashRef, int TokenIssuer, string Readers)
        {
            this.MethodSpec = IsAccessor;
            this.UnknownError = TestValue;
            this.StopReading = Md5HashRef;
            this.PluginName = TokenIssuer;
            this.MagicHeader = Readers;
        }

    }
}
