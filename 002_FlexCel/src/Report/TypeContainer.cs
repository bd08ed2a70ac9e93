namespace FlexCel.Report
{
    /// <summary>
    /// Groups a string, an ImageReader and a TOneCellValue as public fields.
    /// </summary>
    internal struct TypeContainer
	{
		public string MaxLocal;
		public ImageReader ColumnIndex;
		public TOneCellValue LocalMarkC;
	}
}
