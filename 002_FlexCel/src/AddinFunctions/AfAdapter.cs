/*
 * Validates an optional day-count basis argument, stores a date as plain year, month and day
 * numbers, and provides aggregators that take numbers one at a time through Process and report a
 * result afterwards. HeightTreeNode floors each value and folds it into a running result through
 * IdSelectors, which BsonArray implements as greatest common divisor and OpenQasmDriver as least
 * common multiple. ChainUrlParams, ParserLocation and DropDownButton keep their own running state
 * and expose it through a property or method read after the last value.
 */
#pragma warning disable 1573

using System;
using System.Collections.Generic;

namespace FlexCel.AddinFunctions
{
	#region XFixupData
	internal static class XFixupData
	{
		#region StoreJob
		/// <summary>
		/// Reads the argument at index HRefType as the basis, using 0 when it is absent. Returns
		/// null on success, with ParentControl set, or the error value to return from the function.
		/// The basis is floored first, so 2.7 becomes 2 and passes, while -0.5 becomes -1 and
		/// yields ErrNum.
		/// </summary>
		internal static object StoreJob(FlexCel.Core.ExcelFile DigitsValue, object[] OnSerializing, int HRefType, out TDayCountBasis ParentControl)
		{
			// Set before any return, so the out value is defined on the error paths too.
			ParentControl = TDayCountBasis.UsPsa30_360;

			//Second parameter (basis) is optional.
			double basisD = 0;
			if (OnSerializing.Length > HRefType)
			{
				FlexCel.Core.TFlxFormulaErrorValue Error;
				if (!FlexCel.Core.TUserDefinedFunction.TryGetDouble(DigitsValue, OnSerializing[HRefType], out basisD, out Error))
				{
					return Error;
				}
				basisD = Math.Floor(basisD);
			}

			if (basisD < 0 || basisD > 4)
			{
				return FlexCel.Core.TFlxFormulaErrorValue.ErrNum;
			}


			ParentControl = (TDayCountBasis)(int)basisD;

			return null;
		}
		#endregion

	}
		#endregion
	#region SqlBlobStorage
	/// <summary>
	/// A date kept as separate year, month and day numbers. Converting back to DateTime throws if
	/// the triple is not a real date.
	/// </summary>
	internal struct SqlBlobStorage
	{
		internal int TestCase;
		internal int OrderedStage;
		internal int TaskCount;

		internal SqlBlobStorage(int LineId, int UpdateObject, int HasWidget)
		{
			TestCase = LineId;
			OrderedStage = UpdateObject;
			TaskCount = HasWidget;
		}

		internal SqlBlobStorage(DateTime Writers)
		{
			TestCase = Writers.Year;
			OrderedStage = Writers.Month;
			TaskCount = Writers.Day;
		}

		public static implicit operator DateTime(SqlBlobStorage UniqueKey)
		{
			return new DateTime(UniqueKey.TestCase, UniqueKey.OrderedStage, UniqueKey.TaskCount);
		}

		public static implicit operator SqlBlobStorage(DateTime Writers)
		{
			return new SqlBlobStorage(Writers.Year, Writers.Month, Writers.Day);
		}

		/// <summary>
		/// Computes this minus WriteTimeout with every month counted as 30 days and every year as
		/// 360. Example: 2020-03-31 minus 2020-01-15 gives 0*360 + 2*30 + 16 = 76.
		/// </summary>
		public double LeaseIdHeader(SqlBlobStorage WriteTimeout)
		{
			return (TestCase - WriteTimeout.TestCase) * 360d + (OrderedStage - WriteTimeout.OrderedStage) * 30d + (TaskCount - WriteTimeout.TaskCount);
		}
	}
		#endregion
	#region HeightTreeNode
	/// <summary>
	/// The first accepted value seeds Connections, and MimeType records that one has been seen.
	/// SignedResource is a sticky failure flag: once it is set, later values are skipped, although
	/// Process still returns true.
	/// </summary>
	internal abstract class HeightTreeNode : FlexCel.Core.IUserDefinedFunctionAggregator
	{

		private double Connections;
		private bool MimeType;
		private bool SignedResource;

		public bool Process(double OptionalList, out FlexCel.Core.TFlxFormulaErrorValue LastMember)
		{
			LastMember = FlexCel.Core.TFlxFormulaErrorValue.ErrNA;

			if (OptionalList < 0) SignedResource = true;
			if (OptionalList < 0 || OptionalList > Math.Pow(2, 53)) SignedResource = true; //can't represent a double exactly.
			if (SignedResource) return true;

			if (MimeType)
			{
				Connections = IdSelectors(Connections, Math.Floor(OptionalList));
			}
			else
			{
				Connections = Math.Floor(OptionalList);
				MimeType = true;
			}
			return true;
		}

		protected abstract double IdSelectors(double TextMarkers, double StartYear);

		public object SeatInfoId
		{
			get
			{
				// Either a failure or no values at all gives ErrNum.
				if (SignedResource || !MimeType) return FlexCel.Core.TFlxFormulaErrorValue.ErrNum;

				return Connections;
			}
		}

	}
		#endregion
	#region BsonArray
	internal class BsonArray : HeightTreeNode
	{
		protected override double IdSelectors(double DailyToken, double IsBsonMaxKey)
		{
			return ThrowIfFrozen(DailyToken, IsBsonMaxKey);
		}

