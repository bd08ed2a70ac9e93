/*
 * Routes font data, font folder and font embed requests to event handlers, passing FileType as the
 * sender. Each Reporting has its own handler container, ConverterList, and all instances share the
 * static Probing container. Instance handlers run first. The shared handler runs for font data or
 * font folder only if the event was not marked Applied, and it runs for font embed only when no
 * instance handler exists. The Test and Discover methods report whether either container has a
 * handler.
 */
using System;

#pragma warning disable 0618

namespace FlexCel.Pdf
{
	internal class Reporting
	{
		/// <summary>
		/// Shared by every Reporting, so handlers set here apply to all instances.
		/// </summary>
		internal static GuessFileType Probing = new GuessFileType();

		[FlexCel.Core.ResourceTypeIs]
		internal Object FileType;
		internal GuessFileType ConverterList;

		public Reporting(Object NextTableName)
		{
			FileType = NextTableName;
			ConverterList = new GuessFileType();
		}

		internal bool DiscoverAsync()
		{
			return (Reporting.Probing.LogicalChild != null || ConverterList.LogicalChild != null);
		}

		internal void Percent1(GetFontDataEventArgs Collation)
		{
			if (ConverterList.LogicalChild != null)
			{
				ConverterList.LogicalChild(FileType, Collation);
				if (Collation.Applied)
					return;
			}

			if (Reporting.Probing.LogicalChild != null)
			{
				Reporting.Probing.LogicalChild(FileType, Collation);
				if (Collation.Applied)
					return;
			}
		}

		internal bool TestNormal()
		{
			return (Reporting.Probing.EventStream != null || ConverterList.EventStream != null);
		}

		internal void AddFieldRVA(GetFontFolderEventArgs AnotherInt)
		{
			if (ConverterList.EventStream != null)
			{
				ConverterList.EventStream(FileType, AnotherInt);
				if (AnotherInt.Applied)
					return;
			}
			if (Reporting.Probing.EventStream != null)
			{
				Reporting.Probing.EventStream(FileType, AnotherInt);
				if (AnotherInt.Applied)
					return;
			}

		}

		internal bool TestMapUInt32()
		{
			return (Reporting.Probing.ArgListAccess != null || ConverterList.ArgListAccess != null);
		}

		internal void ParseUndefined(FontEmbedEventArgs ShowBaseTypes)
		{
			// The method returns right after the instance handler without checking Applied, so the
			// shared handler never runs when an instance handler is set.
			if (ConverterList.ArgListAccess != null)
			{
				ConverterList.ArgListAccess(FileType, ShowBaseTypes);
				return;
			}

			if (Reporting.Probing.ArgListAccess != null)
			{
				Reporting.Probing.ArgListAccess(FileType, ShowBaseTypes);
				return;
			}
		}

	}
}
