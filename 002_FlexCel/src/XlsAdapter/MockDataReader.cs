using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A list of Instance2s. Very similar to the <see cref="FlexCel.Core.BaseSheetHeader">BaseSheetHeader</see> class, except this one is
	/// for non serializable Instance2s and MyLoggers.
	/// </summary>
	internal class MockDataReader<T>
        where T: Instance2
	{
		/// <summary>
		/// Kept in insertion order, never sorted.
		/// </summary>
		protected List<T> AspectCheckbox;

		/// <summary>
		/// The version. Set to 1 with each modification of the list.
		/// </summary>
		internal int LeafRoutes;

		internal MockDataReader()
		{
            AspectCheckbox = new List<T>();
		}

		/// <summary>
		/// Adds a Instance2 to the end of the list.
		/// </summary>
		internal void EnumEventProps(T UnitPrice)
		{
			// Every change sets LeafRoutes to 1 to mark the list as modified. Nothing here resets
			// it.
			LeafRoutes = 1;
            AspectCheckbox.Add(UnitPrice);
		}

		/// <summary>
		/// Inserts a Instance2 to the given position.
		/// </summary>
		internal void PopLocalMinima(int ListStore, T TheGuid2)
		{
			LeafRoutes = 1;
            AspectCheckbox.Insert(ListStore, TheGuid2);
		}

		protected void Compatible(T SwitchSections, int EncodedValue)
		{
            AspectCheckbox[EncodedValue] = SwitchSections;
			LeafRoutes = 1;
		}

		/// <summary>
		/// Indexer.
		/// </summary>
		internal T this[int BucketColumn]
		{
			get
			{
                return AspectCheckbox[BucketColumn];
			}
			set
			{
				Compatible(value, BucketColumn);
			}		
		}

		/// <summary>
		/// The count of Instance2s in this list.
		/// </summary>
		internal int Rollovers{get{return AspectCheckbox.Count;}}

		/// <summary>
		/// Clears the list.
		/// </summary>
		internal void TryParseDate()
		{
			LeafRoutes = 1;
            AspectCheckbox.Clear();
		}

	
		/// <summary>
		/// Removes an element from the list.
		/// </summary>
		internal void AsyncStepOver(int NamespaceID)
		{
			LeafRoutes = 1;
            AspectCheckbox.RemoveAt(NamespaceID);
		}

	
		/// <summary>
		/// Copies the Instance2s from one list to another. 
		/// </summary>
		internal void SetClusterDns(MockDataReader<T> CacheDiscovery, UnfocusEffect NameSuffix)
		{
            // Copying a list into itself would keep adding to the list being read, so that case is
            // rejected.
            if (CacheDiscovery.AspectCheckbox == AspectCheckbox) TypeDefProps.ResetEnum(XlsErr.ErrInternal);
			LeafRoutes = 1;
			// Each element is cloned through Instance2.EnumValueName before it is appended, not
			// shared between the lists.
			for (int IdentityColumn = 0; IdentityColumn < CacheDiscovery.Rollovers; IdentityColumn++)
			{
				EnumEventProps((T)Instance2.EnumValueName(CacheDiscovery[IdentityColumn], NameSuffix));
			}
		}


		/// <summary>
		/// Sets a Using property to all objects in the list.
		/// </summary>
		internal void ResetFloatMode(BsonObjectId OptionIndex, BsonBinaryType MessageCounter, FlexCel.Core.TXlsCellRange BirthYear)
		{
			// A null range applies the call to every object without range filtering.
			if (BirthYear == null)
			{
                AssertLog(OptionIndex, MessageCounter);
			}
			else
			{
                TestMapIdField(OptionIndex, MessageCounter, BirthYear);
			}
		}

		private void AssertLog(BsonObjectId Existing, BsonBinaryType BoolNull)
		{
			// The count is read once, before the loop starts.
			int SchemaOnly = Rollovers;
			for (int DataX = 0; DataX < SchemaOnly; DataX++)
			{
				T DataY = this[DataX];
				DataY.BoolValueBasic(Existing, BoolNull);
			}
		}

		private void TestMapIdField(BsonObjectId PlaParent, BsonBinaryType Accept, FlexCel.Core.TXlsCellRange EmailAddress)
		{
			int SchemaOnly = Rollovers;
			for (int DataX = 0; DataX < SchemaOnly; DataX++)
			{
				T DataY = this[DataX];
				DataY.GetUsing(PlaParent, Accept, EmailAddress);
			}
		}

		internal long RunAsPrompt(FlexCel.Core.TXlsCellRange Strict)
		{
			// A null range sums the full size of every object. Otherwise only the part inside the
			// range is counted.
			if (Strict == null) return CanAdd();

			return GetByInput(Strict);
		}

		private long CanAdd()
		{
			long Total = 0;
			int SchemaOnly = Rollovers;
			for (int DataX = 0; DataX < SchemaOnly; DataX++)
			{
				T DataY = this[DataX];
				Total += DataY.VolatileRead();
			}
			return Total;
		}

		private long GetByInput(FlexCel.Core.TXlsCellRange PositionMode)
		{
			long Total = 0;
			int SchemaOnly = Rollovers;
			for (int DataX = 0; DataX < SchemaOnly; DataX++)
			{
				T DataY = this[DataX];
				Total += DataY.IsComment(PositionMode);
			}
			return Total;
		}

		internal void CanBeField(FlexCel.Core.TXlsCellRange Int32Property, int ForeignKeysSql, int BaseText, int VerifyMD5, int TagName, FlexCel.Core.TRangeCopyMode Object1, FlexCel.Core.TFlxInsertMode Abbreviated, UnfocusEffect Information)
		{
			// Row or column insertion can move objects, so the list is marked as modified before
			// they are shifted.
			LeafRoutes = 1;
			int SchemaOnly = Rollovers;
			for (int DataX = 0; DataX < SchemaOnly; DataX++)
			{
				T DataY = this[DataX];
				DataY.MarkErrorLines(Int32Property, ForeignKeysSql, BaseText, VerifyMD5, TagName, Object1, Abbreviated, Information);
			}
		}

		/// <summary>
		/// Sets the image position of all objects in the list.
		/// </summary>
		internal void SetCreator(FlexCel.Core.TXlsCellRange Fullscreen, int MultiMedia, int BuiltinType, UnfocusEffect AsBsonNull)
		{
			LeafRoutes = 1;
			int SchemaOnly = Rollovers;
			for (int DataX = 0; DataX < SchemaOnly; DataX++)
			{
				T DataY = this[DataX];
				DataY.ToValue(Fullscreen, MultiMedia, BuiltinType, AsBsonNull);
			}
		}

		/// <summary>
		/// Sets The page breaks of all objects in the list.
		/// </summary>
		internal void CastTest(FlexCel.Core.TXlsCellRange ConnectionPool, int RequestBody, int SetupState, UnfocusEffect ElementName)
		{
			LeafRoutes = 1;
			int SchemaOnly = Rollovers;
			for (int DataX = 0; DataX < SchemaOnly; DataX++)
			{
				T DataY = this[DataX];
				DataY.MultiplyTest(ConnectionPool, RequestBody, SetupState, ElementName);
			}
		}

		/// <summary>
		/// Unlike the other bulk operations, this does not mark the list as modified.
		/// </summary>
		internal void GetViewSource(CorSymVarFlag IsAutoClass)
		{
			int SchemaOnly = Rollovers;
			for (int DataX = 0; DataX < SchemaOnly; DataX++)
			{
				T DataY = this[DataX];
				DataY.SafeConvert(IsAutoClass);
			}
			
		}
	}

}
