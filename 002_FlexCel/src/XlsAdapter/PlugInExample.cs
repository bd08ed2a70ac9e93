/*
 * Wraps a list of records with hooks that derived classes override: GetTimeout runs with the item
 * and its index after it is stored, and GetHitPoint runs before an item is removed or overwritten.
 * ContextName records whether the list is known to be sorted; appends and replacements clear it,
 * and lookups sort lazily before a binary search. Size totals and the two forwarding methods skip
 * null entries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A list of records that can be kept sorted.<br/>
	/// Derived classes are notified when items are added or removed.
	/// </summary>
	internal class PlugInExample<T> : Redirectable where T: FakeModel
	{
		/// <summary>
		/// True while the list is known to be sorted; an empty list counts as sorted.
		/// </summary>
		protected bool ContextName;

		List<T> Struct;

		#region Public Methods
		internal PlugInExample()
		{
			ContextName = true;
			Struct=new List<T>();
		}
		#endregion

		#region Internal Functions
		internal void WasObserved(T TopFrames)
		{

			Struct.Add(TopFrames);
			GetTimeout(TopFrames, NotMapped2 - 1);

			if (ContextName) ContextName = false;
		}

		internal void ToggleOption(int FieldOfView, T DivisibleBy)
		{
			Struct.Insert(FieldOfView, DivisibleBy);
			GetTimeout(DivisibleBy, FieldOfView);
		}

		/// <summary>
		/// The old item is notified before it is overwritten, and a null replacement gets no add
		/// notification.
		/// </summary>
		protected void AddAll(T ConnectTimeout, int CurrentVal)
		{
			if (Struct[CurrentVal]!=null)
				GetHitPoint(Struct[CurrentVal], CurrentVal);

			Struct[CurrentVal] = ConnectTimeout;
			ContextName = false;
			if (ConnectTimeout != null)  GetTimeout(ConnectTimeout, CurrentVal);
		}

		internal T this[int AllowedMethods]
		{
			get
			{
				return Struct[AllowedMethods];
			}
			set
			{
				AddAll(value, AllowedMethods);
			}
		}

		internal virtual void CreateComboBox(int MaxLevel)
		{
            GetHitPoint(Struct[MaxLevel], MaxLevel);
			Struct.RemoveAt(MaxLevel);
		}

        internal virtual void GetTimeout(T InterfaceName, int PostComments)
        {
        }
        
        internal virtual void GetHitPoint(T MailAddress, int ResetPeriod)
        {
        }

		internal int NotMapped2
		{
			get
			{
				return Struct.Count;
			}
		}

        /// <summary>
        /// Notifies every item, from the last index down, before emptying the list.
        /// </summary>
        public virtual void DrawImageTop()
        {
            for (int i = NotMapped2 - 1; i >= 0; i--)
            {
                GetHitPoint(Struct[i], i);
            }
            Struct.Clear();
        }
        #endregion

		#region Virtual Members
		/// <summary>
		/// Sorts with the items' default ordering, which requires T to be comparable.
		/// </summary>
		internal virtual void ItemEqual2()
		{
			Struct.Sort();
			ContextName = true;
		}
		#endregion

		#region Count Based functions

		internal void TestFreeze()
		{
			if (!ContextName) ItemEqual2(); 
		}

		/// <summary>
		/// Returns whether the item is found; ReadCallCount gets its index or the insertion point,
		/// as in -3 becoming 2 through the complement.
		/// </summary>
		internal bool TriggerFired(T RotatorParent, ref int ReadCallCount)
		{
			if (!ContextName) ItemEqual2(); 
			ReadCallCount = Struct.BinarySearch(0, Struct.Count, RotatorParent, null);
			bool Result = ReadCallCount >= 0;
			if (ReadCallCount < 0) ReadCallCount = ~ReadCallCount;

			return Result;
		}
		#endregion


		#region Copy
		protected virtual T BatchAsync(T RealmUrl, SetContentType PostField)
		{
			return (T)FakeModel.ValidateString(RealmUrl, PostField);
		}
		internal virtual void EndingWith(PlugInExample<T> ResponseNonce, SetContentType CausesDirty)
		{
			// Copying a list into itself is reported as an internal error, because the loop
			// rereads the source count and each add would raise it.
			if (ResponseNonce != null && ResponseNonce.Struct == Struct) GenericWriter.AddRepository(XlsErr.ErrInternal);
			if (ResponseNonce != null) 
			{
				// Reserves room for all the copies up front.
				Struct.Capacity += ResponseNonce.NotMapped2;
				for (int i = 0; i < ResponseNonce.NotMapped2; i++)
				{
					T NewVal= BatchAsync(ResponseNonce[i], CausesDirty);
					Struct.Add(NewVal);
					ContextName = false;
					// The index passed is the new index in this list.
					GetTimeout(NewVal, NotMapped2 - 1);
				}
			}
		}
		#endregion

		#region Size
		/// <summary>
		/// Sums GetNewOffset over non-null items in an int before widening the total to long;
		/// SavePalette does the same with AddQueryInput.
		/// </summary>
		internal virtual long UseXmlEncoding
		{
			get
			{
				int Total = 0;

				for (int i = NotMapped2 - 1; i >= 0; i--)
				{
					T Ob = Struct[i];
					if (Ob != null)
						Total += Ob.GetNewOffset();
				}
				return Total;
			}
		}

		internal virtual long SavePalette
		{
			get
			{
				int Total=0;
				
				for (int i = NotMapped2 - 1; i >= 0; i--)
				{
					T Ob = Struct[i];
					if (Ob != null)

						Total += Ob.AddQueryInput();
				}
				return Total;
			}
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Forwards the arguments to every non-null item in list order; NullLoggerTest does the
		/// same with DoBuildToolBar.
		/// </summary>
		public virtual void ParseOnUnix(Consts IsThis, RunStrategy AllStreams, int SharedSet)
		{
			int count = Struct.Count;

			for (int i = 0; i < count; i++)
			{
				T Str = Struct[i];
				if (Str != null)
					Str.CreateAllman(IsThis, AllStreams, SharedSet);
			}
		}

		public virtual void NullLoggerTest(WithSym32 DbAccessor, int BarValue2, PathIsEmpty ToolToolBar)
		{
			int count = Struct.Count;

			for (int i = 0; i < count; i++)
			{
				T Str = Struct[i];
				if (Str != null)
					Str.DoBuildToolBar(DbAccessor, BarValue2, ToolToolBar);
			}
		}

		
		#endregion

	}
}
