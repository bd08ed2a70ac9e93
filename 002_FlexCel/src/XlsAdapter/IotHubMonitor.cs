/*
 * Keeps an ordered list of BsonConstants and passes each operation on to every item in list order.
 * Most methods forward to the item method with the matching role. GetNextBatch stops at the first
 * item that reports true.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	[System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Reviewed. Class is private.")]
	internal class IotHubMonitor
	{
		/// <summary>
		/// Ordered store behind the indexer and RequestID; the reference is fixed but its contents
		/// change.
		/// </summary>
		protected readonly List<BsonConstants> Barrier;

		#region Constructors
		internal IotHubMonitor()
		{
			Barrier = new List<BsonConstants>();
		}
		#endregion

		internal void InsertItem(BsonConstants constant)
		{
			Barrier.Add(constant);
		}

		internal void GetUsedFields(BsonConstants constant)
		{
			// Removes only the first matching occurrence; an item not in the list is ignored.
			Barrier.Remove(constant);
		}

		protected void GetModule(BsonConstants constant, int index)
		{
			Barrier[index] = constant;
		}

		internal BsonConstants this[int index]
		{
			get { return Barrier[index]; }
			// Writes go through GetModule; an index outside 0..Count-1 throws
			// ArgumentOutOfRangeException.
			set { GetModule(value, index); }
		}

		internal int RequestID { get { return Barrier.Count; } }

		internal void SendError()
		{
			// RequestID is read on every pass, so each loop uses the current count.
			for (int i = 0; i < RequestID; i++)
			{
				this[i].NoEvents3();
			}
		}

		internal void Overflow(int row, int col, FooLayout context)
		{
			for (int i = 0; i < RequestID; i++)
			{
				this[i].HasBodyData(row, col, context);
			}
		}

		internal void TestException(TXlsCellRange cellRange, int tokenNum, int tokenKeyword, FooLayout context)
		{
			for (int i = 0; i < RequestID; i++)
			{
				this[i].SetShowCmd(cellRange, tokenNum, tokenKeyword, context);
			}
		}

		internal void VisitSpan(TXlsCellRange cellRange, int localRow, int localCol, FooLayout context)
		{
			for (int i = 0; i < RequestID; i++)
			{
				this[i].FindToken(cellRange, localRow, localCol, context);
			}
		}

		internal void SaveAs(string tokenString, string tokenValue)
		{
			for (int i = 0; i < RequestID; i++)
			{
				this[i].GetExtensions(tokenString, tokenValue);
			}
		}

		internal void AddSingle(FooLayout tokenH)
		{
			for (int i = 0; i < RequestID; i++)
			{
				this[i].IsSpecial(tokenH);
			}
		}

		internal bool GetNextBatch()
		{
			// Returns true as soon as one item's TestHourShift does, and later items are not
			// checked; an empty list gives false.
			for (int i = 0; i < RequestID; i++)
			{
				if (this[i].TestHourShift()) return true;
			}
			return false;
		}

		internal void StartSSH(ActionEndpoint rowColInfo)
		{
			for (int i = 0; i < RequestID; i++)
			{
				this[i].CompareBinding(rowColInfo);
			}
		}
	}

}
