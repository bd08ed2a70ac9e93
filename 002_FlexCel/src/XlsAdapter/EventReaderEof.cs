/// @cond internal
namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Class used to store events temporarily so it can be readed in a second pass. 
	/// </summary>
	internal class EventReaderEof: TypeManager 
	{
		/// <summary>
		/// Holder of the collected link records; each event method below forwards to it, and it
		/// repeats the call on every stored record.
		/// </summary>
		internal readonly FoodTypeInfo NoLocation;
		/// <summary>
		/// Series records gathered for the pass; only TestMapUInt16 uses them.
		/// </summary>
		internal readonly TChartSeriesLinkList Openidnp;
		
		internal EventReaderEof(FoodTypeInfo rows, TChartSeriesLinkList strings)		
		{
			NoLocation = rows;
			Openidnp = strings;
		}

		#region Events

		internal void RunAsync()
		{
			NoLocation.SetTargetUri();
		}

		internal void TestOkMissing(int i, int jCount, TCopyContext oAuthWorkflow)
		{
			NoLocation.SetByStream(i, jCount, oAuthWorkflow);
		}

		internal void BindTo(FlexCel.Core.TXlsCellRange r, int firstColumn, int lastColumn, TCopyContext oAuthWorkflow)
		{
			NoLocation.CreateBuffer(r, firstColumn, lastColumn, oAuthWorkflow);
		}

		internal void FindNullByte(FlexCel.Core.TXlsCellRange r, int firstColumn, int lastColumn, TCopyContext oAuthWorkflow)
		{
			NoLocation.GetUsers(r, firstColumn, lastColumn, oAuthWorkflow);
		}

		internal void OnCommit(string sheetName, string atomName)
		{
			NoLocation.CreateHasher(sheetName, atomName);
		}

      internal void AddPrefix(TCopyContext oAuthWorkflow)
		{
			NoLocation.ZipItem1(oAuthWorkflow);
		}

		/// <summary>
		/// True as soon as any stored record answers true in EventEntry; records after that one are
		/// not asked.
		/// </summary>
		internal bool EventCallTest()
		{
			return NoLocation.EventEntry();
		}

		internal void UnmapProperty(TNameUsageMap ta)
		{
			NoLocation.AddSeparators(ta);
		}
		#endregion

		/// <summary>
		/// Links each series whose TestInt32RefId is another valid index to the series at that
		/// index, then drops the linked one from the list.
		/// </summary>
		internal void TestMapUInt16()
		{
			Openidnp.CloseHandle();
		}
	}

}
/// @endcond
