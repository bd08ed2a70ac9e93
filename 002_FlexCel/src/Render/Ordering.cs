/*
 * Writes rendered output to a file, with each subclass supplying the bytes through GetItem: one
 * saves an image in a mapped format, and the other passes the stream to a caller's delegate.
 * SetRhc opens the file and then writes. A narrow set of open failures is traced instead of
 * thrown.
 */
using System;
using System.IO;
using System.Security;
using System.Runtime.InteropServices;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using FlexCel.Render;
using System.Runtime.CompilerServices;

namespace FlexCel.Render
{
	internal abstract class Ordering
	{
		internal void SetRhc(bool SymDocuments, bool ShowSpaces, string ForeignKeys)
		{
			bool OpenSucceeded = false;
			try
			{
				FileMode fm = FileMode.CreateNew;
				// Overwriting is allowed only when ShowSpaces is set; otherwise an existing file
				// makes the open fail.
				if (ShowSpaces) fm = FileMode.Create;
				using (FileStream fs = new FileStream(ForeignKeys, fm, FileAccess.Write, FileShare.None))
				{
					// Once the file is open, a later IOException comes from writing and is always
					// rethrown.
					OpenSucceeded = true;
					GetItem(fs);
				}
			}
			catch (IOException ex)
			{
				// The exception is swallowed and traced only when both flags are set, the open
				// itself failed, unmanaged permission exists and the HRESULT matches.
				if (!SymDocuments || !ShowSpaces) throw;
				if (OpenSucceeded) throw; //Should never happen.
				if(!FlxUtils.HasUnmanagedPermissions()) throw;
				if (BoolFromYaml(ex)) throw;  
				if (FlexCelTrace.HasListeners) FlexCelTrace.Write(new THtmlSaveSharingViolationError(ex.Message, ForeignKeys));
			}
		}

		#region InteropHelpers
		/// <summary>
		/// If possible avoid inlining this method (i.e. covering it with a try. Move it to another method instead).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SecuritySafeCritical]
		internal static bool BoolFromYaml(IOException ex)
		{
			Int32 err = 0;
			try
			{
				err = Marshal.GetHRForException(ex);
			}
			catch (SecurityException)
			{
			}

			// A SecurityException above leaves err at 0, which does not match, so the caller
			// rethrows.
			if (err != unchecked((int)0x80070020)) return true;
			return false;
		}
		#endregion


		#region Abastract
		protected abstract void GetItem(Stream ForeignKeys);
		#endregion
	}

	internal class QueryOptions: Ordering
	{
		[FlexCel.Core.Borrower]
		private readonly TUIImage img;
		private readonly THtmlImageFormat imgFormat;

				internal QueryOptions(TUIImage InnerContext, THtmlImageFormat Includes)
		{
			img = InnerContext;
			imgFormat =  Includes;
		}

		protected override void GetItem(Stream ForeignKeys)
		{

			img.Save(ForeignKeys, LoggingLevel.ParseOrderBy(imgFormat));
		}
	}


	internal class NotNullAdapter: Ordering
	{
		private readonly Action<Stream> bmpDelegate;
				internal NotNullAdapter(Action<Stream> ViewHolder)
		{
			bmpDelegate = ViewHolder;
		}


		protected override void GetItem(Stream ForeignKeys)
		{
			bmpDelegate(ForeignKeys);
		}


	}
}
