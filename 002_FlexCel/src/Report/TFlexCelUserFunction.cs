using System;

namespace FlexCel.Report
{
	/// <summary>
	/// A function that report templates can call in their tags, as &lt;#MyFunction(a;b)&gt;. Derive
	/// from this class, override <see cref="Evaluate"/> and register the function in the report
	/// with its name.
	/// </summary>
	public abstract class TFlexCelUserFunction
	{
		/// <summary>
		/// Creates a user function.
		/// </summary>
		protected TFlexCelUserFunction()
		{
		}

		/// <summary>
		/// Calculates the function.
		/// </summary>
		/// <param name="parameters">The arguments of the call in the template, already evaluated.</param>
		/// <returns>The value the tag is replaced with.</returns>
		public abstract object Evaluate(object[] parameters);
	}
}
