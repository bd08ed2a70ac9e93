/*
 * Turns one image into PDF image objects and writes them. The constructor chooses how the pixels
 * are stored. A PNG stream is parsed as it is, while JPEG images, or any image when Stateless is
 * set, are stored as JPEG with DCTDecode. Everything else is re-encoded as PNG in memory and then
 * parsed, which yields FlateDecode data and optional transparency. OutputXml writes the resource
 * entry and reserves object numbers, so it must run before SetExpandedSql writes the image object
 * and any mask object.
 */
using System;
using System.Globalization;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class Registrations: IComparable
	{

		/// <summary>
		/// Stream bytes of the main image object; their length becomes the Length entry.
		/// </summary>
		private byte[] Invoker;
		/// <summary>
		/// Index that follows the image prefix in the XObject name.
		/// </summary>
		private readonly int CompleteOnEOF;


		/// <summary>
		/// Width, height and bits per component written into the image dictionary.
		/// </summary>
		private int NonSmoke;
		private int FileSystemRaw;
		private int CheckContent;

		/// <summary>
		/// Colour space, filter, and the DecodeParms for the main and alpha streams; both
		/// DecodeParms stay null for JPEG data.
		/// </summary>
		private string TextLoader;
		private string ResetAllData;
		private string PftNonZero;
		private string AllExpressions;

		/// <summary>
		/// Mask array text for colour-key transparency, or null when there is none.
		/// </summary>
		private string Chunk3;
		/// <summary>
		/// Alpha bytes for a soft mask, kept only when the constructor asks for them.
		/// </summary>
		private byte[] BackendError;
		/// <summary>
		/// Bytes for a one-bit stencil mask, taken from the parsed PNG.
		/// </summary>
		private byte[] Names;

		/// <summary>
		/// Transparent colour packed one value per byte in the low 24 bits, or -1 for none;
		/// CompareTo also uses it.
		/// </summary>
		private readonly long BaseUriList;
		/// <summary>
		/// Object numbers of the image and of its mask; both are 0 until OutputXml reserves them.
		/// </summary>
		private int Holes;
		private int Enabled;


		public Registrations(TUIImage Throttle, int HasYield, Stream UrlPath, long ValueToCompare, bool Stateless, bool Streamable, TUIRectangle IsPartialOnly)
		{
			CompleteOnEOF = HasYield;
			Chunk3 = null;
			BackendError = null;
			BaseUriList = ValueToCompare;
			// PNG data is parsed directly from the start of the stream, without decoding it into
			// an image.
			if (UrlPath != null && TPdfPng.RemoveMapFor(UrlPath))
			{
				UrlPath.Position = 0;
				ScheduleJob(UrlPath, Streamable);
				return;
			}

			TUIImage b = Throttle;
			try
			{

				// When no image is supplied, the stream is decoded here, and the finally block
				// disposes that decoded copy.
				if (Throttle == null && UrlPath != null)
				{
					UrlPath.Position = 0;
					b = TUIImage.FromStream(UrlPath);
				}
				// Stateless forces the JPEG path even for images stored in another format.
				if (Stateless || b.RawFormat == TXlsImgType.Jpeg)
				{
					MoveToFront(b, UrlPath, IsPartialOnly);
				}
				else
				{
					OnClosed(b, Streamable, IsPartialOnly);

				}
			}
			finally
			{
				// Only an image created in this constructor is disposed; the caller keeps
				// ownership of Throttle.
				if (b != null && b != Throttle)
				{
					b.Dispose();
				}
			}
		}

		/// <summary>
		/// Re-encodes the image as PNG in memory, so every non-JPEG source goes through the same
		/// PNG parser.
		/// </summary>
		private void OnClosed(TUIImage Usings, bool Questions, TUIRectangle BlendMode)
		{
			using (MemoryStream g = new MemoryStream())
			{
				PlusRegister1(Usings, BlendMode, g, TXlsImgType.Png);
				g.Position = 0;
				ScheduleJob(g, Questions);
			}
		}

		private static void PlusRegister1(TUIImage Predecessors, TUIRectangle AnyElement, MemoryStream UsingStatement, TXlsImgType OpenTime)
		{
			// A metafile has no pixels of its own, so it is rasterized over the given rectangle
			// before it is saved.
			if (Predecessors.IsMetafile)
			{
				using (TUIImage f = Predecessors.RasterMetafile(AnyElement))
				{
					f.Save(UsingStatement, OpenTime);
				}
			}
			else
			{
				Predecessors.Save(UsingStatement, OpenTime);
			}
		}

		private void MoveToFront(TUIImage Emails, Stream CorFunction, TUIRectangle DefaultTag)
		{
			// Bytes already in a MemoryStream holding a JPEG are taken as they are; any other stream is
			// re-encoded from the decoded image below.
			MemoryStream OnlyOnce = CorFunction as MemoryStream;
			if (OnlyOnce != null && Emails.RawFormat == TXlsImgType.Jpeg)
			{
				Invoker = OnlyOnce.ToArray();
			}
			else
			{
				Invoker = null;
			}
			// JPEG data is written with 8 bits per component and no decode parameters.
			CheckContent = 0x08;
			PftNonZero = null;
			AllExpressions = null;
			if (Emails.Is8bitGrayscale)
			{
				TextLoader = ObjectPool.TryRemoveRule(TPdfToken.DeviceGrayName);
			}
			else
			{
				TextLoader = ObjectPool.TryRemoveRule(TPdfToken.DeviceRGBName);
			}
			ResetAllData = ObjectPool.TryRemoveRule(TPdfToken.DCTDecodeName);
			NonSmoke = (int)Emails.Width;
			FileSystemRaw = (int)Emails.Height;

			// Reached when the bytes could not be taken over directly, so the image is encoded as
			// JPEG here.
			if (Invoker == null)
			{
				using (MemoryStream MemoryStream = new MemoryStream())
				{
					PlusRegister1(Emails, DefaultTag, MemoryStream, TXlsImgType.Jpeg);
					Invoker = MemoryStream.ToArray();
				}
			}

			// Builds a colour-key mask: each channel within 15 of the key value counts as
			// transparent, clamped to 0..255. For example, 0x00FF8010 gives [1 31 113 143 240
			// 255].
			if (BaseUriList != -1)
			{
				int MaxSerializationDepth = (int)(BaseUriList & 0xFF);
				int BinarySearch = (int)((BaseUriList >> 8) & 0xFF);
				int Show = (int)((BaseUriList >> 16) & 0xFF);
				Chunk3 = ObjectPool.TryRemoveRule(TPdfToken.OpenArray) + string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}", Math.Max(MaxSerializationDepth - 15, 0), Math.Min(MaxSerializationDepth + 15, 255), Math.Max(BinarySearch - 15, 0), Math.Min(BinarySearch + 15, 255), Math.Max(Show - 15, 0), Math.Min(Show + 15, 255)) + ObjectPool.TryRemoveRule(TPdfToken.CloseArray);
			}
		}

		private void ScheduleJob(Stream ViewportHeight, bool IsEmail)
		{
			using (MemoryStream m = new MemoryStream())
			{
				BinderWrapper MethodGuardSyntax = new BinderWrapper(m);
				// Fills the holder with the PNG header fields, palette, transparency and extra
				// mask or alpha bytes; the image data goes into m.
				TPdfPng.ReadToEnd(ViewportHeight, MethodGuardSyntax);
				Invoker = m.ToArray();
				NonSmoke = (int)MethodGuardSyntax.CharSetUnicode;
				FileSystemRaw = (int)MethodGuardSyntax.SymKeyMap;
				CheckContent = MethodGuardSyntax.LogFilePath;
				// A bit depth of 16 is refused.
				if (CheckContent == 0x10)
				{
					PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
				}
				int k = 1;
				// The cases follow the PNG colour types: 0 grey, 2 RGB, 3 palette, 4 grey with
				// alpha and 6 RGB with alpha; any other value is refused. k counts the colour
				// components per pixel for the predictor parameters.
				switch (MethodGuardSyntax.ErrorsField)
				{
					case 0:
						TextLoader = ObjectPool.TryRemoveRule(TPdfToken.DeviceGrayName);
						// Grey transparency is one 16-bit sample, used as both ends of the Mask
						// range; bytes 01 02 give [258 258].
						if (MethodGuardSyntax.TestDataFile != null && MethodGuardSyntax.TestDataFile.Length >= 2)
						{
							Chunk3 = ObjectPool.TryRemoveRule(TPdfToken.OpenArray) + string.Format(CultureInfo.InvariantCulture, "{0} {0}", (MethodGuardSyntax.TestDataFile[0] << 8) + MethodGuardSyntax.TestDataFile[1]) + ObjectPool.TryRemoveRule(TPdfToken.CloseArray);
						}
						break;

					case 2:
						TextLoader = ObjectPool.TryRemoveRule(TPdfToken.DeviceRGBName);
						k = 3;
						if (MethodGuardSyntax.TestDataFile != null && MethodGuardSyntax.TestDataFile.Length >= 6)
						{
							// Three 16-bit samples, one per channel, each repeated as a range of
							// one value.
							Chunk3 = ObjectPool.TryRemoveRule(TPdfToken.OpenArray) + string.Format(CultureInfo.InvariantCulture, "{0} {0} {1} {1} {2} {2}", (MethodGuardSyntax.TestDataFile[0] << 8) + MethodGuardSyntax.TestDataFile[1], (MethodGuardSyntax.TestDataFile[2] << 8) + MethodGuardSyntax.TestDataFile[3], (MethodGuardSyntax.TestDataFile[4] << 8) + MethodGuardSyntax.TestDataFile[5]) + ObjectPool.TryRemoveRule(TPdfToken.CloseArray);
						}
						break;
					case 3:
						// The palette bytes become an Indexed colour space over DeviceRGB.
						TextLoader = CreateBuilder(MethodGuardSyntax.Offline);
						if (MethodGuardSyntax.TestDataFile != null && MethodGuardSyntax.TestDataFile.Length > 0)
						{
							// When the palette has transparency, TPdfPng.StatusOnLeave builds
							// alpha bytes from the image data and the transparency table.
							MethodGuardSyntax.ReaderId = TPdfPng.StatusOnLeave(Invoker, NonSmoke, FileSystemRaw, MethodGuardSyntax.TestDataFile, CheckContent);
						}
						break;

					case 4:
						TextLoader = ObjectPool.TryRemoveRule(TPdfToken.DeviceGrayName);
						break;

					case 6:
						TextLoader = ObjectPool.TryRemoveRule(TPdfToken.DeviceRGBName);
						k = 3;
						break;

					default:
						PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
						break;

				}
				// Alpha bytes are kept only when asked for; otherwise no soft mask is written.
				if (IsEmail)
				{
					BackendError = MethodGuardSyntax.ReaderId;
				}
				Names = MethodGuardSyntax.SecondPage;
				// A nonzero value in this header byte is refused.
				if (MethodGuardSyntax.DbPath != 0)
				{
					PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
				}

				ResetAllData = ObjectPool.TryRemoveRule(TPdfToken.FlateDecodeName);

				// Predictor 15 tells the reader that each row starts with a PNG filter byte.
				// Colors, BitsPerComponent and Columns must match the rows: a 100-pixel-wide 8-bit
				// RGB image gives Colors 3, BitsPerComponent 8 and Columns 100.
				PftNonZero = ObjectPool.TryRemoveRule(TPdfToken.StartDictionary) + string.Format(CultureInfo.InvariantCulture, ObjectPool.TryRemoveRule(TPdfToken.PredictorName) + " {0} ", 15) +
					string.Format(CultureInfo.InvariantCulture, ObjectPool.TryRemoveRule(TPdfToken.ColorsName) + " {0} ", k) +
					string.Format(CultureInfo.InvariantCulture, ObjectPool.TryRemoveRule(TPdfToken.BitsPerComponentName) + " {0} ", CheckContent) +
					string.Format(CultureInfo.InvariantCulture, ObjectPool.TryRemoveRule(TPdfToken.ColumnsName) + " {0} ", NonSmoke) +
					ObjectPool.TryRemoveRule(TPdfToken.EndDictionary);

				// The alpha stream uses the same predictor with one 8-bit component per pixel.
				AllExpressions = ObjectPool.TryRemoveRule(TPdfToken.StartDictionary) + string.Format(CultureInfo.InvariantCulture, ObjectPool.TryRemoveRule(TPdfToken.PredictorName) + " {0} ", 15) +
					string.Format(CultureInfo.InvariantCulture, ObjectPool.TryRemoveRule(TPdfToken.ColorsName) + " {0} ", 1) +
					string.Format(CultureInfo.InvariantCulture, ObjectPool.TryRemoveRule(TPdfToken.BitsPerComponentName) + " {0} ", 8) +
					string.Format(CultureInfo.InvariantCulture, ObjectPool.TryRemoveRule(TPdfToken.ColumnsName) + " {0} ", NonSmoke) +
					ObjectPool.TryRemoveRule(TPdfToken.EndDictionary);
			}
		}

		private static string CreateBuilder(byte[] NewItems)
		{
			// The highest index is the palette entry count minus one; a 12-byte palette holds 4
			// entries and gives 3.
			string newPalette = ObjectPool.TryRemoveRule(TPdfToken.OpenArray) +
				ObjectPool.TryRemoveRule(TPdfToken.IndexedName) + " " +
				ObjectPool.TryRemoveRule(TPdfToken.DeviceRGBName) + " " +
				string.Format(CultureInfo.InvariantCulture, "{0}", NewItems.Length / 3 - 1) + " ";

			System.Text.StringBuilder CallerName = new System.Text.StringBuilder();
			// Each byte becomes two uppercase hex digits inside the angle brackets.
			for (int i = 0; i < NewItems.Length; i++)
			{
				CallerName.Append(string.Format(CultureInfo.InvariantCulture, "{0:X2}", NewItems[i]));
			}

			return newPalette + "<" + CallerName + ">" + ObjectPool.TryRemoveRule(TPdfToken.CloseArray);
		}

		public void OutputXml(ResolveFlags CopyMerged, SetChannel StatusUrl)
		{
			// Writes the image name (the prefix plus 3 for index 3), followed by a reference to
			// the image object.
			BadJob2.BuildOptions(CopyMerged, ObjectPool.TryRemoveRule(TPdfToken.ImgPrefix) + CompleteOnEOF.ToString(CultureInfo.InvariantCulture) + " ");

			// Object numbers are reserved on first use only, so repeated resource entries point at
			// the same objects.
			if (Holes <= 0)
			{
				Holes = StatusUrl.ToGdkPoint();
			}
			BytesFormatter.Test3655Case2(CopyMerged, Holes);

			// The mask object number is reserved here so that PushEach can reference it from the
			// main image dictionary.
			if (BackendError != null && Enabled <= 0)
			{
				Enabled = StatusUrl.ToGdkPoint();
			}
		}

		public void SwitchOverBool(ResolveFlags ReadWriteProp)
		{
			// Paint operator for this image, using the same name that OutputXml writes.
			BadJob2.PushBack(ReadWriteProp, ObjectPool.TryRemoveRule(TPdfToken.ImgPrefix) + CompleteOnEOF.ToString(CultureInfo.InvariantCulture) + " " + ObjectPool.TryRemoveRule(TPdfToken.CommandDo));
		}

		public void SetExpandedSql(ResolveFlags Inline, SetChannel RunTrotterStep)
		{
			// The main image is written first, then the mask object, but only when alpha bytes
			// were kept.
			PushEach(Inline, RunTrotterStep, false, Holes);

			if (BackendError != null)
			{
				PushEach(Inline, RunTrotterStep, true, Enabled);
			}
		}

		private void PushEach(ResolveFlags DummyDataTable, SetChannel IsBackground, bool CommitSequence, int TimeFormatDay)
		{

			BytesFormatter.AddNullType(IsBackground, DummyDataTable, TimeFormatDay); //BeginObj
			BadJob2.IsNextToMargin(DummyDataTable);
			BadJob2.MatchArguments(DummyDataTable, TPdfToken.TypeName, TPdfToken.XObjectName);
			BadJob2.MatchArguments(DummyDataTable, TPdfToken.SubtypeName, TPdfToken.ImageName);
			BadJob2.CultureService(DummyDataTable, TPdfToken.WidthName, NonSmoke);
			BadJob2.CultureService(DummyDataTable, TPdfToken.HeightName, FileSystemRaw);
			// Main image dictionary: the mask reference, colour key, length, colour space and
			// decode parameters.
			if (!CommitSequence)
			{
				BadJob2.CultureService(DummyDataTable, TPdfToken.BitsPerComponentName, CheckContent);
				if (BackendError != null)
				{
					BadJob2.GetReadLock(DummyDataTable, EventHour, BytesFormatter.CreateHasher(Enabled));
				}

				if (Chunk3 != null)
				{
					BadJob2.GetReadLock(DummyDataTable, TPdfToken.MaskName, Chunk3);
				}
				BadJob2.CultureService(DummyDataTable, TPdfToken.LengthName, Invoker.Length);
				BadJob2.GetReadLock(DummyDataTable, TPdfToken.ColorSpaceName, TextLoader);
				if (PftNonZero != null)
				{
					BadJob2.GetReadLock(DummyDataTable, TPdfToken.DecodeParmsName, PftNonZero);
				}
			}
			else if (Names != null && Chunk3 == null)
			{
				// Stencil case: when stencil bytes exist and there is no colour key, the second
				// object is a one-bit ImageMask.
				ApplyBase(DummyDataTable);
			}
			else //Smask
			{
				// Soft mask case: an 8-bit DeviceGray alpha stream.
				BadJob2.CultureService(DummyDataTable, TPdfToken.BitsPerComponentName, 8);
				BadJob2.CultureService(DummyDataTable, TPdfToken.LengthName, BackendError.Length);
				BadJob2.MatchArguments(DummyDataTable, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
				if (AllExpressions != null)
				{
					BadJob2.GetReadLock(DummyDataTable, TPdfToken.DecodeParmsName, AllExpressions);
				}
			}
			// Both objects use the main image's filter.
			BadJob2.GetReadLock(DummyDataTable, TPdfToken.FilterName, ResetAllData);

			BadJob2.OnReconnecting(DummyDataTable);

			NaiveUriRouter.RemapNormal(DummyDataTable); //BeginStream

			// The stream bytes follow the same three-way choice as the dictionary above, so Length
			// matches the bytes that are written.
			if (!CommitSequence)
			{
				DummyDataTable.CreateArgNames(Invoker);
			}
			else if (Names != null)
			{
				DummyDataTable.CreateArgNames(Names);
			}
			else
			{
				DummyDataTable.CreateArgNames(BackendError);
			}

			NaiveUriRouter.DecodeRot13(DummyDataTable); //EndStream

			BytesFormatter.MatchString(DummyDataTable); //EndObj
		}

		private TPdfToken EventHour
		{
			get
			{

				// Mask refers to a stencil image, SMask to an alpha image.
				if (Names != null)
				{
					return TPdfToken.MaskName;
				}
				else
				{
					return TPdfToken.SMaskName;
				}
			}
		}

		private void ApplyBase(ResolveFlags FriendlyDate)
		{

			// One bit per pixel and ImageMask true, with no colour space, as a stencil mask
			// requires.
			BadJob2.CultureService(FriendlyDate, TPdfToken.BitsPerComponentName, 1);
			BadJob2.CultureService(FriendlyDate, TPdfToken.LengthName, Names.Length);
			BadJob2.MatchArguments(FriendlyDate, TPdfToken.ImageMaskName, TPdfToken.TrueText);
		}

		/// <summary>
		/// Orders by image bytes, then colour space, then colour key, then alpha bytes, so that images
		/// which are the same in all four compare as 0 and share one object. A non-Registrations argument sorts
		/// first.
		/// </summary>
		public int CompareTo(object Tracks)
		{
			Registrations r = Tracks as Registrations;
			if (r == null)
			{
				return 1;
			}

			// Lengths are compared first; this is cheap and keeps the byte loop within both
			// arrays.
			int verticalDelta = Invoker.Length.CompareTo(r.Invoker.Length);
			if (verticalDelta != 0)
			{
				return verticalDelta;
			}

			for (int i = 0; i < Invoker.Length; i++)
			{
				int cmp = Invoker[i].CompareTo(r.Invoker[i]);
				if (cmp != 0)
				{
					return cmp;
				}
			}
			// Ordinal comparison of the colour space text, so Indexed palettes with different
			// bytes also differ.
			int spaceDelta = String.CompareOrdinal(TextLoader, r.TextLoader);
			if (spaceDelta != 0)
			{
				return spaceDelta;
			}
			int lastDirDelta = BaseUriList.CompareTo(r.BaseUriList);
			if (lastDirDelta != 0)
			{
				return lastDirDelta;
			}

			// An image without alpha bytes sorts before one with them.
			if (BackendError == null)
			{
				if (r.BackendError != null)
				{
					return -1;
				}
				return 0;
			}

			if (r.BackendError == null)
			{
				return 1;
			}

			verticalDelta = BackendError.Length.CompareTo(r.BackendError.Length);
			if (verticalDelta != 0)
			{
				return verticalDelta;
			}
			for (int i = 0; i < BackendError.Length; i++)
			{
				int Child = BackendError[i].CompareTo(r.BackendError[i]);
				if (Child != 0)
				{
					return Child;
				}
			}

			return 0;
		}
	}
}
