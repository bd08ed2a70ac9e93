/*
 * Base for a group that owns a list of T items and a saved array of name/value pairs. SaveLayouts
 * takes the pairs from a source, leaving out id, invalid, refreshOnLoad and upgradeOnRefresh and
 * optionally adding invalid=true first. TraceFailTest writes them between ResolveAsType and
 * ArrayFloat, puts the subclass's ABoolean in place of cacheId, can add the two refresh flags, and
 * then lets each item write itself. The broadcasting methods call each non-null item. VisitRepeat
 * copies the group into a new instance from CheckState.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal abstract class OrderValidator<T>
		where T : AMB_ModeConsts
	{
		/// <summary>
		/// Stays null until SaveLayouts runs, and while it is null TraceFailTest writes nothing at
		/// all.
		/// </summary>
		private LeafMethodList[] EventPtr;
		protected List<T> ForceDescr;
		#region Ctor
		protected OrderValidator()
		{
			ForceDescr = new List<T>();
		} 
		#endregion

		protected void SaveLayouts(SslSettings SegmentsCount, bool ListItemValue)
		{
			List<LeafMethodList> values = new List<LeafMethodList>();

			if (ListItemValue) //otherwise it depends on the serializer. Some won't generate the element at all.
				values.Add(new LeafMethodList("", "invalid", "true", ""));

			foreach (LeafMethodList pair in SegmentsCount.AddServer())
			{
				// These four names are removed because TraceFailTest puts them back from its own
				// inputs: invalid from the ListItemValue flag, and the refresh pair from
				// CallbackPath.
				if (pair.HwndParent != "id" && pair.HwndParent != "invalid" && pair.HwndParent != "refreshOnLoad" && pair.HwndParent != "upgradeOnRefresh")
					values.Add(pair);
			}
			EventPtr = values.ToArray();
		}

		internal void TraceFailTest(InputNode FamilyName, string OpenMethods, bool CallbackPath)
		{
			if (EventPtr == null) return;

			FamilyName.ResolveAsType(OpenMethods, true);

			foreach (LeafMethodList pair in EventPtr)
			{
				// Skips pairs in the xmlns namespace, which are namespace declarations and not
				// data pairs.
				if (pair.ForceCmd == "http://www.w3.org/2000/xmlns/") continue;
				if (pair.HwndParent == "cacheId")
				{
					// The saved cacheId value is ignored, and the subclass's current ABoolean is
					// written instead.
					FamilyName.BindAggregate("cacheId", ABoolean);
					continue;
				}

				FamilyName.SetHeader(pair.NestedPublic, pair.ForceCmd, pair.HwndParent, pair.LimitType);
			}

			if (CallbackPath)
			{
				// Both flags are written only when CallbackPath is true, because SaveLayouts
				// removed them from the saved pairs.
				FamilyName.TestTimestamp("refreshOnLoad", true);
				FamilyName.TestTimestamp("upgradeOnRefresh", true);
			}

			foreach (T vt in ForceDescr)
			{
				vt.TestFindType(FamilyName);
			}

			FamilyName.ArrayFloat();
		}

		/// <summary>
		/// VisitRepeat uses this as the empty target that it fills with copies.
		/// </summary>
		internal abstract OrderValidator<T> CheckState();
		internal abstract long ABoolean { get; }
		#region Broadcasting Methods
		internal void EnsureActivity(FlexCel.Core.TXlsCellRange IsOverride, int MaximumSize, int HasRows, FileInfoHelper HasFiles)
		{
			for (int i = 0; i < ForceDescr.Count; i++)
			{
				T keyField = ForceDescr[i];
				if (!ReferenceEquals(keyField, null))
					keyField.BuildKey(IsOverride, MaximumSize, HasRows, HasFiles);
			}	
		}

		internal void RemoveFolding(FlexCel.Core.TXlsCellRange EncryptedKey, int IsPInvokeImpl, int TimeExecution, FileInfoHelper SubName)
		{
			for (int i = 0; i < ForceDescr.Count; i++)
			{
				T vt = ForceDescr[i];
				if (!ReferenceEquals(vt, null))
					vt.GetIntProperty(EncryptedKey, IsPInvokeImpl, TimeExecution, SubName);
			}	
		}

		internal void GetNodeAt(string AllowedMethods, string Following)
		{
			for (int i = 0; i < ForceDescr.Count; i++)
			{
				T vt = ForceDescr[i];
				if (!ReferenceEquals(vt, null))
					vt.VisitConstant(AllowedMethods, Following);
			}	
		}

		internal void EvalNested(int PreProperty, int DBUserName, TExtraShapeOptionsRecord IsExplicit)
		{
			for (int i = 0; i < ForceDescr.Count; i++)
			{
				T keyField = ForceDescr[i];
				if (!ReferenceEquals(keyField, null))
					keyField.TestSpecDivide(PreProperty, DBUserName, IsExplicit);
			}	
		} 
		#endregion

		internal virtual OrderValidator<T> VisitRepeat(FileInfoHelper IsRuntime)
		{
			OrderValidator<T> anotherValue = CheckState();
			for (int i = 0; i < ForceDescr.Count; i++)
			{
				T keyField = ForceDescr[i];
				if (!ReferenceEquals(keyField, null))
					anotherValue.ForceDescr.Add((T)(object)IsAjaxRequest.Connect((IsAjaxRequest)keyField, IsRuntime));
			}

			if (EventPtr != null)
			{
				// The copy gets its own array of pairs, so replacing an entry in one group does
				// not change the other.
				anotherValue.EventPtr = new LeafMethodList[EventPtr.Length];
				for (int i = 0; i < EventPtr.Length; i++)
				{
					anotherValue.EventPtr[i] = EventPtr[i];
				}
			}

			return anotherValue;
		}
	}
}
