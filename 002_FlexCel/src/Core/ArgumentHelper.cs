namespace FlexCel.Core
{
    internal class ArgumentHelper
    {
        private readonly CodeMappings smp;    
        /// <summary>
        /// Initializes a new instance of the ArgumentHelper class.
        /// </summary>
        public ArgumentHelper(CodeMappings sheetParentSheet, int day, InstanceOption d)
        {
            smp = FormatValue(sheetParentSheet, d, day);
        }

        /// <summary>
        /// Runs with the sheet switched to endDay and always restores the previous buffer in
        /// finally, even when returning early or throwing.
        /// </summary>
        private CodeMappings FormatValue(CodeMappings sheetParentSheet, InstanceOption info, int endDay)
        {
            // A null sheet or one being updated yields an empty mapping rather than failing.
            if (sheetParentSheet == null || sheetParentSheet.IsInUpdate) return new CodeMappings(ArraySeq.AddDeclarator<HistoryPad>());
            int t = sheetParentSheet.PutBuffer();
            try
            {
                sheetParentSheet.GetBlobRequest(endDay);

                StackFieldExpr transpose = sheetParentSheet.XmlInputIs() as StackFieldExpr;
                if (transpose == null) return new CodeMappings(ArraySeq.AddDeclarator<HistoryPad>());

                return new CodeMappings(transpose.TheFirstRoute(sheetParentSheet, info));
            } 
            finally
            {
                sheetParentSheet.GetBlobRequest(t);
            }
        }

        /// <summary>
        /// Evaluates with the cached mappings; the buffer is put back in finally so callers see no
        /// state change.
        /// </summary>
        public object Iterate(Purchase wbName, InNamespaceFn function, CaseLabel ss, TheConstructor flags)
        {
            int st = smp.PutBuffer();
            try
            {
                // With nothing finished to evaluate, the result is #N/A.
                if (smp.LastFinished == 0) return TFlxFormulaErrorValue.ErrNA;
                smp.TestPassword();

                StackFieldExpr tk = smp.XmlInputIs() as StackFieldExpr;
                if (tk == null) return TFlxFormulaErrorValue.ErrNA;

                return tk.OnStepComplete(smp, wbName, function, ss, flags);
            }
            finally
            {
                smp.GetBlobRequest(st);
            }
        }
    }
}
