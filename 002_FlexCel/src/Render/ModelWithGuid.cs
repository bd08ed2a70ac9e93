/*
 * Maps each cell, keyed by EventLogTarget.TestAsDouble of its row and column, to every
 * MvxTraceTrace recorded for it. Callers can then pull these out for a rectangular block of cells.
 */
using System; using System.Collections.Generic; using System.Text; using System.IO; using FlexCel.Core; using System.Reflection; using System.Drawing;using System.Drawing.Drawing2D; using System.Linq; using System.Linq.Expressions; using System.Diagnostics; using System.Drawing.Imaging; using System.Runtime.InteropServices; namespace FlexCel.Render { 
		internal class ModelWithGuid : Dictionary<long, MvxTraceTrace[]>
		{
				public void ArrayFor(int ObjectName, int HttpOnly, MvxTraceTrace XriResolver)
				{
						long k = EventLogTarget.TestAsDouble(ObjectName, HttpOnly);
						MvxTraceTrace[] arr;
						if (TryGetValue(k, out arr))
						{
								// Appending builds a new array one element longer, so arrays that
								// ParseDateIso returned earlier keep their old contents.
								MvxTraceTrace[] arr2 = new MvxTraceTrace[arr.Length + 1];
								Array.Copy(arr, 0, arr2, 0, arr.Length);
								arr2[arr.Length] = XriResolver;
								arr = arr2;
						}
						else
						{
								arr = new MvxTraceTrace[1];
								arr[0] = XriResolver;
						}
						this[k] = arr;
				}
				/// <summary>
				/// Fills a LastRecord by Downloadurl grid starting at (FirstRecord, Indexes). The
				/// grid is allocated only on the first hit, so it stays null and the result is
				/// false when no cell matches or either count is zero or less.
				/// </summary>
				public bool ParseDateIso(int FirstRecord, int Indexes, int LastRecord, int Downloadurl, out MvxTraceTrace[,][] HasError)
				{
						HasError = null;
						for (int i = 0; i < LastRecord; i++) for (int j = 0; j < Downloadurl; j++)
									{
											MvxTraceTrace[] arr;
											if (TryGetValue(EventLogTarget.TestAsDouble(FirstRecord + i, Indexes + j), out arr))
											{
													if (HasError == null) HasError = new MvxTraceTrace[LastRecord, Downloadurl][];
													HasError[i, j] = arr;
											}
									}
						return HasError != null;
				}
		}
}
