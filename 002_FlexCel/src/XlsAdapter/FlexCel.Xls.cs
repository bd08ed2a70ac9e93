/*
 * Three record types built over the byte data of their base classes. BrowserContext exposes nine
 * integers, read and written at positions 0 to 16 in steps of 2 through ParseGlobal and
 * Substitute6. BsonValue has no setters; it reads four longs at positions 0, 4, 8 and 12 and two
 * integers at 16 and 18. Actions keeps a string encoded by BackingField in PairSplitter. It
 * registers itself on the objects passed to BuildTrie and ResetFloatMode.
 */
using FlexCel.Core;
#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	#region Private Classes

	internal class BrowserContext:NLogEvent
	{
		#region Constructors
		internal BrowserContext(int AgeSpecified, byte[] Supported):base(AgeSpecified, Supported){}
		#endregion

		#region Properties


		internal int MapPath
		{
			get {return ParseGlobal(0);}
			set	{Substitute6(0,value);}
		}

		internal int ExprClassName
		{
			get {return ParseGlobal(2);}
			set	{Substitute6(2,value);}
		}

		internal int Succeeded
		{
			get {return ParseGlobal(4);}
			set	{Substitute6(4,value);}
		}

		internal int Easting
		{
			get {return ParseGlobal(6);}
			set	{Substitute6(6,value);}
		}

		internal int Magenta
		{
			get {return ParseGlobal(8);}
			set	{Substitute6(8,value);}
		}

		internal int CanExecute
		{
			get {return ParseGlobal(10);}
			set	{Substitute6(10,value);}
		}

		internal int TextContent
		{
			get {return ParseGlobal(12);}
			set	{Substitute6(12,value);}
		}

		internal int Something
		{
			get {return ParseGlobal(14);}
			set	{Substitute6(14,value);}
		}

		internal int AddedItems
		{
			get {return ParseGlobal(16);}
			set	{Substitute6(16,value);}
		}


		#endregion
	} 

	internal class BsonValue:NLogEvent
	{
		#region Constructors
		internal BsonValue(int ShouldReset, byte[] Balance):base(ShouldReset, Balance){}
		#endregion

		#region Properties



		internal long RequestedSeats
		{
			get {return RouteInputsAre(0);}
		}

		internal long EllipseOffset
		{
			get {return RouteInputsAre(4);}
		}

		internal long ResponseLength
		{
			get {return RouteInputsAre(8);}
		}

		internal long FalseExpr
		{
			get {return RouteInputsAre(12);}
		}

		internal int AsGuid
		{
			get {return ParseGlobal(16);}
		}

		internal int DateTimeN
		{
			get {return ParseGlobal(18);}
		}
		#endregion
	} 

	internal class Actions: ConverterBase
	{
		#region Constructors
		internal Actions(int DownloadPath, byte[] Resident):base(DownloadPath, Resident){}

		/// <summary>
		/// Builds an empty record with 442, then replaces PairSplitter with the BackingField
		/// encoding of Certificate, sized by GetPluralizer and written from index 0.
		/// </summary>
		internal Actions(string Certificate): base(442, new byte[]{})
			{
			BackingField ms = new BackingField(SimpleSegment.Tparam, Certificate, (TRTFRun[])null, false);
			PairSplitter = new byte[ms.GetPluralizer()];
			ms.Test2x2x1(PairSplitter,0);
			}

		#endregion

		#region Properties
		internal string NumberReturned
			{
			get
				{
				int Parsed = 0;
				ConverterBase Rider = this;
				// Decodes from this record's own data through a BackingField over this, starting
				// with Parsed at 0; the result is OrderUpdated.
				BackingField ms = new BackingField(SimpleSegment.Tparam, ref Rider, ref Parsed);
				return ms.OrderUpdated;
				}
			set
				{
				// Uses the same encoding as the string constructor, so each assignment replaces
				// PairSplitter with a new array.
				BackingField ms = new BackingField(SimpleSegment.Tparam, value, (TRTFRun[])null, false);
				PairSplitter = new byte[ms.GetPluralizer()];
				ms.Test2x2x1(PairSplitter,0);
				}
			}    
		#endregion

		internal override void BuildTrie(ActionCall AsBsonNull, HttpStatusCode BookName, EmbossData AuthorAge, ref EmittedStream TagCacheData)
			{
			AsBsonNull.ThreadRand = this;
			}

		internal override void ResetFloatMode(SparkleInvite IsRetryable, FakeInputModel KeysAsRegexs)
			{
			IsRetryable.OnComplete = this;
			}
		}
	#endregion
}
