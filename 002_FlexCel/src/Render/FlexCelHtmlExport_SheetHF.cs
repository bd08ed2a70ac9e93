/*
 * Holds the records that the HTML export uses for images and header or footer pictures, and the
 * lookups over them. Each THtmlImage stores where an image sits and how it is drawn. ArrayComparer
 * files these images under a long key made from two numbers, so that a block of cells can fetch
 * all of its images in one call. NotJson1 remembers which numbers it has been asked about.
 * CallStackPanel and HtmlTagOutput are plain records. HtmlTagOutput items go into a TypeOfMember
 * list, which THtmlExportState keeps as PendingEvents.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;

namespace FlexCel.Render
{
    internal class THtmlImage
    {
        internal readonly int Row1;
        internal readonly int Col1;
        internal readonly int Row2;
        internal readonly int Col2;
        internal readonly string FileName;
        internal readonly bool Hyperlink;
        internal readonly bool PictureFile;
        internal readonly int SubImageIndex;
        internal readonly TUISize Size;
        internal readonly TUIRectangle Crop;
        internal readonly TPointF Location;
        internal readonly string Alignment;
        internal readonly string Filter;
        internal readonly string AltText;
        internal readonly int GroupIndex;
        internal readonly THtmlImageFormat ImageFormat;
        internal readonly string Description;

        /// <summary>
        /// Whatever the parameters are called, the first four arguments become Row1, Col1, Row2 and
        /// Col2, in that order. Every field is readonly, so an image's placement cannot change
        /// after it is built.
        /// </summary>
        internal THtmlImage(int hlPicOrdering, int anPicOrdering, int frameShapeOrdering, int ivmlShapeOrdering, string targetFile,
            bool hyperlink, bool pictureFile, int subImageIndex, TUISize size, TPointF pictureLocation, TUIRectangle pictureCrop,
            string alignment, string filter, string altText, int groupIndex, THtmlImageFormat savedImgFormat, string desc)
        {
            Row1 = hlPicOrdering;
            Col1 = anPicOrdering;
            Row2 = frameShapeOrdering;
            Col2 = ivmlShapeOrdering;
            FileName = targetFile;
            Hyperlink = hyperlink;
            PictureFile = pictureFile;
            SubImageIndex = subImageIndex;
            Size = size;
            Crop = pictureCrop;
            Location = pictureLocation;
            Alignment = alignment;
            Filter = filter;
            AltText = altText;
            GroupIndex = groupIndex;
            ImageFormat = savedImgFormat;
            Description = desc;
        }
    }

    internal class ArrayComparer : Dictionary<long, THtmlImage[]>
    {
        /// <summary>
        /// Adds th under the key for the two numbers. The existing array is copied into a new one
        /// that is one element longer, so images keep the order they were added in. A key never
        /// maps to an empty array.
        /// </summary>
        public void WriteUInt32(int hlPicOrdering, int anPicOrdering, THtmlImage th)
        {
            // IdMap0.SetSnapshot builds the key from the two numbers. WriteSymbol and ArrayNode
            // look entries up with the same call, so all three must pass the numbers in the same
            // order.
            long key = IdMap0.SetSnapshot(hlPicOrdering, anPicOrdering);

            if (TryGetValue(key, out THtmlImage[] items))
            {
                THtmlImage[] newItems = new THtmlImage[items.Length + 1];

                Array.Copy(items, 0, newItems, 0, items.Length);
                newItems[items.Length] = th;
                items = newItems;
            }
            else
            {
                items = new THtmlImage[1];
                items[0] = th;
            }

            this[key] = items;
        }

        /// <summary>
        /// Collects the images of a block of hlPicCount by anPicCount keys, starting at the two
        /// start numbers. For example, a start of (3,2) with counts of 2 and 2 probes (3,2), (3,3),
        /// (4,2) and (4,3). An image found at (4,3) lands in images[1,1].
        /// </summary>
        public bool WriteSymbol(
            int hlPicStartOrdering,
            int anPicStartOrdering,
            int hlPicCount,
            int anPicCount,
            out THtmlImage[,][] images
            )
        {
            images = null;

            for (int hlPicStart = 0; hlPicStart < hlPicCount; hlPicStart++)
            {
                for (int anPicStart = 0; anPicStart < anPicCount; anPicStart++)
                {
                    int hlPic = hlPicStartOrdering + hlPicStart;
                    int anPic = anPicStartOrdering + anPicStart;

                    if (TryGetValue(IdMap0.SetSnapshot(hlPic, anPic), out var lim))
                    {
                        // The result array is only allocated on the first hit. Cells that have no
                        // images stay null inside it.
                        if (images == null) images = new THtmlImage[hlPicCount, anPicCount][];
                        images[hlPicStart, anPicStart] = lim;
                    }
                }
            }

            // Returns false, with images left null, when no key in the block had an entry. This
            // also happens when either count is zero or less.
            return images != null;
        }
    }

    internal class NotJson1
    {
        private readonly System.Collections.Generic.Dictionary<int, bool> ToDoTask = new Dictionary<int, bool>();

        internal bool ReadNode(int hlPicOrdering, int count)
        {
            for (int i = 0; i < count; i++)
            {
                if (!ToDoTask.ContainsKey(hlPicOrdering + i))
                {
                    if (count == 1) ToDoTask.Add(hlPicOrdering, true);
                    return false;
                }
            }

            return true;
        }
    }

    internal class CallStackPanel
    {
        internal int StateData;
        internal int DeprecatedSize;
        internal string MaxYear;
        internal string PositiveLimit;
        internal bool SizeArguments;
        internal THtmlImageFormat Enterprise;

        /// <summary>
        /// The arguments map onto the fields in this order: StateData, DeprecatedSize, MaxYear,
        /// SizeArguments, Enterprise, then PositiveLimit.
        /// </summary>
        internal CallStackPanel(int hlPicOrdering, int anPicOrdering, string fileName, bool anyPictureNoHTML, THtmlImageFormat t, string positiveLimit)
        {
            StateData = hlPicOrdering;
            DeprecatedSize = anPicOrdering;
            MaxYear = fileName;
            SizeArguments = anyPictureNoHTML;
            Enterprise = t;
            PositiveLimit = positiveLimit;
        }
    }

    internal class HtmlTagOutput
    {
        internal THeaderAndFooterPos FlagAbstract;
        internal string FailureMode;
        internal string TypeToLog;
        internal bool IsLocalTarget;
        internal THtmlImageFormat RxNumber;

        /// <summary>
        /// IListCopyTo builds one of these for each header or footer image it writes in MHTML mode.
        /// It stores the image's position, its final link, whether the link is local, the saved
        /// format, and the content id (null when images are not linked by content id).
        /// </summary>
        internal HtmlTagOutput(THeaderAndFooterPos position, string imageLink, bool localTarget, THtmlImageFormat savedImgFormat, string mhtmlSource)
        {
            FlagAbstract = position;
            FailureMode = imageLink;
            IsLocalTarget = localTarget;
            RxNumber = savedImgFormat;
            TypeToLog = mhtmlSource;
        }
    }

    /// <summary>
    /// The list type of THtmlExportState.PendingEvents. Items go in the order their images were
    /// written.
    /// </summary>
    internal class TypeOfMember : List<HtmlTagOutput>
    {
    }
}
