/*
 * Groups a 16-bit unsigned number with two ImageService values.
 */
using System;



namespace FlexCel.Pdf
{
	internal struct AdapterBase
	{

		public UInt16 EventC;

		public ImageService FirstToSecond;

		public ImageService LogFile;
	}
}
