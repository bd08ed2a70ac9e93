/*
 * Carries an output MemoryStream and fields that TableMapping.AddKeyToIndex reads after handing it
 * to TPdfPng.TestMinimal: Position1 as width, Initializing as height, BinderTarget as bit depth,
 * BufferQ as colour type and Equality as palette.
 */
#region Using Directives

using System.IO;

#endregion //Using Directives

namespace FlexCel.Pdf
{
    sealed internal class RestHelper
    {
        internal long Initializing;
        internal long Position1;
        internal byte BinderTarget;
        internal byte BufferQ;
        internal byte InsideGrip;
        internal byte MemStream;
        internal byte AccountType;
        internal double WaitQueueSize;
        internal double MoveAllBack;

        internal MemoryStream Chains;
        internal byte[] Equality;
        internal byte[] StringField4;
        internal byte[] IsAspxSource;
        internal byte[] ByValStr;

        internal RestHelper(MemoryStream ms)
        {
            Chains = ms;
        }
    }
}
