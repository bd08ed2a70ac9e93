/*
 * Keeps an ordered list of DatePrompt entries and sends operations to each of them. Positions
 * matter: several methods treat the entry at HorzJoinRec.Ptrmode as the source and call a
 * different method on every other entry, setting AnyString and WowBuffer to that entry's index
 * before each call. Entries are added, inserted, replaced and removed by index, and a second
 * LogDelegate can be paired with this one position by position.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class LogDelegate
    {
        protected List<DatePrompt> StringEqual;

        internal LogDelegate()
        {
            this.StringEqual = new List<DatePrompt>();
        }

        /// <summary>
        /// Returns the index of the new entry, which is always the last position.
        /// </summary>
        internal int StartNewTask(DatePrompt Values5)
        {
            StringEqual.Add(Values5);
            return StringEqual.Count - 1;
        }

        internal void EscapesSpaces(int LengthLength, DatePrompt SubscriptionId)
        {
            StringEqual.Insert(LengthLength, SubscriptionId);
        }

        protected void DeleteAll(DatePrompt CompiledRegex, int Confidence)
        {
            StringEqual[Confidence] = CompiledRegex;
        }

        internal DatePrompt this[int IsTraceEnabled]
        {
            get { return StringEqual[IsTraceEnabled]; }
            set { DeleteAll(value, IsTraceEnabled); }
        }

        internal int ConfigPath { get { return StringEqual.Count; } }

        /// <summary>
        /// First makes three calls on every entry, then removes up to ReturnToUrl entries at
        /// position NotMapped2 and calls AddAttachment on each one after it leaves the list. With 5
        /// entries, NotMapped2 3 and ReturnToUrl 4, only two are removed before the index runs past
        /// the end.
        /// </summary>
        internal void Route6(int NotMapped2, int ReturnToUrl)
        {
            for (int i = 0; i < ConfigPath; i++)
            {
                this.StringEqual[i].FreePageMap.SegmentMatch.EndGetResponse();
                this.StringEqual[i].NetModule.GetMethodProps();
                this.StringEqual[i].PQQRTermType.Contact();
            }

            for (int i = 0; i < ReturnToUrl; i++)
            {
                if (NotMapped2 >= ConfigPath)
                    return;

                DatePrompt bl = this[NotMapped2];
                StringEqual.RemoveAt(NotMapped2);
                bl.AddAttachment();
            }
        }

        internal int EnsureValue(DatePrompt HandlerName)
        {
            for (int i = ConfigPath - 1; i >= 0; i--) //Usually the block is added at the end, should be faster.
            {
                if (StringEqual[i] == HandlerName)
                    return i;
            }

            return -1;
        }


        internal void RouteAsync(TXlsCellRange MapPathsToWeb, int IsWin32, int ViewBag, int HasChildNodes, int AsDateTime, TRangeCopyMode ReferenceCount, TFlxInsertMode MobilePhone, HorzJoinRec ParentProperty)
        {
            // The source entry gets the original range and every argument; the others get only the
            // range moved by Offset(IsWin32, ViewBag) plus HasChildNodes and AsDateTime.
            TXlsCellRange r1 = MapPathsToWeb.Offset(IsWin32, ViewBag);
            StringEqual[ParentProperty.Ptrmode].BeginOpenWrite(MapPathsToWeb, IsWin32, ViewBag, HasChildNodes, AsDateTime, ReferenceCount, MobilePhone, ParentProperty);
            for (int i = 0; i < ConfigPath; i++)
            {
                if (i != ParentProperty.Ptrmode)
                {
                    ParentProperty.AnyString = i;
                    ParentProperty.WowBuffer = i;
                    this.StringEqual[i].GetTriggerKeys(r1, HasChildNodes, AsDateTime, ParentProperty);
                }
            }
        }

        internal void GetMessagePart(TXlsCellRange HandlerEnd, int Personal, int IsCData, HorzJoinRec DBHost)
        {
            StringEqual[DBHost.Ptrmode].PixelAlign(HandlerEnd, Personal, IsCData, DBHost);
            for (int i = 0; i < ConfigPath; i++)
            {
                if (i != DBHost.Ptrmode)
                {
                    DBHost.AnyString = i;
                    DBHost.WowBuffer = i;
                    // The other entries get the counts negated, so Personal 3 becomes -3.
                    this.StringEqual[i].GetTriggerKeys(HandlerEnd, -Personal, -IsCData, DBHost);
                }
            }
        }

        internal void UpdateSize(TXlsCellRange VerifiedEmail, int SomeField2, int OhlohProject, HorzJoinRec EndCount, bool ShortValue)
        {
            StringEqual[EndCount.Ptrmode].DefaultFor(VerifiedEmail, SomeField2, OhlohProject, EndCount, ShortValue);
            // The source entry is always updated; the others only when ShortValue is true.
            if (ShortValue)
            {
                for (int i = 0; i < ConfigPath; i++)
                {
                    if (i != EndCount.Ptrmode)
                    {
                        EndCount.AnyString = i;
                        EndCount.WowBuffer = i;
                        this.StringEqual[i].TestCleanup(VerifiedEmail, SomeField2, OhlohProject, EndCount);
                    }
                }
            }
        }

        internal void TryReduce(RenderStatus Positions, BsonInfo ProfileName)
        {
            for (int i = 0; i < ConfigPath; i++)
            {
                // ProfileName is pointed at each entry before that entry is processed.
                ProfileName.WorkItems = StringEqual[i];
                this.StringEqual[i].VerifyAssigned(Positions, ProfileName);
            }
        }

        internal void HideWidget(BackingField LinkMetaData, InsertPosition RawContent)
        {
            for (int i = 0; i < ConfigPath; i++)
            {
                this.StringEqual[i].TestJoinConfig(LinkMetaData, RawContent);
            }
        }

        internal void GetConstructor(LogDelegate PathExample)
        {
            for (int i = 0; i < ConfigPath; i++)
            {
                // Pairs entries by index, so PathExample needs at least as many entries as this
                // list.
                this.StringEqual[i].ReadX64Image(PathExample[i]);
            }
        }

        internal void TestFind(int WatermarkText, int ImExplicit, TrackedSegment ExportedTypes)
        {
            for (int i = ConfigPath - 1; i >= 0; i--)
            {
                // Walks from the end backwards and skips indices in [WatermarkText, WatermarkText
                // + ImExplicit); for example, 2 and 3 skip indices 2, 3 and 4.
                if (i < WatermarkText || i >= WatermarkText + ImExplicit)
                {
                    this.StringEqual[i].CreateForSpan(ExportedTypes);
                }
            }
        }

        internal int GetAllValues(Guid LBraceToken)
        {
            for (int i = 0; i < ConfigPath; i++)
            {
                // Returns the first entry whose TagWrap matches, or -1 when none does.
                if (this.StringEqual[i].TagWrap == LBraceToken)
                    return i;
            }

            return -1;
        }

        internal void ShortenName()
        {
            for (int i = 0; i < ConfigPath; i++)
            {
                this.StringEqual[i].ReplyUrl.RemapMany();
            }
        }

        public void LocateCommand()
        {
            for (int i = 0; i < this.StringEqual.Count; i++)
            {
                this.StringEqual[i].TestMaxValue();
                // Every entry needs a non-empty SequentialId, since its last element is used.
                this.StringEqual[i].SequentialId[this.StringEqual[i].SequentialId.Length - 1].NullCheck(this.StringEqual[i].SelectionPath);
            }
        }

        public void AsHandled(int DBPassword)
        {
            for (int i = 0; i < this.StringEqual.Count; i++)
            {
                this.StringEqual[i].AddVirtuals(DBPassword);
            }
        }
    }
}
