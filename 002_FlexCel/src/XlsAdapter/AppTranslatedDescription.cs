/*
 * Holds three cooperating parts of the spreadsheet adapter. LogWriter derives a fixed-length key
 * by hashing the password under two different pad bytes and concatenating the results. VBParser
 * keeps a deduplicated list of border values: a dictionary maps each value to its canonical index,
 * and RefCounts tracks how many users share each slot, so edits either change a slot in place or
 * move the user to another slot. ReliefEffect holds a list of OutlookService objects and forwards
 * range, rename and read operations to each non-null one. Each OutlookService in turn forwards to
 * its own children and can write itself out or clone itself together with its children.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region LogWriter
	internal class LogWriter: FancyReader
	{

		internal static readonly byte[] DarkGreen = new byte[4];

		/// <summary>
		/// Sets the inherited parameters: BarWaiter is the key length in bytes that AwaitResult
		/// produces.
		/// </summary>
		public LogWriter(byte[] Data, int Id): base(false)
		{
			ToDoTask = 0xC350;
			BarWaiter = 16;
			FieldDef = Id;
			ReconnInfo = Data;
		}

		override protected byte[] IsInvocable(System.Security.Cryptography.HashAlgorithm hash, byte[] derivedHash)
		{
			return new byte[16];
		}

		/// <summary>
		/// Fills K with the hash from the first pad, then continues with the hash from the second.
		/// When the first hash is at least BarWaiter bytes long, K is just its prefix and the
		/// second hash contributes nothing.
		/// </summary>
		override protected byte[] AwaitResult(System.Security.Cryptography.HashAlgorithm hash, byte[] derivedHash)
		{
			int size = BarWaiter;
			byte[] ik = IsHexDigit(hash, derivedHash, 0x36);
			byte[] ok = IsHexDigit(hash, derivedHash, 0x5C);

			byte[] K = new byte[size];

			for (int i = 0; i < K.Length; i++)
			{
				if (i < ik.Length) { K[i] = ik[i]; }
				else { K[i] = ok[i - ik.Length]; }
			}

			return K;
		}

		/// <summary>
		/// Builds a 64-byte block of the pad byte and XORs the password into its start before
		/// hashing. A password longer than 64 bytes throws IndexOutOfRangeException.
		/// </summary>
		private static byte[] IsHexDigit(System.Security.Cryptography.HashAlgorithm _hash, byte[] _pbPassword, byte _pad)
		{
			int size = _pbPassword.Length;
			byte[] pad = new byte[64];

			for (int i = 0; i < pad.Length; i++)
			{
				pad[i] = _pad;
			}

			for (int i = 0; i < size; i++)
			{
				pad[i] = (byte)(pad[i] ^ _pbPassword[i]);
			}
		
			return _hash.ComputeHash(pad);
		}

		public override void ToNullableType(long value)
		{
		}



	}
	#endregion




	#region VBParser
	/// <summary>
	/// Each value appears once in ItemIndex, but Items may hold equal values at several indexes.
	/// ReadTypeInfo merges such duplicates back to the indexed one.
	/// </summary>
	internal class VBParser
	{

		private readonly DockObject RefCounts;

		private readonly List<TFlxBorders> Items;
		private readonly Dictionary<TFlxBorders , int> ItemIndex;

		internal VBParser()
		{
			Items = new List<TFlxBorders>();
			ItemIndex = new Dictionary<TFlxBorders, int>();
			RefCounts = new DockObject() ;
		}

		/// <summary>
		/// Returns the index the caller should use from now on. A slot with one or zero users is
		/// overwritten in place. A shared slot is left alone, and newValue is looked up or appended
		/// instead.
		/// </summary>
		internal int ArrangeCore(int index, TFlxBorders newValue)
		{
			if (RefCounts[index] <= 1)
			{
				int owner;
				// The dictionary entry moves to newValue only if this slot owned it; otherwise
				// another slot still represents the old value.
				if (ItemIndex.TryGetValue(Items[index], out owner) && owner == index)
				{
					ItemIndex.Remove(Items[index]);
					ItemIndex[newValue] = index;
				}
				
				Items[index] = newValue;

				RefCounts[index] = 1;
				return index;
			}
			
			int Res = ToLineRange(newValue);
			// The old slot loses a user only when the caller actually moves to another slot.
			if (Res != index) RefCounts[index]--;

			return Res;
		}

		internal TFlxBorders this[int index]
		{
			get 
			{
				return Items[index];
			}
		}

		public int SocketTimeout
		{
			get
			{
				return Items.Count;
			}
		}

		public void AddPaintBrush(TFlxBorders value)
		{
			Items.Add(value);
			// Stores the caller's object without cloning and points the dictionary at the new last
			// index.
			ItemIndex[value] = Items.Count - 1;
			RefCounts.Add(1);
		}


		/// <summary>
		/// Finds or appends a value and counts one more user of it.
		/// </summary>
		public int ToLineRange(TFlxBorders value)
		{
			int res;
			if (ItemIndex.TryGetValue(value, out res))
			{
				RefCounts[res]++;
				return res;
			}

			// Stores a clone, so later changes by the caller to its own object cannot alter a
			// stored key.
			TFlxBorders newf = (TFlxBorders)value.Clone();
			Items.Add(newf);
			ItemIndex[newf] = Items.Count - 1;
			RefCounts.Add(1);

			return Items.Count - 1;
		}

		/// <summary>
		/// Index 0 and below are returned unchanged. For example, if slots 3 and 5 hold equal
		/// values and the dictionary maps to 3, calling this with 5 moves one user from 5 to 3 and
		/// returns 3.
		/// </summary>
		internal int ReadTypeInfo(int index)
		{
			if (index <= 0) return index;

			TFlxBorders ToOptimize = Items[index];


			int idx;
			if(ItemIndex.TryGetValue(ToOptimize, out idx) && idx != index)
			{
				if (RefCounts[index] > 0)
				{
					RefCounts[index]--;
				}

				RefCounts[idx]++;

				return idx;
			}

			return index;
		}

		
	}
	#endregion

	#region ReliefEffect
	internal class ReliefEffect<K, T>
		where T: OutlookService<K>
		where K: ModuleSecurity
	{
		private readonly List <T> FList;

		internal ReliefEffect()
		{
			FList = new List<T>();
		}

		internal List <T> IgnoredIfNull
		{
			get {return FList;}
		}

		/// <summary>
		/// This method and the other forwarding methods below skip null entries.
		/// </summary>
		internal void TestOrNull(TXlsCellRange CellRange, int RowCount, int ColCount, TwistEffect SheetInfo)
		{
			for (int I = 0; I < IgnoredIfNull.Count; I++)
			{
				T ca = IgnoredIfNull[I];
				if (ca != null) ca.TestAllTypes(CellRange, RowCount, ColCount, SheetInfo);
			}
		}

		internal void Attach(TXlsCellRange CellRange, int RowCount, int ColCount, TwistEffect SheetInfo)
		{
			for (int I = 0; I < IgnoredIfNull.Count; I++)
			{
				T ca = IgnoredIfNull[I];
				if (ca != null) ca.CopyTo(CellRange, RowCount, ColCount, SheetInfo);
			}
		}

		internal void OnClear(string OldName, string NewName)
		{
			for (int I = 0; I < IgnoredIfNull.Count; I++)
			{
				T ca = IgnoredIfNull[I];
				if (ca != null) ca.ThankYou(OldName, NewName);
			}
		}

		/// <summary>
		/// Appends deep copies to Target and keeps null entries as nulls, so positions in Target
		/// match this list.
		/// </summary>
		internal virtual void RelativeUrls(ReliefEffect<K, T> Target, TwistEffect SheetInfo)
		{
			for (int i = 0; i < FList.Count; i++)
			{
				Target.FList.Add(FList[i] == null ? default(T) : (T)FList[i].GenerateClass(SheetInfo));
			}
		}

		internal void GetDetail(int Value1, int Value2, LATextReader Reader)
		{
			for (int I = 0; I < IgnoredIfNull.Count; I++)
			{
				T ca = IgnoredIfNull[I];
				if (ca != null) ca.GetImageUrl(Value1, Value2, Reader);
			}			
		}
	}
	#endregion


	#region OutlookService
	internal abstract class OutlookService<T>
		where T: ModuleSecurity
	{
		private TLookupMatchMode[] FAttributes;
		protected List <T> RawChunkBulk;
		internal abstract  long TestMember{get;}
 
		internal abstract OutlookService<T> Repeat1();

		protected OutlookService()
		{
			RawChunkBulk = new List<T>();
		}

		/// <summary>
		/// The id, invalid, refreshOnLoad and upgradeOnRefresh attributes are dropped, so they are
		/// written only from current state. When Invalid is set, invalid="true" is put first.
		/// </summary>
		protected void ReadDocument(AuthorityFake Reader, bool Invalid)
		{
			List<TLookupMatchMode> Res = new List<TLookupMatchMode>();

			if (Invalid)
			{
				Res.Add(new TLookupMatchMode("", "invalid", "true", ""));
			}

			foreach (TLookupMatchMode att in Reader.CallReadValue())
			{
				if (att.DefinesDescr == "id" || att.DefinesDescr == "invalid" || att.DefinesDescr == "refreshOnLoad" || att.DefinesDescr == "upgradeOnRefresh")
					continue;

				Res.Add(att);
			}

			FAttributes = Res.ToArray();
		}

		/// <summary>
		/// Writes nothing unless ReadDocument has run. Namespace declarations are skipped, and
		/// cacheId is written from TestMember instead of the stored value. Children are written
		/// before the element is closed with ParseComment.
		/// </summary>
		internal void IdsAre(BsonHelper Writer, string ElementName, bool Refresh)
		{
			if (FAttributes == null) return;

			Writer.GetJMCStatus(ElementName, true);
			foreach (TLookupMatchMode att in FAttributes)
			{
				if (att.YubicoPanel == "http://www.w3.org/2000/xmlns/") continue;
				if (att.DefinesDescr == "cacheId") Writer.MakeUop("cacheId", TestMember);
				else Writer.CustomMarshal2(att.LogOut, att.YubicoPanel, att.DefinesDescr, att.InsertUtil);
			}

			if (Refresh)
			{
				Writer.Given1("refreshOnLoad", true);
				Writer.Given1("upgradeOnRefresh", true);
			}

			foreach (T ca in RawChunkBulk)
			{
				ca.GetMethodsImpl(Writer);
			}

			Writer.ParseComment();
		}

		internal void TestAllTypes(TXlsCellRange CellRange, int RowCount, int ColCount, TwistEffect SheetInfo)
		{
			for (int I = 0; I < RawChunkBulk.Count; I++)
			{
				T ca = RawChunkBulk[I];
				if (ca != null) ca.CreateSubList(CellRange, RowCount, ColCount, SheetInfo);
			}
		}

		internal void CopyTo(TXlsCellRange CellRange, int RowCount, int ColCount, TwistEffect SheetInfo)
		{
			for (int I = 0; I < RawChunkBulk.Count; I++)
			{
				T ca = RawChunkBulk[I];
				if (ca != null) ca.GetBlobRequest(CellRange, RowCount, ColCount, SheetInfo);
			}
		}

		internal void ThankYou(string OldName, string NewName)
		{
			for (int I = 0; I < RawChunkBulk.Count; I++)
			{
				T ca = RawChunkBulk[I];
				if (ca != null) ca.AssignAliases(OldName, NewName);
			}
		}

		internal void GetImageUrl(int Value1, int Value2, LATextReader Reader)
		{
			for (int I = 0; I < RawChunkBulk.Count; I++)
			{
				T ca = RawChunkBulk[I];
				if (ca != null) ca.TestConversion(Value1, Value2, Reader);
			}
		}


		/// <summary>
		/// Repeat1 supplies an empty instance of the concrete type. Children are copied through
		/// AdHocHandler.KeyDown, so every non-null child must be an AdHocHandler. Null children are
		/// dropped rather than kept. The attribute entries are copied into a new array.
		/// </summary>
		internal virtual OutlookService<T> GenerateClass(TwistEffect SheetInfo)
		{
			OutlookService<T> newR = Repeat1();
			for (int i = 0; i<RawChunkBulk.Count; i++)
			{
				T ca = RawChunkBulk[i];
				if (ca != null)newR.RawChunkBulk.Add((T)(object)AdHocHandler.KeyDown((AdHocHandler)ca, SheetInfo));
			}

			if (FAttributes != null)
			{
				newR.FAttributes = new TLookupMatchMode[FAttributes.Length];
				for (int i = 0; i < FAttributes.Length; i++)
				{
					newR.FAttributes[i] = FAttributes[i];
				}
				
			}

			return newR;
		}
	}
	#endregion

}
