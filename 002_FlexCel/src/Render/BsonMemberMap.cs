/*
 * Plain data holder for two integers, two strings, a flag and an image format; the constructor
 * only copies its six arguments, with no checks.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class BsonMemberMap
    {
        internal int TokenSecret;
        internal int LocalConstant;
        internal string DeletedStream;
        internal string AssemblyLinked;
        internal bool IsRequired;
        internal THtmlImageFormat FirstPrepareId;

        /// <summary>
        /// Argument order differs from field order: the last argument, not the fourth, fills
        /// AssemblyLinked.
        /// </summary>
        internal BsonMemberMap(int ReportedError, int TypeInstance, String FoundAsset, bool Favorited, THtmlImageFormat IsConfigurable, string Whatever)
        {
            TokenSecret = ReportedError;
            LocalConstant = TypeInstance;
            DeletedStream = FoundAsset;
            IsRequired = Favorited;
            FirstPrepareId = IsConfigurable;
            AssemblyLinked = Whatever;
        }
    }
}
