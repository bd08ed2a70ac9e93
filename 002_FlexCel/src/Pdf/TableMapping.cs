using FlexCel.Core;

#if (MONOMAC || iOS)
using FlexCel.Render;
#endif
using System;
using System.Text;
using System.Globalization;
using System.IO;


namespace FlexCel.Pdf
{
	internal class TableMapping: IComparable

	{
        private readonly int FlipHorizontal;
        private readonly long SatFactor;

        private int TagsReadOnly, Successors, TextLine;
        private string HmacSha1, Question, InString, OpenFile;
        private byte[] Visible, ColumnJobName, CurrentRequest;
        private string ItemsRemoved;
        private int CARRET, LineDown;

        public TableMapping(TUIImage img, int sMask, Stream stream, long stencilKey, bool avoidStream, bool stencil, TUIRectangle imageBoundsForMetaRaster)
        {

            this.FlipHorizontal = sMask;

			ItemsRemoved = null;
            ColumnJobName = null;
            SatFactor = stencilKey;

            if (stream != null && TPdfPng.CreateStepper(stream))
            {
                stream.Position = 0;
                AddKeyToIndex(stream, stencil);
                return;
            }


            TUIImage image = img;
            try
            {
                if (image == null && stream != null)
                {
                    stream.Position = 0;
                    image = TUIImage.FromStream(stream);
                }

                if (avoidStream || image.RawFormat == TXlsImgType.Jpeg)
                {
                    LastSearch2(image, stream, imageBoundsForMetaRaster);
                    return;
                }

                PrintModifiers(image, stencil, imageBoundsForMetaRaster);
            }
            finally
            {
                if (image != null && image != img)
                {
#pragma warning disable CA2000
                    image.Dispose();
#pragma warning restore CA2000
                }
			}

        }

        private void PrintModifiers(TUIImage icon, bool step, TUIRectangle clientRect)
        {
            using (MemoryStream objSettingsTarget = new MemoryStream())
            {
                NotACmd(icon, clientRect, objSettingsTarget, TXlsImgType.Png);

                objSettingsTarget.Position = 0;
                AddKeyToIndex(objSettingsTarget, step);
            }
		}

        private static void NotACmd(TUIImage image, TUIRectangle imageBoundsForMetaRaster, MemoryStream ms, TXlsImgType file)
        {
            if (image.IsMetafile)
			{
                using (TUIImage vectorial = image.RasterMetafile(imageBoundsForMetaRaster))
				{
					vectorial.Save(ms, file);
				}
			}
			else
			{
				image.Save(ms, file);
			}
        }



        private void LastSearch2(TUIImage img, Stream stream, TUIRectangle imageBoundsForMetaRaster)  // Requires jpeg...
		{
            MemoryStream ms = stream as MemoryStream;
            if (ms != null && img.RawFormat == TXlsImgType.Jpeg)
			{
				Visible = ms.ToArray();
			}
			else
			{
				Visible = null;
			}

			TextLine = 8;
            InString = null;
			OpenFile = null;

			if (img.Is8bitGrayscale)
			{
                HmacSha1 = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
            }
			else
			{
				HmacSha1 = TPdfTokens.GetString(TPdfToken.DeviceRGBName);
            }

			Question = TPdfTokens.GetString(TPdfToken.DCTDecodeName);
			TagsReadOnly = (int)img.Width;
			Successors = (int)img.Height;

			if (Visible == null)
			{
                using (MemoryStream objSettingsTarget = new MemoryStream())
				{
					NotACmd(img, imageBoundsForMetaRaster, objSettingsTarget, TXlsImgType.Jpeg);
					Visible = objSettingsTarget.ToArray();
				}
			}

			if (SatFactor != -1)
			{
                int r = (int)(SatFactor & 0xFF);
                int g = (int)((SatFactor >> 8) & 0xFF);
                int b = (int)((SatFactor >> 16) & 0xFF);
                ItemsRemoved = TPdfTokens.GetString(TPdfToken.OpenArray) + String.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}", Math.Max(r-15, 0), Math.Min(r+15, 255), Math.Max(g-15, 0), Math.Min(g+15, 255), Math.Max(b-15, 0), Math.Min(b+15, 255)) + TPdfTokens.GetString(TPdfToken.CloseArray);
			}
        }



