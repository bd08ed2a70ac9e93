namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The display units of a chart value axis (dispUnits): a built-in unit or a custom one, its label and the
	/// extensions kept as read, as the chart reader fills it and the writer writes it.
	/// </summary>
	internal class TXlsxDisplayUnits
	{
		internal TXlsxDisplayUnit type;
		internal double custUnit;
		internal ComLogger dispUnitsLbl;
		public TKeptXmlElementList ExtLst;

		internal void ReadTableIndex(TKeptXmlElement encoder)
		{
			TKeptXmlElementList.ForProperty(ref ExtLst, encoder);
		}

		#region Members used under their hash names
		// Each stands for the member named in its body.
		internal ref TXlsxDisplayUnit t70616222462c4323bf9bed1b41a946fb => ref type;
		internal ref double w8c2471aaf5ee4494b5cbb7257550e731 => ref custUnit;
		internal ref ComLogger d6d95b4a3b7bc4bfa926ab97abf668994 => ref dispUnitsLbl;
		internal ref TKeptXmlElementList z9c0994dce1504cf5b574849213d52ee2 => ref ExtLst;
		#endregion
	}
}
