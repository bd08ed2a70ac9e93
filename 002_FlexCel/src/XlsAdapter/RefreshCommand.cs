/*
 * Keeps a list of items and forwards each range or state call to every item in order. Null entries
 * are allowed, and every forwarding loop skips them.
 */
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	#region Xlspbrs
    internal class RefreshCommand<K, T> where K : ConsoleLogger where T : DoExpression<K>
    {
		#region Variables
		private List<T> Payment;
		#endregion

		#region Constructor
		internal RefreshCommand()
		{
			Payment = new List<T>();
		}
		#endregion

		#region Properties
		internal List<T> HandlerName
		{
			get
			{
				return Payment;
			}
		}
		#endregion

		#region Functions
		internal void CreateTextView(TXlsCellRange SubJoinQuery, int RefireCount, int MaxMessageSize, EpochRecordDto IsLiteral)
		{
			for (int i = 0; i < HandlerName.Count; i++)
			{
				T Item = HandlerName[i];
				if (Item == null) continue;

				Item.VisitAttribute(SubJoinQuery, RefireCount, MaxMessageSize, IsLiteral);
			}
		}

		internal void GetAllNames(TXlsCellRange OptionIndex, int TypeHandle, int StringC, EpochRecordDto OnlyFor)
		{
			for (int i = 0; i < HandlerName.Count; i++)
			{
				T Item = HandlerName[i];
				if (Item == null) continue;

				Item.NonJsonPartial(OptionIndex, TypeHandle, StringC, OnlyFor);
			}
		}

        /// <summary>
        /// Appends a copy of each item, made by InitializeNew, to Repository. Null slots are kept
        /// as default(T), so positions still line up with this list. Entries already in Repository
        /// remain in front.
        /// </summary>
        internal virtual void ToArray(RefreshCommand<K, T> Repository, EpochRecordDto TooltipText)
		{
			for (int i = 0; i < Payment.Count; i++)
			{
				Repository.Payment.Add(Payment[i] == null ? default(T) : (T)(object)Payment[i].InitializeNew(TooltipText));
			}
		}

		internal void VerifyState(int IsStarted, int DefaultObject, GsaslContext FooValueBar)
		{
			for (int i = 0; i < HandlerName.Count; i++)
			{
				T Item = HandlerName[i];
				if (Item == null) continue;

				Item.AddConstraints(IsStarted, DefaultObject, FooValueBar);
			}
		}
		#endregion
	}
	#endregion
}
