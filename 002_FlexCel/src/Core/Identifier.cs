namespace FlexCel.Core
{
	/// <summary>
	/// Returns the numeric code of an error value.
	/// </summary>
	internal sealed class Checkpoint : StreamMetadata
	{
		/// <summary>
		/// Creates the error code function.
		/// </summary>
	internal Checkpoint(TParsedTokenKind travelMode, TFunctionAndCache contextType): base(travelMode, contextType)
		{
		}

		#region Overrides
		protected override object AllJobs(object value)
		{
			// Only error values get a code; anything else, including null, falls through to the
			// result at the end.
			if (value is TFlxFormulaErrorValue)
			{
				switch ((TFlxFormulaErrorValue)value)
				{
					case TFlxFormulaErrorValue.ErrNull:
						// Codes run 1 through 14 as doubles, one per listed error, so no two
						// errors share a code.
						return 1.0;
					case TFlxFormulaErrorValue.ErrDiv0:
						return 2.0;
					case TFlxFormulaErrorValue.ErrValue:
						return 3.0;
					case TFlxFormulaErrorValue.ErrRef:
						return 4.0;
					case TFlxFormulaErrorValue.ErrName:
						return 5.0;
					case TFlxFormulaErrorValue.ErrNum:
						return 6.0;
					case TFlxFormulaErrorValue.ErrNA:
						return 7.0;
					case TFlxFormulaErrorValue.ErrGettingData:
						return 8.0;
					case TFlxFormulaErrorValue.ErrCalc:
						return 14.0;
					case TFlxFormulaErrorValue.ErrSpill:
						return 9.0;
					case TFlxFormulaErrorValue.ErrField:
						return 13.0;
				}
			}

			// A non-error value, and any error not listed above, gives the "not available" error
			// value itself rather than a number.
			return TFlxFormulaErrorValue.ErrNA;
		}
		#endregion
	}

	/// <summary>
	/// Returns true if the value is an error other than "not available".
	/// </summary>
	internal sealed class IsString : StreamMetadata
	{
		/// <summary>
		/// Creates the error check function.
		/// </summary>
	internal IsString(TParsedTokenKind travelMode, TFunctionAndCache contextType): base(travelMode, contextType)
		{
		}

		#region Overrides
		protected override object AllJobs(object value)
		{
			// "Not available" gives false, as does any value that is not an error.
			return value is TFlxFormulaErrorValue && !((TFlxFormulaErrorValue)value == TFlxFormulaErrorValue.ErrNA);
		}
		#endregion
	}

	/// <summary>
	/// Returns true if the value is a logical value.
	/// </summary>
	internal sealed class ResourcePath : StreamMetadata
	{
		/// <summary>
		/// Creates the logical check function.
		/// </summary>
	internal ResourcePath(TParsedTokenKind travelMode, TFunctionAndCache contextType): base(travelMode, contextType)
		{
		}

		#region Overrides
		protected override object AllJobs(object value)
		{
			// Only a bool counts, so a number such as 0 or 1 gives false.
			return value is bool;
		}
		#endregion
	}

	/// <summary>
	/// Returns true if the value is a number.
	/// </summary>
	internal sealed class Registrations : StreamMetadata
	{
		/// <summary>
		/// Creates the number check function.
		/// </summary>
	internal Registrations(TParsedTokenKind travelMode, TFunctionAndCache contextType): base(travelMode, contextType)
		{
		}
		#region Overrides
		protected override object AllJobs(object value)
		{
			// The test applies to what StatusCode.IsValidTests returns, not to the raw value.
			return TParsedToken.ReadFile(value, false) is double;
		}
		#endregion
	}

	/// <summary>
	/// Returns true if the value is text.
	/// </summary>
	internal sealed class RAMJobStore : StreamMetadata
	{
		/// <summary>
		/// Creates the text check function.
		/// </summary>
	internal RAMJobStore(TParsedTokenKind travelMode, TFunctionAndCache contextType): base(travelMode, contextType)
		{
		}
		#region Overrides
		protected override object AllJobs(object value)
		{
			return TParsedToken.ReadFile(value, false) is string;
		}
		#endregion
	}
}
