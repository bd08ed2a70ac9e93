/*
 * Writes an image to a file through a base class that opens the stream and handles open failures,
 * wraps images with optional ownership, and computes clipped counts from stored bounds.
 * MyEnum2.Optionals opens the file and calls the subclass's VerifyTypes, which TypePair implements
 * by saving its image.
 */
using System;
using System.Runtime.InteropServices;

using FlexCel.Core;
using System.IO;

#pragma warning disable 1591

namespace FlexCel.Render
{
	internal class MvxSettings
	{
		internal MockHelper BlockIndex;
		internal THtmlImageFormat Tolerance;
		
		internal MvxSettings(MockHelper YieldToken, THtmlImageFormat LineHeight)
		{
			BlockIndex = YieldToken;
			Tolerance = LineHeight;
		}
	}
	/// <summary>
	/// The image is disposed only when built as its owner; the reference is cleared either way, so
	/// a second Dispose does nothing.
	/// </summary>
	internal class DisabledOption: IDisposable
	{
		private bool SelectedPlugin;
		internal TUIImage DeltaDateTime;

		internal DisabledOption(TUIImage LeftMost, bool RequiredArity)
		{
			DeltaDateTime = LeftMost;
			SelectedPlugin = RequiredArity;
		}

		#region IDisposable Members

		public void Dispose()
		{
			if (SelectedPlugin && DeltaDateTime != null) DeltaDateTime.Dispose();
			DeltaDateTime = null;
			GC.SuppressFinalize(this);
		}

		#endregion
	}

	internal abstract class MyEnum2
	{
		protected abstract void VerifyTypes(Stream DateEntered);
		
		/// <summary>
		/// CreateNew fails on an existing file unless MultiMedia selects Create. LogPath separates
		/// open failures from write failures, and write failures always rethrow. An open failure is
		/// only traced when BundleInit and MultiMedia are both set, ToolManager.Compile() returns
		/// true and the error is a sharing violation; then nothing is written and no exception
		/// escapes.
		/// </summary>
		internal void Optionals(bool BundleInit, bool MultiMedia, string EndRegexType)
		{
			bool LogPath = false;
			try
			{
				FileMode AllowShow = FileMode.CreateNew;
				if (MultiMedia) AllowShow = FileMode.Create;
				
				using (FileStream Obj32GUID = new FileStream(EndRegexType, AllowShow, FileAccess.Write, FileShare.None))
				{
					LogPath = true;
					VerifyTypes(Obj32GUID);
				}
			}
			catch (IOException Signal)
			{
				if (!(BundleInit && MultiMedia)) throw;

				if (LogPath)
				{
					throw;
				}
				else
				{
					if (!ToolManager.Compile()) throw;

					if (EnqueueTask(Signal)) throw;
					if (FlexCelTrace.Condition) FlexCelTrace.LineBreak(new THtmlSaveSharingViolationError(Signal.Message, EndRegexType));
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Security.SecuritySafeCritical]
		internal static bool EnqueueTask(IOException RecordCount)
		{
			// HResult stays 0 when the lookup throws SecurityException, which counts as not a
			// sharing violation and makes the caller rethrow.
			int HResult = 0;
			try
			{
				HResult = Marshal.GetHRForException(RecordCount);
			}
			catch (System.Security.SecurityException)
			{
			}
			if (HResult != unchecked((int)0x80070020)) return true; //ERROR_SHARING_VIOLATION = 0X20

			return false;
		}
	}
	internal class TypePair: MyEnum2
	{
		private TUIImage PropertyMaps;
		private THtmlImageFormat ObjectList;

		internal TypePair(TUIImage UseProperties, THtmlImageFormat Inputs)
		{
			PropertyMaps = UseProperties;
			ObjectList = Inputs;
		}

		protected override void VerifyTypes(Stream LogDate)
		{
			PropertyMaps.Save(LogDate, FancyWriter.BeginDocument(ObjectList));
		}
	}

	internal class MyFlagsEnum
	{
		internal int IsFrozen;
		internal int Undostack;
		internal int UuidLegacy;
		internal int UsFill;
		
		internal MyFlagsEnum(int CairoColor, int RequestMessage, int IsNLogPresent, int Schema)
		{
			IsFrozen = CairoColor;
			Undostack = RequestMessage;
			UuidLegacy = IsNLogPresent;
			UsFill = Schema;
		}

		internal int GetFormToken(int LastCheckpoint)
		{
			return Math.Min(Undostack, LastCheckpoint - 1);
		}
		internal int AsyncStep(int AbsolutePath)
		{
			return Math.Min(UsFill, AbsolutePath - 1);
		}
		/// <summary>
		/// Counts indices from IsFrozen through Undostack, cut off at OrderType - 1: with IsFrozen
		/// 2, Undostack 10 and OrderType 6 the end is 5 and the count is 4; an end below IsFrozen
		/// gives 0. TransformName does the same with UuidLegacy, UsFill and its argument.
		/// </summary>
		internal int ForData(int OrderType)
		{
			int LocIndex = GetFormToken(OrderType);
			if (LocIndex >= IsFrozen) return LocIndex - IsFrozen + 1;
			return 0;
		}
		internal int TransformName(int ServerCount)
		{
			int LocIndex = AsyncStep(ServerCount);
			if (LocIndex >= UuidLegacy) return LocIndex - UuidLegacy + 1;
			return 0;
		}
	}
}
