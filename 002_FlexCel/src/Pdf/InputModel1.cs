/*
 * Collects resources: named entries in a DatabaseTarget, plus six sorted lists with no duplicates.
 * Each adder binary-searches with the default comparer, so the elements must be comparable, and
 * inserts only when no equal element is already stored. VisitOtherType writes the Resources key
 * and a dictionary, passing the collected groups to Global helpers.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal class InputModel1
	{
		public InputModel1()
		{
		}

		private DatabaseTarget NamedEntries = new DatabaseTarget();
		private List<FlowBranching> Images = new List<FlowBranching>();
		private List<CleanupExpired> ExpiredList = new List<CleanupExpired>();
		private List<ModelDto2> ModelList = new List<ModelDto2>();
		private List<EntityWithNoId> EntityList = new List<EntityWithNoId>();
		private List<JsonConverter> ConverterList = new List<JsonConverter>();
		private List<CoreProjection> ProjectionList = new List<CoreProjection>();

		/// <summary>
		/// Adds an entry to the named entries, or overwrites an existing one.
		/// </summary>
		/// <param name="Key">Identification key.</param>
		/// <param name="Value">Value to add.</param>
		public void Whitespace2(string Key, WhereChildC Value)
		{
			NamedEntries[Key] = Value;
		}

		internal void TestMapByte(FlowBranching Image)
		{
			// A null comparer means Comparer<FlowBranching>.Default, that is,
			// FlowBranching.CompareTo. A negative result is the bitwise complement of the
			// insertion point; for example, -3 inserts at index 2. A non-negative result means an
			// equal image is already stored, so the new one is not added.
			int ix = Images.BinarySearch(0, Images.Count, Image, null);
			if (ix < 0)
			{
				Images.Insert(~ix, Image);
			}
		}

		internal void OnCancel(CleanupExpired Item)
		{
			int ix = ExpiredList.BinarySearch(0, ExpiredList.Count, Item, null);
			if (ix < 0)
			{
				ExpiredList.Insert(~ix, Item);
			}
		}

		internal void UpdateDataFrom(ModelDto2 Item)
		{
			int ix = ModelList.BinarySearch(0, ModelList.Count, Item, null);
			if (ix < 0)
			{
				ModelList.Insert(~ix, Item);
			}
		}

		internal void TestDBRef(EntityWithNoId Item)
		{
			int ix = EntityList.BinarySearch(0, EntityList.Count, Item, null);
			if (ix < 0)
			{
				EntityList.Insert(~ix, Item);
			}
		}

		internal void GetCodePage(CoreProjection Item)
		{
			int ix = ProjectionList.BinarySearch(0, ProjectionList.Count, Item, null);
			if (ix < 0)
			{
				ProjectionList.Insert(~ix, Item);
			}
		}

        internal void Serializers(JsonConverter Item)
        {
            int ix = ConverterList.BinarySearch(0, ConverterList.Count, Item, null);
            if (ix < 0)
            {
                ConverterList.Insert(~ix, Item);
            }
        }

		/// <summary>
		/// Counter is passed by reference to Global.CreateUser, so any change it makes reaches the
		/// caller.
		/// </summary>
		internal void VisitOtherType(Scanline DataStream, InputKind Xref, ref int Counter)
		{

			GuidList.RShiftSByte(DataStream, SepCodSym.AssignSetting(TPdfToken.ResourcesName));
			LeafEndPreComp.DoDeactivated(DataStream);
			
			Global.TestSQLite10(DataStream, Xref, this.NamedEntries);
			Global.GetStackValue(DataStream, Xref, this.Images);
			Global.CreateUser(DataStream, Xref, this.ExpiredList, this.ModelList, this.EntityList, ref Counter);
			Global.Aggregate(DataStream, Xref, this.ProjectionList);
			LeafEndPreComp.DoResolveName(DataStream);					

		}
	}
	
}
