/*
 * Writes pivot table parts, the single-cell table part and text alignment values through the
 * shared IsConverting writer. NormalMode1 and OffsetToString each take a part counter by reference
 * and raise it before naming a part. They then register the part's content type and relation and
 * write its body, so numbering carries on across calls.
 */
using FlexCel.Core;
using System.Globalization;


namespace FlexCel.XlsAdapter
{
	internal partial class ModelBind
	{
        /// <summary>
        /// Only center, bottom, justify and distributed write a TextVAlign value; any other
        /// alignment writes nothing.
        /// </summary>
        private void WriteVerticalAlignment(TVFlxAlignment IsCustom)
        {
            switch (IsCustom)
            {
                case TVFlxAlignment.center: IsConverting.NaturalPaging("TextVAlign", "Center"); break;
                case TVFlxAlignment.bottom: IsConverting.NaturalPaging("TextVAlign", "Bottom"); break;
                case TVFlxAlignment.justify: IsConverting.NaturalPaging("TextVAlign", "Justify"); break;
                case TVFlxAlignment.distributed: IsConverting.NaturalPaging("TextVAlign", "Distributed"); break;
            }
        }

        /// <summary>
        /// Works the same way for TextHAlign: center, right, justify and distributed write a value,
        /// and all others write none.
        /// </summary>
        private void WriteHorizontalAlignment(THFlxAlignment SubFlowMode)
        {
            switch (SubFlowMode)
            {
                case THFlxAlignment.center: IsConverting.NaturalPaging("TextHAlign", "Center"); break;
                case THFlxAlignment.right: IsConverting.NaturalPaging("TextHAlign", "Right"); break;
                case THFlxAlignment.justify: IsConverting.NaturalPaging("TextHAlign", "Justify"); break;
                case THFlxAlignment.distributed: IsConverting.NaturalPaging("TextHAlign", "Distributed"); break;
            }
        }

        private void NormalMode1(NewImageDialog Artist, RevisionClass NextInChain, ref int LineContent)
        {
            for (int i = 0; i < Artist.InputQueue.SeatInfoId.Count; i++)
            {
                ScopeWrapper pt = Artist.InputQueue.SeatInfoId[i];
                // Entries without a body are skipped before the counter moves, so they use up no
                // part number. With LineContent 2 and entries [empty, x], x becomes
                // pivotTable3.xml and LineContent ends at 3.
                if (pt.NewScreenshot == null) continue;
                // checked makes a counter overflow throw instead of wrapping to a negative part
                // number.
                LineContent  = checked(LineContent + 1);
                string p = "/xl/pivotTables/pivotTable" + LineContent.ToString(CultureInfo.InvariantCulture) + ".xml";
                p = IsConverting.ResolveTypeRef(p);

                IsConverting.HasOverrides(p, "application/vnd.openxmlformats-officedocument.spreadsheetml.pivotTable+xml");
                IsConverting.ClearBundles(NextInChain.Defaulto, UserIdProperty.ReadBufferSize);

                IsConverting.ProcessCore(pt.NewScreenshot.REFVALUE, MockLayout.AllCommands, UserIdProperty.FHotPatch);
                pt.GetEnumNameMap(IsConverting, "pivotTableDefinition", false);
            }
        }


        private void OffsetToString(NewImageDialog FilterChain, RevisionClass UrlPath, ref int SerializedData)
        {
            // The counter is raised on every call, so each call produces a new tableSingleCells
            // part name.
            SerializedData = checked(SerializedData + 1);
            string p = "/xl/tables/tableSingleCells" + SerializedData.ToString(CultureInfo.InvariantCulture) + ".xml";
            IsConverting.HasOverrides(p, "application/vnd.openxmlformats-officedocument.spreadsheetml.tableSingleCells+xml");
            IsConverting.ClearBundles(UrlPath.Defaulto, UserIdProperty.YyGindex);

            WriteSingleXmlCells(FilterChain.TheEncoders);
        }

        private void WriteSingleXmlCells(DebugTarget TextViewState)
        {
            IsConverting.CloseAsync("singleXmlCells", false);
            // The extra attribute list may be null, in which case only the entries are written.
            if (TextViewState.ValueOption != null)
            {
                foreach (TXlsxAttribute att in TextViewState.ValueOption)
                {
                    IsConverting.WithParentKey(att.GetPointer, att.Rotate180, att.ReturnVariable, att.CtorCache);
                }
            }

            // Each entry gets its own scope, opened with its Weights and closed by Diagnostics
            // after its text strings.
            foreach (LocalTemporary sxr in TextViewState.MaxFileCount)
            {
                IsConverting.OpenScope(sxr.Weights);
                foreach (TXlsxAttribute att in sxr.RetryAfter)
                {
                    // Attributes keep their stored order, but r takes the cell reference from the
                    // entry's Layer and id takes its Bounds instead of the stored value.
                    switch (att.Rotate180)
                    {
                        case "r": IsConverting.WithParentKey(att.GetPointer, att.Rotate180, att.ReturnVariable, sxr.Layer.CellRef); break;
                        case "id": IsConverting.ClassStart(att.Rotate180, sxr.Bounds); break;
                        default: IsConverting.WithParentKey(att.GetPointer, att.Rotate180, att.ReturnVariable, att.CtorCache);  break;
                    }
                }
                foreach (string x in sxr.Value3)
                {
                    IsConverting.Receive(x);
                }
                IsConverting.Diagnostics();
            }
            IsConverting.PrepareCommand();
        }

	}
}
