/*
 * Keeps a list of SearchPane items and passes calls on to each one. ReadDecimal, TestMapMember and
 * StopEditing send their arguments unchanged to the matching method on every non-null item.
 * IsJsonType copies the items into another mapping through NewDate.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class MemberMapping<K, T> where K: PackerEncoding where T: SearchPane<K>
	{
		/// <summary>
		/// FailCounter returns this same list, so callers that add or remove through FailCounter
		/// change the mapping itself.
		/// </summary>
		private List<T> DbType;

		#region Constructors
		internal MemberMapping()
		{
			DbType = new List<T>();
		}

        #endregion

		#region Publics

		internal List<T> FailCounter
		{
			get { return DbType; }
		}

		/// <summary>
		/// Null entries are skipped, and the same rule holds in TestMapMember and StopEditing.
		/// </summary>
		internal void ReadDecimal(TXlsCellRange PublishedDate, int RequestMessage, int Altitude, Birthdate FalseBool)
		{
			for (int i = 0; i < FailCounter.Count; i++)
			{
				T Item = FailCounter[i];

				if (Item != null)
				{
					Item.Forward3(PublishedDate, RequestMessage, Altitude, FalseBool);
				}
			}
		}

		internal void TestMapMember(TXlsCellRange BytesCopied, int Value5, int TheInt1, Birthdate EndRegexType)
		{
			for (int i = 0; i < FailCounter.Count; i++)
			{
				T Item = FailCounter[i];

				if (Item != null)
				{
					Item.GetTypedValue(BytesCopied, Value5, TheInt1, EndRegexType);
				}
			}
		}

		/// <summary>
		/// Adds to the end of RequestCountry's list and does not clear it first. Null slots are
		/// kept as default(T), so a copied item keeps its index. For example, [a, null, b] becomes
		/// [a', null, b'].
		/// </summary>
		internal virtual void IsJsonType(MemberMapping<K, T> RequestCountry, Birthdate Referer)
		{
			for (int i = 0; i < DbType.Count; i++)
			{
				RequestCountry.DbType.Add(DbType[i] == null ? default(T) : (T)DbType[i].NewDate(Referer));
			}
		}

		internal void StopEditing(int FileSummaries, int JumpOrigins, SubSubSubDest NameChanged)
		{
			for (int i = 0; i < FailCounter.Count; i++)
			{
				T Item = FailCounter[i];

				if (Item != null)
				{
					Item.TryAction(FileSummaries, JumpOrigins, NameChanged);
				}
			}

		}
        #endregion
    }
}
