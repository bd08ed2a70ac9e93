/*
 * Keeps a cell range and a list of ProactiveModel entries. It copies, writes and sums the list,
 * shifts the entries by an index, and fills in missing entries.
 */
using FlexCel.Core;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace FlexCel.XlsAdapter
{
	#region Undo
	internal class MySmtpClient
	{
		private readonly List<ProactiveModel> Birthday = new List<ProactiveModel>();
		internal TXlsCellRange Reader1;

		internal MySmtpClient(TXlsCellRange HasBeenFlushed)
		{
			Reader1 = HasBeenFlushed;
		}

		internal void DeleteNonce(ProactiveModel MoreBlarg)
		{
			Birthday.Add(MoreBlarg);
		}

		/// <summary>
		/// The copy gets a cloned range, or a new default one when Reader1 is null, and each entry
		/// is passed through AnyEnumerable.PointIsVertex with APIToken.
		/// </summary>
		internal MySmtpClient NoValueLoose(OperatorCast APIToken)
		{
			var mergedValues = new MySmtpClient(Reader1 == null? new TXlsCellRange() :(TXlsCellRange)Reader1.Clone());
			foreach (ProactiveModel glb in Birthday)
			{
				mergedValues.Birthday.Add((ProactiveModel)AnyEnumerable.PointIsVertex(glb, APIToken));
			}
			return mergedValues;
		}

		/// <summary>
		/// The range is handed to SortChildren before the entries are written, each with 0 as the
		/// third argument.
		/// </summary>
		internal void ResetBarrier(PragmaCmd ButtonText, OutlineData BaseString)
		{
			VimUtil.SortChildren(ButtonText, BaseString, Reader1);
			foreach (ProactiveModel mif in Birthday)
				mif.ReadDigit(ButtonText, BaseString, 0);
		}

		
		internal long ODataStyleUrl()
		{
			// Starts from VimUtil.OptionOne and adds each entry's TestIn, so an empty list returns
			// OptionOne alone.
			long h = VimUtil.OptionOne;
			foreach (ProactiveModel mif in Birthday)
				h += mif.TestIn();

			return h;
		}

		internal void TestReadString()
		{
			if (Reader1 == null)
				Reader1 = new TXlsCellRange();

			// With three or more entries nothing is added. Otherwise entries whose Sessions are 1
			// and 3 give Found = {true, false, true}, and one entry with Sessions 2 is appended.
			// Sessions values outside 1..3 are ignored.
			if (Birthday.Count >= 3)
				return;

			bool[] Found = new bool[3];
			for (int i = 0; i < Birthday.Count; i++)
			{
				int ContentType = (int)(Birthday[i].Sessions) - 1;
				if (ContentType >= 0 && ContentType < Found.Length)
					Found[ContentType] =  true;
			}

			for (int i = 0; i < Found.Length; i++)
				if (!Found[i])
					Birthday.Add(new ProactiveModel((SeatsReserved)(i + 1))); 
		}

		/// <summary>
		/// Each entry receives SafeMode minus one, so SafeMode 5 passes 4.
		/// </summary>
		internal void AddBeforeSelf(int SafeMode)
		{
			foreach (ProactiveModel msm in Birthday)
				msm.InNamespace(SafeMode - 1); 
		}
	}

	#endregion
}
