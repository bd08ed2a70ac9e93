/*
 * Wraps a List<T> of TracedNode items with change tracking. Every mutating call except
 * CanExecuteUndo sets RemoteAddress. TokenExpired is set by WriteObjectId after sorting with
 * NextLine and cleared by GetStatistics appends. CreateOne and SendAssertion pass the same range,
 * offsets and sheet info to each item in list order.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

#pragma warning disable 1591


namespace FlexCel.XlsAdapter
{
	 internal class ConnectionMode<T>   where T: TracedNode {
		protected List<T> Exclamation;

		protected IComparer<T> NextLine;
		protected bool TokenExpired;
		protected bool RemoteAddress;

		internal ConnectionMode () {
			TokenExpired = false;
			Exclamation = new List<T> ();
		}

		internal void GetStatistics (T item) {
			Exclamation.Add (item);
			TokenExpired = false;
			RemoteAddress = true;
		}

		internal void ReadFixedArg (int index, T item) {
			// Inserting leaves TokenExpired as it was, unlike appending through GetStatistics.
			Exclamation.Insert (index, item);
			RemoteAddress = true;
		}

		protected void DoCompare (T item, int index) {
			Exclamation [index] = item;
			RemoteAddress = true;
		}

		internal T this [int index] {
			get {
				return Exclamation [index];
			}
			set {
				DoCompare (value, index);
			}
		}

		internal int TextForeground {
			get {
				return Exclamation.Count;
			}
		}

		internal void CreateOne (TXlsCellRange cellRange, int rowOffset, int columnOffset, UnfocusEffect sheetInfo, bool flag) {
			for (int i = 0; i < TextForeground; i++) {
				T item = this [i];
				item.ParseValuePair (cellRange, rowOffset, columnOffset, sheetInfo, flag);
			}
		}

		internal void SendAssertion (TXlsCellRange cellRange, int rowOffset, int columnOffset, UnfocusEffect sheetInfo) {
			for (int i = 0; i < TextForeground; i++) {
				T item = this [i];
				item.ConvertField (cellRange, rowOffset, columnOffset, sheetInfo);
			}
		}

		internal void WriteObjectId () {
			// NextLine is not assigned in this class; when it is null, List.Sort uses the default
			// comparer for T.
			Exclamation.Sort (NextLine);
			TokenExpired = true;
			RemoteAddress = true;
		}

		internal void ReadBsonType (int index) {
			Exclamation.RemoveAt (index);
			RemoteAddress = true;
		}

		internal void CanExecuteUndo (T item) {
			Exclamation.Remove (item);
		}
	}
}
