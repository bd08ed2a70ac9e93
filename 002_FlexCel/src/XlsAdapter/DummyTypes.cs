/*
 * Keeps an ordered list of CV_modifier items and answers lookups on it by cell position, by
 * TimezoneRow text and by Int64N. It also copies, inserts, deletes and renames those items.
 * Whenever an item is removed or renamed, the matching entry in an ImageService name registry is
 * removed or renamed too, so the two stay in step. Copies are made in two stages: a Clone is
 * appended, and then ArrangeCopy runs on the new last item (ErrorSubcode) against its source.
 * Lookups scan in list order and return the first match.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class DummyTypes
    {
        /// <summary>
        /// Items in the order they were added; the indexer, ErrorSubcode and every scan below use
        /// this order.
        /// </summary>
        private readonly System.Collections.Generic.List<CV_modifier> SaveId = new System.Collections.Generic.List<CV_modifier>();

        /// <summary>
        /// Appends with no duplicate check and without registering the item's name in any
        /// ImageService.
        /// </summary>
        internal void TraceEvent(CV_modifier CreationTime)
        {
            SaveId.Add(CreationTime);
        }

        public int MsDateLocal
        {
                get { return SaveId.Count; }
        }

        public CV_modifier this[int FullNames]
        {
                get { return SaveId[FullNames]; }
        }

        /// <summary>
        /// Copies every item into AddinManager: each clone is appended there and then fixed up
        /// against its source with an empty range (0, 0, -1, -1). The second loop runs FinishCopy
        /// only once all clones exist, and it uses indexes 0 to count-1 of the target, which are
        /// the new clones only when AddinManager started empty.
        /// </summary>
        internal void IgnoreFile(DummyTypes AddinManager, MvxImageCache PageCount)
        {
            for (int i = 0; i < MsDateLocal; i++)
            {
                AddinManager.TraceEvent(SaveId[i].Clone(PageCount, 0, 0));
                AddinManager.ErrorSubcode.ArrangeCopy(PageCount, 0, 0, new TXlsCellRange(0, 0, -1, -1), SaveId[i]);
            }

            for (int i = 0; i < MsDateLocal; i++)
            {
                AddinManager[i].FinishCopy(PageCount);
            }
        }

        /// <summary>
        /// The most recently added item, read right after TraceEvent to reach the new clone; on an
        /// empty list the List indexer throws for index -1.
        /// </summary>
        public CV_modifier ErrorSubcode
        {
            get { return SaveId[SaveId.Count - 1]; }
        }

        /// <summary>
        /// Returns the Packed text of the first item at the given position, or "" when no item
        /// covers it.
        /// </summary>
        internal string RunRedo(int LocalName, int IsPointer)
        {
            CV_modifier c = GetException(LocalName, IsPointer);
            if (c == null) return "";

            return c.Packed;
        }
        /// <summary>
        /// Returns the first item, in list order, whose NotEmpty is true for the position, or null.
        /// </summary>
        internal CV_modifier GetException(int DefaultKey, int Brands)
        {
            for (int i = 0; i < MsDateLocal; i++)
            {
                if (SaveId[i].NotEmpty(DefaultKey, Brands)) return SaveId[i];
            }
            return null;

        }

        /// <summary>
        /// Drops every item's Int64N from the registry before emptying the list, so no stale names
        /// remain there.
        /// </summary>
        public void OutputJson3(ImageService InstanceType)  
        {
            for (int i = 0; i < MsDateLocal; i++)
            {
                InstanceType.RemoveName(SaveId[i].Int64N);
            }
            SaveId.Clear();
        }

        /// <summary>
        /// Case-sensitive match on TimezoneRow. For example, with an item whose TimezoneRow is "A"
        /// and Int64N is "T1", "A" gives "T1", while "a" or any unknown text comes back unchanged.
        /// </summary>
        public string AddHeaders(string IncludeOutput)
        {
            for (int i = 0; i < SaveId.Count; i++)
            {
                if (SaveId[i].TimezoneRow == IncludeOutput)
                    return SaveId[i].Int64N;
            }
            return IncludeOutput;
        }

        /// <summary>
        /// Like AddHeaders, but the item's (SegmentMatch, Locked) position must also lie inside
        /// FloatProperty; otherwise the input text is returned.
        /// </summary>
        internal string CreateBindData(string ParentControls, TXlsCellRange FloatProperty)
        {
            for (int i = 0; i < SaveId.Count; i++)
            {
                if (SaveId[i].TimezoneRow == ParentControls  && FloatProperty.Contains(SaveId[i].SegmentMatch, SaveId[i].Locked))
                    return SaveId[i].Int64N;
            }
            return ParentControls;
        }

        public void SendRunnerPage(TXlsCellRange TestContext, int TopLeftPoint, int SecondOne, MvxImageCache AverageRating) //reversed order, so removing items doesn't skip any.
        {
            for (int i = MsDateLocal - 1; i >= 0; i--)
            {
                bool result;
                SaveId[i].ArrangeDeleteRange(TestContext, TopLeftPoint, SecondOne, AverageRating, out result);
                // Items that ArrangeDeleteRange reports as finished are removed from the list and
                // from the registry held by AverageRating.
                if (result == true)
                    RemoveItem(i, AverageRating.BaseClass.AllLower);
            }
        }
        /// <summary>
        /// Removes the registry entry first, while the item at IsCancel is still there to supply
        /// its name.
        /// </summary>
        private void RemoveItem(int IsCancel, ImageService WrappedProxy) 
        {
            WrappedProxy.RemoveName(SaveId[IsCancel].Int64N);
            SaveId.RemoveAt(IsCancel);
        }

        /// <summary>
        /// Removes the first item whose Int64N equals the given text exactly (case-sensitive);
        /// throws ErrTableNotFound when none matches.
        /// </summary>
        internal void EnableTimer(string CharacterClass, ImageService PluralName)
        {
            for (int i = 0; i < MsDateLocal; i++)
            {
                if (SaveId[i].Int64N == CharacterClass)
                {
                    RemoveItem(i, PluralName);
                    return;
                }
            }

            FlxMessages.ThrowException(FlxErr.ErrTableNotFound, CharacterClass);
        }

        internal void AfterScenario(string ExtentCount, ref string DuplicateLayer, ImageService Throttle, Func<string, bool> IndentBlocks)
        {
            // The name is validated only when it differs from the old one ignoring case, so a
            // change of case alone skips CheckValidName.
            if (!string.Equals(ExtentCount, DuplicateLayer, StringComparison.OrdinalIgnoreCase)) CV_modifier.CheckValidName(DuplicateLayer);

            RenameItem(ExtentCount, DuplicateLayer);
            // The registry may replace DuplicateLayer with a unique variant, which goes back to
            // the caller through the ref.
            Throttle.Rename(ExtentCount, ref DuplicateLayer, IndentBlocks);
        }

        /// <summary>
        /// Matches ignoring case and sets both Packed and Int64N to the new name; throws
        /// ErrTableNotFound when no item matches.
        /// </summary>
        private void RenameItem(string ResponseType, string TrackingNumber)
        {
            for (int i = 0; i < MsDateLocal; i++)
            {
                if (string.Equals(SaveId[i].Int64N, ResponseType, StringComparison.OrdinalIgnoreCase))
                {
                    SaveId[i].Packed = TrackingNumber;
                    SaveId[i].Int64N = SaveId[i].Packed;

                    return;
                }
            }

            FlxMessages.ThrowException(FlxErr.ErrTableNotFound, ResponseType);
        }

        public void GetConversion(TXlsCellRange FontHeight, int IsSorted, int IsListCreated, int QueryUrl, int SubName, TRangeCopyMode TotalSize, TFlxInsertMode IsReusable, MvxImageCache CorModule2) //reversed order, as items are added while looping.
        {

            for (int i = MsDateLocal - 1; i >= 0; i--)
            {
                // Row copies are offset by IsSorted - Top + RowCount * j. For example, with Top =
                // 5, RowCount = 3 and IsSorted = 10, the offsets are 5 for j = 0 and 8 for j = 1.
                // Copies are appended at the end, past the starting index, so this loop never
                // visits them.
                if (TotalSize != TRangeCopyMode.None && SaveId[i].IsInRange(FontHeight))
                {
                    for (int j = 0; j < QueryUrl; j++)
                    {
                        TraceEvent(SaveId[i].Clone(CorModule2, IsSorted - FontHeight.Top + FontHeight.RowCount * j, 0));
                        ErrorSubcode.ArrangeCopy(CorModule2, IsSorted - FontHeight.Top + FontHeight.RowCount * j, 0, FontHeight, SaveId[i]);
                    }

                    for (int j = 0; j < SubName; j++)
                    {
                        TraceEvent(SaveId[i].Clone(CorModule2, 0, IsListCreated - FontHeight.Left + FontHeight.ColCount * j));
                        ErrorSubcode.ArrangeCopy(CorModule2, 0, IsListCreated - FontHeight.Left + FontHeight.ColCount * j, FontHeight, SaveId[i]);
                    }
                }

                // Insert shifting reaches only the items present before the call, not the copies
                // made above.
                if (IsReusable != TFlxInsertMode.NoneDown && IsReusable != TFlxInsertMode.NoneRight)
                {
                    SaveId[i].ArrangeInsertRange(FontHeight.ReadFileRecord(IsSorted, IsListCreated, IsReusable), QueryUrl, SubName, CorModule2);
                }
            }
        }

        /// <summary>
        /// Calls UpdateStats on every item that existed when the call began.
        /// </summary>
        public void ConvertItems(GcStats TheProperty)
        {
            int count = SaveId.Count; //in case items are added here.
            for (int i = 0; i < count; i++)
            {
                SaveId[i].UpdateStats(TheProperty);
            }
        }

        /// <summary>
        /// Returns null when no item covers the cell; otherwise the first covering item builds the
        /// format.
        /// </summary>
        internal TFlxFormat AddSpace(ExcelFile EffectiveName, TFlxFormat BestPhoto, int HasYield, int MaxRecursions, IsNotPartial ImagePathName)
        {
            CV_modifier c = GetException(HasYield, MaxRecursions);
            if (c == null) return null;

            return c.GetCellFormat(EffectiveName, HasYield, MaxRecursions, BestPhoto, ImagePathName);
        }

        /// <summary>
        /// Passes the sheet rename to every item, whether or not that item refers to the sheet.
        /// </summary>
        public void GetMyself(string ConversationId, string IsInReplace)
        {
            for (int i = 0; i < SaveId.Count; i++)
            {
                SaveId[i].RenameSheet(ConversationId, IsInReplace);
            }
        }
    }
}
