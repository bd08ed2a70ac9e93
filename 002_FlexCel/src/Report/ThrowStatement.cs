/*
 * An ImgSize report value that builds a Health from an optional pair of arguments. When the first
 * argument is not a plain integer, it is compiled as an expression and evaluated at each output.
 * That result replaces the stored number while the other two Health parts are kept. Otherwise the
 * prebuilt Health is passed on unchanged, and the base output runs afterwards.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	internal class ThrowStatement : CustomLanguage
	{
		private ThrowStatement(string StartCapacity, TOneCellValue UTC, double CheckForError, double SignerPackageFolder, bool SplitFragment, TOneCellValue DataSizes): base(StartCapacity, TValueType.ImgSize)
		{
			Prefix = new Health(CheckForError, SignerPackageFolder, SplitFragment);
			MdVirtual = DataSizes;
		}


		internal static ThrowStatement WriteValues(ExcelFile TestProc, TextEventArgs Partitioner, DataBag APIDescriptionHeader, FlexCelReport ReportEngine, TOneCellValue FirstCap, TRichString ArgTypes, TRichString groupStrings)
		{
			bool showOriginal = false;
			TOneCellValue qInCertainCase = null;
			double nInCertainCase = 0;
			double clearPropertiesListener = 0;

			// Empty or whitespace-only arguments set the flag and leave both numbers at zero.
			if (groupStrings == null || groupStrings.ToString().Trim().Length == 0) showOriginal = true;
			else
			{
				TRichString[] NewID = new TRichString[2];
				ToUnixTime.CreateTypeMap(ArgTypes, groupStrings, NewID);
				int Event;
				if (ArrayRangeNode.ParseServers(NewID[0].ToString(), out  Event))
				{
					nInCertainCase = Event;
				}
				else
				{
					int stringType = -1;
					qInCertainCase = ToUnixTime.WithConversion(ToUnixTime.AddWidget(TestProc, NewID[0], ref stringType), TestProc, Partitioner, stringType, APIDescriptionHeader, ReportEngine);
				}

				// The second argument is read with the invariant culture, so "1.5" always means
				// one and a half.
				clearPropertiesListener = Convert.ToDouble(NewID[1].ToString(), CultureInfo.InvariantCulture);
			}

			return new ThrowStatement(ArgTypes.ToString(), FirstCap, nInCertainCase, clearPropertiesListener, showOriginal, qInCertainCase);
		}

		internal Health Prefix;
		private TOneCellValue MdVirtual;


		protected override void OutputToJson(int OverwriteString, int ParameterInstance, int hSoapModel, int IsFragment, IsExpression InputObject)
		{
			if (MdVirtual != null)
			{
				IsExpression z = new IsExpression();
				MdVirtual.MatchReference(OverwriteString, ParameterInstance, hSoapModel, IsFragment, z);
				// Convert.ToInt32 rounds a double to the nearest integer with halves going to
				// even, so 2.5 gives 2 and 3.5 gives 4.
				InputObject.Parameters = new Health(Convert.ToInt32(z.BlobIndex, CultureInfo.CurrentCulture), Prefix.LastLine, Prefix.FieldName);
			}
			else InputObject.Parameters = Prefix;
			base.OutputToJson(OverwriteString, ParameterInstance, hSoapModel, IsFragment, InputObject);
		}
	}
}
