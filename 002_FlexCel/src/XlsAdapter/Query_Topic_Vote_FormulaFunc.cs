/*
 * These classes implement copying for two base-class families. ProgressRing and ConsoleMode derive
 * from ColorEnum and pass a fixed AReference value to its constructor. Their copy methods build a
 * new instance, call the inherited DecrementTest with it, then assign their own fields, and
 * UpdateCache returns that copy. Charge and HeightTreeNode do the same through RemoveOrThrow and
 * DetermineTopc. Employee, a Widget1 built with the Scatter chart type, keeps a
 * GdkExtensions<OneRowTable> that is created on first use and that its count, add, remove and
 * index overrides all act on.
 */
namespace FlexCel.XlsAdapter
{
	#region Used Types
	






	#endregion
	internal class ProgressRing: ColorEnum
	{
		internal bool JustAInt32 = default(bool);
		internal MvxStorePage GenericParam = null;
		internal double WcfAge = default(double);
		internal System.Nullable<long> Semantics = null;
		internal System.Nullable<long> MouseDevice = null;
		internal bool Transformer = default(bool);
		/// <summary>
		/// Every ProgressRing passes AReference.NonceElement to the base, so each copy gets the
		/// same base argument as the original.
		/// </summary>
		public ProgressRing(): base(AReference.NonceElement)
		{
		}
		internal ProgressRing TestSize12()
		{
			ProgressRing Clone = new ProgressRing();
			// The inherited step runs before the subclass fields are set.
			this.DecrementTest(Clone);
			Clone.JustAInt32 = this.JustAInt32;
			// GenericParam is a reference assignment, so both instances share one MvxStorePage.
			Clone.GenericParam = this.GenericParam;
			Clone.WcfAge = this.WcfAge;
			Clone.Semantics = this.Semantics;
			Clone.MouseDevice = this.MouseDevice;
			Clone.Transformer = this.Transformer;
			return Clone;
		}
		/// <summary>
		/// The override returns the result as the base type, so callers can copy the object without
		/// knowing its subclass.
		/// </summary>
		internal override ColorEnum UpdateCache() => this.TestSize12();
	}

	internal class ConsoleMode: ColorEnum
	{
		internal System.Nullable<long> Latest = default(System.Nullable<long>);
		internal System.Nullable<long> PrepareTimeout = null;
		/// <summary>
		/// ConsoleMode passes AReference.LeftShiftRole instead, which sets it apart from
		/// ProgressRing at construction.
		/// </summary>
		public ConsoleMode(): base(AReference.LeftShiftRole)
		{
		}
		internal ConsoleMode PopTail()
		{
			ConsoleMode Clone = new ConsoleMode();
			this.DecrementTest(Clone);
			Clone.Latest = this.Latest;
			Clone.PrepareTimeout = this.PrepareTimeout;
			return Clone;
		}
		internal override ColorEnum UpdateCache() => this.PopTail();
	}

	internal class Charge: LiftedOperator
	{
		public Charge SingleEvent()
		{
			Charge Clone = new Charge();
			// Charge adds no fields, so the inherited RemoveOrThrow step is its whole copy.
			this.RemoveOrThrow(Clone);
			return Clone;
		}
		public override JsonReader DetermineTopc() => this.SingleEvent();
	}

	internal class HeightTreeNode: LiftedOperator
	{
		internal double StateClient = 1.5;
		public HeightTreeNode GetBytesLength()
		{
			HeightTreeNode Clone = new HeightTreeNode();
			this.RemoveOrThrow(Clone);
			Clone.StateClient = this.StateClient;
			return Clone;
		}
		public override JsonReader DetermineTopc() => this.GetBytesLength();
	}

	internal class Employee: Widget1
	{
		internal bool RightBound = false;
		/// <summary>
		/// A new Employee starts with FirstClass.DllName, and the copy keeps the current value.
		/// </summary>
		internal FirstClass DefaultResult = FirstClass.DllName;
		internal GdkExtensions<OneRowTable> SearchRaw = null;
		public Employee(): base(FlexCel.Core.TChartType.Scatter)
		{
		}
		public Employee CoerceValue()
		{
			Employee Clone = new Employee();
			this.ReadByName(Clone);
			Clone.DefaultResult = this.DefaultResult;
			Clone.RightBound = this.RightBound;
			if(this.SearchRaw != null)
			{
				// AddNullType produces the copy's own list object, and a null list stays null.
				Clone.SearchRaw = this.SearchRaw.AddNullType();
			}
			return Clone;
		}
		public override JsonReader DetermineTopc() => this.CoerceValue();
		/// <summary>
		/// This reports 0 when the list was never created, otherwise its LocalInstance.
		/// </summary>
		public override int AutoShow()
		{
			if(this.SearchRaw == null)
				return (int)0;
			return this.SearchRaw.LocalInstance;
		}
		/// <summary>
		/// The list is created here on first use, so adding works even when SearchRaw is null.
		/// </summary>
		public override void LoadCljScript()
		{
			if(this.SearchRaw == null)
				this.SearchRaw = new GdkExtensions<OneRowTable>();
			this.SearchRaw.GetUserTest(new OneRowTable());
		}
		/// <summary>
		/// This acts only for an index below LocalInstance. With LocalInstance 3, an index of 2
		/// calls DetectLoops(2), while 3 or more does nothing.
		/// </summary>
		public override void StoreKey(int ComboBox)
		{
			if(this.SearchRaw != null && this.SearchRaw.LocalInstance > ComboBox)
				this.SearchRaw.DetectLoops(ComboBox);
		}
		/// <summary>
		/// Returns the SearchRaw entry at the given position.
		/// </summary>
		public override GuidGenerator IsElement(int MoveTimeSpan) => this.SearchRaw[MoveTimeSpan];
	}
}
