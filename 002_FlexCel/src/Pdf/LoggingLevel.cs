/*
 * Writes the dictionary object for one page: type, parent, contents and media box, plus the
 * annotation and structure-parent entries when they apply. It uses the same opening and closing
 * calls that FilteringRule uses for the Pages node.
 */
using FlexCel.Core;


namespace FlexCel.Pdf
{
	internal static class LoggingLevel
	{
		internal static void OnKeyDown(ResolveFlags PixelGrid, int FormatProvider, HashSet XrdsAutoAnswer, HtmlOptions PictureUrl, SetChannel DefaultRadius, int Locale, int SubSomething, ref int SpaRoom14)
		{
			#region Common Properties
			BytesFormatter.AddNullType(DefaultRadius, PixelGrid, XrdsAutoAnswer.AggregateId);
			BadJob2.IsNextToMargin(PixelGrid);

			BadJob2.MatchArguments(PixelGrid, TPdfToken.TypeName, TPdfToken.PageName);
			BadJob2.GetReadLock(PixelGrid, TPdfToken.ParentName, BytesFormatter.CreateHasher(FormatProvider));
			BadJob2.GetReadLock(PixelGrid, TPdfToken.ContentsName, BytesFormatter.CreateHasher(XrdsAutoAnswer.OffsetPattern.ProtectThunk));
			// The media box scales the IsEnumerated size by 72/100, so a width of 850 becomes 612.
			BadJob2.GetReadLock(PixelGrid, TPdfToken.MediaBoxName, ObjectPool.TryRemoveRule(TPdfToken.OpenArray) + "0 0 " +
				OperationType.FromNewFormat(XrdsAutoAnswer.OffsetPattern.IsEnumerated.Width * 72.0 / 100.0) + " " +
				OperationType.FromNewFormat(XrdsAutoAnswer.OffsetPattern.IsEnumerated.Height * 72.0 / 100.0) + ObjectPool.TryRemoveRule(TPdfToken.CloseArray));

			// AskUser is true whenever the page holds annotations, so InsertItem has run
			// ReadOffQueue on them before FilteringRule calls Sample to write them.
			if (XrdsAutoAnswer.StartLineKey.AskUser(PictureUrl, Locale, SubSomething))
			{
				BadJob2.GetReadLock(PixelGrid, TPdfToken.AnnotsName, XrdsAutoAnswer.StartLineKey.InsertItem(PixelGrid, DefaultRadius, PictureUrl, Locale, SubSomething));
			}

			XrdsAutoAnswer.ErrorList.IsKnownType(PixelGrid, DefaultRadius, ref SpaRoom14);

			// Only pages numbered by AllRequired carry a StructParents entry.
			if (XrdsAutoAnswer.Components >= 0)
				BadJob2.CultureService(PixelGrid, TPdfToken.StructParentsName, XrdsAutoAnswer.Components);

			BadJob2.OnReconnecting(PixelGrid);
			BytesFormatter.MatchString(PixelGrid);


			#endregion
		}
		
	}
}
