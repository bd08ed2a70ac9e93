/*
 * Abstract base for objects identified by an integer type number and two optional double arrays,
 * written out under the FunctionType, Domain and Range tokens. CompareTo, Equals and GetHashCode
 * all work from these values, so two instances with the same numbers count as equal. IsBoolean
 * writes an instance: it first assigns PartitionAt if unset, then writes the common entries, then
 * the subclass entries through WithFlags, and calls GetSchema last. AliasContext has type number 2
 * and adds two arrays and one number, written under C0, C1 and N.
 */
using System;
using FlexCel.Core;


namespace FlexCel.Pdf
{
	/// <summary>
	/// Base for all Shading and Function Mocks.
	/// </summary>
	abstract class MockGetRequest : IComparable
	{
		/// <summary>
		/// CompareTo checks this first, so instances with different type numbers are ordered by it
		/// before any array is compared.
		/// </summary>
		protected readonly int TabIndex;
		/// <summary>
		/// Zero means unassigned: TestMinValue fills it once from ConvertTime, and later calls
		/// leave it as it is.
		/// </summary>
		public int PartitionAt;

		protected double[] EventId0;
		protected double[] MouseHovering;

        protected abstract void WithFlags(AddNoiseEffect Hotels, StringPair ConnectFailure, bool AuthType);

		protected MockGetRequest (int Blank, double[] Result, double[] NewValue)
		{
			TabIndex = Blank;
			EventId0 = Result;
			MouseHovering =NewValue;
		}

		public virtual int CompareTo(object FormId)
		{
			MockGetRequest om = FormId as MockGetRequest;
			// A null argument or one of another type makes this instance sort after it.
			if (om == null) return 1;

			int res;

			res = TabIndex.CompareTo(om.TabIndex);
			if (res != 0) return res;

			res = ExecuteMethod.Instantiate(EventId0, om.EventId0);
			if (res != 0) return res;

			res = ExecuteMethod.Instantiate(MouseHovering, om.MouseHovering);
			if (res != 0) return res;

			return 0;
		}

		/// <summary>
		/// Equality comes from CompareTo, so GetHashCode must hash exactly the fields CompareTo
		/// compares.
		/// </summary>
		public override bool Equals(object DateTimeLocal)
		{
			return CompareTo(DateTimeLocal) == 0;
		}

		protected static int TestSerialize2(double[] OutputCount)
		{
			if (OutputCount == null) return 0;
			int Result = OutputCount.Length;
			// Example: {2.0} gives 1*31 + (2.0).GetHashCode(); unchecked lets overflow wrap
			// instead of throwing.
			foreach (double d in OutputCount) Result = unchecked(Result * 31 + d.GetHashCode());
			return Result;
		}

		public override int GetHashCode()
		{
			return LeafLabel.AssignRenderer(TabIndex.GetHashCode(), TestSerialize2(EventId0), TestSerialize2(MouseHovering));
		}

        public void IsBoolean(AddNoiseEffect TaggerFactory, StringPair SourceVersion, bool TypeSpec)
        {
            TestMinValue(SourceVersion);
            MvxTraceLevel.FindAnyProject(SourceVersion, TaggerFactory, PartitionAt);

            ForceParse.SetVisible(TaggerFactory);
            ForceParse.IsMetastream(TaggerFactory, TPdfToken.FunctionTypeName, TabIndex);

            // A null array writes no Domain or Range entry at all.
            if (EventId0 != null) ForceParse.IsNumericType(TaggerFactory, TPdfToken.DomainName, EventModel.CreateMainMenu(EventId0, true));
            if (MouseHovering != null) ForceParse.IsNumericType(TaggerFactory, TPdfToken.RangeName, EventModel.CreateMainMenu(MouseHovering, true));

            // Subclass entries come after Domain and Range and before GetTargetName; GetSchema
            // runs only after that call.
            WithFlags(TaggerFactory, SourceVersion, TypeSpec);
            ForceParse.GetTargetName(TaggerFactory);
            GetSchema(TaggerFactory, SourceVersion, TypeSpec);

            MvxTraceLevel.TestDivideInt(TaggerFactory);

        }

        protected virtual void GetSchema(AddNoiseEffect Database, StringPair ImplAttributes, bool CanPage)
        {
            //does nothing normally.
        }

		internal void TestMinValue(StringPair PrevSibling)
		{
			if (PartitionAt == 0)PartitionAt = PrevSibling.ConvertTime();
		}
		
	}

	class AliasContext : MockGetRequest
	{
		private readonly double[] Behavior;
		private readonly double[] YyFinal;
		private readonly double FInlSpec;

		internal AliasContext(double[] RatingSignals, double[] ScopeVariables, double[] Release, double[] FilterString, double DateEntered )
			:base (2, RatingSignals, ScopeVariables)
		{
			Behavior = Release;
			YyFinal = FilterString;
			FInlSpec =DateEntered;
		}

		public override int CompareTo(object KeyUpdates)
		{
			int res = base.CompareTo(KeyUpdates);
			if (res != 0) return res;
			AliasContext sm = KeyUpdates as AliasContext;

			res = ExecuteMethod.Instantiate(Behavior, sm.Behavior);
			if (res != 0) return res;

			res = ExecuteMethod.Instantiate(YyFinal, sm.YyFinal);
			if (res != 0) return res;

			// The double is boxed to IComparable so it is ordered with the same CompareTo used
			// elsewhere.
			res = ((IComparable)FInlSpec).CompareTo(sm.FInlSpec);
			return res;

		}

		public override int GetHashCode()
		{
			// Hashes every field that CompareTo compares, keeping it in step with Equals.
			return LeafLabel.InsertNull(base.TabIndex, MockGetRequest.TestSerialize2(EventId0), MockGetRequest.TestSerialize2(MouseHovering), MockGetRequest.TestSerialize2(Behavior), MockGetRequest.TestSerialize2(YyFinal), ((IComparable)FInlSpec).GetHashCode() );
		}

		protected override void WithFlags(AddNoiseEffect VimHost, StringPair Expanded, bool ConnectionPool)
		{
            ForceParse.IsNumericType(VimHost, TPdfToken.C0Name, EventModel.CreateMainMenu(Behavior, true));
            ForceParse.IsNumericType(VimHost, TPdfToken.C1Name, EventModel.CreateMainMenu(YyFinal, true));
            ForceParse.IsNumericType(VimHost, TPdfToken.NName, EventModel.TestEmptyArray(FInlSpec));
		}

	}
}
