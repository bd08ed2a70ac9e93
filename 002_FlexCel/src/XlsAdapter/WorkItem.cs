using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	#region System Independant
#if (WPF || MONOMAC)

	internal

		
#else
	 internal
#endif
	class WorkItem
	{
		protected readonly List<ArraySeq_int> TotalSend;

		internal WorkItem()
		{
			TotalSend = new List<ArraySeq_int>();
		}

		
		internal void IListIndexOf(ArraySeq_int TotalBytes)
		{
			TotalSend.Add(TotalBytes);
		}

		internal void FormatList(ArraySeq_int Squirrel)
		{
			TotalSend.Remove(Squirrel);
		}

		protected void AddKnownType(ArraySeq_int BufferedOutput, int LocalVarToken)
		{
			TotalSend[LocalVarToken] = BufferedOutput;
		}

		internal ArraySeq_int this[int VerifyText]
		{
			get {return TotalSend[VerifyText];}
			set {AddKnownType(value, VerifyText);}
		}

		internal int Combiner {get{return TotalSend.Count;}}

		#region Opt
		public void SubscribeCore()
		{
			ArraySeq_int[] all = TotalSend.ToArray();
			for (int i = all.Length - 1; i >= 0; i--)
			{
				int ptgSheet = all[i].AddBeforeStop();
				if (ptgSheet >= 0 && ptgSheet < all.Length && ptgSheet != i)
				{
					all[ptgSheet].SetJSMode(all[i]);
					TotalSend.RemoveAt(i);
				}
			}
		}
		#endregion
	}
#endregion
}
