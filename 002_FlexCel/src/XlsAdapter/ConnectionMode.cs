/*
 * Reads and writes three integer fields at positions 0, 2 and 4 of the record data through the
 * base class's ToEntry and LengthShouldBe helpers.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ConnectionMode: HsvColor
	{
		#region Constructors
		internal ConnectionMode(int Spaces, byte[] FullJobName, MongoGridFS QuotedName) : base(Spaces, FullJobName, QuotedName)
		{
		}
		#endregion

		#region Internal Properties
		internal int LoginLabel
		{
			get {return ToEntry(0);}
			set {LengthShouldBe(0, value);}
		}

		internal int FakeEvents
		{
			get {return ToEntry(2);}
			set {LengthShouldBe(2, value);}
		}

		internal int UpdateObject
		{
			get {return ToEntry(4);}
			set {LengthShouldBe(4, value);}
		}
		#endregion
	}

}
