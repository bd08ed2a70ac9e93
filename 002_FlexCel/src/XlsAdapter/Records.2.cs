#region Using Directives

using System;
using FlexCel.Core;
#endregion

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Summary description for Records.
	/// </summary>
#if (MONOTOUCH || ANDROID || WINDOWS_UWP || COMPACTFRAMEWORK)
#else
	[Serializable]
#endif
	internal class UnamespaceSym: LeafRefSym
	{
		internal UnamespaceSym(int row, byte[] data, YieldStatement xf) : base(row, data, xf) { }

		internal int Coolness
		{
			get { return  NotOverridable[2]; }
		}

		internal bool TokenIssuer
		{
			get { return  (NotOverridable[0] & 0x10) == 0; }
		}

		internal bool StrokeText
		{
			get { return  (NotOverridable[0] & 0x02) == 0; }
		}
	}

	
#if (MONOTOUCH || ANDROID || WINDOWS_UWP || COMPACTFRAMEWORK)
#else
		[Serializable]
#endif
	internal class NullLog: LeafRefSym
	{
		internal NullLog(int row, byte[] data, YieldStatement xf) : base(row, data, xf) {			}

		internal bool CurrentUser
		{
			get { return NotOverridable.Length > 12 && (NotOverridable[12] & 0x01) != 0;}
		}

		internal bool TypeOfToken
		{
			get { return NotOverridable.Length > 12 && (NotOverridable[12] & 0x02) != 0;}
		}

		internal bool AllEndpoints
		{
			get { return NotOverridable.Length > 12 && (NotOverridable[12] & 0x04) != 0;}
		}

		internal bool CompletionTime
		{
			get { return NotOverridable.Length > 12 && (NotOverridable[12] & 0x08) != 0;}
		}

		internal bool ActiveDocument
		{
			get { return NotOverridable.Length > 12 && (NotOverridable[12] & 0x10) != 0;}
		}

		internal string Opener
		{
			get 
			{ 
				if (NotOverridable.Length <= 16) return null; 
				string s;
				long amountRead;
				ResourceAsset.PullAllWrapped(true, NotOverridable, 14,false, 0, out s,  out amountRead);
				return s;
			}
		}

	}

#if (MONOTOUCH || ANDROID || WINDOWS_UWP || COMPACTFRAMEWORK)
#else
	[Serializable]
#endif
	internal class SetExpr: LeafRefSym
	{
		internal SetExpr(int row, byte[] data, YieldStatement xf) : base(row, data, xf) { }

		internal int IncludeDeleted
		{
			get { return BatchAsync(0); }
		}

		internal int HasPublicKey
		{
			get { return BatchAsync(2); }
		}

		internal int IsNoMangle
		{
			get { return BatchAsync(4); }
		}

		internal int HasWarnings
		{
			get { return BatchAsync(6); }
		}
		

	}


}
