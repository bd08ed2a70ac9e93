/*
 * Indexes the workbook's user-defined named ranges by their anchor cell. AsComplete groups every
 * non-built-in name that belongs to a sheet under an EvalFlags key made of sheet index, top row
 * and left column.
 */
using System; using System.Collections.Generic; using System.Text; using System.IO; using FlexCel.Core; using System.Reflection; using System.Drawing;using System.Drawing.Drawing2D; using System.Linq; using System.Linq.Expressions; using System.Diagnostics; using System.Drawing.Imaging; using System.Runtime.InteropServices; namespace FlexCel.Render { 
		internal class OpenCommand : Dictionary<EvalFlags, TXlsNamedRange[]>
		{
				internal void AsComplete(ExcelFile NoDefaultValue)
				{
						// Iterating from the last name down means each group holds its names in
						// falling index order.
						for (int i = NoDefaultValue.NamedRangeCount; i > 0; i--)
						{
								TXlsNamedRange nr = NoDefaultValue.GetNamedRange(i);
								if (nr.BuiltIn) continue;
								// Names with a SheetIndex of zero or below are not tied to a sheet
								// and are skipped.
								if (nr.SheetIndex <= 0) continue;
								EvalFlags key = new EvalFlags(nr.SheetIndex, nr.Top, nr.Left);

								TXlsNamedRange[] arr;
								if (TryGetValue(key, out arr))
								{
										Array.Resize(ref arr, arr.Length + 1);
										arr[arr.Length - 1] = nr;
										this[key] = arr;
								}
								else
								{
										this[key] = new TXlsNamedRange[] { nr };
								}
						}
				}
		}
}
