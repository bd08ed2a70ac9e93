/*
 * Declares a value struct holding a jagged integer array and an OpenIdTextBox array; both fields
 * are null until assigned.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal struct ConnectionMode
	{
		public int[][] TheHttpContext;
		public OpenIdTextBox[] SampleData;
	}
}
