using System.Collections.Generic;



namespace FlexCel.Pdf

{
	internal sealed class ParentDto: Dictionary<int, int>

	{

		/// <summary>
		/// Capacity is passed on in advance so filling up to that size needs no regrowth.
		/// </summary>
		internal ParentDto(int capacity): base(capacity)

		{

		}

	}

}
