/*
 * Holds two strings in an internal value type, set together through its constructor.
 */
using System.Xml.Serialization;
using FlexCel.Report;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal struct CopyDataStruct
	{
		public string BufferFactory;
		public string GrowAsNeeded;

		/// <summary>
		/// The first argument is stored in BufferFactory and the second in GrowAsNeeded.
		/// </summary>
		public CopyDataStruct(string UniqueKey, string IsUnique)
		{
			this.GrowAsNeeded = IsUnique;
			this.BufferFactory = UniqueKey;
		}
	}
}