        private void AddKeyToIndex(Stream ms, bool alsoCreateuMask)  // Requires png.
        {
            using (MemoryStream destStream = new MemoryStream())
            {
                RestHelper objHelper = new RestHelper(destStream);
                TPdfPng.TestMinimal(ms, objHelper);

                Visible = destStream.ToArray();
                TagsReadOnly = (int)objHelper.Position1;
                Successors = (int)objHelper.Initializing;
                TextLine = (int)objHelper.BinderTarget;
                if (TextLine == 16)
				{
					PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
				}


                int numberofComponents = 1;
                switch (objHelper.BufferQ)
				{
					case 0:
                    HmacSha1 = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
                        if (objHelper.StringField4 != null && objHelper.StringField4.Length >= 2)
						{
                            ItemsRemoved = TPdfTokens.GetString(TPdfToken.OpenArray) + String.Format(CultureInfo.InvariantCulture, "{0} {0}", ((int)objHelper.StringField4[0] << 8) + objHelper.StringField4[1]) + TPdfTokens.GetString(TPdfToken.CloseArray);
						}
						break;
					case 2:
                    HmacSha1 = TPdfTokens.GetString(TPdfToken.DeviceRGBName);
                        numberofComponents = 3;
                        if (objHelper.StringField4 != null && objHelper.StringField4.Length >= 6)
						{
                            ItemsRemoved = TPdfTokens.GetString(TPdfToken.OpenArray) + String.Format(CultureInfo.InvariantCulture, "{0} {0} {1} {1} {2} {2}", ((int)objHelper.StringField4[0] << 8) + objHelper.StringField4[1], ((int)objHelper.StringField4[2] << 8) + objHelper.StringField4[3], ((int)objHelper.StringField4[4] << 8) + objHelper.StringField4[5]) + TPdfTokens.GetString(TPdfToken.CloseArray);
						}
						break;
					case 3:
                        HmacSha1 = ToPhysicalPath(objHelper.Equality);
                        if (objHelper.StringField4 != null && objHelper.StringField4.Length != 0)
						{
                            objHelper.IsAspxSource = TPdfPng.TestPublic(Visible, TagsReadOnly, Successors, objHelper.StringField4, TextLine);
						}
						break;
					case 4:
                    HmacSha1 = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
                        break;
					case 6:
                    HmacSha1 = TPdfTokens.GetString(TPdfToken.DeviceRGBName);
                        numberofComponents = 3;
						break;
					default:
						PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
						break;
				}

				if (alsoCreateuMask)
				{
					ColumnJobName = objHelper.IsAspxSource;
				}

				CurrentRequest = objHelper.ByValStr;

				if (objHelper.AccountType != 0)
				{
					PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
				}

                Question = TPdfTokens.GetString(TPdfToken.FlateDecodeName);
                InString = TPdfTokens.GetString(TPdfToken.StartDictionary) + String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.PredictorName) + " {0} ", 15) + String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColorsName) + " {0} ", numberofComponents) + String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.BitsPerComponentName) + " {0} ", TextLine) + String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColumnsName) + " {0} ", TagsReadOnly) + TPdfTokens.GetString(TPdfToken.EndDictionary);
                OpenFile = TPdfTokens.GetString(TPdfToken.StartDictionary) + String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.PredictorName) + " {0} ", 15) + String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColorsName) + " {0} ", 1) + String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.BitsPerComponentName) + " {0} ", 8) + String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColumnsName) + " {0} ", TagsReadOnly) + TPdfTokens.GetString(TPdfToken.EndDictionary);
            }
        }

        private static string ToPhysicalPath(byte[] palette)
        {
            string result = TPdfTokens.GetString(TPdfToken.OpenArray) + TPdfTokens.GetString(TPdfToken.IndexedName) + " " + TPdfTokens.GetString(TPdfToken.DeviceRGBName) + " " + String.Format(CultureInfo.InvariantCulture, "{0}", palette.Length / 3 - 1) + " ";
            StringBuilder hexNums = new StringBuilder();
            for (int i = 0; i < palette.Length; i++)
            {
                hexNums.Append(String.Format(CultureInfo.InvariantCulture, "{0:X2}", palette[i]));
            }
            return result + "<" + hexNums + ">" + TPdfTokens.GetString(TPdfToken.CloseArray);
        }



        public void VariablesNames(BaseSource ms, AnyActionMatch p)
        {
            ProcessChar(ms, p, false, CARRET);

			if (ColumnJobName != null)
			{
                ProcessChar(ms, p, true, LineDown);
			}
		}

        private void ProcessChar(BaseSource ms, AnyActionMatch p, bool useMask, int resourceIndex)
        {
			TagController.UploadTextFile(p, ms, resourceIndex);
			TypeDefTable.RunAsPrompt(ms);

            TypeDefTable.ToNative(ms, TPdfToken.TypeName, TPdfToken.XObjectName);
            TypeDefTable.ToNative(ms, TPdfToken.SubtypeName, TPdfToken.ImageName);
            TypeDefTable.GetLeaseId(ms, TPdfToken.WidthName, TagsReadOnly);
            TypeDefTable.GetLeaseId(ms, TPdfToken.HeightName, Successors);


			if (!useMask)
			{
                TypeDefTable.GetLeaseId(ms, TPdfToken.BitsPerComponentName, TextLine);

				if (ColumnJobName != null)
				{
                    TypeDefTable.StopService(ms, XriResolver, TagController.SwitchOverBool(LineDown));
				}

				if (ItemsRemoved != null)
				{
                    TypeDefTable.StopService(ms, TPdfToken.MaskName, ItemsRemoved);
				}


                TypeDefTable.GetLeaseId(ms, TPdfToken.LengthName, Visible.Length);
                TypeDefTable.StopService(ms, TPdfToken.ColorSpaceName, HmacSha1);
				if (InString != null)
				{
                    TypeDefTable.StopService(ms, TPdfToken.DecodeParmsName, InString);
				}
			}
			else
			{
				if (CurrentRequest != null && ItemsRemoved == null)
                    OnMouseMove(ms);
				else
				{
                    TypeDefTable.GetLeaseId(ms, TPdfToken.BitsPerComponentName, 8);

                    TypeDefTable.GetLeaseId(ms, TPdfToken.LengthName, ColumnJobName.Length);
                    TypeDefTable.ToNative(ms, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
					if (OpenFile != null)
					{
                        TypeDefTable.StopService(ms, TPdfToken.DecodeParmsName, OpenFile);
					}
				}
			}

            TypeDefTable.StopService(ms, TPdfToken.FilterName, Question);

			TypeDefTable.IsNegative(ms);

			KVPair.StartingWith(ms);
			if (!useMask)
			{
					ms.SetMemberValue(Visible);
			}
			else
			{
				if (CurrentRequest != null)
					ms.SetMemberValue(CurrentRequest);
				else
					ms.SetMemberValue(ColumnJobName);
			}

			KVPair.PrintVersion(ms);
			TagController.IsInvocable(ms);
		}

        private TPdfToken XriResolver
        {
            get { return CurrentRequest != null ? TPdfToken.MaskName : TPdfToken.SMaskName; }
        }

        private void OnMouseMove(BaseSource ms)
        {
            TypeDefTable.GetLeaseId(ms, TPdfToken.BitsPerComponentName, 1);

            TypeDefTable.GetLeaseId(ms, TPdfToken.LengthName, CurrentRequest.Length);
            TypeDefTable.ToNative(ms, TPdfToken.ImageMaskName, TPdfToken.TrueText);
        }

        #region IComparable Members

        public int CompareTo(object obj)
        {
            TableMapping im = obj as TableMapping;
            if (im == null) return 1;

            int result = Visible.Length.CompareTo(im.Visible.Length);
            if (result != 0) return result;

            for (int i = 0; i < Visible.Length; i++)
            {
                result = Visible[i].CompareTo(im.Visible[i]);
                if (result != 0) return result;
            }

            result = String.CompareOrdinal(HmacSha1, im.HmacSha1);
            if (result != 0) return result;

            result = SatFactor.CompareTo(im.SatFactor);
            if (result != 0) return result;

            if (ColumnJobName == null)
            {
                if (im.ColumnJobName != null) return -1;
                return 0;
            }
            if (im.ColumnJobName == null) return 1;

            result = ColumnJobName.Length.CompareTo(im.ColumnJobName.Length);
            if (result != 0) return result;

            for (int i = 0; i < ColumnJobName.Length; i++)
            {
                result = ColumnJobName[i].CompareTo(im.ColumnJobName[i]);
                if (result != 0) return result;
            }

            return 0;
        }

        #endregion
    }
}
