/*
 * Holds a shape's bounds as four long coordinates, built from a TDrawingPoint in EMUs plus a width
 * and a height. While it exists, it registers itself as TheInner on the CecilLoader in MemStreams.
 * OAuthPrompt exchanges width and height about the centre for rotations near 90 or 270 degrees,
 * either in place or into a caller's array. The constructor and ThrowException set the TheInner
 * link to the live object, and RemapBlockCopy clears it.
 */
using System;

namespace FlexCel.XlsAdapter
{
	internal class TextMarker : Model9
	{
		internal TextMarker(StateMachine IsSpecialCss, TryFinally SpaRoom8, Department GitCommitId, NewsSkillState HasChildren)
			: base(IsSpecialCss, SpaRoom8, GitCommitId, HasChildren)
		{
			Filter2();
		}

		internal static TextMarker Test1x3(TryFinally CacheHits, Department RouteName, NewsSkillState SendCallbacks, FlexCel.Core.TDrawingPoint LoggerOrdinal, long CurrentVersion, long KnownTypeCode, double CodeValue2)
		{
			// Sets StateHasItems and MaxBlockNumber to the top-left corner and UrlTemplate and
			// MaxResults to the opposite corner. KnownTypeCode is added to X and CurrentVersion to
			// Y, and the rotation is then applied in place.
			TextMarker TextMarker = new TextMarker(new StateMachine(0, 61455, 16L), CacheHits, RouteName, SendCallbacks);
			TextMarker.StateHasItems = LoggerOrdinal.X.Emu;
			TextMarker.MaxBlockNumber = LoggerOrdinal.Y.Emu;
			TextMarker.UrlTemplate = checked(LoggerOrdinal.X.Emu + KnownTypeCode);
			TextMarker.MaxResults = checked(LoggerOrdinal.Y.Emu + CurrentVersion);
			TextMarker.ReadLocalTime = TextMarker.WrappedObject;
			TextMarker.OAuthPrompt(null, CodeValue2);
			return TextMarker;
		}

		/// <summary>
		/// Normalizes the angle into [0, 360). For 45–135 and 225–315 it keeps the centre,
		/// exchanges width and height, and rounds with Math.Round. Example: (0,0)-(200,100) at 90
		/// gives (50,-50)-(150,150).
		/// </summary>
		public void OAuthPrompt(long[] IsThreadSafe, double FileNames)
		{
			while (FileNames < 0.0)
			{
				FileNames += 360.0;
			}
			FileNames %= 360.0;
			if ((FileNames >= 45.0 && FileNames < 135.0) || (FileNames >= 225.0 && FileNames < 315.0))
			{
				double num = (double)checked(StateHasItems + UrlTemplate) / 2.0;
				double num2 = (double)checked(MaxBlockNumber + MaxResults) / 2.0;
				long num3 = checked(UrlTemplate - StateHasItems);
				double num4 = (double)num3 / 2.0;
				long num5 = checked(MaxResults - MaxBlockNumber);
				double num6 = (double)num5 / 2.0;
				// With an array of at least four entries the result goes there and the fields stay
				// unchanged. At other angles the array receives the current bounds.
				if (IsThreadSafe != null)
				{
					IsThreadSafe[0] = checked((long)Math.Round(num - num6));
					IsThreadSafe[1] = checked((long)Math.Round(num2 - num4));
					IsThreadSafe[2] = checked(IsThreadSafe[0] + num5);
					IsThreadSafe[3] = checked(IsThreadSafe[1] + num3);
				}
				else
				{
					StateHasItems = checked((long)Math.Round(num - num6));
					MaxBlockNumber = checked((long)Math.Round(num2 - num4));
					UrlTemplate = checked(StateHasItems + num5);
					MaxResults = checked(MaxBlockNumber + num3);
				}
			}
			else if (IsThreadSafe != null)
			{
				IsThreadSafe[0] = StateHasItems;
				IsThreadSafe[1] = MaxBlockNumber;
				IsThreadSafe[2] = UrlTemplate;
				IsThreadSafe[3] = MaxResults;
			}
		}

		protected void Filter2()
		{
			if (MemStreams != null)
			{
				(MemStreams as CecilLoader).TheInner = this;
			}
		}

		/// <summary>
		/// Clears the back-link after the base call so that the CecilLoader stops referring to this
		/// object.
		/// </summary>
		internal override void RemapBlockCopy()
		{
			base.RemapBlockCopy();
			if (MemStreams != null)
			{
				(MemStreams as CecilLoader).TheInner = null;
			}
		}

		protected override HardEncoder ThrowException(int IsDefined, int UserStateId, Department AccessorAdd, TryFinally IsInDesignTool, MvxImageCache Paintcan)
		{
			// The copy links itself as TheInner so that the loader points at the new object.
			TextMarker TextMarker = (TextMarker)(object)base.ThrowException(IsDefined, UserStateId, AccessorAdd, IsInDesignTool, Paintcan);
			TextMarker.Filter2();
			if (TextMarker.MemStreams != null)
			{
				(TextMarker.MemStreams as CecilLoader).TheInner = TextMarker;
			}
			return TextMarker;
		}
	}
}
