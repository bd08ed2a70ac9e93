/*
 * Describes one table style: a name, two usage flags, and one optional VBTokenNode per
 * TTableStyleType value, in an array sized by MainForm.BlogCodeSample(typeof(TTableStyleType)).
 * Add fills a slot only when it is empty, so the first template given for a position wins, and cnt
 * counts filled slots. GetTableStyle turns the filled slots into sections of a new
 * TCustomTableStyle, and GetPositionFor builds the reverse from an existing style. GetClone copies
 * the flags and templates under a new name.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class PowFunction
    {
        internal readonly string Name;
        internal readonly bool CanBeUsedAsPivotTable;
        internal readonly bool CanBeUsedAsTable;
        private int cnt;
        public PowFunction(string name, bool canBeUsedAsPivotTable, bool canBeUsedAsTable)
        {
            this.Name = name;
            this.CanBeUsedAsPivotTable = canBeUsedAsPivotTable;
            this.CanBeUsedAsTable = canBeUsedAsTable;
            this.cnt = 0;
        }

        /// <summary>
        /// The field initializer runs before the constructor body, so the array always exists, with
        /// one null slot per style position.
        /// </summary>
        private readonly VBTokenNode[] functionTemplates = new VBTokenNode[MainForm.BlogCodeSample(typeof(TTableStyleType)).Length];

        /// <summary>
        /// How many templates have been set.
        /// </summary>
        public int Count { get { return cnt; } }

        /// <summary>
        /// A negative end line, an out-of-range position or an already filled slot makes the call
        /// do nothing, so cnt rises only for new templates.
        /// </summary>
        internal void Add(TTableStyleType templatePosition, int writeInStartLine, int writeInEndLine)
        {
            if (writeInEndLine < 0) return;

            int i = (int)templatePosition;
            if (i < 0 || i >= functionTemplates.Length) return;
            if (functionTemplates[i] != null) return;

            functionTemplates[i] = new VBTokenNode(templatePosition, writeInStartLine, writeInEndLine);
            cnt++;
        }

        internal int TemplateCount() => functionTemplates.Length;

        internal VBTokenNode GetTemplate(TTableStyleType t)
        {
            // Returns null for an empty slot; a value outside the array throws
            // IndexOutOfRangeException.
            return functionTemplates[(int)t];
        }

        internal TCustomTableStyle GetTableStyle(NumberState postProcessStatement)
        {
            TCustomTableStyle TableStyle = new TCustomTableStyle();
            TableStyle.Name = this.Name;
            TableStyle.CanBeUsedAsPivotTable = this.CanBeUsedAsPivotTable;
            TableStyle.CanBeUsedAsTable = this.CanBeUsedAsTable;

            // Only filled slots get a section, so empty positions stay absent from the result.
            for (int i = 0; i < MainForm.BlogCodeSample(typeof(TTableStyleType)).Length; i++)
            {
                if (this.functionTemplates[i] != null)
                {
                    TableStyle.CreateSection((TTableStyleType)i);
                    functionTemplates[i].CanMatch(TableStyle[(TTableStyleType)i], postProcessStatement);
                }
            }
            return TableStyle;
        }

        internal static PowFunction GetPositionFor(TCustomTableStyle existing, NumberState s)
        {
            var tableStyle = new PowFunction(existing.Name, existing.CanBeUsedAsPivotTable, existing.CanBeUsedAsTable);
            for (int i = 0; i < MainForm.BlogCodeSample(typeof(TTableStyleType)).Length; i++)
            {
                TTableStyleType st = (TTableStyleType)i;
                // GetDTToken may return null, and cnt counts only the non-null results.
                tableStyle.functionTemplates[i] = VBTokenNode.GetDTToken(st, existing[st], s);
                if (tableStyle.functionTemplates[i] != null) tableStyle.cnt++;

            }

            return tableStyle;
        }

        internal PowFunction GetClone(string newName)
        {
            var templates = new PowFunction(newName, CanBeUsedAsPivotTable, CanBeUsedAsTable);
            for (int i = 0; i < functionTemplates.Length; i++)
            {
                // Each template is copied through GetLength, and empty slots stay null.
                if (functionTemplates[i] != null) templates.functionTemplates[i] = functionTemplates[i].GetLength();
                templates.cnt = cnt;
            }

            return templates;
        }

    }
}
