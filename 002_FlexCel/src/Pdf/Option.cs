/*
 * Maps a font name plus bold and italic flags to the path of a font file found by scanning a
 * folder tree. Replace4 looks up the exact key and scans the folder on a miss. If the key is still
 * missing, it tries other style combinations in a fixed fallback order. A scan reads each file
 * once by name, parses it, and records every name the file declares under the style it reports.
 * NButton holds the keys and paths, and Container remembers file names already seen.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class Option
	{
		private DateTime EventPosition = DateTime.MinValue;
		private string ObjectToID = null;
		/// <summary>
		/// Lookup from a style key built by PeekObject to a font file path; a missing key reads as
		/// null.
		/// </summary>
		private LeafCmplx80 NButton;
		/// <summary>
		/// File names already processed; a file is skipped on later scans even if it failed to
		/// load.
		/// </summary>
		private LeafCmplx80 Container;
		internal Option()
		{
			NButton = new LeafCmplx80(true);
			Container = new LeafCmplx80(false);
		}

		/// <summary>
		/// Appends one character for bold and one for italic, so each name has four distinct keys.
		/// </summary>
		private static string PeekObject(string FriendId, TUIFontStyle HasChildNodes)
		{
			string ReadOnlyLogic = FriendId;
			if ((HasChildNodes & TUIFontStyle.Bold) != 0) ReadOnlyLogic += "\x1";
			else ReadOnlyLogic += "\0";

			if ((HasChildNodes & TUIFontStyle.Italic) != 0) ReadOnlyLogic += "\x1";
			else ReadOnlyLogic += "\0";

			return ReadOnlyLogic;
		}

		/// <summary>
		/// Fallback orders for Replace4, and none contains the style it serves. For example,
		/// bold-italic tries bold, then italic, then regular, and regular tries bold, italic, then
		/// bold-italic.
		/// </summary>
		private static readonly TUIFontStyle[] DockBarItem = new TUIFontStyle[] { TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Bold | TUIFontStyle.Italic };
		private static readonly TUIFontStyle[] PathTextBox = new TUIFontStyle[] { TUIFontStyle.Bold | TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Italic };
		private static readonly TUIFontStyle[] ProperName = new TUIFontStyle[] { TUIFontStyle.Bold | TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Bold };
		private static readonly TUIFontStyle[] ResponseStream = new TUIFontStyle[] { TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Regular };
		internal string Replace4(string IsThis, string DateProperty, TUIFontStyle IsFiltering)
		{
			string DefaultSource = NButton[PeekObject(DateProperty, IsFiltering)];
			// On a miss the folder is scanned, then the exact key is looked up again.
			if (DefaultSource == null)
			{
				MakeAvailable(IsThis, DateProperty);

				DefaultSource = NButton[PeekObject(DateProperty, IsFiltering)];
			}

			if (DefaultSource != null) return DefaultSource;


			TUIFontStyle[] fs;
			// Both flags are tested before either one alone, so a bold-italic request gets its own
			// list.
			if ((IsFiltering & (TUIFontStyle.Bold | TUIFontStyle.Italic)) == (TUIFontStyle.Bold | TUIFontStyle.Italic)) fs = ResponseStream;
			else if ((IsFiltering & TUIFontStyle.Italic) != 0) fs = ProperName;
			else if ((IsFiltering & TUIFontStyle.Bold) != 0) fs = PathTextBox;
			else fs = DockBarItem;

			foreach (TUIFontStyle fs2 in fs)
			{
				DefaultSource = NButton[PeekObject(DateProperty, fs2)];
				if (DefaultSource != null) return DefaultSource;
			}

			// Null when no style of that name was found.
			return null;
		}

		/// <summary>
		/// Skips rescanning the same folder, compared case-insensitively, within 1500 seconds of
		/// the last scan; the timestamp and folder are kept per instance, alongside its own cache.
		/// </summary>
		private void MakeAvailable(string TextBox, string StatsPeriodSec)
		{
			if (DateTime.Now - EventPosition < TimeSpan.FromSeconds(1500) && String.Equals(TextBox, ObjectToID, StringComparison.OrdinalIgnoreCase)) return;

			// The true flag makes an empty TTF search throw, while TTC files are optional.
			HtmlEncode(TextBox, CustomPolicy.GetLine(TPdfToken.TTFExtension), true);
			HtmlEncode(TextBox, CustomPolicy.GetLine(TPdfToken.TTCExtension), false);

			// Set only after both scans finish, so a scan that throws is retried on the next call.
			EventPosition = DateTime.Now;
			ObjectToID = TextBox;
		}

		private void HtmlEncode(string ScheduledItems, string EntityType, bool RatingsCount)
		{
			var TextOut = new DirectoryInfo(ScheduledItems);
			// The search includes all subfolders.
			var files = TextOut.GetFiles(EntityType, SearchOption.AllDirectories);
			if (RatingsCount && files.Length == 0) FlxMessages.ThrowException(FlxErr.ErrEmptyFolder, ScheduledItems, EntityType);
			foreach(var file in files)
			{
				if (!Container.ContainsKey(file.Name))
				{
					// Added before loading, so a file that fails to parse is not retried.
					Container.Add(file.Name, null);
					try
					{
						MakeCaption(file.FullName);
					}
					catch(Exception ex)
					{
						// A load failure is reported only when tracing is enabled and never stops
						// the scan.
						if (FlexCelTrace.TitlebarHeight) FlexCelTrace.EchoValue(new TPdfCorruptFontInFontFolderError(ex.Message, file.FullName));
					}
				}
			}
		}

		private void MakeCaption(string IsArbiterOnly)
		{
			byte[] WaitForRestore = BlowUpModule.IsMissingType(IsArbiterOnly);
			TestGetMore(IsArbiterOnly, WaitForRestore);
		}

		private void TestGetMore(string RootNamespace, byte[] UsingToken)
		{
            NewInitialize[] fds = SimpleFactory.CloneIfShared(UsingToken);
			foreach (NewInitialize fd in fds)
			{
				foreach (string key in fd.ArgListAccess)
				{
					// A later file that declares the same name and style overwrites the earlier
					// path.
					NButton[PeekObject(key, NewInitialize.GetMaxPosition(fd.Brfalse))] = RootNamespace;
				}
			}
		}
	}
}
