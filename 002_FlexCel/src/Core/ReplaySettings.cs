namespace FlexCel.Core
{
    /// <summary>
    /// Transposes a range or an array, so a 2-row by 3-column input becomes 3 rows by 2 columns.
    /// </summary>
    internal sealed class ReplaySettings: BinderTarget
    {
        internal ReplaySettings(Hresult BestPhoto, SchemaHelper NameKey): base(1, BestPhoto, NameKey)
        {
        }

        internal override object PrimitiveType(TimerData Palette, Product QueryPath, GetQuery Orientation, SettingsModule OnMono, CV_SourceFile MediaType)
        {
            SystemHeaders ordinal1 = null;
            SystemHeaders ordinal2 = null;

            object[,] iotaRef = null;
            TFlxFormulaErrorValue err = ConvCast.CalcLevels(Palette, QueryPath, OnMono, MediaType, out ordinal1, out ordinal2, out iotaRef, TFlxFormulaErrorValue.ErrValue, true);
            if (err != (TFlxFormulaErrorValue)255) return err;

            if (ordinal1!= null && ordinal2!= null)
            {
                if (ordinal1.WriteToStream != ordinal2.WriteToStream || ordinal1.Mapped2 != ordinal2.Mapped2) return TFlxFormulaErrorValue.ErrRef;

                // A range can only be transposed when evaluated as an array; otherwise the result
                // is #VALUE!.
                if (!QueryPath.MimeTypes)  return TFlxFormulaErrorValue.ErrValue;

                object[,] ret = new object[ordinal2.SupportedFlags - ordinal1.SupportedFlags + 1, ordinal2.SendAsync - ordinal1.SendAsync + 1];
                for (int i = ordinal1.SendAsync; i <= ordinal2.SendAsync; i++)
                for (int j = ordinal1.SupportedFlags; j <= ordinal2.SupportedFlags; j++)
                {
                    // Source row i and column j land at [j, i] of the result, offset to zero.
                    ret[j - ordinal1.SupportedFlags, i - ordinal1.SendAsync] = ordinal1.WriteToStream.CStyleComment(ordinal1.Mapped2, i, j, -1, OnMono, MediaType);
                    // Checked after every cell read so a flagged evaluation stops at once with
                    // #N/A.
                    if (OnMono.WithEvents) return TFlxFormulaErrorValue.ErrNA;
                }
                return ConvCast.HasBodyData(ret);
            }

            if (iotaRef != null)
            {
                object[,] ret = new object[iotaRef.GetLength(1), iotaRef.GetLength(0)];
                for (int i = 0; i < iotaRef.GetLength(0); i++)
                    for (int j = 0; j < iotaRef.GetLength(1); j++)
                        ret[j, i] = iotaRef[i, j];

                return ConvCast.HasBodyData(ret);
            }

            return TFlxFormulaErrorValue.ErrRef;
        }
    }
}
