namespace FlexCel.Report
{
	public partial class FlexCelReport
	{
		/// <summary>
		/// When true, a lookup on a DataTable searches a view of the table sorted by the key columns,
		/// as older versions did, instead of the cache of every key that the other tables use.
		/// It applies to every report; the default is false.
		/// </summary>
		public static bool UseLegacyLookup { get; set; }
	}
}
