/*
 * Writes rendered output to files and holds image style settings. PlainStylizer opens the target
 * file and passes the open stream to the subclass's TestReIndex. RouteBuilder saves a bitmap into
 * that stream, and TFChunkManager runs a delegate supplied by the caller. If the file cannot be
 * opened because of a sharing violation, the error can become a trace message. ChromedEnpoint
 * carries rendering options and can copy itself, and Settable pairs one of them with an image
 * format.
 */
using System;
using System.IO;
using System.Security;
using System.Runtime.InteropServices;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Render 
{
	#region ChromedEnpoint
	/// <summary>
	/// A class to create a copy of the image style settings.
	/// </summary>
	internal class ChromedEnpoint
	{
		internal double AddAccessor;
		internal TUISmoothingMode PushCount;
		internal TUIInterpolationMode AddToDo;
		internal bool RootVisualImpl;
		internal TImageNaming InnerList;
		internal TUIColor Delete2;
		internal bool StartMessage;
		internal bool Field2;

		internal ChromedEnpoint()
		{
			Delete2 = TUIColor.Empty;
		}

		public object TestFindType()
		{
			// Builds a new instance with all eight fields copied from this one.
			return new ChromedEnpoint(){AddAccessor = AddAccessor, PushCount = PushCount, AddToDo = AddToDo, RootVisualImpl = RootVisualImpl, 
				InnerList = InnerList, Delete2 = Delete2, StartMessage = StartMessage, Field2 = Field2};
		}
	}
	#endregion

	#region Settable

	/// <summary>
	/// A class that will be changed, so we can create different graphics for the same objects.
	/// </summary>
	internal class Settable
	{
		[Borrower]
		internal ChromedEnpoint RandomGuid; 
		internal THtmlImageFormat DoNotAllow;

		internal Settable(ChromedEnpoint style, THtmlImageFormat imageFormat)
		{
			this.RandomGuid = style;
			this.DoNotAllow = imageFormat;
		}
	}
	#endregion

	#region PlainStylizer
	internal abstract class PlainStylizer
	{
		#region Methods
		#region Internal
		internal void ResetsDefaults(bool throwException, bool overWrite, string fileName)
		{
			bool exist = false;

			try
			{
				// CreateNew throws IOException if the file already exists, so without overWrite an
				// existing file is never replaced.
				FileMode fileMode = FileMode.CreateNew;
				if (overWrite) fileMode = FileMode.Create;

				using (FileStream stream = new FileStream(fileName, fileMode, FileAccess.Write, FileShare.None))
				{
					// Set only after the file opened, so the catch block can tell a failure while
					// writing from a failure to open.
					exist = true;
					TestReIndex(stream);
				}
			}
			catch (IOException ex)
			{


				// The exception is swallowed only when throwException and overWrite are both true,
				// the file never opened, TestGrayscale returns true and the error is a sharing
				// violation.
				if (!throwException || !overWrite) throw;
				if (exist) throw; //if throw exception is true and overwrite is true, that means there was an exception while writting.
				if (!LATextReader.TestGrayscale()) throw;

				//there migth have been a sharing violation exception
				if (InitProperties(ex)) throw;

				// The swallowed failure is reported through the trace only when SubProperty1 is
				// set, and the method returns without writing anything.
				if (FlexCelTrace.SubProperty1)
					FlexCelTrace.TestLengthTwo(new THtmlSaveSharingViolationError(ex.Message, fileName));
			}
		}
		#endregion
		#endregion

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[SecuritySafeCritical]
		internal static bool InitProperties(IOException ex)
		{
			int hr = 0;
			// If reading the HRESULT throws SecurityException, hr stays 0, which does not match,
			// so the caller rethrows.
			try
			{
				hr = Marshal.GetHRForException(ex);
			}
			catch (SecurityException)
			{
			}

			// Returns true, meaning rethrow, for any HRESULT other than the sharing violation.
			if (hr != unchecked((int)0x80070020)) 
			{
				return true;
			}
			return false;
		}

		#region Abstract Methods
		protected abstract void TestReIndex(Stream stream);
		#endregion
	}
	#endregion

	#region RouteBuilder

	/// <summary>
	/// Handles saving a bitmap to a stream.
	/// </summary>
	internal class RouteBuilder : PlainStylizer
	{
		[Borrower]
		private readonly TUIImage bitmap;
		private readonly THtmlImageFormat imageFormat;

		internal RouteBuilder(TUIImage image, THtmlImageFormat imageFormat)
		{
			this.bitmap = image;
			this.imageFormat = imageFormat;
		}


		protected override void TestReIndex(Stream stream)
		{
			bitmap.Save(stream, Assigner.PeekObject(imageFormat));
		}
	}
	#endregion

	#region THtmlStream
	internal class TFChunkManager: PlainStylizer
	{
		private readonly Action<Stream> streamAction;

		internal TFChunkManager(Action<Stream> streamAction)
		{
			this.streamAction = streamAction;
		}


		protected override void TestReIndex(Stream stream)
		{
			// ResetsDefaults disposes the stream after this returns.
			streamAction(stream);
		}

	}
	#endregion


}
