namespace FlexCel.Core
{
	/// <summary>
	/// Contains a data connection parameter. 
	/// When connection a data source like a database or a web service, it is common to have a "Connection Wizard" to prompt the user for some required parameters to form the connection.
	/// <para>Each TDataConnectionParameter stores one parameter.</para>
	/// </summary>
	public class TDataConnectionParameter
	{
		#region Properties

		/// <summary>
		/// All the value fields are kept side by side and none is cleared when another is set.
		/// Equality needs every one of them to match.
		/// </summary>
		private string FName;
		private int FSqlType;
		private TDataConnectionParameterType FParameterType;
		private bool FRefreshOnChange;
		private string FPrompt;
		private bool? FAsBoolean;
		private double? FAsDouble;
		private int? FAsInteger;
		private string FAsString;
		private string FAsCell;

		/// <summary>
		/// The name of the parameter.
		/// </summary>
		public string Name { get => FName; set => FName = value; }

		/// <summary>
		/// The underlying SQL type when <see cref="ParameterType"/> is <see cref="TDataConnectionParameterType.SqlParameter"/>.
		/// </summary>
		public int SqlType { get => FSqlType; set => FSqlType = value; }

		/// <summary>
		/// Specifies if this is a literal or a cell reference parameter.
		/// </summary>
		public TDataConnectionParameterType ParameterType { get => FParameterType; set => FParameterType = value; }

		/// <summary>
		/// Return true if a change of value in the parameter should trigger a refresh of the query.
		/// </summary>
		public bool RefreshOnChange { get => FRefreshOnChange; set => FRefreshOnChange = value; }

		/// <summary>
		/// The prompt for the user when requesting the parameter.
		/// </summary>
		public string Prompt { get => FPrompt; set => FPrompt = value; }

		/// <summary>
		/// Value as boolean, when possible
		/// </summary>
		public bool? AsBoolean { get => FAsBoolean; set => FAsBoolean = value; }

		/// <summary>
		/// Value as double, when possible.
		/// </summary>
		public double? AsDouble { get => FAsDouble; set => FAsDouble = value; }

		/// <summary>
		/// Value as integer, when possible.
		/// </summary>
		public int? AsInteger { get => FAsInteger; set => FAsInteger = value; }

		/// <summary>
		/// Value as string, when possible.
		/// </summary>
		public string AsString { get => FAsString; set => FAsString = value; }

		/// <summary>
		/// Value as cell reference, when possible.
		/// </summary>
		public string AsCell { get => FAsCell; set => FAsCell = value; }

		#endregion



		#region Overrides

		/// <summary>
		/// Compares two TDataConnectionParameter for equality.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			TDataConnectionParameter p = obj as TDataConnectionParameter;
			if (p == null) return false;

			// Strings compare by value and two nulls are equal, but null and an empty string count
			// as different.
			if (FName != p.FName) return false;
			if (FSqlType != p.FSqlType) return false;
			if (FParameterType != p.FParameterType) return false;
			if (FRefreshOnChange != p.FRefreshOnChange) return false;
			if (FPrompt != p.FPrompt) return false;
			if (FAsBoolean != p.FAsBoolean) return false;
			// Nullable comparison: two empty values are equal, and an empty value never equals one
			// that is set. A set NaN never equals another NaN, so a parameter whose AsDouble is
			// NaN is not equal even to itself.
			if (FAsDouble != p.FAsDouble) return false;
			if (FAsInteger != p.FAsInteger) return false;
			if (FAsString != p.FAsString) return false;
			if (FAsCell != p.FAsCell) return false;

			return true;
		}

		/// <summary>
		/// Do not use in user code.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Every field compared in Equals goes into the hash, so equal parameters always hash
			// alike. Empty nullable values are passed as 0 and do not use their own hash.
			return HashCombiner.ValidateFloat(FName, FSqlType, FParameterType, FRefreshOnChange, FPrompt,
				FAsBoolean.HasValue? FAsBoolean.GetHashCode(): 0,
				FAsDouble.HasValue? FAsDouble.GetHashCode(): 0,
				FAsInteger.HasValue? FAsInteger.GetHashCode(): 0,
				FAsString, FAsCell);
		}

		#endregion
	}
}
