/*
 * Wraps a list of InputBehavior items with index access and whole-list operations that forward to
 * every item in order. Methods that change the list, and the bulk insert and move operations, set
 * BrokerRaw to 1; reads and the CanProcess, TestIncInt and Different passes leave it alone.
 * CanProcess and TestIncInt choose a per-item call by whether a cell range is given: null means
 * the whole sheet, otherwise only that range. GenerateId appends converted copies of another
 * list's items.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    internal class HomeViewModel<T> where T : InputBehavior
    {
        protected List<T> WriterBus;
        /// <summary>
        /// Nothing here sets this back to 0, so it shows that a change happened since someone else
        /// last cleared it.
        /// </summary>
        internal int BrokerRaw;

        #region Creators
        internal HomeViewModel()
        {
            WriterBus = new List<T>();
        }
        #endregion Creators

        #region Public Methods

        internal void NoSemiColon1(T HttpServer)
        {
            BrokerRaw = 1;
            WriterBus.Add(HttpServer);
        }

        /// <summary>
        /// List.Insert accepts an index from 0 to Count; an index equal to Count appends, and any
        /// other index throws.
        /// </summary>
        internal void AsDecimal(int RelativePath, T BarValue2)
        {
            BrokerRaw = 1;
            WriterBus.Insert(RelativePath, BarValue2);
        }


        /// <summary>
        /// The indexer setter calls this, so assigning through this[i] also sets the flag.
        /// </summary>
        protected void InternalDrop(T CustomState, int AutoReload)
        {
            WriterBus[AutoReload] = CustomState;
            BrokerRaw = 1;
        }

        /// <summary>
        /// The getter leaves BrokerRaw unchanged; the setter goes through InternalDrop.
        /// </summary>
        internal T this[int DateTimeField]
        {
            get
            {
                return WriterBus[DateTimeField];
            }
            set
            {
                InternalDrop(value, DateTimeField);
            }
        }

        internal int UsingToken
        {
            get
            {
                return WriterBus.Count;
            }
        }

        internal void AddWhitespace()
        {
            BrokerRaw = 1;
            WriterBus.Clear();

        }

        /// <summary>
        /// Later items shift down by one, so their indexes drop by one.
        /// </summary>
        internal void ForFolder(int Altitude)
        {
            BrokerRaw = 1;
            WriterBus.RemoveAt(Altitude);
        }
        #endregion Public Methods

        /// <summary>
        /// The check reports XlsErr.ErrInternal when both objects share one list, because appending
        /// to the list being read would raise UsingToken on each step. Items are appended after any
        /// existing ones, and each result of InputBehavior.TestEditGreen is cast back to T.
        /// </summary>
        internal void GenerateId(HomeViewModel<T> MoveLayerUp, GacInterop PressAnyKey)
        {
            if (MoveLayerUp.WriterBus == WriterBus) TextEditor.InvocableRule2(XlsErr.ErrInternal);

            BrokerRaw = 1;
            for (int i = 0; i < MoveLayerUp.UsingToken; i++)
            {
                NoSemiColon1((T)InputBehavior.TestEditGreen(MoveLayerUp[i], PressAnyKey));
            }
        }

        /// <summary>
        /// With a null range each item gets ChangeIndex, otherwise CheckField with the range.
        /// </summary>
        internal void CanProcess(LeafCmplx128 ResponseFlag, JoinConfig RequestedScope, FlexCel.Core.TXlsCellRange RouteParam)
        {
            if (RouteParam == null)
            {
                TestTrueFalse(ResponseFlag, RequestedScope);
            }
            else
            {
                ThrowFrozen(ResponseFlag, RequestedScope, RouteParam);
            }
        }

        private void TestTrueFalse(LeafCmplx128 DependencyType, JoinConfig MinVersion)
        {
            // Count is read once, so the loop covers only the items present when it starts.
            int count = UsingToken;
            for (int i = 0; i < count; i++)
            {
                this[i].ChangeIndex(DependencyType, MinVersion);
            }
        }

        private void ThrowFrozen(LeafCmplx128 NumberToLimit, JoinConfig IsProcessing, FlexCel.Core.TXlsCellRange ImageLoader)
        {
            int count = UsingToken;
            for (int i = 0; i < count; i++)
            {
                this[i].CheckField(NumberToLimit, IsProcessing, ImageLoader);
            }
        }

        /// <summary>
        /// Sums per-item results in a long: FromCategory when the range is null, BuildEvent with
        /// the range otherwise. With items giving 10 and 32 the result is 42, and an empty list
        /// gives 0.
        /// </summary>
        internal long TestIncInt(FlexCel.Core.TXlsCellRange AllVariables)
        {
            if (AllVariables == null)
            {
                return SetFinalize();
            }

            return SetMetaInfo(AllVariables);
        }

        private long SetFinalize()
        {
            long fontSize = 0;

            int count = UsingToken;
            for (int i = 0; i < count; i++)
            {
                fontSize += this[i].FromCategory();
            }

            return fontSize;
        }

        private long SetMetaInfo(FlexCel.Core.TXlsCellRange CurrentEntries)
        {
            long fontSize = 0;

            int count = UsingToken;
            for (int i = 0; i < count; i++)
            {
                fontSize += this[i].BuildEvent(CurrentEntries);
            }

            return fontSize;
        }

        /// <summary>
        /// The flag is set before the loop, even for an empty list, and every argument is passed to
        /// each item unchanged.
        /// </summary>
        internal void ParseFalse(FlexCel.Core.TXlsCellRange TiltFactor, int RootVisual, int Heading, int NotOrdered, int IsInstance, FlexCel.Core.TRangeCopyMode Secure, FlexCel.Core.TFlxInsertMode HashBitLength, GacInterop Coffeescript)
        {
            BrokerRaw = 1;
            int count = UsingToken;
            for (int i = 0; i < count; i++)
            {
                this[i].ParseNew(TiltFactor, RootVisual, Heading, NotOrdered, IsInstance, Secure, HashBitLength, Coffeescript);
            }
        }

        internal void PeekMessages(FlexCel.Core.TXlsCellRange FriendlyName, int IsResolved, int ClassName, GacInterop VariableType)
        {
            BrokerRaw = 1;
            int count = UsingToken;
            for (int i = 0; i < count; i++)
            {
                this[i].DoInserts(FriendlyName, IsResolved, ClassName, VariableType);
            }
        }

        internal void ClearOrderBy(FlexCel.Core.TXlsCellRange Details, int InputProperty, int CompiledType, GacInterop HasMarshalInfo)
        {
            BrokerRaw = 1;
            int count = UsingToken;
            for (int i = 0; i < count; i++)
            {
                this[i].TestPullTwice(Details, InputProperty, CompiledType, HasMarshalInfo);
            }
        }

        /// <summary>
        /// Unlike the other forwarding passes, this one does not set BrokerRaw.
        /// </summary>
        internal void Different(CookieValue PipelineItems)
        {
            int count = UsingToken;
            for (int i = 0; i < count; i++)
            {
                this[i].JValueToString(PipelineItems);
            }
        }

    }


}
