/*
 * Builds text-import data connections with TextConnection and checks that they compare and hash by
 * value. It also sends them through an xlsx save and reopen in memory (SaveAsXlsxAndOpen) and
 * checks that their names, file type and parameter values come back. Connections go in with
 * SetDataConnections and are read from the reopened workbook with GetDataConnections.
 */
using System.IO;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using Xunit;

namespace FlexCel.Tests
{
	public class DataConnectionTests
	{
		/// <summary>
		/// Each connection built here is named "orders" and uses settings other than the defaults
		/// checked below: Mac file type and no credentials. It has two fields, a Text field at
		/// position 0 and a field at position 8 whose type the caller picks. The caller also picks
		/// the qualifier, so one argument is enough to make two connections differ.
		/// </summary>
		private static TDataConnection TextConnection(TDataConnectionFieldType secondField, TDataConnectionQualifier qualifier)
		{
			TDataConnection c = new TDataConnection();
			c.Name = "orders";
			c.ConnectionType = TDataConnectionType.Text;
			c.Credentials = TDataConnectionCredentialMethod.None;
			c.TextImportProperties = new TDataConnectionTextImportProperties();
			c.TextImportProperties.FileType = TDataConnectionFileType.Mac;
			c.TextImportProperties.Qualifier = qualifier;
			TDataConnectionTextField f1 = new TDataConnectionTextField();
			f1.Position = 0;
			f1.FieldType = TDataConnectionFieldType.Text;
			TDataConnectionTextField f2 = new TDataConnectionTextField();
			f2.Position = 8;
			f2.FieldType = secondField;
			c.TextImportProperties.TextFields.Add(f1);
			c.TextImportProperties.TextFields.Add(f2);
			return c;
		}

		private static XlsFile SaveAsXlsxAndOpen(XlsFile xls)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, TFileFormats.Xlsx);
				// Rewinding lets Open read the package that Save just wrote from its first byte.
				ms.Position = 0;
				XlsFile back = new XlsFile(true);
				back.Open(ms);
				return back;
			}
		}

		[Fact]
		public void ConnectionsCompareByTheirTextImportSettings()
		{
			TDataConnections a = new TDataConnections();
			a.Add(TextConnection(TDataConnectionFieldType.DayMonthYear, TDataConnectionQualifier.SingleQuote));
			TDataConnections b = new TDataConnections();
			b.Add(TextConnection(TDataConnectionFieldType.DayMonthYear, TDataConnectionQualifier.SingleQuote));
			Assert.Equal(a, b);
			Assert.Equal(a.GetHashCode(), b.GetHashCode());

			// A date order or a qualifier of one field is enough to tell two imports apart.
			Assert.NotEqual(a[0], TextConnection(TDataConnectionFieldType.MonthDayYear, TDataConnectionQualifier.SingleQuote));
			Assert.NotEqual(a[0], TextConnection(TDataConnectionFieldType.DayMonthYear, TDataConnectionQualifier.DoubleQuote));

			// A connection without settings takes the defaults of the file format.
			TDataConnectionTextImportProperties empty = new TDataConnectionTextImportProperties();
			// These are the values that a settings object made with no arguments starts with.
			Assert.Equal(TDataConnectionFileType.Windows, empty.FileType);
			Assert.Equal(TDataConnectionQualifier.DoubleQuote, empty.Qualifier);
			Assert.Equal(TDataConnectionCredentialMethod.Integrated, new TDataConnection().Credentials);
		}

		[Fact]
		public void ConnectionsSurviveAnXlsxSave()
		{
			// The part's root is written first into an empty part: its namespace declaration must stay.
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TDataConnections connections = new TDataConnections();
			connections.Add(TextConnection(TDataConnectionFieldType.Text, TDataConnectionQualifier.DoubleQuote));
			connections.Add(TextConnection(TDataConnectionFieldType.Text, TDataConnectionQualifier.DoubleQuote));
			// Renaming the second connection lets the read-back order be checked by name.
			connections[1].Name = "prices";
			xls.SetDataConnections(connections);
			TDataConnections read = SaveAsXlsxAndOpen(xls).GetDataConnections();
			Assert.Equal(2, read.Count);
			Assert.Equal(new[] { "orders", "prices" }, new[] { read[0].Name, read[1].Name });
			// Mac is not the default file type, so getting it back shows that the setting was
			// written and read.
			Assert.Equal(TDataConnectionFileType.Mac, read[1].TextImportProperties.FileType);
		}

		[Fact]
		public void ParameterValuesOfFalseAndZeroSurviveAnXlsxSave()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TDataConnections connections = new TDataConnections();
			connections.Add(TextConnection(TDataConnectionFieldType.Text, TDataConnectionQualifier.DoubleQuote));
			connections[0].Parameters = new TDataConnectionParameters();
			TDataConnectionParameter p = new TDataConnectionParameter();
			p.Name = "flag";
			p.ParameterType = TDataConnectionParameterType.Value;
			// One Value parameter carries both false and 0, and both must come back after the xlsx
			// save.
			p.AsBoolean = false;
			p.AsInteger = 0;
			connections[0].Parameters.Add(p);
			xls.SetDataConnections(connections);
			TDataConnectionParameter read = SaveAsXlsxAndOpen(xls).GetDataConnections()[0].Parameters[0];
			Assert.Equal(false, read.AsBoolean);
			Assert.Equal(0, read.AsInteger);
		}
	}
}
