/*
 * Groups image output settings (smoothing and interpolation modes, a color and several flags) in
 * EnumSerializer, which CheckCache copies field by field. ReplicaSetTag pairs such settings with a
 * THtmlImageFormat. SeatDifference wraps a TUIImage and disposes of it only if it was given
 * ownership.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Runtime.InteropServices;

using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Render
{
    internal class EnumSerializer
    {
        internal double IsHighlighting;
        internal TUISmoothingMode Event3;
        internal TUIInterpolationMode AwaitCapable;
        internal bool WasContentSet;
        internal TImageNaming LogimelnoTrale;
        internal TUIColor EmptyIndexMap;
        internal bool CoClass;
        internal bool MinWorkingSet;

        /// <summary>
        /// Only the color gets an explicit starting value; the other settings keep their type
        /// defaults.
        /// </summary>
        internal EnumSerializer()
        {
            EmptyIndexMap = TUIColor.Empty;
        }

        public object CheckCache()
        {
            // Memberwise copy of the settings. CoClass is copied as well, so it keeps its
            // value in the copy.
            return new EnumSerializer { IsHighlighting = IsHighlighting, Event3 = Event3, AwaitCapable = AwaitCapable, WasContentSet = WasContentSet, LogimelnoTrale = LogimelnoTrale, EmptyIndexMap = EmptyIndexMap, CoClass = CoClass, MinWorkingSet = MinWorkingSet };
        }
    }

    internal class ReplicaSetTag
    {
        [Borrower]
        internal EnumSerializer Committing;
        internal THtmlImageFormat InnerRegister;

        internal ReplicaSetTag(EnumSerializer f, THtmlImageFormat i)
        {
            Committing = f;
            InnerRegister = i;
        }
    }


    internal class SeatDifference : IDisposable
    {
        internal TUIImage KeywordList;
        /// <summary>
        /// When this is false the image is borrowed, and the caller keeps ownership of it.
        /// </summary>
        private readonly bool FreeImage;

        internal SeatDifference(TUIImage image, bool freeImage)
        {
            KeywordList = image;
            FreeImage = freeImage;
        }

        public void Dispose()
        {
            // The reference is cleared on the first call, so a second Dispose does nothing.
            if (FreeImage && KeywordList != null) KeywordList.Dispose();
            KeywordList = null;
            GC.SuppressFinalize(this);
        }
    }

}
