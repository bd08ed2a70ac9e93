/*
 * Writes named graphics-state objects. ResolveIndexer writes the name and the object number,
 * fetching that number on first use. GetOptions writes the object with Type ExtGStateName and a
 * value RemovedRe / 255. When STATIC.Asset1 is set, GetOptions also adds a mask dictionary and
 * then calls GetMinSize to write the mask's form object. MasterDto records sort by Today, and the
 * last three classes are named collection types.
 */
using System.Globalization;

namespace FlexCel.Pdf
{
	internal class FooRegistry : System.IComparable

	{
		private string IsShadowing;

		private StubNode STATIC;

		private int ThreadCount;
		private int NotRole;
		private int Initial;
		private int RemovedRe;
		private TPdfToken ArgumentCount;

		public FooRegistry(int lightPenState, int spSize, TPdfToken UnderMaintenance, StubNode TicketDescriptions, string OverflowChildId)
		{
			this.ThreadCount = lightPenState;
            this.RemovedRe = spSize;
			this.ArgumentCount = UnderMaintenance;
			this.STATIC = TicketDescriptions;
			this.IsShadowing = OverflowChildId;
		}

		/// <summary>
		/// Uses the invariant culture, so the name does not depend on the current culture.
		/// </summary>
		public string ExpirationTime
		{
			get

			{
				return AfterPipeline.DeleteObject(TPdfToken.GStatePrefix) + this.ThreadCount.ToString(CultureInfo.InvariantCulture);
			}
		}
		public void ToHttpUrl(ValueMapping RawObject)

		{
			DataElement.IsRunningOnMac(RawObject, this.ExpirationTime + " " + AfterPipeline.DeleteObject(TPdfToken.Commandgs));
		}
		/// <summary>
		/// NotRole is fetched only once and then reused, so every reference to this entry points at
		/// the same object.
		/// </summary>
		public void ResolveIndexer(ValueMapping ComboBox, MetroImage AnimationTimeline)
		{
			DataElement.MergeStatus(ComboBox, this.ExpirationTime + " ");

            if (this.NotRole <= 0)
			{
				this.NotRole = AnimationTimeline.GetAccessors();
			}

			QueryCommand.Logical3(ComboBox, this.NotRole);
		}

		/// <summary>
		/// Uses NotRole as left by ResolveIndexer, which is 0 if that never ran. For example,
		/// RemovedRe 128 gives about 0.502 before MemberRefTable.ChildQuery.
		/// </summary>
		public void GetOptions(ValueMapping FormSubmitJsonMLML, MetroImage KeyEvent)
		{
			QueryCommand.GetString(KeyEvent, FormSubmitJsonMLML, this.NotRole);
			SetValueReport.Display(FormSubmitJsonMLML);
			SetValueReport.KeepTemp(FormSubmitJsonMLML, TPdfToken.TypeName, TPdfToken.ExtGStateName);
			SetValueReport.HasDefinition(FormSubmitJsonMLML, this.ArgumentCount, MemberRefTable.ChildQuery(this.RemovedRe / 255.0));

			// The mask refers by number to a new object, Initial, which is written only after this
			// object is finished.
			if (this.STATIC.Asset1 != null)
			{
				this.Initial = KeyEvent.GetAccessors();
				DataElement.IsRunningOnMac(FormSubmitJsonMLML, AfterPipeline.DeleteObject(TPdfToken.SMaskName));
				SetValueReport.Display(FormSubmitJsonMLML);
				SetValueReport.KeepTemp(FormSubmitJsonMLML, TPdfToken.TypeName, TPdfToken.MaskName);
				SetValueReport.KeepTemp(FormSubmitJsonMLML, TPdfToken.SName, TPdfToken.LuminosityName);
				DataElement.MergeStatus(FormSubmitJsonMLML, AfterPipeline.DeleteObject(TPdfToken.GName) + " ");
				QueryCommand.Logical3(FormSubmitJsonMLML, this.Initial);
				SetValueReport.FromEvent(FormSubmitJsonMLML);
			}
			SetValueReport.FromEvent(FormSubmitJsonMLML);

			QueryCommand.GetUsername(FormSubmitJsonMLML);

			if (this.STATIC.Asset1 != null)
			{
				this.GetMinSize(FormSubmitJsonMLML, KeyEvent);
			}
		}

