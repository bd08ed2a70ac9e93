using FlexCel.Core;
#if (WINFORMS)
#endif

#if (WPF)
using System.Windows;
#endif



namespace FlexCel.Core
{
    internal class DtoModel : TFunctionToken
    {
        internal DtoModel(int RangeStart, TParsedTokenKind Int16Property, TFunctionAndCache Detector)
            : base(RangeStart, Int16Property, Detector)
        { }

        internal override object Evaluate(TParsedTokenList MyCookie, TFormulaCellContext Runner, TRangeAggregator Payload, TEvalState Picture, TEvaluationId Milestone)
        {
            return Operators(MyCookie, Runner, Payload, Picture, ref Milestone, false);
        }

        internal override object ReadResolution(TParsedTokenList RequestCodec, TFormulaCellContext LoadedSchemas, TEvalState ListType, TEvaluationId Instances)
        {
            return Operators(RequestCodec, LoadedSchemas, LengthAdapter.TimerService, ListType, ref Instances, true);
        }

        private object Operators(TParsedTokenList HostScreen, TFormulaCellContext Italic, TRangeAggregator FirstRecord, TEvalState InitLocals, ref TEvaluationId InputFile, bool IsPartialPart)
        {
            int pane = 1;
            if (FArgCount > 3)
            {
                object start = HostScreen.EvaluateNext(Italic, InitLocals, InputFile);
                if (start is TFlxFormulaErrorValue) return start;
                TFlxFormulaErrorValue ret;
                if (!TParsedToken.NoContinuation(start, out pane, out ret))
                    return ret;
            }

            int row = -1;
            if (FArgCount > 2)
            {
                object start = HostScreen.EvaluateNext(Italic, InitLocals, InputFile);
                if (start is TFlxFormulaErrorValue) return start;
                TFlxFormulaErrorValue ret;
                if (!TParsedToken.NoContinuation(start, out row, out ret))
                    return ret;
            }

            int col = -1;

            object end = HostScreen.EvaluateNext(Italic, InitLocals, InputFile);
            if (end is TFlxFormulaErrorValue) return end;

            {
                TFlxFormulaErrorValue ret;
                if (!(end is ResourceBuffer) && !TParsedToken.NoContinuation(end, out col, out ret))
                    return ret;
            }

            object[,] array=null;
            JsonSerializer cook = null;
            TFlxFormulaErrorValue err = TParsedToken.VerifyTypes(HostScreen, Italic, InitLocals, InputFile, out cook, out array, TFlxFormulaErrorValue.ErrRef,
                true, true, true);    
			if (err != (TFlxFormulaErrorValue)255) return err;



            if (array != null)
            {
                if (pane != 1 || IsPartialPart) return TFlxFormulaErrorValue.ErrRef;
                if (row <= 0)
                {
                    if (col <= 0) row = 1;
                    else return SetSchema(array, col);
                }
                if (col <= 0) return GetCookieToken(array, row);
                if (col > array.GetLength(0)) return TFlxFormulaErrorValue.ErrRef;
                if (row > array.GetLength(1)) return TFlxFormulaErrorValue.ErrRef;
                return array[col - 1, row - 1];

            }



			if (pane < 1 || pane > cook.Studio) return TFlxFormulaErrorValue.ErrRef;

			pane = cook.Studio - pane; //From the end!.

			TCellRef t1 = cook[pane][0];
			TCellRef t2 = cook[pane][1];

			if (t1.Defaulto != t2.Defaulto || t1.FireMethod != t2.FireMethod)
				return TFlxFormulaErrorValue.ErrRef;
			
			if (row < 0)
			{
				if (t1.Scrollable != t2.Scrollable)
				{
					if (t1.GetterRole != t2.GetterRole || col < 0) return TFlxFormulaErrorValue.ErrRef;
					row = col;
					col = 1;
				}
				else
				{
					row = 1;
				}
			}

			if (col < 0)
				col = 0; //Whole row;

			if (col > t2.GetterRole - t1.GetterRole + 1)
				return TFlxFormulaErrorValue.ErrRef;
			if (row > t2.Scrollable - t1.Scrollable + 1)
				return TFlxFormulaErrorValue.ErrRef;

			if (col > 0 && row > 0)
			{
				int c = t1.GetterRole + col - 1;
				int r = t1.Scrollable + row - 1;
				if (IsPartialPart) return new TCellRef(t1.Defaulto, t1.FireMethod,c,r);
				return t1.Defaulto.Adjust(t1.FireMethod, c, r, -1, InitLocals, InputFile);
			}
				if (col > 0)
				{
					int c = t1.GetterRole + col - 1;
					t1.GetterRole = c;
					t2.GetterRole = c;
				}

				if (row > 0)
				{
					int r = t1.Scrollable + row - 1;
					t1.Scrollable = r;
					t2.Scrollable = r;
				}

				if (IsPartialPart) return new TCellRef[]{t1,t2};
            return FirstRecord.HasModifierKey(Italic, t1.FireMethod, t2.FireMethod, t1.GetterRole, t1.Scrollable, t2.GetterRole, t2.Scrollable, InitLocals, InputFile);
        }

        private object SetSchema(object[,] LoginCommand, int Orderer)
        {
            if (Orderer > LoginCommand.GetLength(0)) return TFlxFormulaErrorValue.ErrRef;

            object[,] ret = new object[1, LoginCommand.GetLength(1)];
            for (int i = 0; i < ret.Length; i++) ret[0, i] = LoginCommand[Orderer - 1, i];
            return ret;
        }

        private object GetCookieToken(object[,] WasProcessed, int HasIntent)
        {
            if (HasIntent > WasProcessed.GetLength(1)) return TFlxFormulaErrorValue.ErrRef;

            object[,] ret = new object[WasProcessed.GetLength(0),1];
            for (int i = 0; i < ret.Length; i++)
                ret[i,0] = WasProcessed[i, HasIntent-1];
            return ret;
        }
    }
}
