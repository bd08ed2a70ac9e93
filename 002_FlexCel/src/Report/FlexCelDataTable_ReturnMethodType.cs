/*
 * InstallHost is a read-only holder for two strings and two string arrays, and ImportAction is a
 * list of such holders that can be cleared, appended to, indexed, counted and enumerated. Assigner
 * wraps an inner VirtualDataTable and forwards locale, column metadata, lookups and relations to
 * it. FilterData and GetDistinct do not return the inner result directly. They wrap it in a new
 * Assigner whose parent is the current wrapper and which carries the same integer. CreateState
 * wraps the inner table's state in an AssocFn.
 */
using System.Collections.Generic;
using System.Collections;

namespace FlexCel.Report
{
	#region InstallHost
	internal class InstallHost
	{
		private string HeaderAlign;
		private string BitwiseMask;
		private string[] InlineArg;
		private string[] VerMajor;

		/// <summary>
		/// Stores the given array references as they are, so later changes to those arrays show
		/// through ConferenceCode and PreRequest.
		/// </summary>
		public InstallHost(string Quoting, string StartTag, string[] ValueDouble, string[] Remove)
		{
			HeaderAlign = Quoting;
			BitwiseMask = StartTag;
			InlineArg = ValueDouble;
			VerMajor = Remove;
		}

		public string[] ConferenceCode {get{return InlineArg;}}
		public string[] PreRequest {get{return VerMajor;}}
		public string KeepDragging {get{return HeaderAlign;}}
		public string RecursionLimit {get{return BitwiseMask;}}
	}
	#endregion

	internal sealed class ImportAction : IEnumerable<InstallHost>
	{
		private List<InstallHost> Encrypted;

		public ImportAction()
		{
			Encrypted = new List<InstallHost>();
		}

		public void GenCodeUnboxed()
		{
			Encrypted.Clear();
		}

		public void OnCopy(InstallHost IsCaptured)
		{
			Encrypted.Add(IsCaptured);
		}

		/// <summary>
		/// Uses the List indexer, so an index below zero or at or above OpenMethods throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public InstallHost this[int Username] { get { return Encrypted[Username]; } }
		public int OpenMethods {get {return Encrypted.Count;}}
		#region IEnumerable<InstallHost> Members

		/// <summary>
		/// Both enumerators come from the underlying list, so calling OnCopy or GenCodeUnboxed
		/// during a foreach makes the next step throw InvalidOperationException.
		/// </summary>
		IEnumerator<InstallHost> IEnumerable<InstallHost>.GetEnumerator()
		{
			return Encrypted.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return Encrypted.GetEnumerator();
		}

		#endregion
	}

	internal class Assigner : VirtualDataTable
	{
		internal VirtualDataTable CachedElements;
		/// <summary>
		/// This value is handed unchanged to every Assigner derived through FilterData or
		/// GetDistinct, and to each AssocFn state.
		/// </summary>
		internal int AsyncOneWay;

		public Assigner(string ShortcutKey, VirtualDataTable IsRuntime, VirtualDataTable DateTime1, int EncodedMacKey) : base(ShortcutKey, IsRuntime)
		{
			CachedElements = DateTime1;
			AsyncOneWay = EncodedMacKey;
		}

		public override System.Globalization.CultureInfo Locale
		{
			get
			{
				return CachedElements.Locale;
			}
		}

		public override VirtualDataTableState CreateState(string Hierarchical, TMasterDetailLink[] NIndexesWas, TSplitLink TextSnapshot)
		{
			// The inner table builds its state first, and that state is wrapped together with this
			// wrapper and AsyncOneWay.
			return new AssocFn(this, AsyncOneWay, CachedElements.CreateState(Hierarchical, NIndexesWas, TextSnapshot));
		}

		public override int ColumnCount
		{
			get { return CachedElements.ColumnCount; }
		}

		public override int GetColumn(string CreditCard)
		{
			return CachedElements.GetColumn(CreditCard);
		}

		public override string GetColumnName(int Resident)
		{
			return CachedElements.GetColumnName(Resident);
		}

		public override string GetColumnCaption(int ProxyType)
		{
			return CachedElements.GetColumnCaption(ProxyType);
		}

		public override VirtualDataTable FilterData(string ThrowToken, string CanWrite)
		{
			// The first argument both names the new wrapper and goes to the inner FilterData, so
			// chained filters stay wrapped at every level.
			return new Assigner(ThrowToken, this, CachedElements.FilterData(ThrowToken, CanWrite), AsyncOneWay);
		}

		public override VirtualDataTable GetDistinct(string ActiveArgument, int[] InvalidXri)
		{
			return new Assigner(ActiveArgument, this, CachedElements.GetDistinct(ActiveArgument, InvalidXri), AsyncOneWay);
		}

		public override object Lookup(int PrepareRecord, string Property3, object[] PlaParent)
		{
			return CachedElements.Lookup(PrepareRecord, Property3, PlaParent);
		}

		public override TRelation GetRelationWith(VirtualDataTable UseExplict)
		{
			return CachedElements.GetRelationWith(UseExplict);
		}
	}
}
