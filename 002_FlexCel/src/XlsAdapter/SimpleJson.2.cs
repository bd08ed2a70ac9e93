/*
 * Wraps a List<T> of PathPrepender items with indexed access and a count, and forwards bulk
 * operations to each item in index order. CachedVarName and LogOnAsync choose a per-item call by
 * whether the cell range is null. ToGuid appends copies of another instance's items, each made by
 * PathPrepender.PermaRef.
 */
namespace FlexCel.XlsAdapter
{
    internal class SimpleJson<T> where T : PathPrepender
    {
        protected System.Collections.Generic.List<T> PortCount;
        /// <summary>
        /// Set to 1 by every method that changes the list and by AssignSeat, MakePlural and
        /// GetTemplate; nothing in this class sets it back.
        /// </summary>
        internal int SchedThread;
        internal SimpleJson()
        {
            PortCount = new System.Collections.Generic.List<T>();
        }

        internal void NewLine(T WrappedTarget)
        {
            SchedThread = 1;
            PortCount.Add(WrappedTarget);
        }

        internal void ConvertCharset(int HasInterfaces, T IsBsonNull)
        {
            SchedThread = 1;
            // List.Insert accepts indexes from 0 up to the current count, and an index equal to
            // the count appends.
            PortCount.Insert(HasInterfaces, IsBsonNull);
        }

        protected void AddBody(T ButtonWidget, int CaretOffset)
        {
            // Assigns in place, so the index must already exist; otherwise List<T> throws
            // ArgumentOutOfRangeException. The count never changes here.
            PortCount[CaretOffset] = ButtonWidget;
            SchedThread = 1;
        }

        internal T this[int IsUnrealized]
        {
            get { return PortCount[IsUnrealized]; }
            // The setter goes through AddBody, so an index assignment also sets SchedThread.
            set { AddBody(value, IsUnrealized); }
        }

        internal int AddressLine1
        {
            get { return PortCount.Count; }
        }

        internal void ValidateObject()
        {
            SchedThread = 1;
            PortCount.Clear();
        }

        internal void SetStackTrace(int HasMethods)
        {
            SchedThread = 1;
            PortCount.RemoveAt(HasMethods);
        }

        internal void ToGuid(SimpleJson<T> TcpPort, DomainBase GroupHeight)
        {
            // This guard prevents copying from an instance that shares this list. In that case the
            // loop below re-reads the source count on each pass while NewLine grows that same
            // list, so one item becomes two, then three, without end.
            if ((object) TcpPort.PortCount == (object) PortCount)
            {
                SimpleJob1.FromUnixTime(XlsErr.ErrInternal);

            }

            SchedThread = 1;
            for (int a = 0; a < TcpPort.AddressLine1; a++)
            {
                NewLine((T) (object) PathPrepender.PermaRef(TcpPort[a], GroupHeight));
            }
        }

        internal void CachedVarName(DictionaryKey LocationsBag, AstBuilder IsOnlyOneWord, FlexCel.Core.TXlsCellRange Usings)
        {
            // A null range routes to RunAsPrompt, which calls BuildSchema on each item. Any other
            // range routes to AddMessage, which calls WriteRawValue with that range.
            if (Usings == null)
            {
                RunAsPrompt(LocationsBag, IsOnlyOneWord);
            }
            else
            {
                AddMessage(LocationsBag, IsOnlyOneWord, Usings);
            }
        }

        private void RunAsPrompt(DictionaryKey RenderThreads, AstBuilder ExportedTypes)
        {
            // The count is read once into a, so items appended during the loop are not visited;
            // with three items it visits 0, 1 and 2. Removing items mid-loop would make the
            // indexer throw.
            for (int a = AddressLine1, b = 0;
                 b < a;
                 b++)
            {
                T i = this[b]; 
                i.BuildSchema(RenderThreads, ExportedTypes);
            }
        }

        private void AddMessage(DictionaryKey ExceptionText, AstBuilder ReturnToken, FlexCel.Core.TXlsCellRange TrueBool)
        {
            for (int a = AddressLine1, b = 0;
                 b < a;
                 b++)
            {
                T i = this[b]; 
                i.WriteRawValue(ExceptionText, ReturnToken, TrueBool);
            }
        }

        internal long LogOnAsync(FlexCel.Core.TXlsCellRange PublicAccess)
        {
            // Sums a long over every item: QueryableGroup when the range is null,
            // IsExtension(range) otherwise. An empty list yields 0.
            if (PublicAccess == null)
            {
                return CreateStub();
            }
            return GenResult(PublicAccess);
        }

        private long CreateStub()
        {
            long r = 0L;
            for (int a = AddressLine1, b = 0;
                 b < a;
                 b++)
            {
                // Items returning 5, 0 and 7 give 12; a long accumulator is used for the total.
                r += this[b].QueryableGroup();
            }
            return r;
        }

        private long GenResult(FlexCel.Core.TXlsCellRange ClientName)
        {
            long r = 0L;
            for (int a = AddressLine1, b = 0;
                 b < a;
                 b++)
            {
                r += this[b].IsExtension(ClientName);
            }
            return r;
        }

        internal void AssignSeat(FlexCel.Core.TXlsCellRange ListItemValue, int IsRuntime, int SimpleValue, int RowKey, int WebsiteUrl, FlexCel.Core.TRangeCopyMode IsSuccess, FlexCel.Core.TFlxInsertMode RetryText, DomainBase HttpWebRequest)
        {
            // The flag is set before the loop, so it becomes 1 even when the list is empty.
            SchedThread = 1;
            for (int a = AddressLine1, b = 0;
                 b < a;
                 b++)
            {
                T i = this[b];
                i.SetMaxDistance(ListItemValue, IsRuntime, SimpleValue, RowKey, WebsiteUrl, IsSuccess, RetryText, HttpWebRequest);
            }
        }

        internal void MakePlural(FlexCel.Core.TXlsCellRange ProgressColour, int SymDocuments, int IsDefType, DomainBase ExplicitThis)
        {
            SchedThread = 1;
            for (int a = AddressLine1, b = 0;
                 b < a;
                 b++)
            {
                T i = this[b]; 
                i.TestInt64Shell(ProgressColour, SymDocuments, IsDefType, ExplicitThis);
            }
        }

        internal void GetTemplate(FlexCel.Core.TXlsCellRange IsClass, int LastEventId, int RotateCCW, DomainBase DBProvider)
        {
            SchedThread = 1;

            for (int a = AddressLine1, b = 0;
                 b < a;
                 b++)
            {
                T i = this[b]; 
                i.SetSummary(IsClass, LastEventId, RotateCCW, DBProvider);
            }
        }

        internal void TDivEx(HomeInputModel IndexSize)
        {
            // Unlike the other broadcasts, TDivEx leaves SchedThread untouched.
            for (int a = AddressLine1, b = 0;
                 b < a;
                 b++)
            {
                T i = this[b]; i.ParseServers(IndexSize);
            }
        }
    }
    }
