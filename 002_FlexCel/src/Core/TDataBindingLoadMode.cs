using System;

namespace FlexCel.Core
{
	/// <summary>
	/// How the data of an XML map's data binding is loaded, as the DataBindingLoadMode number of the file.
	/// Files keep this number as they read it and write it back unchanged; <see cref="None"/> is the value of a
	/// binding that has not been read from a file.
	/// </summary>
	public enum TDataBindingLoadMode
	{
		/// <summary>
		/// No load mode (the number 0).
		/// </summary>
		None = 0
	}
}
