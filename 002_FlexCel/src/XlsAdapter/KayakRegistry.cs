/*
 * Abstract base for leaf records: subclasses must supply LookupIndexers and NewAlpha, while the
 * other hooks default to doing nothing or returning null. GetListRoot, ValidateYear and
 * ProcessScript all return OnEndRequest unless overridden.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	abstract class KayakRegistry : LeafManaged
	{

		abstract internal
 double LookupIndexers(
 out TCellType SimpleVersion, out TFlxFormulaErrorValue Humidity)
			;

		abstract internal
		void NewAlpha(
			CtorDelegate HashAlgorithm, int SelectedText, FakeObject CatchClauses, WriteDelegate EqualsKeyword)
			;

		internal
		KayakRegistry()
		{
		}

		/// <summary>
		/// The byte array is not read here.
		/// </summary>
		internal
		KayakRegistry(
			byte[] CanThrow)
		{
		}

		/// <summary>
		/// Returns null unless a subclass overrides it.
		/// </summary>
		[return: Alias("TCellValue")]
		virtual internal
		object AppendIndexer(
			SoftEncoder Resident, ref IgnoredRoute PrivateGetter)
		{
			return null;
		}

		internal override
		int IndexOf()
		{
			// Adds 2 to the value from LeafManaged.
			return checked(base.IndexOf() + 2);
		}

		virtual internal
		void OpenConnection(
			RenderStatus RequestedUrl, BsonInfo MD5Checksum,
			int RouteLength, int ReceivedEvents,
			int Window, int IsIterator)
		{
		}

		virtual internal
		void CheckNumeric(RenderStatus WebSiteName,
			int FavoriteSiteId, BsonInfo Int64Value)
		{
		}

		virtual internal
		void RawChildValues(RenderStatus OptionFlags,
			int ParentControls, int IsGenericType,
			BsonInfo Restaurants)
		{
		}

		virtual internal
		int GetListRoot()
		{
			return OnEndRequest();
		}

		virtual internal
		int ValidateYear()
		{
			return OnEndRequest();
		}

		virtual internal
		int ProcessScript()
		{
			return OnEndRequest();
		}

		/// <summary>
		/// Does nothing with its argument.
		/// </summary>
		internal
		void WriteChars(
			SparkleFetcher PeopleCustom)
		{
		}
	}
}
