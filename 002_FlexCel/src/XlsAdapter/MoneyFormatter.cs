/*
 * Writes a cacheSource element and passes range, cache and default-update calls on to its two
 * optional child parts. RefreshPad emits the type attribute from prefix and, when defaultFontSize
 * is above zero, a connectionId. It then writes the children in a fixed order: ContactsPhotos,
 * IsOnlyOneWord, then ColumnEndTime through GetMotion. Each other override forwards to whichever
 * children are set.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class MoneyFormatter: DataApi
	{
		private readonly string prefix;
		private readonly long defaultFontSize;
		internal DoubleClass ContactsPhotos;
		internal TXlsxAxisCrosses IsOnlyOneWord;
		internal AudienceScope ColumnEndTime;

		/// <summary>
		/// prefix becomes the type attribute and defaultFontSize the connectionId; a value of zero
		/// or less writes no connectionId.
		/// </summary>
		public MoneyFormatter(string prefix, long defaultFontSize)
		: base(null)
		{
			this.prefix = prefix;
			this.defaultFontSize = defaultFontSize;
		}

		internal override void RefreshPad(StatController writer)
		{
			writer.GetModuleName("cacheSource");
			writer.AsyncGet("type", prefix);
			if (defaultFontSize > 0)
				writer.EndOfWord2("connectionId", defaultFontSize, 0);
			if (ContactsPhotos != null)
				ContactsPhotos.NewTriggerId(writer);
			if (IsOnlyOneWord != null)
				IsOnlyOneWord.AddFields(writer);
			writer.GetMotion(ColumnEndTime);
			writer.CreateJson(); //cacheSource
		}

		internal override void Supervise(TXlsCellRange range, int selIndex1, int selIndex2, FooLayout options)
		{
			if (ContactsPhotos != null)
				ContactsPhotos.ShowToDoCard(range, selIndex1, selIndex2, options);
			if (IsOnlyOneWord != null)
				IsOnlyOneWord.UpdateSeat(range, selIndex1, selIndex2, options);
		}

		internal override void GetXmlContents(TXlsCellRange range, int selIndex1, int selIndex2, FooLayout options)
		{
			if (ContactsPhotos != null)
				ContactsPhotos.StringTest1(range, selIndex1, selIndex2, options);
			if (IsOnlyOneWord != null)
				IsOnlyOneWord.FromTo(range, selIndex1, selIndex2, options);
		}

		internal override void GetSchemaTable(string cache, string pivotCache)
		{
			if (ContactsPhotos != null)
				ContactsPhotos.CreateLocation(cache, pivotCache);
			if (IsOnlyOneWord != null)
				IsOnlyOneWord.ToParseable(cache, pivotCache);
		}

		/// <summary>
		/// Only ContactsPhotos receives this call; IsOnlyOneWord takes part in the range and cache
		/// calls alone.
		/// </summary>
		internal override void ToLocalTime(int startGroup, int startItem, ActionEndpoint exDefaults)
		{
			if (ContactsPhotos != null)
				ContactsPhotos.CastTo(startGroup, startItem, exDefaults);
		}
	}
}
