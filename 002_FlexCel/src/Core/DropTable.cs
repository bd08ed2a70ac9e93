namespace FlexCel.Core
{
	/// <summary>
	/// Builds a rows by columns array by running a formula once per cell with the 1-based row and
	/// column as its two parameters.
	/// </summary>
	internal sealed class EventMapTable : Asserts
	{
		#region Constructors
		internal EventMapTable(int pSolution, LoggerCacheKey BMap, GtkExtensions EnumPoundSuffix): base(pSolution, BMap, EnumPoundSuffix){}
		#endregion
	
		internal override object ReadUInt16(CommandScript EventMapTable, LeafMethodList PlugInfo, DataReportBase SourceValue, PintaCore UseRouting, Manifest UseGlobal)
		{
			// Arguments come in reverse order, so the formula is read first and the sizes after
			// it.
			MixinsFixture VolatileExpr = EventMapTable.BoundedLength(PlugInfo, UseRouting, UseGlobal) as MixinsFixture;
			if (VolatileExpr == null) return TFlxFormulaErrorValue.ErrValue;

			int options = 1;
			object oOptions =  EventMapTable.BoundedLength(PlugInfo, UseRouting, UseGlobal);
			if (oOptions is TFlxFormulaErrorValue) return oOptions;
			TFlxFormulaErrorValue res;
			// A missing argument keeps the default of 1.
			if (!(oOptions is Factory) && !IsTypeFunction.StartTotal(oOptions, out options, out res)) return res;
			
			if (options <= 0) return TFlxFormulaErrorValue.ErrValue;

			int ColumnStart = 1;
			object oColumnStart =  EventMapTable.BoundedLength(PlugInfo, UseRouting, UseGlobal);
			if (oColumnStart is TFlxFormulaErrorValue) return oColumnStart;
			if (!(oColumnStart is Factory) && !IsTypeFunction.StartTotal(oColumnStart, out ColumnStart, out res)) return res;
			
			if (ColumnStart <= 0) return TFlxFormulaErrorValue.ErrValue;

			// The value read as ColumnStart is used as the row count and options as the column
			// count.
			object[,] ret = new object[ColumnStart, options];
			for (int row = 0; row < ColumnStart; row++)
			{
				for (int col = 0; col < options; col++)
				{
					LeafCmplx80[] vals = new LeafCmplx80[2];
					vals[0] = new LeafCmplx80(null, row + 1);
					vals[1] = new LeafCmplx80(null, col + 1);

                    // Binds the parameters for this call; finally always removes them, even when
                    // evaluation throws.
                    UseRouting.ReferencedType.CommonHandle(vals);
					try
					{
						ret[row, col] = VolatileExpr.GetAclImpl(PlugInfo, SourceValue, UseRouting, UseGlobal);
					}
					finally
					{
						UseRouting.ReferencedType.FixUpOldFormat();
					}
				}
			}
			return ret;
		}
	}

    /// <summary>
    /// Builds a single row with one entry per column of the source range.
    /// </summary>
    internal sealed class WriteResult : TextAlignment
    {
        #region Constructors
        internal WriteResult(int pThreads, LoggerCacheKey CPermutation, GtkExtensions ReferModeStyle)
            : base(pThreads, CPermutation, ReferModeStyle) { }
        #endregion

        #region Overriden Methods
        protected override object[,] GuidTest(int AuthenChallenge, int FlagPrevious)
        {
            return new object[1, FlagPrevious];
        }

        /// <summary>
        /// Returns column ConstantIndicator of the array or range as a vertical vector.
        /// </summary>
        protected override object TestNormal(LeafMethodList FullPath, PintaCore SessState, Manifest FileStream, ResolveResult BufferReceive, ResolveResult ReasonPhraseSend, object[,] QuoteDate, int ConstantIndicator)
        {
            if (QuoteDate != null)
            {
                object[,] ret = new object[QuoteDate.GetLength(0), 1];
                for (int i = 0; i < ret.GetLength(0); i++)
                    ret[i, 0] = QuoteDate[i, ConstantIndicator];
                return ret;
            }
            object[,] retv = new object[checked(ReasonPhraseSend.Constants - BufferReceive.Constants + 1), 1];
            for (int i = 0; i < retv.GetLength(0); i++)
            {
                object retC = checked(BufferReceive.TheCache.SendToAsync(BufferReceive.RemoveFirst, BufferReceive.Constants + i, BufferReceive.SignRequest + ConstantIndicator, -1, SessState, FileStream));
                retv[i, 0] = retC;
            }
            return retv;
        }

        protected override void CtorDefault(object[,] MilliGram, int Tumor, object Respond)
        {
            MilliGram[0, Tumor] = Respond;
        }
        #endregion
    }

    /// <summary>
    /// Builds a single column with one entry per row of the source range.
    /// </summary>
    internal sealed class AccessorFn : TextAlignment
    {
        #region Constructors
        internal AccessorFn(int BaseLen, LoggerCacheKey DiscardCurrent, GtkExtensions TransitiveResult)
            : base(BaseLen, DiscardCurrent, TransitiveResult) { }
        #endregion

        #region Overriden Methods
        protected override object[,] GuidTest(int cSaps, int TIB)
        {
            return new object[cSaps, 1];
        }

        /// <summary>
        /// Returns row ShowformatResultCond of the array or range as a horizontal vector.
        /// </summary>
        protected override object TestNormal(LeafMethodList TestFunction, PintaCore StreetAddress2, Manifest Filter, ResolveResult Ref, ResolveResult Col, object[,] GDKEventCrossing, int ShowformatResultCond)
        {
            if (GDKEventCrossing != null)
            {
                object[,] ret = new object[1, GDKEventCrossing.GetLength(1)];
                for (int i = 0; i < ret.GetLength(1); i++)
                    ret[0, i] = GDKEventCrossing[ShowformatResultCond, i];
                return ret;
            }
            object[,] retv = new object[1, checked(Col.SignRequest - Ref.SignRequest + 1)];
            for (int i = 0; i < retv.GetLength(1); i++)
            {
                object retC = checked(Ref.TheCache.SendToAsync(Ref.RemoveFirst, Ref.Constants + ShowformatResultCond, Ref.SignRequest + i, -1, StreetAddress2, Filter));
                retv[0, i] = retC;
            }
            return retv;
        }

        protected override void CtorDefault(object[,] res, int Intervals, object SourceOffset)
        {
            res[Intervals, 0] = SourceOffset;
        }
        #endregion
    }
}
