/*
 * Holds per-item values in DissocFn records and groups them by an integer pair in BsonInt32, whose
 * long key comes from CopyStatus.AsNotFound. IsFalse appends a record under a pair, and
 * TestSetWrapped gathers every group in a rectangular block of pairs into a two-dimensional array.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Render
{
	/// <summary>
	/// Every field is readonly and set only in the constructor, whose parameter order differs from
	/// field order: HttpConflict fills IEnumerableOfT and ReadCallCount fills StatePaused.
	/// </summary>
	internal class DissocFn
	{
		#region Variables
		internal readonly int PingTimes;
		internal readonly int ConditionFalse;
		internal readonly int MemberContext;
		internal readonly int DarkGrayBrush;
		internal readonly string CountProperty;
		internal readonly bool RecordsCount;
		internal readonly bool NotExtended;
		internal readonly int ColumnBlob;
		internal readonly TUISize RootKey;
		internal readonly TUIRectangle StatePaused;
		internal readonly TPointF IEnumerableOfT;
		internal readonly string Width;
		internal readonly string ServerLock;
		internal readonly string RevealImage;
		internal readonly int Timeoutable;
		internal readonly THtmlImageFormat CantAutoHide;
		internal readonly string Comments;
		#endregion

		#region Constructors
		
		internal DissocFn(int Overrides, int ExceptionRef, int RotatorParent, int XrdElements, string InvalidScheme, bool XOffset, bool ExamplePrefix, int Redirect, TUISize BestFriend, TPointF HttpConflict, TUIRectangle ReadCallCount, string NonceStrength, string EmployeeId, string WatermarkText, int WriteCount2, THtmlImageFormat Int64Value, string StringC)
		{
			PingTimes = Overrides;
			ConditionFalse = ExceptionRef;
			MemberContext = RotatorParent;
			DarkGrayBrush = XrdElements;
			CountProperty = InvalidScheme;
			RecordsCount = XOffset;
			NotExtended = ExamplePrefix;
			ColumnBlob = Redirect;
			RootKey = BestFriend;
			StatePaused = ReadCallCount;
			IEnumerableOfT = HttpConflict;
			Width = NonceStrength;
			ServerLock = EmployeeId;
			RevealImage = WatermarkText;
			Timeoutable = WriteCount2;
			CantAutoHide = Int64Value;
			Comments = StringC;
		}
		#endregion
	}

	internal class BsonInt32: Dictionary<long, DissocFn[]>
	{
		/// <summary>
		/// Arrays are never grown in place: an append builds a copy one element longer and replaces
		/// the stored array, so arrays handed out earlier keep their old length, and records stay
		/// in insertion order.
		/// </summary>
		public void IsFalse(int AddComments, int UrlCategory, DissocFn GridFS)	
		{
			long Key = CopyStatus.AsNotFound(AddComments, UrlCategory);
				
			DissocFn[] Items;
			if (TryGetValue(Key, out Items)) 
			{
				DissocFn[] NewItems = new DissocFn[Items.Length + 1];
				Array.Copy(Items, 0, NewItems, 0, Items.Length);
				NewItems[Items.Length] = GridFS;
				Items = NewItems;
			}
			else
			{
				Items = new DissocFn[1];
				Items[0] = GridFS;			
			}
				
			this[Key] = Items;
		}

	
		/// <summary>
		/// Cell [i, j] gets the group at (MenuBar + i, OtherId + j), or stays null. The array is
		/// created on the first hit, so finding nothing gives false with Combiner null. E.g. a 2x3
		/// block with a group only at (MenuBar + 1, OtherId) returns true with only [1, 0] set.
		/// </summary>
		public bool TestSetWrapped(int MenuBar, int OtherId, int MemberFinder, int AllowNullItems, out DissocFn[,][] Combiner)	
		{
			Combiner = null;
			for (int i = 0; i < MemberFinder; i++)
			{
				for (int j = 0; j < AllowNullItems; j++)
				{
					DissocFn[] Items;
					if (TryGetValue(CopyStatus.AsNotFound(MenuBar + i, OtherId + j), out Items))
					{ 
						if (Combiner == null) Combiner = new DissocFn[MemberFinder, AllowNullItems][];
						Combiner[i, j] = Items;
					}
				}
			}
			return Combiner != null;
		}
	}
}
