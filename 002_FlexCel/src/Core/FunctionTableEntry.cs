/*
 * Describes one built-in worksheet function: its id, name, argument-count bounds, return type and
 * a parameter string that GetParamType reads one character per argument. Every constructor
 * overload chains to the seven-argument one, then sets the macro flag, the deprecation link or the
 * Vista, Xlfn and Worksheet flags. MaxArgs depends on the global FlxConsts.Clustered setting, so
 * the same entry can report different limits. PrefixedName turns the Worksheet and Vista flags
 * into the name prefix used when saving. Values set through the constructors are readonly, while
 * Vista, Xlfn and Worksheet are public writable fields.
 */
using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Represent a function table entry.
	/// </summary>
	internal class FunctionTableEntry
	{
		#region Private Members
		private readonly int fId;
		/// <summary>
		/// Id of function.
		/// </summary>
		public int Id { get {return fId;} }

		private readonly string fName;
		/// <summary>
		/// Function name.
		/// </summary>
		public string Name { get{return fName;} }

		private readonly int fNumArgsMin;
		/// <summary>
		/// Min number of args of the function, without counting optional args.
		/// </summary>
		public int MinArgs { get {return fNumArgsMin;} }

		private readonly int fNumArgsMax;
		/// <summary>
		/// Max number of args of the function.
		/// </summary>
		public int MaxArgs
		{
			get
			{
				// When Clustered is v97_2003, any maximum above 30 is reported as 30 (a stored 255
				// reads back as 30). Other versions get the stored value unchanged.
				if (FlxConsts.Clustered == TExcelVersion.v97_2003 && fNumArgsMax > 30) return 30;
				return fNumArgsMax;
			}
		}

		private readonly bool fHasArgs;
		/// <summary>
		/// True if function accepts arguments.
		/// </summary>
		public bool HasArgs { get {return fHasArgs;} }
	
		private readonly TFmReturnType fReturnType;
		/// <summary>
		/// Return type of function.
		/// </summary>
		public TFmReturnType ReturnType { get{return fReturnType;} }

		private readonly string fArguments;
		#endregion

		#region Properties
		private readonly bool fMacroFunc;

		public readonly ConversionAux DeprecatedBy;
		public bool Vista;
		public bool Xlfn;
		public bool Worksheet;

		/// <summary>
		/// Function name with the prefix needed when saving, or null if no prefix is needed.
		/// </summary>
		public string PrefixedName
		{
			// Worksheet is tested before Vista, so an entry with both flags gets the longer
			// prefix: a name X becomes "_xlfn._xlws.X". With neither flag the result is null.
			get { return Worksheet ? "_xlfn._xlws." + fName : Vista ? "_xlfn." + fName : null;}
		}

        public bool IsMacroFunc { get { return fMacroFunc;} }

		/// <summary>
		/// Arguments of function.
		/// </summary>
		public string Parameters { get{return fArguments;} }
		#endregion

		#region Methods
		/// <summary>
		/// Returns the type of the parameter at the given position. Parameters between parenthesis repeat.
		/// </summary>
		public TFmReturnType GetParamType(int Position)
		{
			// The parameter string holds one type character per argument. A '(' starts a repeating
			// group that runs to the end of the string, and the final character is taken to be the
			// closing bracket. Example with "VR(AV)": RepeatStart is 2, so positions 0 and 1 map
			// directly to 'V' and 'R'. Position 2 shifts to 3 and gives 'A', and position 3 gives
			// 'V'. Position 4 shifts to 5, which is past LastPos 4, so the group length 2 wraps it
			// to index 3 and gives 'A' again.
			int RepeatStart = fArguments.IndexOf("(", StringComparison.Ordinal);
			int LastPos = fArguments.Length - 1;
			if (RepeatStart >= 0 && Position >= RepeatStart)
			{
				// This shift steps over the '(' character, and LastPos drops by one so the closing
				// character is never read as a type.
				Position++;
				LastPos--;
			}

			if (Position > LastPos)
			{
				if (RepeatStart < 0)
				{
					// Without a repeating group, any position past the end reuses the last type.
					// With "VA", position 5 reads 'A'.
					Position = fArguments.Length - 1;
				}
				else
				{
					int RepeatLen = fArguments.Length - RepeatStart - 2;
					// RepeatLen counts only the characters between the brackets. The modulo cycles
					// the position through them in order.
					Position = RepeatStart + 1 + (Position - RepeatStart - 1) % RepeatLen;
				}
			}

			char ParamChar = fArguments[Position];
			if (ParamChar == 'A') return TFmReturnType.Array;
			if (ParamChar == 'R') return TFmReturnType.Ref;
			if (ParamChar == 'V' || ParamChar == '-') return TFmReturnType.Value;

			// Any character other than A, R, V or '-' is reported as an internal error. The return
			// after it yields Value.
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return TFmReturnType.Value;
		}
		#endregion

		#region Constructors
		public FunctionTableEntry(int pId, string pFunctionName, int pMinArgs, int pMaxArgs, bool pNoArgs, TFmReturnType pReturnType, string pArguments)
		{
			if (pFunctionName == null) throw new ArgumentNullException("aName");

			fId = pId;
			fName = pFunctionName;
			fNumArgsMin = pMinArgs;
			fNumArgsMax = pMaxArgs;
			// The constructor takes a "no args" flag, and it is stored inverted as HasArgs.
			fHasArgs = !pNoArgs;
			fReturnType = pReturnType;
            fArguments = pArguments;
		}

		public FunctionTableEntry(int pId, string pFunctionName, int pMinArgs, int pMaxArgs, bool pNoArgs, TFmReturnType pReturnType, string pArguments, bool pIsMacroFunc):
			this (pId, pFunctionName, pMinArgs, pMaxArgs, pNoArgs, pReturnType, pArguments)
		{
			fMacroFunc = pIsMacroFunc;
		}

        public FunctionTableEntry(int pId, string pFunctionName, int pMinArgs, int pMaxArgs, bool pNoArgs, TFmReturnType pReturnType, string pArguments, bool pIsMacroFunc, ConversionAux pDeprecatedBy):
            this (pId, pFunctionName, pMinArgs, pMaxArgs, pNoArgs, pReturnType, pArguments, pIsMacroFunc)
        {
            DeprecatedBy = pDeprecatedBy;
        }


		public FunctionTableEntry(int pId, string pFunctionName, int pMinArgs, int pMaxArgs, bool pNoArgs, TFmReturnType pReturnType, string pArguments, bool pVista, bool pXlfn):
			this (pId, pFunctionName, pMinArgs, pMaxArgs, pNoArgs, pReturnType, pArguments)
		{
			Vista = pVista;
			Xlfn = pXlfn;
            Worksheet = false;
		}

        public FunctionTableEntry(int pId, string pFunctionName, int pMinArgs, int pMaxArgs, bool pNoArgs, TFmReturnType pReturnType, string pArguments, bool pVista, bool pXlfn, bool pWorksheet):
            this(pId, pFunctionName, pMinArgs, pMaxArgs, pNoArgs, pReturnType, pArguments)
        {
            Vista = pVista;
            Xlfn = pXlfn;
            Worksheet = pWorksheet;
        }

        public FunctionTableEntry(int pId, string pFunctionName, int pMinArgs, int pMaxArgs, bool pNoArgs, TFmReturnType pReturnType, string pArguments, ConversionAux pDeprecatedBy):
            this(pId, pFunctionName, pMinArgs, pMaxArgs, pNoArgs, pReturnType, pArguments)
        {
            DeprecatedBy = pDeprecatedBy;
        }
		#endregion
	}
}
