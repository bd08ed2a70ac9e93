/*
 * Two internal classes are defined here. ReadAllResult is a generic list wrapper that tracks
 * sorting and change flags and passes range notifications on to each item. Layout is a CatchClause
 * subclass holding an optional DestinationBar, LayoutObject, and most of its overrides first call
 * the base implementation and then pass the same call to LayoutObject. Both Layout constructors
 * end with Parse, which hands the instance to Deactivated.Ldflda when that hook is set. When
 * LayoutObject is null, the overrides do only their base work and the properties return defaults.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FormatException=System.FormatException;

namespace FlexCel.XlsAdapter
{
	#region ReadAllResult
	/// <summary>
	/// Only Add clears Sorted, so after InsertSorted the index passed must keep the list in Mark
	/// order for Sorted to stay accurate.
	/// </summary>
	internal class ReadAllResult<T> where T: DoubleOps
		{
		protected List<T> Results;
        /// <summary>
        /// Comparer handed to List.Sort by Sort.
        /// </summary>
        protected IComparer<T> Mark;
		protected bool Sorted;
		/// <summary>
		/// Set by every mutator; nothing in this class clears it.
		/// </summary>
		protected bool WasChanged;

		internal ReadAllResult ()
			{
				Sorted = false;
				Results = new List<T>();
			}

		internal void Add (T obj)
			{
				Results.Add(obj);
				Sorted = false;
				WasChanged = true;
			}

		internal void InsertSorted (int hit, T obj)
			{
				Results.Insert(hit, obj);
				WasChanged = true;
			}

		protected void UpdateItem (T value, int index)
			{
				Results[index] = value;
				WasChanged = true;
			}

		/// <summary>
		/// The setter goes through UpdateItem so that WasChanged is raised.
		/// </summary>
		internal T this [int index]
			{
				get
					{
						return Results[index];
					}
				set
					{
						UpdateItem(value, index);
					}
			}

		internal int Count
			{
				get
					{
						return Results.Count;
					}
			}

		/// <summary>
		/// Passes the same range, deltas and context to each item's Test2Completed, in index order.
		/// </summary>
		internal void Written (TXlsCellRange r, int deltaRow, int deltaCol, EmitContext context, bool ifRteIsAbsMinP)
			{
				for (int i = 0; i < Count; i++)
					{
						this[i].Test2Completed (r, deltaRow, deltaCol, context, ifRteIsAbsMinP);
					}
			}

		/// <summary>
		/// Passes its arguments on unchanged to each item's ChildQuery, in index order.
		/// </summary>
		internal void Inserted (TXlsCellRange range, int deltaRow, int deltaCol, EmitContext context)
			{
				for (int i = 0; i < Count; i++)
					{
						this[i].ChildQuery(range, deltaRow, deltaCol, context);
					}
			}

		/// <summary>
		/// WasChanged is set even when sorting leaves the order as it was.
		/// </summary>
		internal void Sort ()
			{
					Results.Sort(Mark);
					Sorted =true;
					WasChanged = true;
			}

		internal void RemoveAt (int index)
			{
				Results.RemoveAt(index);
				WasChanged = true;
			}

		internal void Remove (T value)
			{
				// Like the other mutators this sets WasChanged when a value is removed; removing a
				// missing value does nothing.
				if (Results.Remove(value)) WasChanged = true;
			}
		}
	#endregion

	#region Layout

	internal class Layout:CatchClause
		{
			
		#region Private Variables
		/// <summary>
		/// May be null; every member below checks for that before using it.
		/// </summary>
		internal DestinationBar LayoutObject;
		#endregion

		#region Constructors

		internal Layout (LeafCmplx128 header, SocketProxy source, TypeRefTable globals, MefHelper stream):base(header, source, globals, stream)
			{
				Parse ();
			}

		private void Parse ()
			{
				if (Deactivated.Ldflda != null)
					{
						Deactivated.Ldflda.SimplePInvoke(this);
					}
			}
	
		/// <summary>
		/// Builds its own header instead of taking one, and resets IsDestroyed to 0 before Parse
		/// runs.
		/// </summary>
		internal Layout (SocketProxy source, TypeRefTable globals, MefHelper stream):base(new LeafCmplx128(0, 0xF011, 0L), source, globals, stream)
		{
			IsDestroyed = 0;
			Parse();
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Each hook on Deactivated runs only when it is non-null, and only after the base check.
		/// </summary>
		internal override void VerifyAccess ()
			{
				base.VerifyAccess();
				if (Deactivated.Ldflda != null){Deactivated.Ldflda.FormatType(this);}
				if (Deactivated.ModeImpl != null){Deactivated.ModeImpl.ReadEndArray(this);}
			}

        protected override DoubleOps ParseOnUnix(int sheetIndex2, int rangesAreaCount, TypeRefTable globals, SocketProxy source, EmitContext context)
            {
            Layout l = (Layout)base.ParseOnUnix(sheetIndex2, rangesAreaCount, globals, source, context);
            l.Parse();
            // The child bar is made from this instance's LayoutObject, then GetLocalized stores it
            // on l, so the later l.LayoutObject calls use that child.
            DestinationBar db = DestinationBar.ForChild(LayoutObject, context);
            db.ShowArguments = 0;
            l.GetLocalized(db, true);
            l.LayoutObject.Inequality(ref globals.References);
            l.RegisterHandlers(sheetIndex2, rangesAreaCount, context);
            return l;
            }

		internal override void SetKeepTemp (EmptyList sheetProperties, CV_special sheetOptions, NodeSeq streams)
			{
				base.SetKeepTemp(sheetProperties, sheetOptions, streams);

				// DeleteLayer is read after the base call, so only growth caused by BuildCache is
				// counted: 5 before and 8 after gives StartAccepting(3), and with no LayoutObject
				// the count passed is 0.
				int deltaId = (int)sheetProperties.DeleteLayer;

				if (LayoutObject != null)
					{
						sheetOptions = AddNewObjPrototype(sheetOptions);
						LayoutObject.BuildCache(sheetProperties, sheetOptions);
					}

				streams.StartAccepting((int)(sheetProperties.DeleteLayer - deltaId));
			}

		/// <summary>
		/// Returns options unchanged unless LayoutObject is a LeafRefSym whose TargetForm is
		/// ListBox.
		/// </summary>
		private CV_special AddNewObjPrototype (CV_special options)
			{
				LeafRefSym sym = LayoutObject as LeafRefSym;
				if (sym != null && sym.TargetForm == TObjectType.ListBox)
					{
						TClientAnchor a = Wanted.OneTime<SafeDictionary>().FindConverter();
						options.MaxQueueSize = a.Cancel2(new HueFixture(1d, 1d, 100, options.ConditionTrue));
						options.UserGuid = true;
					}
				return options;
			}

		/// <summary>
		/// Always sets section to QueryDocument.Section; returns true only if the base CreateDb
		/// succeeds and there is no LayoutObject.
		/// </summary>
		internal override bool LineNumberTest (ref QueryDocument section)
			{
				section = QueryDocument.Section;
				return base.CreateDb() && LayoutObject == null;
			}


        internal override void OnActionUndone(ExcelFile workbook, ref int storagesIndex, ref int instancesIndex, ref int recordId, NodeSeq streams, int delta, int scale)
            {
            base.OnActionUndone(workbook, ref storagesIndex, ref instancesIndex, ref recordId, streams, delta, scale);
            if (LayoutObject != null)
                {
                // Moves instancesIndex forward by the count returned from AddVariable.
                instancesIndex = instancesIndex + (int)LayoutObject.AddVariable(workbook);
                }
            // Overwrites whatever recordId the base call left.
            recordId = 236;
            }

		/// <summary>
		/// Assigns even a null context. References keeps a running maximum: with References 4,
		/// ShowArguments 7 raises it to 7, while 3 leaves it at 4.
		/// </summary>
		internal override void GetLocalized (DestinationBar context, bool notify)
			{
				LayoutObject = context;
				if (LayoutObject != null)
					{
						if (LayoutObject.ShowArguments > Deactivated.References)
							{
								Deactivated.References = LayoutObject.ShowArguments;
							}
						if (Deactivated.ModeImpl != null && context.ParseArray() == QueryDocument.Section)
							{
								Deactivated.ModeImpl.CreateTraceLog(this, notify);
							}
					}
			}

		internal void RegisterHandlers (int sheetIndex2, int rangesAreaCount, EmitContext context)
			{
				if (LayoutObject != null)
					{
						LayoutObject.EventsOfType(sheetIndex2, rangesAreaCount, context);
					}
			}

		internal override void Test2Completed (TXlsCellRange vecCRng, int rangesStart, int delta, EmitContext context, bool changedSource)
			{
				base.Test2Completed (vecCRng, rangesStart, delta, context, changedSource);
				if (LayoutObject != null)
					{
						LayoutObject.Destination(vecCRng, rangesStart, delta, context);
					}
			}

		internal override void ChildQuery (TXlsCellRange vecCRng, int rowHeightInTwips, int deltaRow, EmitContext context)
			{
				base.ChildQuery (vecCRng, rowHeightInTwips, deltaRow, context);

				if (LayoutObject != null)
					{
						LayoutObject.RunWithTimeout(vecCRng, rowHeightInTwips, deltaRow, context);
					}
			}

		/// <summary>
		/// With no LayoutObject the answer defaults to true.
		/// </summary>
		internal override bool AddQueryInput ()
			{
				if (LayoutObject == null)
				{
					return true;
				}
				return LayoutObject.SetPrelight();
			}
		#endregion

		#region Properties
		internal int FormattingTail
		{
			get
				{
					if (LayoutObject == null) {return 0;}
					return LayoutObject.ShowArguments;
				}
		}

		/// <summary>
		/// VAlign and Text act only when LayoutObject is a LeafRefSym; otherwise getters return
		/// false or 0 and setters do nothing.
		/// </summary>
		internal bool VAlign
			{
				get
					{
						LeafRefSym l = LayoutObject as LeafRefSym;
						if (l == null) {return false;}
						return l.GetActiveFrame();
					}
				set
					{
						LeafRefSym l = LayoutObject as LeafRefSym;
						if (l == null) {return;}
						l.SetupInput(value);
					}
			}

		internal int Text
			{
				get
					{
						LeafRefSym l = LayoutObject as LeafRefSym;
						if (l == null) {return 0;}
						return l.GetPrime();
					}
				set
					{
						LeafRefSym l = LayoutObject as LeafRefSym;
						if (l == null) {return;}
						l.GetPoints3(value);
					}
			}
		#endregion
		}
	#endregion
}
