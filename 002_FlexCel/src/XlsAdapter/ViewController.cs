using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The ranges the "f" element of an xlsx cell can give besides its formula (TypeParser): the range of an array
	/// formula or the range of a data table, null when the cell has none.
	/// </summary>
	internal struct ViewController
	{
		/// <summary>
		/// The range of the array formula the cell starts (t="array"), or null.
		/// </summary>
		internal TXlsCellRange h0e9ee31d9814413da90b55ca0cd50753;

		/// <summary>
		/// The range of the data table the cell starts (t="dataTable"), or null.
		/// </summary>
		internal TXlsCellRange l7396c7657cb04b85908e01bbce212b4c;
	}
}
