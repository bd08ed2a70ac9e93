/*
 * Pairs an optional fixed string with a RequestTrace and caches the last value computed for one
 * Guid key. AddNamedItem is the shared entry point that fills the cache. LookupAll, IsModule and
 * NameEquals scale the cached value, offset it by a rectangle edge, and divide by 12700.
 * AddProperty converts the instance through a ConverterBase, and ChangeLease seeds the cache
 * directly.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Core
{
	internal class TreeTraversal
	{
		internal string CurrentResult;
		internal RequestTrace VanityUri;
		internal Double Committed2;
		internal Guid StartY;

		internal TreeTraversal(string Algorithm, RequestTrace Postal)
		{
			CurrentResult = Algorithm;
			VanityUri = Postal;
		}

		/// <summary>
		/// Only the most recent Guid is remembered. A different Guid recomputes through CountFrom
		/// and replaces both cache fields.
		/// </summary>
		internal Double AddNamedItem(int CssResponse, TDrawingRelativeRect BlobContext, Guid Trigger)
		{
			if (StartY == Trigger) return Committed2;
			Committed2 = VanityUri.CountFrom(CssResponse, BlobContext, Trigger);
			StartY = Trigger;
			return Committed2;
		}

		/// <summary>
		/// With IsWin32 at 0 the value is not scaled, so 25400 returns 2.
		/// </summary>
		internal Double LookupAll(TDrawingRelativeRect DoubleProperty, Guid ControlName, Double IsWin32, Double SupportedTypes)
		{
			Double Value = AddNamedItem(0, DoubleProperty, ControlName);
			if (IsWin32 != 0) Value = SupportedTypes * Value / IsWin32;
			return Value/12700;
		}

		/// <summary>
		/// Example: Left 0, Width 12700, value 50 and FieldCount 100 give 12700 × 50 / 100 = 6350,
		/// which returns 0.5.
		/// </summary>
		internal Double IsModule(TDrawingRelativeRect Protection, Guid Disallow, Double FieldCount)
		{
			Double Value = AddNamedItem(0, Protection, Disallow);
			if (FieldCount != 0) Value = Protection.Width * Value / FieldCount;
			return (Protection.Left + Value)/12700;
		}

		internal Double NameEquals(TDrawingRelativeRect RegisterValue, Guid AppGuid, Double SomeValue)
		{
			Double Value = AddNamedItem(0, RegisterValue, AppGuid);
			if (SomeValue != 0) Value = RegisterValue.Height * Value / SomeValue;
			return (RegisterValue.Top + Value)/12700;
		}

		/// <summary>
		/// CountFrom is called directly, so the cache fields are neither read nor changed. The
		/// result is formatted with the invariant culture.
		/// </summary>
		internal string NoCache()
		{
			if (CurrentResult != null) return CurrentResult;

			return Convert.ToString(VanityUri.CountFrom(0, new TDrawingRelativeRect(0,0,0,0), Guid.NewGuid()), CultureInfo.InvariantCulture);
		}

		public override String ToString()
		{
			return "[" + CurrentResult + ": (" +  VanityUri.ToString() +  ")] ";
		}

		/// <summary>
		/// The cached Guid and value are not compared.
		/// </summary>
		public override bool Equals(object Allocation)
		{
			TreeTraversal T = Allocation as TreeTraversal;
			if (T == null) return false;
			if (!object.Equals(this.CurrentResult, T.CurrentResult)) return false;
			if (!object.Equals(this.VanityUri, T.VanityUri)) return false;
			return true;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}

		/// <summary>
		/// An existing match found by WithHeader is returned as is. A new instance starts with an
		/// empty cache, and a null RequestTrace stays null.
		/// </summary>
		public TreeTraversal AddProperty(ConverterBase Matches)
		{
			TreeTraversal Existing;
			if (CurrentResult != null && Matches.WithHeader(CurrentResult, false, out Existing))
			{
				return Existing;
			}

			return new TreeTraversal(this.CurrentResult, this.VanityUri == null? null: VanityUri.ConvertOrCast(Matches));
		}

		/// <summary>
		/// The next AddNamedItem call with this Guid returns SomeOtherValue without calling
		/// CountFrom.
		/// </summary>
		public void ChangeLease(Guid NavigateUri, Double SomeOtherValue)
		{
			StartY = NavigateUri;
			Committed2 = SomeOtherValue;
		}
	}

}
