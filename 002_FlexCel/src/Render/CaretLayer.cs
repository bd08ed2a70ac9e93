/*
 * Pairs a FileMatch settings object with an image format; the constructor stores both as given,
 * and both fields stay writable afterwards.
 */
using FlexCel.Core;

#pragma warning disable 1591
// ReSharper disable FieldCanBeMadeReadOnly.Global

namespace FlexCel.Render
{
    internal class CaretLayer
    {
        [Borrower]
        internal FileMatch Broker;
        internal THtmlImageFormat SnapshotHeader;

        internal CaretLayer(FileMatch arBroker, THtmlImageFormat aSnapshotHeader)
        {
            Broker = arBroker;
            SnapshotHeader = aSnapshotHeader;
        }
    }
}
