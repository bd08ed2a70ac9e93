/*
 * Owns an ordered list of child records and forwards most operations to them. The broadcast
 * operations (RemoveLine, IsDirty, TryInsertData, UnZipCatalog) run the base behaviour first and
 * then each child in list order. OnEnter and DeferredQuery go only to the last child through
 * OptAttributes. A copy gets a fresh list filled from the original's children, and the size adds
 * the children's size to the base size.
 */
using FlexCel.Render;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// A very simple recordbinary with a recordbinary list of children.
    /// </summary>
    internal class ServiceRemoved : VenuePage
    {
        /// <summary>
        /// Child list; created in the constructor and again in OnExpanding, so it is not null after
        /// either one.
        /// </summary>
        internal MetadataTable HASHSET;
        internal ServiceRemoved(OAuthToken CURLOPT_SSLVERSION, NewDelegate MatterCount, FileMetadata IWideLocale, ServiceRemoved TypeMapper)
            : base(CURLOPT_SSLVERSION, MatterCount, IWideLocale, TypeMapper)
        {
            CreateChildren();
        }

        private void CreateChildren()
        {
            HASHSET = new MetadataTable();
        }

        internal override void ArrayFor()
        {
            base.ArrayFor();
            HASHSET.GetPoints3();

        }

        protected override VenuePage OnExpanding(int PopTick, int EncryptPolicy, FileMetadata TotalRows, NewDelegate RecognizableTypes, HorzJoinRec OrientAbs)
        {
            ServiceRemoved R = (ServiceRemoved)base.OnExpanding(PopTick, EncryptPolicy, TotalRows, RecognizableTypes, OrientAbs);

            // A new list is created before filling it, so the copy has its own list instead of
            // whatever reference the base copy left.
            R.CreateChildren();
            R.HASHSET.LengthIs2(PopTick, EncryptPolicy, HASHSET, TotalRows, RecognizableTypes, OrientAbs);
            return R;
        }

        internal MetadataTable DumbName
        {
            get { return HASHSET; }
        }
 
        #region Overrides

        internal override void ConvertNodes(RenderStatus aNumOptions, BsonInfo CheckComplete, OffOnConverter aNameIt)
        {
            base.ConvertNodes(aNumOptions, CheckComplete, aNameIt);

            // Children are written after this record's own data, in list order.
            HASHSET.BuildMessage(aNumOptions, CheckComplete, aNameIt);
        }

        internal override long Concat()
        {
            return base.Concat() + HASHSET.DetectFileType();
        }

        internal override bool OnEnter(ref AzureADClaims aAlign)
        {
            // With no children the call returns false instead of letting OptAttributes throw.
            if (HASHSET.ExtraParam == 0)
            {
                return false;
            }
            return OptAttributes.OnEnter(ref aAlign);
        }

        internal override void DeferredQuery(Preferences aPlatformReady, bool aBinaryData)
        {
            // Unlike OnEnter there is no empty check here, so an empty list raises
            // ErrLoadingEscher.
            OptAttributes.DeferredQuery(aPlatformReady, aBinaryData);
        }

        internal override bool ReadAttribute()
        {
            // Stops at the first child that returns true.
            for (int i = 0; i < HASHSET.ExtraParam; i++)
            {
                if (HASHSET[i].ReadAttribute())
                {
                    return true;
                }
            }
            return false;
        }

        internal override void StringTest1(byte[] aBinaryData)
        {
        }
        #endregion

        internal VenuePage OptAttributes
        {
            get
            {
                // An empty list raises ErrLoadingEscher instead of indexing position -1.
                if (HASHSET.ExtraParam == 0)
                {
                    XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
                }
                return HASHSET[HASHSET.ExtraParam - 1];
            }
        }

        internal override void RemoveLine(FlexCel.Core.ExcelFile xls, ref int colMapping, ref int CancelEdit, ref int appInfo, OffOnConverter AuditCancel, int ClearFlag, int oldevents)
        {
            base.RemoveLine(xls, ref colMapping, ref CancelEdit, ref appInfo, AuditCancel, ClearFlag, oldevents);
            // Base first, then each child in list order, all sharing the same ref counters, so
            // each child sees the values left by the one before it.
            for (int i = 0; i < HASHSET.ExtraParam; i++)
            {
                HASHSET[i].RemoveLine(xls, ref colMapping, ref CancelEdit, ref appInfo, AuditCancel, ClearFlag, oldevents);
            }
        }

        internal override void IsDirty(FlexCel.Core.TXlsCellRange aRow, int CancelField, int EventRelay, HorzJoinRec TimeMillis, bool NumOptions)
        {
            base.IsDirty(aRow, CancelField, EventRelay, TimeMillis, NumOptions);
            for (int i = 0; i < HASHSET.ExtraParam; i++)
            {
                HASHSET[i].IsDirty(aRow, CancelField, EventRelay, TimeMillis, NumOptions);
            }
        }

        internal override void TryInsertData(FlexCel.Core.TXlsCellRange aRow, int ms_CancelRequested, int csf, HorzJoinRec aClosing)
        {
            base.TryInsertData(aRow, ms_CancelRequested, csf, aClosing);
            for (int i = 0; i < HASHSET.ExtraParam; i++)
            {
                HASHSET[i].TryInsertData(aRow, ms_CancelRequested, csf, aClosing);
            }
        }

        internal override void UnZipCatalog(string StackData, string atrPertNear)
        {
            base.UnZipCatalog(StackData, atrPertNear);
            for (int i = 0; i < HASHSET.ExtraParam; i++)
            {
                HASHSET[i].UnZipCatalog(StackData, atrPertNear);
            }
        }


        internal override T PerformEnd<T>()
        {
            // Searches direct children only, in order, and returns the first of type T; children
            // of children are not searched.
            for (int i = 0; i < HASHSET.ExtraParam; i++)
            {
                T r = HASHSET[i] as T;
                if (r != null)
                    return r;
            }
            return null;
        }

        internal override bool PageData()
        {
            return true;
        }


    }
}