		/// <summary>
		/// Writes object Initial, so it must follow GetOptions. LengthName takes Asset1.Length, and
		/// STATIC.Barrier, when set, supplies the text written under ResourcesName.
		/// </summary>
		public void GetMinSize(ValueMapping ProcessPageRangeStep1, MetroImage DataForm2)
		{
			QueryCommand.GetString(DataForm2, ProcessPageRangeStep1, this.Initial);
			SetValueReport.Display(ProcessPageRangeStep1);
			SetValueReport.GetSpanStack(ProcessPageRangeStep1, TPdfToken.LengthName, this.STATIC.Asset1.Length);
			SetValueReport.KeepTemp(ProcessPageRangeStep1, TPdfToken.TypeName, TPdfToken.XObjectName);
			SetValueReport.KeepTemp(ProcessPageRangeStep1, TPdfToken.SubtypeName, TPdfToken.FormName);
			SetValueReport.HasDefinition(ProcessPageRangeStep1, TPdfToken.BBoxName, this.IsShadowing);
			DataElement.IsRunningOnMac(ProcessPageRangeStep1, AfterPipeline.DeleteObject(TPdfToken.GroupName));
			SetValueReport.Display(ProcessPageRangeStep1);
			SetValueReport.KeepTemp(ProcessPageRangeStep1, TPdfToken.CSName, TPdfToken.DeviceGrayName);
			SetValueReport.KeepTemp(ProcessPageRangeStep1, TPdfToken.SName, TPdfToken.TransparencyName);
			SetValueReport.FromEvent(ProcessPageRangeStep1);

			if (this.STATIC.Barrier != null)
			{
				DataElement.IsRunningOnMac(ProcessPageRangeStep1, AfterPipeline.DeleteObject(TPdfToken.ResourcesName));
				SetValueReport.Display(ProcessPageRangeStep1);
				DataElement.MergeStatus(ProcessPageRangeStep1, this.STATIC.Barrier(ProcessPageRangeStep1, DataForm2));
				SetValueReport.FromEvent(ProcessPageRangeStep1);
			}

            SetValueReport.FromEvent(ProcessPageRangeStep1);
			ViewModel4.ReplyUpdated(ProcessPageRangeStep1);
			DataElement.MergeStatus(ProcessPageRangeStep1, this.STATIC.Asset1);
			ViewModel4.GetILProcessor(ProcessPageRangeStep1);

			QueryCommand.GetUsername(ProcessPageRangeStep1);
		}

		/// <summary>
		/// Orders by alpha, then by token, then by mask content and bounding box compared ordinally. An object of
		/// any other type sorts first.
		/// </summary>
		public int CompareTo(object NamespaceName)
		{
			FooRegistry orderEntry = NamespaceName as FooRegistry;
			if (orderEntry == null) return -1;
			// ThreadCount and the object numbers take no part, so entries that differ only in name
			// compare equal. STATIC must be non-null on both sides, while a null Asset1 compares
			// before any string.
			int i = this.RemovedRe.CompareTo(orderEntry.RemovedRe);
			if (i != 0) return i;
			i = ArgumentCount.CompareTo(orderEntry.ArgumentCount);
			if (i != 0) return i;
			i = string.Compare(STATIC.Asset1, orderEntry.STATIC.Asset1, System.StringComparison.Ordinal);
			if (i != 0) return i;
			i = string.Compare(IsShadowing, orderEntry.IsShadowing, System.StringComparison.Ordinal);
			if (i != 0) return i;
			return 0;
		}
	}


	/// <summary>
	/// Returns -1 against null or any other type; otherwise only Today decides the order.
	/// </summary>
	internal class MasterDto : System.IComparable
	{
		internal uint RequireMaster;
		internal uint Today;
		internal uint BlockBlob;
		internal uint Assignment;
		internal uint Declare;

		internal MasterDto(uint RequireMaster, uint Today, uint BlockBlob, uint Assignment, uint Declare)
		{
			this.RequireMaster = RequireMaster;
			this.Today = Today;
			this.BlockBlob = BlockBlob;
			this.Assignment = Assignment;
			this.Declare = Declare;
		}

		public int CompareTo(object OnAllChildren)
		{
			MasterDto case1 = OnAllChildren as MasterDto;
			if (case1 == null) return -1;
			return this.Today.CompareTo(case1.Today);
		}
	}

	internal sealed class OptionOrigin : System.Collections.Generic.Dictionary <string, MvxVerbs>
	{
	}

	/// <summary>
	/// Sort with the default comparer orders the list by Today.
	/// </summary>
	internal sealed class InvokeExpr : System.Collections.Generic.List <MasterDto>
	{
	}

	internal sealed class PluginFinder : System.Collections.Generic.Dictionary <int, int>
    {
		/// <summary>
		/// dbtype is passed to the Dictionary capacity constructor.
		/// </summary>
		internal PluginFinder(int dbtype):base(dbtype)
		{
		}
    }
}