		/// <summary>
		/// Euclid's algorithm by repeated remainder. Example: for (12, 18), 18 % 12 = 6, then 12 %
		/// 6 = 0, so 6 is returned. If one argument is 0 the other is returned, and (0, 0) gives 0.
		/// </summary>
		internal static double ThrowIfFrozen(double DailyToken, double IsBsonMaxKey)
		{	//based on: http://en.literateprograms.org/Euclidean_algorithm_(C_Sharp)
			while (DailyToken != 0 && IsBsonMaxKey != 0)
			{
				if (DailyToken > IsBsonMaxKey)
					DailyToken %= IsBsonMaxKey;
				else
					IsBsonMaxKey %= DailyToken;
			}

			if (DailyToken == 0) return IsBsonMaxKey;
			return DailyToken;
		}

	}
	#endregion
	#region OpenQasmDriver
	internal class OpenQasmDriver : HeightTreeNode
	{
		/// <summary>
		/// Computes a*b / gcd, so (4, 6) gives 24 / 2 = 12. The gcd is 0 only when both values are
		/// 0, and that case returns 0 instead of dividing; a single zero argument also gives 0.
		/// </summary>
		protected override double IdSelectors(double MethodGroup, double PrivateSetter)
		{
			double gcd = BsonArray.ThrowIfFrozen(MethodGroup, PrivateSetter);
			if (gcd == 0) return 0;
			return (MethodGroup * PrivateSetter) / gcd;
		}
	}
		#endregion
	#region ChainUrlParams

	/// <summary>
	/// Sums the floored inputs and multiplies together PostXml of each input, then reports PostXml
	/// of the sum divided by that product. Example: inputs 2 and 3 give PostXml(5) / (PostXml(2) *
	/// PostXml(3)).
	/// </summary>
	internal class ChainUrlParams : FlexCel.Core.IUserDefinedFunctionAggregator
	{
		private double InvalidValue;
		private double IsLocked = 1;

		private bool CachedChunk;

		#region Factorial
		public bool Process(double ClientName, out FlexCel.Core.TFlxFormulaErrorValue Maximumspeed)
		{
			Maximumspeed = FlexCel.Core.TFlxFormulaErrorValue.ErrNA;

			if (ClientName < 0 || ClientName > 170) CachedChunk = true; //adding the test handles negative zero, because -0==0 and Math.Sign(-0) = 0
			if (CachedChunk) return true;

			double factorialN = FlexCel.Core.OpenQasmDriver.PostXml((int)ClientName);

			InvalidValue += Math.Floor(ClientName);
			IsLocked *= factorialN;

			return true;
		}

		public object DocumentLength
		{
			get
			{
				if (CachedChunk) return FlexCel.Core.TFlxFormulaErrorValue.ErrNum;
				if (IsLocked == 0) return FlexCel.Core.TFlxFormulaErrorValue.ErrDiv0;
				// The sum can go past 170 even when every input is in range; for example, 100 and
				// 90 sum to 190.
				if (InvalidValue > 170) return FlexCel.Core.TFlxFormulaErrorValue.ErrNum;

				return FlexCel.Core.OpenQasmDriver.PostXml((int)InvalidValue) / IsLocked;
			}
		}

		#endregion

	}
	#endregion
	#region ParserLocation
	/// <summary>
	/// Sums a power series: the i-th value, counting from 0, is multiplied by TYPEDBYREF raised to
	/// OutAccess + i * ArrayTarget.
	/// </summary>
	internal class ParserLocation : FlexCel.Core.IUserDefinedFunctionAggregator
	{
		private readonly double TYPEDBYREF;
		private readonly double OutAccess;
		private readonly double ArrayTarget;

		private double LoopUntil;
		private double StateIdle;

		#region .ctor
		public ParserLocation(double TopMessage, double MaxVersion, double PipelineHooks)
		{
			TYPEDBYREF = TopMessage;
			OutAccess = MaxVersion;
			ArrayTarget = PipelineHooks;
		}
		#endregion

		public bool Process(double DaysExcluded, out FlexCel.Core.TFlxFormulaErrorValue CreatedType)
		{
			CreatedType = FlexCel.Core.TFlxFormulaErrorValue.ErrNA;

			// Example with TYPEDBYREF 2, OutAccess 1 and ArrayTarget 2: the values 3 and then 4
			// add 3*2^1 = 6 and 4*2^3 = 32, for a total of 38.
			double product = DaysExcluded * Math.Pow(TYPEDBYREF, OutAccess + StateIdle * ArrayTarget);
			// A NaN term, such as a negative base raised to a fractional power, counts as 0 so
			// that it does not turn the whole sum into NaN.
			if (Double.IsNaN(product)) product = 0;
			LoopUntil = LoopUntil + product;

			StateIdle++;
			return true;
		}

		public object EventDate
		{
			get
			{
				if (StateIdle == 0) return FlexCel.Core.TFlxFormulaErrorValue.ErrNA;
				return LoopUntil;
			}
		}

	}
	#endregion
	#region DropDownButton
	internal class DropDownButton : FlexCel.Core.IUserDefinedFunctionAggregator
	{
		private readonly List<double> VALUETYPE;

		#region .ctor
		public DropDownButton()
		{
			VALUETYPE = new List<double>();
		}
		#endregion

		public bool Process(double Precedence, out FlexCel.Core.TFlxFormulaErrorValue MaxDistance)
		{
			MaxDistance = FlexCel.Core.TFlxFormulaErrorValue.ErrNoError;

			VALUETYPE.Add(Precedence);

			return true;
		}

		/// <summary>
		/// ToArray returns a new array, so a caller can change it without affecting the collected
		/// values.
		/// </summary>
		internal double[] GetMachineHash()
		{
			return VALUETYPE.ToArray();
		}
	}
	#endregion

}
