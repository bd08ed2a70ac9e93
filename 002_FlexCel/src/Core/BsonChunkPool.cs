namespace FlexCel.Core
{
    abstract internal class BsonChunkPool: BinderTarget
    {
        protected BsonChunkPool(int PurgeStorage, Hresult LinkedId, SchemaHelper EndTime): base(PurgeStorage, LinkedId, EndTime)
        {
        }

        protected object ResizeItem(TimerData TravelTime, Product IsMethodOwned, SettingsModule SmallThumbnail, CV_SourceFile ReplyEmails, bool SourcePath,
            out double VirtualMember, out double EventNumber, out double MinRange, out double CancelAdjust, out double HasText, out int CharValue)
        {
            VirtualMember = 0;
            MinRange = 0;
            CancelAdjust = 0;
            HasText = 0;
            CharValue = 0;
            EventNumber = 0;

            // When SourcePath is set one extra argument is read, so the optional-argument
            // thresholds move up by one.
            int i = SourcePath ? 1 : 0;

            // The optional arguments are read back to front; the reads must stay in this order
            // because each call consumes the next argument.
            if (ModelChildren >= i + 5)
            {
                double num;
                object mVar = TravelTime.AllTriggers(IsMethodOwned, SmallThumbnail, ReplyEmails);
                if (mVar is TFlxFormulaErrorValue) return mVar;
                if (!ConvCast.CheckIdle(mVar, out num, IsMethodOwned.Eventbox)) return TFlxFormulaErrorValue.ErrValue;

                // Any non-zero flag becomes 1, so CharValue is only ever 0 or 1.
                if (num != 0) CharValue = 1;
            }

            if (ModelChildren >= i + 4)
            {
                object xVar = TravelTime.AllTriggers(IsMethodOwned, SmallThumbnail, ReplyEmails);
                if (xVar is TFlxFormulaErrorValue) return xVar;
                if (!ConvCast.CreateMessage(xVar, out HasText, IsMethodOwned.Eventbox)) return TFlxFormulaErrorValue.ErrValue;
            }

            object frVar = TravelTime.AllTriggers(IsMethodOwned, SmallThumbnail, ReplyEmails);
            if (frVar is TFlxFormulaErrorValue) return frVar;
            if (!ConvCast.CreateMessage(frVar, out CancelAdjust, IsMethodOwned.Eventbox)) return TFlxFormulaErrorValue.ErrValue;

            object toVar = TravelTime.AllTriggers(IsMethodOwned, SmallThumbnail, ReplyEmails);
            if (toVar is TFlxFormulaErrorValue) return toVar;
            if (!ConvCast.CreateMessage(toVar, out MinRange, IsMethodOwned.Eventbox)) return TFlxFormulaErrorValue.ErrValue;

            if (SourcePath)
            {
                object trVar = TravelTime.AllTriggers(IsMethodOwned, SmallThumbnail, ReplyEmails);
                if (trVar is TFlxFormulaErrorValue) return trVar;
                if (!ConvCast.CreateMessage(trVar, out EventNumber, IsMethodOwned.Eventbox)) return TFlxFormulaErrorValue.ErrValue;
                // The value must lie in (0, MinRange + 1), with MinRange read just before it.
                if (EventNumber <= 0 || EventNumber >= MinRange + 1) return TFlxFormulaErrorValue.ErrNum;
            }

            object vinVar = TravelTime.AllTriggers(IsMethodOwned, SmallThumbnail, ReplyEmails);
            if (vinVar is TFlxFormulaErrorValue) return vinVar;
            if (!ConvCast.CreateMessage(vinVar, out VirtualMember, IsMethodOwned.Eventbox)) return TFlxFormulaErrorValue.ErrValue;

            return null;
        }
    }
}
