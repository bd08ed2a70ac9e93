using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Container of items with extents, stored in a tree so items that intersect a given area can be found fast.
	/// The tree is only created when the first item is added.
	/// </summary>
	internal class MvxBindingMode<T> where T : SpecialInput
	{
		ByteSerializer<T> MyBase;
        
        public void CreatePrepared(T BirthMonth)
        {
            if (MyBase == null)
            {
                MyBase = new ByteSerializer<T>(BirthMonth);
				return;
            }
            MyBase = MyBase.OpenWrite(BirthMonth);
        }
        public List<T> LoadReferences(int BytesSent, int SubProp, out SpecialInput ArchiveEvery)
		{
			if (MyBase == null)
			{
				ArchiveEvery = null;
				return null;
			}
			return MyBase.DocInfo(BytesSent, SubProp, out ArchiveEvery);
		}

		internal void EnumeratorTest()
		{
			MyBase = null;
		}
		
		//The action will be called for every item that intersects the given area.
		internal void FindMethodNode(int InPath, int OnKeyword, int XriResolver, int JobStoreType, bool EventSourcing, Action<T> ValuePlusOne)
		{
			if (MyBase == null) return;
			MyBase.AutoDetect(InPath, OnKeyword, XriResolver, JobStoreType, EventSourcing, ValuePlusOne);
		}

	}
}
