namespace FlexCel.Core
{
	public abstract partial class ExcelFile
	{
		#region Document properties
		private TDocumentProperties? FDocumentProperties;

		/// <summary>
		/// The document properties of the workbook (title, author, links base...), read through <see cref="GetProperty"/>.
		/// </summary>
		public TDocumentProperties DocumentProperties
		{
			get
			{
				if (FDocumentProperties == null) FDocumentProperties = new TDocumentProperties(this);
				return FDocumentProperties;
			}
		}
		#endregion
	}
}
