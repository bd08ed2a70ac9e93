/*
 * Base class for a report tag that holds a tag text, a value type and an integer. RequiresHttps is
 * the entry point. It first calls ParseMain, which turns ObjectStart into a ColorFixture using the
 * current TimesTriggered, but only when ViewEngines is set. It then calls the virtual SetCreated,
 * which subclasses override to act on the sheet before calling the base. If a fixture was made,
 * RequiresHttps stores the resulting TimesTriggered in it and calls SetFixture. The base
 * SetCreated clears TimesTriggered and sets WriteLong to TfPosition.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
internal class BpRelSym32 : IDisposable
{
	internal TValueType TfPosition;
	internal int OffsetPattern;
	internal string ObjectStart;


	internal BpRelSym32(string HasParams, TValueType EditMode, int EventParsing)
	{
		ObjectStart = HasParams;
		TfPosition = EditMode;
		OffsetPattern = EventParsing;
	}

	private ColorFixture ParseMain(ByLengthHasher HandlerType)
	{
		ColorFixture Cf = null;

		if (HandlerType.ViewEngines != null)
		{
			// The conversion reads TimesTriggered before SetCreated clears it, so this call must
			// come first.
			Cf = HandlerType.ViewEngines.ConvertEntity(ObjectStart, HandlerType.TimesTriggered);
			HandlerType.ViewEngines.GetSentences2();
		}

		return Cf;
	}

	internal void IsMemberMatch(ByLengthHasher Repeat)
	{
		Repeat.TimesTriggered = null;
		Repeat.WriteLong = TfPosition;
	}

	protected virtual void SetCreated(int IsComplex, int PropertyA, int NumberToReturn, int Breakpoints, ByLengthHasher SmallThumbnail)
	{
		IsMemberMatch(SmallThumbnail);
	}

	internal void RequiresHttps(int DocumentLength, int TitleCaps, int CompletedTask, int IsLeaf, ByLengthHasher EventDate)
	{
		ColorFixture Cf = ParseMain(EventDate);

		SetCreated(DocumentLength, TitleCaps, CompletedTask, IsLeaf, EventDate);

		if (Cf != null)
		{
			Cf.FlipHorizontal = EventDate.TimesTriggered;
			EventDate.ViewEngines.SetFixture();
		}
	}

	internal virtual TOneCellValue WithOptional(int Remaining, int InternalHttpIp, int Annotations, int XrdsUrl, CompileSym Sprites, int IsDisplayClass)
	{
		return null;
	}

	/// <summary>
	/// Calls WithOptional with zero offsets and a null CompileSym, so a subclass that overrides
	/// WithOptional also changes this result; the base returns null.
	/// </summary>
	internal virtual TOneCellValue GetLong()
	{
		return WithOptional(0, 0, 0, 0, null, 0);
	}

	internal virtual LastfmBase RemoveSegment()
	{
		return null;
	}

	#region IDisposable Members

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Standard dispose pattern hook for subclasses; the base owns nothing to release.
	/// </summary>
	protected virtual void Dispose(bool OnErrorHook)
	{
		//nothing to dispose here.
	}

	#endregion
}}
