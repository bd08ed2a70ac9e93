using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// One entry of the legend of an xlsx chart (legendEntry): the index of the entry, whether it is deleted, its own
	/// text properties and the extensions kept from the file. FlexCel.Core's and FlexCel.Render's CompiledMethod are
	/// other classes.
	/// </summary>
	internal class TXlsxLegendEntry
	{
		/// <summary>Index of the legend entry (idx).</summary>
		internal long DataTruncation;

		/// <summary>True when the entry is removed from the legend (delete).</summary>
		internal bool NotSupportedAction;

		/// <summary>Text properties of the entry (txPr).</summary>
		internal TXlsxLegendEntryText VInfo;

		/// <summary>Extensions of the entry kept as read (extLst).</summary>
		public TKeptXmlElementList ExtraData;

		/// <summary>
		/// Returns a copy that owns its own text properties and extensions, so later changes to the copy do not reach
		/// this entry.
		/// </summary>
		internal TXlsxLegendEntry OnPointPicked()
		{
			TXlsxLegendEntry result = new TXlsxLegendEntry();
			result.DataTruncation = DataTruncation;
			result.NotSupportedAction = NotSupportedAction;
			result.VInfo = VInfo.Copy();
			result.ExtraData = TKeptXmlElementList.GetRootScope(ExtraData);
			return result;
		}

		/// <summary>
		/// Keeps an extension read from the file.
		/// </summary>
		internal void JobAdded(TKeptXmlElement encoder)
		{
			TKeptXmlElementList.ForProperty(ref ExtraData, encoder);
		}

		#region Members used under their hash names
		// Each stands for the member named in its body (the chart writer's names).
		internal ref long v3ec458fa695e4a7f85f5cbac1a8b050b => ref DataTruncation;
		internal ref bool x2260f20891754099bd7f7f7694406a75 => ref NotSupportedAction;
		internal ref TXlsxLegendEntryText r4d26dff9d2e6465ca4081be9c831daa8 => ref VInfo;
		internal ref TKeptXmlElementList l2190fc8e9dd1464cbd3b1e162cf44205 => ref ExtraData;
		#endregion
	}
}
