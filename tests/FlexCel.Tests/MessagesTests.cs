using System;
using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.XlsAdapter;
using Xunit;

namespace FlexCel.Tests
{
	public class MessagesTests
	{
		[Fact]
		public void CoreErrorsThrowTheTableTextFormatted()
		{
			// The row 0 goes into the table text within quotes; the error code stays on the
			// exception.
			var ex = Assert.Throws<FlexCelCoreException>(() => FlxMessages.ThrowException(FlxErr.ErrInvalidRow, 0));
			Assert.Equal("Invalid row index: \"0\"", ex.Message);
			Assert.Equal(FlxErr.ErrInvalidRow, ex.ErrorCode);
			Assert.IsAssignableFrom<FlexCelException>(ex);
		}

		[Fact]
		public void InnerExceptionIsKept()
		{
			var inner = new InvalidOperationException("boom");
			var ex = Assert.Throws<FlexCelCoreException>(() => FlxMessages.ThrowException(inner, FlxErr.ErrInvalidRow, 3));
			Assert.Same(inner, ex.InnerException);
		}

		[Fact]
		public void ErrorsWithoutTextReportNameAndArguments()
		{
			// The message table has no entry for this error.
			Assert.Equal("ErrFontInvalid: Arial, 12", FlxMessages.GetString(FlxErr.ErrFontInvalid, "Arial", 12));
			// An error with no text and no arguments reports only its name.
			Assert.Equal("ErrBadCopyCols", XlsMessages.GetString(XlsErr.ErrBadCopyCols));
		}

		[Fact]
		public void AdapterAndPdfErrorsThrowTheirOwnExceptions()
		{
			var xe = Assert.Throws<FlexCelXlsAdapterException>(() => XlsMessages.ThrowException(XlsErr.ErrInvalidRow, 7));
			Assert.Equal(XlsErr.ErrInvalidRow, xe.ErrorCode);
			Assert.Equal("Invalid row index: \"7\"", xe.Message);

			var pe = Assert.Throws<FlexCelPdfException>(() => PdfMessages.ThrowException(PdfErr.ErrInvalidPageNumber, 7, 5));
			// The two spaces before "Must" are part of the table text the assertion matches.
			Assert.Equal("Invalid Page reference: \"7\"  Must be between 1 and 5.", pe.Message);
			Assert.IsAssignableFrom<FlexCelException>(pe);
		}
	}
}
