/*
 * Holds a list of strings, a text value, a 1-based cell address (Layer), an attribute array and an
 * integer id (Bounds). Range inserts and moves shift Layer by passing it through FakeEngine as a
 * 0-based single-cell range, but only when the cache's NamespaceStack equals Applies. Cloning
 * copies the data and takes a fresh id from the cache's ImageService.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
	internal class LocalTemporary
	{
		internal readonly List<string> Value3 = new List<string>();
		internal string Weights;
        internal FlexCel.Core.TCellAddress Layer = new FlexCel.Core.TCellAddress();
		internal TXlsxAttribute[] RetryAfter;
		/// <summary>
		/// Stays -1 until Clone gives the copy an id from ImageService.AddToTextView.
		/// </summary>
		internal int Bounds = -1;

		internal void BalanceRight(string KeystoreName)
		{
			Value3.Add(KeystoreName);
		}

		/// <summary>
		/// Layer is converted to a 0-based range for the shift and back afterwards. For example,
		/// row 3, column 2 becomes (2, 1, 2, 1).
		/// </summary>
		internal void ArrangeInsertRange(TXlsCellRange WorkersHandler, int CatchToken, int UserID, MvxImageCache RemoveDevices)
		{
			if (RemoveDevices.NamespaceStack != RemoveDevices.Applies) return;
            TXlsCellRange r = checked(new TXlsCellRange(Layer.Row - 1, Layer.Col - 1, Layer.Row - 1, Layer.Col - 1));

            FakeEngine.GetModifiers(r, WorkersHandler, CatchToken, UserID);

            Layer.Row = r.Top + 1;
            Layer.Col = r.Left + 1;
		}

		/// <summary>
		/// Same conversion as ArrangeInsertRange, but the range is shifted by CloseBrace.
		/// </summary>
		internal void ArrangeMoveRange(FlexCel.Core.TXlsCellRange SelectedText, int DataTokens, int NewRangeStart, MvxImageCache CompletionText)

		{
			if (CompletionText.NamespaceStack != CompletionText.Applies) return;
            TXlsCellRange r = checked(new TXlsCellRange(Layer.Row - 1, Layer.Col - 1, Layer.Row - 1, Layer.Col - 1));

            FakeEngine.CloseBrace(r, SelectedText, DataTokens, NewRangeStart, 1);

            Layer.Row = r.Top + 1;
            Layer.Col = r.Left + 1;
		}

		/// <summary>
		/// Makes new arrays for the attributes and the string list and a cloned Layer. Bounds is
		/// not copied: the copy gets the next id.
		/// </summary>
		internal LocalTemporary Clone(MvxImageCache BackingField)
		{
			LocalTemporary res = new LocalTemporary();
			res.Weights = Weights;
			
			if (RetryAfter != null)
			{
				res.RetryAfter = new TXlsxAttribute[RetryAfter.Length];
				Array.Copy(RetryAfter, 0, res.RetryAfter, 0, RetryAfter.Length);
			}
            
			res.Value3.Capacity = Value3.Capacity;
			foreach(string s in Value3)
			{
				res.Value3.Add(s);
			}
            ImageService m = BackingField.UnaryAddress.AllLower;
			res.Bounds = m.AddToTextView();
            
			res.Layer = Layer.Clone();
			return res;
		}
	}
}
