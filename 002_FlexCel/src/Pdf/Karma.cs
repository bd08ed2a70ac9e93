/*
 * Base type for function objects written into the PDF, plus one subtype that stitches several of
 * them together. Each object compares, hashes and tests equality by content, so equal functions
 * can be found and shared. An object takes its object number lazily in BindSetMember and writes
 * its dictionary in CompareType, with subclasses adding their own entries.
 */
using System;
using FlexCel.Core;
using System.Text;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Base class for PDF function objects.
    /// </summary>
	internal abstract class MARGINS: IComparable
    {
		/// <summary>
		/// PDF FunctionType, written as the first dictionary entry and compared first.
		/// </summary>
		protected readonly int Energy;

		protected double[] LineUp;
		protected double[] Attempts;

		/// <summary>
		/// Object number; 0 means none has been assigned yet.
		/// </summary>
		public int LastPartition;

		protected MARGINS(int FunctionType, double[] Domain, double[] Range)
		{
			Energy = FunctionType;
			this.LineUp = Domain;
			this.Attempts = Range;
		}

		public virtual int CompareTo(Object obj) 
		{
			MARGINS OtherFunction = obj as MARGINS;
			// Anything that is not a MARGINS, null included, sorts before this one.
			if (OtherFunction == null) return 1;

			int v = Energy.CompareTo(OtherFunction.Energy);
			if (v != 0) return v;

			v = WriteEvents.RegisterError(LineUp, OtherFunction.LineUp);
			if (v != 0) return v;

			v = WriteEvents.RegisterError(Attempts, OtherFunction.Attempts);
			if (v != 0) return v;

			return 0;
		}

		public override bool Equals(Object obj)
		{
			return CompareTo(obj) == 0;
		}

		protected static int CancelStart(double[] Values)
		{
			if (Values == null) return 0;
			// This hash comes from the array contents, so equal arrays hash the same.
			int Result = Values.Length;
			foreach (double d in Values) Result = unchecked(Result * 31 + d.GetHashCode());
			return Result;
		}

		public override int GetHashCode()
		{
            // Hashes the same fields CompareTo uses, so content-equal functions hash alike.
            return QSimCNOT.BitwiseOr(new int[] {Energy.GetHashCode(), MARGINS.CancelStart(LineUp), MARGINS.CancelStart(Attempts)});
		}

		/// <summary>
		/// Domain and Range are skipped when null. Subclass entries come from NameChange inside the
		/// dictionary, while FindTable runs after AddParameter and before Refund.SpeedTest.
		/// </summary>
		public void CompareType(AbstractParser DataStream, LayerActions XRef, bool Option)
		{
			BindSetMember(XRef);
			Refund.EndBreakLease(XRef, DataStream, LastPartition);
			NamingStyle.GetPort(DataStream);
	
			NamingStyle.CreateTypeface(DataStream, TPdfToken.FunctionTypeName, Energy);
			
			if (LineUp != null) NamingStyle.WriteName(DataStream,	 TPdfToken.DomainName, PInvoke.LoadTestModule(LineUp, true));
			if (Attempts != null) NamingStyle.WriteName(DataStream,	 TPdfToken.RangeName, PInvoke.LoadTestModule(Attempts, true));
			
			NameChange(DataStream, XRef, Option);
		
			NamingStyle.AddParameter(DataStream);
			FindTable(DataStream, XRef, Option);
			Refund.SpeedTest(DataStream);
		}

		protected abstract void NameChange(AbstractParser DataStream, LayerActions XRef, bool Option);

		/// <summary>
		/// Empty by default, for subclasses that write something after the dictionary.
		/// </summary>
		protected virtual void FindTable(AbstractParser DataStream, LayerActions XRef, bool Option)
		{
		}


		/// <summary>
		/// Reserves a number only once, so every caller gets the same reference.
		/// </summary>
		internal void BindSetMember(LayerActions XRef)
		{
			if (LastPartition == 0) LastPartition = XRef.JValueEquals();
		}
	}

	/// <summary>
	/// Class that represents a Type 3 (Stitching) Function.
	/// </summary>
	internal class AliasManager : MARGINS
	{
		private readonly MARGINS[] Functions;
		private readonly double[] Bounds;
		private readonly double[] Encode;

		/// <summary>
		/// FilterConfig passes n pieces, n - 1 bounds and 2n encode values.
		/// </summary>
		internal AliasManager(double[] Domain, double[] Range, MARGINS[] aFunctions, double[] aBounds, double[] aEncode): base(3, Domain, Range)
		{
			Functions = aFunctions;
			Bounds =aBounds;
			Encode = aEncode;
		}

		public override int CompareTo(Object obj) 
		{ 
			int v = base.CompareTo(obj);
			if (v != 0) return v;

			AliasManager OtherStitchingType3 = obj as AliasManager;

			// Compares the piece counts first, then the pieces one by one in order.
			v = Functions.Length.CompareTo(OtherStitchingType3.Functions.Length);
			if (v != 0) return v;
			for (int i = 0; i < Functions.Length; i++)
			{
				v = Functions[i].CompareTo(OtherStitchingType3.Functions[i]);
				if (v != 0) return v;
			}


			v = WriteEvents.RegisterError(Bounds, OtherStitchingType3.Bounds);
			if (v != 0) return v;

			v = WriteEvents.RegisterError(Encode, OtherStitchingType3.Encode);
			if (v != 0) return v;

			return v;
		}

        public override int GetHashCode()
		{
			// Uses only the piece count, not the pieces themselves, which still keeps equal
			// objects hashing alike.
			return QSimCNOT.BitwiseOr(new int[] {Energy, MARGINS.CancelStart(LineUp), MARGINS.CancelStart(Attempts),
										  Functions.Length,	MARGINS.CancelStart(Bounds),
										  MARGINS.CancelStart(Encode) });
		}


		protected override void NameChange(AbstractParser DataStream, LayerActions XRef, bool Option)
		{
			NamingStyle.WriteName(DataStream, TPdfToken.FunctionsName, CommandBinder.GetAccessToken(TPdfToken.OpenArray) + GetFunctionRefs(DataStream, XRef) + CommandBinder.GetAccessToken(TPdfToken.CloseArray));
			NamingStyle.WriteName(DataStream, TPdfToken.BoundsName,	PInvoke.LoadTestModule(Bounds, true));
            NamingStyle.WriteName(DataStream, TPdfToken.EncodeName, PInvoke.LoadTestModule(Encode, true));
		}

		/// <summary>
		/// Numbers each piece before writing its reference, so the pieces may be written after this
		/// object; each reference is followed by a space.
		/// </summary>
		private string GetFunctionRefs(AbstractParser DataStream, LayerActions XRef)
		{
			StringBuilder b = new StringBuilder(Functions.Length * 10);
			foreach (MARGINS Function in Functions)
			{
				Function.BindSetMember(XRef);
				b.Append(Refund.Selector(Function.LastPartition));
				b.Append(" ");
			}

			return b.ToString();
		}

	}
}
