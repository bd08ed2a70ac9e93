using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	///<summary>
	///A class to hold a dictionary of fonts that couldn't be matched, and give a final warning after all pdfs have been created.
	///</summary>
	sealed class MockMailTarget: Dictionary<string, UacHelper>
	{
		///<summary>
		///Creates a new instance of this class.
		///</summary>
		public MockMailTarget(){}

		internal List<string> Thissym;

		/// <summary>
		/// Replaces the list with a new empty one, dropping any names collected before.
		/// </summary>
		internal void EnsureType()
		{
			Thissym = new List<string>();
		}
	}



}
