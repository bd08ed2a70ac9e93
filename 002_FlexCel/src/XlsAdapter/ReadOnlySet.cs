/*
 * Keeps a List<T> of ConfirmOrder items, with a flag, Virtual, that marks the list as sorted so
 * that lookups can binary-search it. Insertions call the GeoNear hook with the item and its index,
 * and removals call AddRows first, so subclasses can follow membership; both hooks do nothing
 * here. ProcessOne and EmitContainer re-sort only when the flag has been cleared.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Holds a list of objects that don't need implement IXlsObject
    /// </summary>
    internal class ReadOnlySet<T> : DbiModuleInfo where T : ConfirmOrder
    {
        /// <summary>
        /// True while CaretData is known to be sorted; it starts true because an empty list is
        /// sorted.
        /// </summary>
        protected bool Virtual;
        protected List<T> CaretData;

        internal ReadOnlySet()
        {
            Virtual = true;
            CaretData = new List<T>();
        }

        /// <summary>
        /// Appends, reports the new last index to GeoNear, and clears the sorted flag because an
        /// appended item may be out of order.
        /// </summary>
        internal void DelayBind(T ReflectedType)
		{
			CaretData.Add(ReflectedType);

			GeoNear(ReflectedType, IsCompound - 1);
			if (Virtual) 
			{
				Virtual = false;
			}
		}

        internal void ForETag(int TypeAttr, T LogOnType)
		{
			CaretData.Insert(TypeAttr, LogOnType);

			GeoNear(LogOnType, TypeAttr);
		}

		/// <summary>
		/// Replaces the item at AcceptTypes. AddRows sees the old item first if it is non-null,
		/// then GeoNear sees the new one. The slot must already exist, or the list indexer throws.
		/// </summary>
		protected void IsInPartial(T Capabilities, int AcceptTypes)
		{
			if (CaretData[AcceptTypes] != null)
			{
				AddRows(CaretData[AcceptTypes], AcceptTypes);
			}
			CaretData[AcceptTypes] = Capabilities;
			Virtual = false;

			if (Capabilities != null)
			{
				GeoNear(Capabilities, AcceptTypes);
			}
		}

        internal T this[int WaitingForLock]
        {
            get
            {
                return CaretData[WaitingForLock];
            }
            set
            {
                IsInPartial(value, WaitingForLock);
            }
        }

		internal virtual void SansInterface(int RunProjections)
		{
			AddRows(CaretData[RunProjections], RunProjections);

			CaretData.RemoveAt(RunProjections);
		}

		internal virtual void GeoNear(T IsFinal, int IsGranted)
		{
		}

		internal virtual void AddRows(T Throttle, int ConfigLock)
		{
		}

		internal int IsCompound { get { return CaretData.Count; } }

        public virtual void HandleError()
        {
            // Calls AddRows from the last index down to 0 before clearing, so each hook call still
            // finds its item at that index.
            for (int i = IsCompound - 1; i >= 0; i--)
            {
                AddRows(CaretData[i], i);
            }

            CaretData.Clear();
        }
		
		internal virtual void	 BlockCopyChars()
		{	  
			CaretData.Sort();
			Virtual = true;
		}

		internal void	 EmitContainer()
		{
			if (!Virtual)
			{
				BlockCopyChars();
			}
		}

        internal bool ProcessOne(T WebMethod, ref int UriElements)
        {
            if (!Virtual)
            {
                BlockCopyChars();
            }
            // The null comparer makes this search use T's default ordering, as Sort does. On a
            // miss, UriElements becomes the insertion point: searching 6 in [2, 5, 9] returns ~2,
            // giving 2 and false.
            UriElements = CaretData.BinarySearch(0, CaretData.Count, WebMethod, null);
            bool Found = UriElements >= 0;
            if (UriElements < 0) UriElements = ~UriElements;
            return Found;
        }


        protected virtual T EndWritePages(T IsSprite, JValue CommandType)
		{	
			return (T)ConfirmOrder.GetMachine(IsSprite, CommandType);
		}

        internal virtual void OnEveryDay(ReadOnlySet<T> StringB, JValue UserValidator)
		{
			// A source set that shares this CaretData is reported as ErrInternal.
			if (StringB != null && StringB.CaretData == CaretData)
			{
                ParentType.GroupContains(XlsErr.ErrInternal);
			}
			
			if (StringB != null)
			{
				CaretData.Capacity += StringB.IsCompound;
				Virtual = false;
				for (int i = 0; i < StringB.IsCompound; i++)
				{	
					// Each source item is converted by EndWritePages, through
					// ConfirmOrder.GetMachine with UserValidator, before it is appended.
					T NewVal = EndWritePages(StringB[i], UserValidator);
					CaretData.Add(NewVal);
					GeoNear(NewVal, IsCompound - 1);
				}
			}
		}

        /// <summary>
        /// Returns the total size in bytes of all contained objects
        /// </summary>
        internal virtual long SelectKeyword
        {
            get
            {
                // Sums CanProcess1 over the non-null items in an int, which is widened to long
                // only on return.
                int Size = 0;

                for (int i = IsCompound - 1; i >= 0; i--)
                {
                    T RefVal = CaretData[i];

                    if (RefVal != null)
                    {
                        Size += RefVal.CanProcess1();
                    }
                }
                return Size;
            }
        }

		internal virtual long AsBytes
		{
			get
			{
				int BytesLen = 0;

				for (int i = IsCompound - 1; i >= 0; i--)
				{
					T RefVal = CaretData[i];

					if (RefVal != null)
					{
						BytesLen += RefVal.GetMethodName();
					}
				}
				return BytesLen;
			}
		}

        /// <summary>
        /// The count is read once before the loop; ValidateHour runs on each non-null item in index
        /// order.
        /// </summary>
        public virtual void FindOrder(QueueEntry JobType, MyWrapper MisfireTime, int ExitToken)
		{
			for (int i = CaretData.Count, LocalValue = 0; LocalValue < i; LocalValue++)
			{
				T RefVal = CaretData[LocalValue];

				if (RefVal != null)
				{
					RefVal.ValidateHour(JobType, MisfireTime, ExitToken);
				}
			}
		}

        public virtual void VariadicArgs3d(ContextType Issuer, int BlockStack, PosDouble Polygons)
		{
			for (int i = CaretData.Count, LocalValue = 0; LocalValue < i; LocalValue++)
			{
				T RefVal = CaretData[LocalValue];

				if (RefVal != null)
				{
					RefVal.DependsOnMsmq(Issuer, BlockStack, Polygons);
				}
			}
		}
	}
}
