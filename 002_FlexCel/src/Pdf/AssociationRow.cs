/*
 * Writes one PDF extended graphics state (ExtGState) and, when it has a mask, the form that the
 * mask draws. StartColumn is the resource name: the GState prefix followed by DeleteRequest.
 * OnEnter1 writes that name with the gs operator. SortDescending writes the name with a reference
 * to the object, and on its first call it allocates the object number with BeforeStart. CreateType
 * opens the object at that StartPos and writes the dictionary. When StatementMode.PackagingWrite
 * is set, CreateType adds a Luminosity SMask that points at a second object. OpenReplica writes
 * that object after the first has been closed.
 */
using System;
using System.Text;
using FlexCel.Core;


namespace FlexCel.Pdf
{
	#region GStateInfo
	internal class AssociationRow:IComparable
	{
		/// <summary>
		/// Numeric suffix of the resource name. CompareTo ignores it.
		/// </summary>
		private readonly int DeleteRequest;
		/// <summary>
		/// Object number. It stays 0 until SortDescending allocates it, and later calls reuse it.
		/// </summary>
		private int StartPos;
		[ShouldBeReadOnly]
		private UrlPolicy StatementMode;
		private readonly string LeaseIdMissing;
		/// <summary>
		/// Object number of the mask form. CreateType allocates it, and OpenReplica opens the
		/// object with it.
		/// </summary>
		private int GradientOutput;

		/// <summary>
		/// Scaled by 1/255 when written. For example, 128 becomes 128/255, about 0.502, before it
		/// goes through ConsoleMain.MiLightRed.
		/// </summary>
		private readonly int TaggerFactory;
		/// <summary>
		/// Dictionary key written with the scaled TaggerFactory value.
		/// </summary>
		private readonly TPdfToken Median;
		public AssociationRow(int ValidationData, int SingleEntry, TPdfToken LeafChildren, UrlPolicy SecondsRunning, string IsOverridable)
		{
			DeleteRequest = ValidationData;
			TaggerFactory = SingleEntry;
			Median = LeafChildren;
			StatementMode = SecondsRunning;
			LeaseIdMissing = IsOverridable;
		}

		public void OnEnter1(Int32JsonToken HttpSession)
		{
			CurrentChain.TestSelectMany(HttpSession, StartColumn + " " + TPdfTokens.GetString(TPdfToken.Commandgs));

		}

		public void SortDescending(Int32JsonToken SASToken, ReadOnlySet InvokeMethod)
		{
			CurrentChain.TryGetMethod(SASToken, StartColumn + " ");

			// Lazy allocation, so every reference to this state from any page shares one object
			// number.
			if (StartPos <= 0) StartPos = InvokeMethod.BeforeStart();
			CaptureProxy.TestOkTrue(SASToken, StartPos);
		}


