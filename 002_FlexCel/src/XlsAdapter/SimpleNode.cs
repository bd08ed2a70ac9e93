/*
 * Chart series node classes, each pairing its own fields with the options object that the base
 * classes build and read. For every class, TestEditHue2 writes the fields into a target of the
 * same type after the base fields. The public parameterless factory method and CreateNodes both
 * start from a fresh instance, and the factory method fills it through TestEditHue2.
 * ShouldBeSameAs packs the fields into a ChartSeriesOptions, and Open16 unpacks them again, so any
 * new field has to be added on both sides. SubDestination also owns a data reader and forwards
 * every range, rename and sheet operation to it after the base class has run.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class NodeSubsystems : SimpleTrigger
	{
		#region Variables
		internal DeviceRequest u052a155fddfa4babbd4656fc9abf799f;
		internal bool c2a27c56d006c497aaadad6826a4fc3f9;
		#endregion

		#region Properties
		#endregion

		#region Public Methods
		public NodeSubsystems()
		{
		}

		/// <summary>
		/// Target must be a NodeSubsystems or a subclass, or the cast throws InvalidCastException.
		/// A null device request here leaves the target's own value untouched.
		/// </summary>
		public override void TestEditHue2(TXlsxChartSeries target)
		{
			base.TestEditHue2(target);
			var p = (NodeSubsystems)target;
			if (u052a155fddfa4babbd4656fc9abf799f != null)
				p.u052a155fddfa4babbd4656fc9abf799f = u052a155fddfa4babbd4656fc9abf799f.SetSetting();
			p.c2a27c56d006c497aaadad6826a4fc3f9 = c2a27c56d006c497aaadad6826a4fc3f9;
		}

		public NodeSubsystems ReadEntry()
		{
			var r = new NodeSubsystems();
			TestEditHue2(r);
			return r;
		}
		#endregion

		#region Implementation
		public override TXlsxChartSeries CreateNodes()
		{
			return new NodeSubsystems();
		}

		protected override ChartSeriesOptions ShouldBeSameAs()
		{
			// The bool goes in as the first ChartSeriesMiscOptions argument and comes back through
			// MiscOptions.SmoothedLines in Open16. The device request goes through ProcessNext
			// into the fifth slot.
			return ChartSeriesOptions.BinaryRead(-1, AddTaskAsync(SpPr, false), GetTargetUrl(SpPr), null, ProcessNext(u052a155fddfa4babbd4656fc9abf799f), new ChartSeriesMiscOptions(c2a27c56d006c497aaadad6826a4fc3f9, false, false), true);
		}

		protected override void Open16(ChartSeriesOptions options)
		{
			base.Open16(options);
			// TestSort gets the field by ref and may replace it with a value taken from the
			// options.
			OpenIdButton.TestSort(options, ref u052a155fddfa4babbd4656fc9abf799f);
			if (options.MiscOptions != null) c2a27c56d006c497aaadad6826a4fc3f9 = options.MiscOptions.SmoothedLines;
		}

		/// <summary>
		/// GetContent and SetLastEpoch read and write the same flag that ShouldBeSameAs sends out,
		/// so all three stay in step.
		/// </summary>
		protected override bool GetContent()
		{
			return c2a27c56d006c497aaadad6826a4fc3f9;
		}

		protected override void SetLastEpoch(bool value)
		{
			c2a27c56d006c497aaadad6826a4fc3f9 = value;
		}
		#endregion
	}

	internal class OtherSource : OpenIdButton
	{
		#region Variables
		/// <summary>
		/// Copied unchanged by TestEditHue2, turned into options through IndentLine, and read back
		/// from PieOptions.SliceDistance.
		/// </summary>
		internal long o97268e2c52194602a203103b12bd789d;
		#endregion

		#region Properties
		#endregion

		#region Public Methods
		public OtherSource()
		{
		}

		public override void TestEditHue2(TXlsxChartSeries target)
		{
			base.TestEditHue2(target);
			var p = (OtherSource)target;
			p.o97268e2c52194602a203103b12bd789d = o97268e2c52194602a203103b12bd789d;
		}

		public OtherSource VariablesNames()
		{
			var r = new OtherSource();
			TestEditHue2(r);
			return r;
		}
		#endregion

		#region Implementation
		public override TXlsxChartSeries CreateNodes()
		{
			return new OtherSource();
		}

		protected override ChartSeriesOptions ShouldBeSameAs()
		{
			return ChartSeriesOptions.BinaryRead(-1, AddTaskAsync(SpPr, false), GetTargetUrl(SpPr), IndentLine(o97268e2c52194602a203103b12bd789d), null, null, true);
		}

		protected override void Open16(ChartSeriesOptions options)
		{
			base.Open16(options);
			// Keeps the current value when there are no options or no pie options.
			if (options != null && options.PieOptions != null) o97268e2c52194602a203103b12bd789d = options.PieOptions.SliceDistance;
		}

		/// <summary>
		/// Always true, and SetLastEpoch ignores its value, so this flag cannot be changed for this
		/// series.
		/// </summary>
		protected override bool GetContent()
		{
			return true;
		}

		protected override void SetLastEpoch(bool value)
		{
		}
		#endregion
	}

	internal class SubDestination : SimpleTrigger
	{
		#region Variables
		/// <summary>
		/// Passed as the flag argument of AddTaskAsync, and read back from
		/// FillOptions.InvertNegativeValues.
		/// </summary>
		internal bool k020c033c72924dce8e5f2a89482873e1;
		internal WrappingReader nf3075f268c2c41fb90133fd88964e907;
		/// <summary>
		/// Second ChartSeriesMiscOptions argument, and read back from MiscOptions.Bubbles3D.
		/// </summary>
		internal bool i0bdb626438894b98a4c10d524d504dae;
		#endregion

		#region Properties
		#endregion

		#region Public Methods
		public SubDestination()
		{
		}

		public override void TestEditHue2(TXlsxChartSeries target)
		{
			base.TestEditHue2(target);
			var p = (SubDestination)target;
			p.k020c033c72924dce8e5f2a89482873e1 = k020c033c72924dce8e5f2a89482873e1;
			if (nf3075f268c2c41fb90133fd88964e907 != null) p.nf3075f268c2c41fb90133fd88964e907 = nf3075f268c2c41fb90133fd88964e907.GetDirective();
			p.i0bdb626438894b98a4c10d524d504dae = i0bdb626438894b98a4c10d524d504dae;
		}

		public SubDestination DoCheckin()
		{
			var r = new SubDestination();
			TestEditHue2(r);
			return r;
		}
		#endregion

		#region Implementation
		public override TXlsxChartSeries CreateNodes()
		{
			return new SubDestination();
		}

		protected override ChartSeriesOptions ShouldBeSameAs()
		{
			return ChartSeriesOptions.BinaryRead(-1, AddTaskAsync(SpPr, k020c033c72924dce8e5f2a89482873e1), GetTargetUrl(SpPr), null, null, new ChartSeriesMiscOptions(false, i0bdb626438894b98a4c10d524d504dae, false), true);
		}

		protected override void Open16(ChartSeriesOptions options)
		{
			base.Open16(options);
			if (options.FillOptions != null) k020c033c72924dce8e5f2a89482873e1 = options.FillOptions.InvertNegativeValues;
			if (options.MiscOptions != null) i0bdb626438894b98a4c10d524d504dae = options.MiscOptions.Bubbles3D;
		}

		protected override bool GetContent()
		{
			return false;
		}

		protected override void SetLastEpoch(bool value)
		{
		}

		/// <summary>
		/// With no reader, this returns a new ChartBubbleSeries with no definition or values set.
		/// </summary>
		public override ChartBubbleSeries HasRules(ExcelFile workbook, TCellList cells, int sheetIndex, bool getDefinitions, bool getValues, FermionTerm term, bool flag)
		{
			var series = new ChartBubbleSeries();

			if (nf3075f268c2c41fb90133fd88964e907 != null)
			{
				// The definition is written only when getDefinitions is set and the reader holds
				// an inner object. The reader's flag then picks between the PseudoClass result and
				// an explicit null.
				if (getDefinitions && nf3075f268c2c41fb90133fd88964e907.lac8939332644404c952d629907ba7d68 != null)
				{
					if (nf3075f268c2c41fb90133fd88964e907.r545f07f5fb114ea7bdbd8a4ae8ff4bed) series.DataDefinition = PseudoClass(nf3075f268c2c41fb90133fd88964e907.lac8939332644404c952d629907ba7d68.i4b374617dd714d5a92368b5fb777c1da, cells, term);
					else series.DataDefinition = null;
				}

				if (getValues)
				{
					string[] extra;
					bool state = false;
					// The extra strings, the state and the out result are all discarded. Only the
					// returned values are kept.
					series.DataValues = OpenIdButton.ParseNumber(nf3075f268c2c41fb90133fd88964e907, workbook, sheetIndex, true, out extra, ref state, flag, out bool result);
				}
			}

			return series;
		}

		/// <summary>
		/// The counterpart of HasRules: it rebuilds the reader from the series' definition and
		/// values and overwrites the old reader.
		/// </summary>
		public void ReadXmlString(ExcelFile workbook, int sheetIndex, ChartBubbleSeries series)
		{
			nf3075f268c2c41fb90133fd88964e907 = OpenIdButton.AddHorzJoin(workbook, sheetIndex, series.DataDefinition, series.DataValues, null);
		}

		/// <summary>
		/// In each of the overrides below, the base class runs first and the reader only after it,
		/// and a null reader is skipped.
		/// </summary>
		internal override void SafeGet(TXlsCellRange range, int rowCount, int colCount, TCopyContext workflow)
		{
			base.SafeGet(range, rowCount, colCount, workflow);
			if (nf3075f268c2c41fb90133fd88964e907 != null) nf3075f268c2c41fb90133fd88964e907.ShouldHave(range, rowCount, colCount, workflow);
		}

		internal override void Ordering(TXlsCellRange range, int rowCount, int colCount, TCopyContext workflow)
		{
			base.Ordering(range, rowCount, colCount, workflow);
			if (nf3075f268c2c41fb90133fd88964e907 != null) nf3075f268c2c41fb90133fd88964e907.ImportField(range, rowCount, colCount, workflow);
		}

		internal override void StoreResult(string oldName, string newName)
		{
			base.StoreResult(oldName, newName);
			if (nf3075f268c2c41fb90133fd88964e907 != null) nf3075f268c2c41fb90133fd88964e907.HidesByName(oldName, newName);
		}

		internal override void ProcessHeaders(TCopyContext workflow)
		{
			base.ProcessHeaders(workflow);
			if (nf3075f268c2c41fb90133fd88964e907 != null) nf3075f268c2c41fb90133fd88964e907.AddResource(workflow);
		}

		internal override void EscapeHtml()
		{
			base.EscapeHtml();
			if (nf3075f268c2c41fb90133fd88964e907 != null) nf3075f268c2c41fb90133fd88964e907.AcquireReader();
		}

		internal override void LogTest(int sheetIndex, int sheetCount, TCopyContext workflow)
		{
			base.LogTest(sheetIndex, sheetCount, workflow);
			if (nf3075f268c2c41fb90133fd88964e907 != null) nf3075f268c2c41fb90133fd88964e907.AddArguments(sheetIndex, sheetCount, workflow);
		}

		/// <summary>
		/// True when either the base or the reader reports true. The reader is not asked once the
		/// base returns true.
		/// </summary>
		internal override bool WriteIndent()
		{
			if (base.WriteIndent()) return true;
			if (nf3075f268c2c41fb90133fd88964e907 != null && nf3075f268c2c41fb90133fd88964e907.TestWhereB()) return true;

			return false;
		}

		#endregion
	}

	internal class LispReader : SimpleTrigger
	{
		#region Variables
		internal ReplayProxy i88a3c629536941fca18503da3be8baec;
		#endregion

		#region Properties
		#endregion

		#region Public Methods
		public LispReader()
		{
		}

		public override void TestEditHue2(TXlsxChartSeries target)
		{
			base.TestEditHue2(target);
			var p = (LispReader)target;
			// Only a non-null proxy is written, so otherwise the target keeps its own value.
			if (i88a3c629536941fca18503da3be8baec != null) p.i88a3c629536941fca18503da3be8baec = i88a3c629536941fca18503da3be8baec.DoExecuteAsGet();
		}

		public LispReader AsText()
		{
			var r = new LispReader();
			TestEditHue2(r);
			return r;
		}
		#endregion

		#region Implementation
		public override TXlsxChartSeries CreateNodes()
		{
			return new LispReader();
		}

		protected override ChartSeriesOptions ShouldBeSameAs()
		{
			// Every optional slot is null, so Open16 from the base class is the only thing
			// restoring this series.
			return ChartSeriesOptions.BinaryRead(-1, AddTaskAsync(SpPr, false), GetTargetUrl(SpPr), null, null, null, true);
		}

		protected override bool GetContent()
		{
			return true;
		}

		protected override void SetLastEpoch(bool value)
		{
		}
		#endregion
	}

	internal class ActivityBase : OpenIdButton
	{
		#region Public Methods
		public ActivityBase()
		{
		}

		/// <summary>
		/// Has no fields of its own, so the inherited TestEditHue2 does all the copying.
		/// </summary>
		public ActivityBase FakeUsers()
		{
			var r = new ActivityBase();
			TestEditHue2(r);
			return r;
		}
		#endregion

		#region Implementation
		public override TXlsxChartSeries CreateNodes()
		{
			return new ActivityBase();
		}

		protected override ChartSeriesOptions ShouldBeSameAs()
		{
			return ChartSeriesOptions.BinaryRead(-1, AddTaskAsync(SpPr, false), GetTargetUrl(SpPr), null, null, null, true);
		}

		protected override bool GetContent()
		{
			return true;
		}

		protected override void SetLastEpoch(bool value)
		{
		}
		#endregion
	}
}
