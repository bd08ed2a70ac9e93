using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A built-in function as the function table, the formula parser and the token translator know
	/// it. It is a <see cref="FunctionTableEntry"/>, read under the names those callers use.
	/// </summary>
	internal sealed class TFunctionSpec: FunctionTableEntry
	{
		#region Constructors
		internal TFunctionSpec(int id, string name, int minArgs, int maxArgs, bool noArgs, TFmReturnType returnType, string arguments)
			: base(id, name, minArgs, maxArgs, noArgs, returnType, arguments)
		{
		}

		internal TFunctionSpec(int id, string name, int minArgs, int maxArgs, bool noArgs, TFmReturnType returnType, string arguments, bool isMacroFunc)
			: base(id, name, minArgs, maxArgs, noArgs, returnType, arguments, isMacroFunc)
		{
		}

		internal TFunctionSpec(int id, string name, int minArgs, int maxArgs, bool noArgs, TFmReturnType returnType, string arguments, ConversionAux deprecatedBy)
			: base(id, name, minArgs, maxArgs, noArgs, returnType, arguments, deprecatedBy)
		{
		}

		internal TFunctionSpec(int id, string name, int minArgs, int maxArgs, bool noArgs, TFmReturnType returnType, string arguments, bool isMacroFunc, ConversionAux deprecatedBy)
			: base(id, name, minArgs, maxArgs, noArgs, returnType, arguments, isMacroFunc, deprecatedBy)
		{
		}

		internal TFunctionSpec(int id, string name, int minArgs, int maxArgs, bool noArgs, TFmReturnType returnType, string arguments, bool vista, bool xlfn)
			: base(id, name, minArgs, maxArgs, noArgs, returnType, arguments, vista, xlfn)
		{
		}

		internal TFunctionSpec(int id, string name, int minArgs, int maxArgs, bool noArgs, TFmReturnType returnType, string arguments, bool vista, bool xlfn, bool worksheet)
			: base(id, name, minArgs, maxArgs, noArgs, returnType, arguments, vista, xlfn, worksheet)
		{
		}
		#endregion

		#region Names of the callers
		/// <summary>Id of the function (<see cref="FunctionTableEntry.Id"/>).</summary>
		internal int TokenStoreData { get { return Id; } }

		/// <summary>Name of the function (<see cref="FunctionTableEntry.Name"/>).</summary>
		internal string FillShape { get { return Name; } }

		/// <summary>Least number of arguments (<see cref="FunctionTableEntry.MinArgs"/>).</summary>
		internal int FullNameCache { get { return MinArgs; } }

		/// <summary>Largest number of arguments (<see cref="FunctionTableEntry.MaxArgs"/>).</summary>
		internal int Denominator { get { return MaxArgs; } }

		/// <summary>What the function returns (<see cref="FunctionTableEntry.ReturnType"/>).</summary>
		internal TFmReturnType NavPage2 { get { return ReturnType; } }

		/// <summary>
		/// True for functions newer than the 97-2003 format (<see cref="FunctionTableEntry.Vista"/>):
		/// that format stores them by their prefixed name, as calls of an external name.
		/// </summary>
		internal bool TypeReference { get { return Vista; } }

		/// <summary>
		/// True for functions that keep the "_xlfn." prefix in xlsx files too (<see cref="FunctionTableEntry.Xlfn"/>).
		/// </summary>
		internal bool CbFrame { get { return Xlfn; } }

		/// <summary>Name with the prefix that files store (<see cref="FunctionTableEntry.PrefixedName"/>).</summary>
		internal string TotalLength { get { return PrefixedName; } }

		/// <summary>The flag given after the counts (<see cref="FunctionTableEntry.HasArgs"/>).</summary>
		internal bool ParameterType { get { return HasArgs; } }

		/// <summary>What the argument at a position must be (<see cref="FunctionTableEntry.GetParamType"/>).</summary>
		internal TFmReturnType TestGreyscale(int position)
		{
			return GetParamType(position);
		}
		#endregion
	}
}