		public string StartColumn
		{
			get
			{
				return TPdfTokens.GetString(TPdfToken.GStatePrefix) + DeleteRequest.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		public void CreateType(Int32JsonToken WTimeout, ReadOnlySet ReadOnlyProxy)
		{
			CaptureProxy.IanaToWindows(ReadOnlyProxy, WTimeout, StartPos);
			TypePair.GetMethodProps(WTimeout);

			TypePair.DoFind(WTimeout, TPdfToken.TypeName, TPdfToken.ExtGStateName);

			TypePair.GetModuleList(WTimeout, Median, ConsoleMain.MiLightRed(TaggerFactory / (double)255));

			// The SMask entry is an inner dictionary, so it needs its own open and close.
			if (StatementMode.PackagingWrite != null)
			{
				GradientOutput = ReadOnlyProxy.BeforeStart();
				CurrentChain.TestSelectMany(WTimeout, TPdfTokens.GetString(TPdfToken.SMaskName));
				TypePair.GetMethodProps(WTimeout);
				TypePair.DoFind(WTimeout, TPdfToken.TypeName, TPdfToken.MaskName);
				TypePair.DoFind(WTimeout, TPdfToken.SName, TPdfToken.LuminosityName);
				CurrentChain.TryGetMethod(WTimeout, TPdfTokens.GetString(TPdfToken.GName) + " ");
				CaptureProxy.TestOkTrue(WTimeout, GradientOutput);
				// This closes the SMask dictionary, and the next close ends the graphics state
				// dictionary. The two must stay paired with the GetMethodProps calls above.
				TypePair.SetMaxScan(WTimeout);
			}

			TypePair.SetMaxScan(WTimeout);
			CaptureProxy.TestSave(WTimeout);
			// Runs after TestSave, so the form object is written after the ExtGState object
			// instead of inside it.
			if (StatementMode.PackagingWrite != null) OpenReplica(WTimeout, ReadOnlyProxy);
		}


		public void OpenReplica(Int32JsonToken OwnerType, ReadOnlySet SegmentsCount)
		{
			CaptureProxy.IanaToWindows(SegmentsCount, OwnerType, GradientOutput);
			TypePair.GetMethodProps(OwnerType);

			// Length is the character count of the content string that is written as the stream
			// body further down.
			TypePair.ParseIndexer(OwnerType, TPdfToken.LengthName, StatementMode.PackagingWrite.Length);

			TypePair.DoFind(OwnerType, TPdfToken.TypeName, TPdfToken.XObjectName);
			TypePair.DoFind(OwnerType, TPdfToken.SubtypeName, TPdfToken.FormName);

			TypePair.GetModuleList(OwnerType, TPdfToken.BBoxName, LeaseIdMissing);

			CurrentChain.TestSelectMany(OwnerType, TPdfTokens.GetString(TPdfToken.GroupName));
			TypePair.GetMethodProps(OwnerType);
			TypePair.DoFind(OwnerType, TPdfToken.CSName, TPdfToken.DeviceGrayName);
			TypePair.DoFind(OwnerType, TPdfToken.SName, TPdfToken.TransparencyName);
			TypePair.SetMaxScan(OwnerType);

			// A Resources entry is written only when a callback exists. Its returned text is
			// placed between the Resources dictionary delimiters.
			if (StatementMode.Endfilter != null)
			{
				CurrentChain.TestSelectMany(OwnerType, TPdfTokens.GetString(TPdfToken.ResourcesName));
				TypePair.GetMethodProps(OwnerType);
				CurrentChain.TryGetMethod(OwnerType, StatementMode.Endfilter(OwnerType, SegmentsCount));
				TypePair.SetMaxScan(OwnerType);
			}
			TypePair.SetMaxScan(OwnerType);

			// The stream body, PackagingWrite, is written between ProcessReceive and
			// IsHtmlResponse, after the dictionary is closed.
			RemoveAssembly.ProcessReceive(OwnerType);

			CurrentChain.TryGetMethod(OwnerType, StatementMode.PackagingWrite);
			RemoveAssembly.IsHtmlResponse(OwnerType);

			CaptureProxy.TestSave(OwnerType);
		}

		#region IComparable Members

		/// <summary>
		/// Any argument that is not an AssociationRow, including null, returns -1. The keys are
		/// compared in this order: scaled value, key token, mask text (ordinal), then bounding box
		/// text (ordinal).
		/// </summary>
		public int CompareTo(object Nullreal)
		{
			AssociationRow di = Nullreal as AssociationRow;

			if (di == null) return -1;

			// The id is not part of the comparison, so entries equal in alpha, key, mask
			// content and bounding box count as duplicates.
			int res = TaggerFactory.CompareTo(di.TaggerFactory);
			if (res != 0) return res;

			res = ((int)Median).CompareTo((int)di.Median);
			if (res != 0) return res;

			res = string.Compare(StatementMode.PackagingWrite, di.StatementMode.PackagingWrite, StringComparison.Ordinal);
			if (res != 0) return res;
			res = string.Compare(LeaseIdMissing, di.LeaseIdMissing, StringComparison.Ordinal);
			if (res != 0) return res;

			return 0;
		}

		#endregion
	}
	#endregion GStateInfo
}
