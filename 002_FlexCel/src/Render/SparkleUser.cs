/*
 * Writes a file through an abstract stream callback and decides which write failures to swallow.
 * TryDeserialize opens the path for writing and hands the stream to FixType, which DerivedEvent
 * supplies as a delegate. An IOException is swallowed only when both flags are set, the file never
 * opened, unmanaged permissions exist and the HRESULT is a sharing violation. A swallowed error is
 * only traced.
 */
namespace FlexCel.Render
{
	using System;
	using System.IO;
	using System.Security;
	using System.Runtime.InteropServices;
	using System.Runtime.CompilerServices;
	using FlexCel.Core;


	internal abstract class SparkleUser
	{
		private const int ErrorSharingViolation = unchecked((int)0x80070020);

		protected abstract void FixType(Stream UseCheckpoints);

		internal void TryDeserialize(bool SchedulerName, bool IsOver9000, string IsActive)
		{
			bool hasWritten = false;

			try
			{
				FileMode fileMode = FileMode.CreateNew;
				// Without the overwrite flag, an existing file makes CreateNew fail, and that
				// failure is always rethrown.
				if (IsOver9000) fileMode = FileMode.Create;

				using (FileStream fs = new FileStream(IsActive, fileMode, FileAccess.Write, FileShare.None))
				{
					// Set as soon as the file opens, so any failure inside FixType is always
					// rethrown.
					hasWritten = true;
					FixType(fs);
				}
			}
			catch (IOException ex)
			{
				if (
					!SchedulerName ||
					!IsOver9000 ||
					hasWritten ||
					!FlxUtils.HasUnmanagedPermissions() ||
					GetAwaiter(ex)
					)
					throw;

				if (FlexCelTrace.HasListeners) FlexCelTrace.Write(new THtmlSaveSharingViolationError(ex.Message, IsActive));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SecuritySafeCritical]
		internal static bool GetAwaiter(IOException OpenIdChannel)
		{
			int HResult = 0;

			try
			{
				// If reading the HRESULT throws a SecurityException, HResult stays 0 and does not
				// count as a sharing violation, so the error is rethrown.
				HResult = Marshal.GetHRForException(OpenIdChannel);
			}
			catch (SecurityException) { }

			return HResult != ErrorSharingViolation;
		}
	}

	internal class DerivedEvent : SparkleUser
	{
		private readonly Action<Stream> NotSerialized;

		internal DerivedEvent(Action<Stream> InnerValidator)
		{
			NotSerialized = InnerValidator;

		}

		protected override void FixType(Stream ReferenceList)
		{
			NotSerialized(ReferenceList);
		}
	}
}
