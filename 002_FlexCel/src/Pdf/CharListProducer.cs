/*
 * Holds three small helpers. ResultPair maps integer keys to indices and can invert that map into
 * an array; each registration also feeds an AMB_ModeConsts. FooObject writes pairs of names to a
 * BaseSource for an IPdfRoleTag caller. FlushFn is an immutable bundle of colour, hatch, line and
 * dash settings.
 */
using System;

namespace FlexCel.Pdf
{
    internal class ResultPair
    {
        #region Properties

        /// <summary>
        /// Maps each key to the index assigned when it was registered. The inverse built by
        /// JsonInput3 only works if the values are exactly 0..Count-1.
        /// </summary>
        internal System.Collections.Generic.Dictionary<int, int> FdPinvokeImpl = new System.Collections.Generic.Dictionary<int,int>();
        /// <summary>
        /// Builds the inverse array with Result[index] = key. For example, {65:0, 66:1} gives [65,
        /// 66]. An index at or beyond Count throws IndexOutOfRangeException.
        /// </summary>
        internal int[] JsonInput3()
        {
            int[] Result = new int[FdPinvokeImpl.Count];
            foreach (int k4 in FdPinvokeImpl.Keys)
            {
                Result[FdPinvokeImpl[k4]] = k4;
            }
            return Result;
        }
        internal AMB_ModeConsts HttpPipe = new AMB_ModeConsts();
		
		#endregion

        #region Table Handlers
		internal bool ParseCondition(int MappingStore)
		{
			return FdPinvokeImpl.ContainsKey(MappingStore);
		}

		public int TopMessage
		{
			get { return FdPinvokeImpl.Count; }
		}
		
		internal bool MarkTaskTest(int CategoryName, out int Departures)
		{
			return FdPinvokeImpl.TryGetValue(CategoryName, out Departures);
		}

		internal void RecordLogging(int XamlSource, int Hamiltonian)
		{
			// Dictionary.Add throws ArgumentException on a duplicate key, so each key can be
			// registered only once.
			FdPinvokeImpl.Add(XamlSource, Hamiltonian);
		}

		/// <summary>
		/// Records the key-to-index pair first and then passes the same index with OldNode to
		/// HttpPipe, keeping the two structures in step. If the key is a duplicate, the exception
		/// from RecordLogging means HttpPipe is not updated.
		/// </summary>
		internal void CanCutOrCopy(int Imports, int Supported, SeatQuantity OldNode)
        {
			RecordLogging(Imports, Supported);
            HttpPipe.ReadCallSite(Supported, OldNode);
        }
		
		/// <summary>
		/// Returns the largest key. Because Result starts at 0, an empty map or one holding only
		/// negative keys returns 0.
		/// </summary>
		internal int PasswordPrompt()
		{
			int Result = 0;

			foreach (int k4 in FdPinvokeImpl.Keys)
			{
				if (k4 > Result)
				{
					Result = k4;
				}
			}
			return Result;
		}

		/// <summary>
		/// Keys are appended in dictionary enumeration order, which Dictionary does not guarantee
		/// to be sorted. The cast to uint wraps negative keys.
		/// </summary>
		internal void GetContext(FlexCel.Core.ListWrapper AutoFlush)
		{
			foreach (int k4 in FdPinvokeImpl.Keys)
			{
				AutoFlush.Add((uint)k4);
			}
		}

		#endregion
    }

    internal class FooObject : IPdfRoleTag
    {
        [FlexCel.Core.Borrower]
        private readonly BaseSource IsRaisingEvent;

		public FooObject(BaseSource IListProperty)
        {
            IsRaisingEvent = IListProperty;
        }

		public void AddRole(string AssignToken, string IsPositive)
        {
            // Writes both strings as slash-prefixed PDF names, e.g. AddRole("A", "B") emits
            // "/A/B".
            BoxedDateTime.SetProcedures(IsRaisingEvent, "/" + AssignToken + "/" + IsPositive);
        }
    }

    internal class FlushFn
    {
        #region Variables
        internal readonly FlexCel.Core.TUIColor TokenManager;
        internal readonly TileEffect ForwardRef;
        internal readonly FlexCel.Core.TUIHatchStyle IndexMap;
        internal readonly FlexCel.Core.TUIColor Verbatim;
        internal readonly double RouteValues;
        internal readonly FlexCel.Core.TUIDashStyle StringUpper;
        internal readonly FlexCel.Core.TLineCap NameDefault;
        internal readonly FlexCel.Core.TLineJoin DefaultLines;
        internal readonly double Prepares3;
        internal Double[] Runnable;
        #endregion

        #region Methods
        internal FlushFn(
            FlexCel.Core.TUIColor ConstantValue, TileEffect InstanceCache, FlexCel.Core.TUIHatchStyle RequestCountry,
            FlexCel.Core.TUIColor CountryType, double AllRules, FlexCel.Core.TUIDashStyle CommitStamp,
            FlexCel.Core.TLineCap HasStackTrace, FlexCel.Core.TLineJoin Poweroutput, double RetrieveRowKey, double[] SubProperty1)
        {
            TokenManager = ConstantValue;
            IndexMap = RequestCountry;
            Verbatim = CountryType;
            RouteValues = AllRules;
            ForwardRef = InstanceCache;
            StringUpper = CommitStamp;
            NameDefault = HasStackTrace;
            DefaultLines = Poweroutput;
            Prepares3 = RetrieveRowKey;
            // Clones the array so later changes by the caller do not reach this object. A null
            // array throws NullReferenceException here.
            Runnable = (double[])SubProperty1.Clone();
        }
        #endregion
    }
}
