/*
 * Collects form fields for the PDF form dictionary; when a signature is given, it adds a field for
 * it and sets the signature flags. Lifted writes the dictionary holding the Fields array and
 * SigFlags, then has each field write itself. Genders keeps the fields in insertion order and
 * joins their references. The per-page methods act only on the page that Forward4 picks for the
 * signature.
 */
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;


namespace FlexCel.Pdf
{
    /// <summary>
    /// Writes the list of form fields and the signature flags.
    /// </summary>
	internal class Lifted: NamingStyle
    {
		/// <summary>
		/// Object number of the form dictionary; -1 until WordBoundary2 reserves it.
		/// </summary>
		private int FieldsObjId;
		[Borrower]
		private readonly TPdfSignature SignatureInfo;
		private readonly int SigFlags;		
		private readonly Genders Fields;

		public Lifted(TPdfSignature Signature)
		{
			SignatureInfo = Signature;
			FieldsObjId = -1;
			Fields = new Genders();
			SigFlags = 0;

			if (SignatureInfo != null)
			{
				Fields.GetFactory(new PairingHeap(SignatureInfo));
				// Per the PDF standard, 3 sets the SignaturesExist and AppendOnly flags.
				SigFlags = 3;
			}
		}

		internal int WordBoundary2(LayerActions XRef)
		{
			// No fields means no form dictionary: returns -1 and reserves no number.
			if (Fields.PreComments <= 0) return -1;
			if (FieldsObjId < 0) FieldsObjId = XRef.JValueEquals();
			return FieldsObjId;
		}

		internal void DerefWraps2(AbstractParser DataStream, LayerActions XRef, WhereChildA Info)
		{
			if (Fields.PreComments <= 0) return;
			WordBoundary2(XRef);

			// The dictionary is written and closed before ReadPosMap writes the field objects it
			// references.
			Refund.EndBreakLease(XRef, DataStream, FieldsObjId);
			NamingStyle.GetPort(DataStream);
			NamingStyle.WriteName(DataStream, TPdfToken.FieldsName, Fields.WndProc(DataStream, XRef, false));
			NamingStyle.CreateTypeface(DataStream, TPdfToken.SigFlagsName, SigFlags);
			NamingStyle.AddParameter(DataStream);
			Refund.SpeedTest(DataStream);
		
			Fields.ReadPosMap(DataStream, XRef, Info);
		}
		
		/// <summary>
		/// Returns the page of the signature as a 0 based number, or the last page when it is out of range.
		/// </summary>
		internal static int Forward4(TPdfSignature Sig, int NumPages)
		{
			int Page = 0;
			TPdfVisibleSignature Signature = Sig as TPdfVisibleSignature;
			if (Signature != null) Page = Signature.Page - 1;

			// A Page of 5 with 3 pages gives index 4, which is out of range, so the result is 2. A
			// signature that is not visible keeps 0.
			if (Page < 0 || Page >= NumPages) Page = NumPages - 1;		
			return Page;
		}

		internal string RouteInvoker(AbstractParser DataStream, LayerActions XRef, int PageIndex, int PageCount)
		{
			// Only the signature's page gets references, written without brackets because RefsOnly
			// is true.
			if (Forward4(SignatureInfo, PageCount) != PageIndex) return string.Empty;
			return Fields.WndProc(DataStream, XRef, true);
		}

		internal bool IsValidName(int PageIndex, int PageCount)
		{
			if (Forward4(SignatureInfo, PageCount) != PageIndex) return false;
			return Fields.SumAggregate();
		}


		internal int PushMode(AbstractParser DataStream, LayerActions XRef)
		{
			return Fields.MakeBlack(DataStream, XRef);
		}

		internal void NewBrowser(AbstractParser DataStream)
		{
			Fields.NodeAt(DataStream);
		}
    }

	/// <summary>
	/// A list of form fields.
	/// </summary>
	internal class Genders
    {
		private readonly List<Model9> Items;

		internal Genders()
		{
			Items = new List<Model9>();
		}

		internal int PreComments
		{
			get { return Items.Count; }
		}

		internal string WndProc(AbstractParser DataStream, LayerActions XRef, bool RefsOnly)
		{
			StringBuilder Result = new StringBuilder();
			for (int i = 0; i < PreComments; i++)
			{
				// Items that return a negative index are left out of the list.
				int ChildIndex = Items[i].MinusTest(DataStream, XRef, RefsOnly);
				if (ChildIndex >= 0)
				{
					if (Result.Length > 0) Result.Append(" ");
					Result.Append(Refund.Selector(ChildIndex));
				}
			}

			// Returns an empty string rather than empty brackets when nothing is referenced.
			if (Result.Length == 0) return string.Empty;
			if (RefsOnly) return Result.ToString();
			return CommandBinder.GetAccessToken(TPdfToken.OpenArray) + Result.ToString() + CommandBinder.GetAccessToken(TPdfToken.CloseArray);
		}


		internal void ReadPosMap(AbstractParser DataStream, LayerActions XRef, WhereChildA Info)
		{
			for (int i = 0; i < PreComments; i++)
            {
                Items[i].ShowUsing(DataStream, XRef, Info);
            }
		}

		internal void NodeAt(AbstractParser DataStream)
		{
			for (int i = 0; i < PreComments; i++)
			{
				Items[i].GetNestedType(DataStream);
			}
		}


		internal void GetFactory(Model9 Changing)
		{
			Items.Add(Changing);
		}

		/// <summary>
		/// True when any item is a PairingHeap.
		/// </summary>
		internal bool SumAggregate()
		{
			foreach (var Item in Items)
			{
				if (Item is PairingHeap) return true;
			}
			return false;
		}

		/// <summary>
		/// Result of the first PairingHeap item, or -1 when there is none.
		/// </summary>
		internal int MakeBlack(AbstractParser DataStream, LayerActions XRef)
		{
			foreach (var Item in Items)
			{
				PairingHeap SignatureField = Item as PairingHeap;
				if (SignatureField != null) return SignatureField.OneWayBind(DataStream, XRef);
			}
			return -1;
		}

    }
}
