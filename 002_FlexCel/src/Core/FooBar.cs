/*
 * ReplayProxy variant whose stored row and column are wrapped offsets rather than fixed positions.
 * The constructor folds them into signed ranges, GetLine and GetInt32 add a base and wrap the sum
 * back into range, and CastFromString turns the offsets into a plain ReplayProxy.
 */
using FlexCel.Core;

namespace FlexCel.Core;

internal sealed class FooBar : ReplayProxy
{
	internal FooBar(CompileContext BirthDay, int DateProperty, int RequestedBy, bool StringB, bool SymbolStream, ManualMapper BytesSent)
		: base(BirthDay, DatasSym32.DeleteFold2(DateProperty, StringB, BytesSent), DatasSym32.GetResultsAs(RequestedBy, SymbolStream, BytesSent), StringB, SymbolStream)
	{
	}

	internal override int GetLine(int Precedence, bool ShortName, bool Reviews, int AddToDo, int StartTags)
	{
		if (ShortName)
		{
			return base.GetLine(Precedence, ShortName, Reviews, AddToDo, StartTags);
		}
		// A relative row adds both offsets and wraps into 0..IsEnumerable(EventXml), so a sum past
		// the last row continues from 0.
		return DatasSym32.FillProperty(Precedence + AddToDo + StartTags, ManualMapper.EventXml);
	}

	internal override int GetInt32(int RegisterMap, bool PrimaryKey, bool MetaInfo, int HasStackTrace, int BrokerID)
	{
		if (PrimaryKey)
		{
			return base.GetInt32(RegisterMap, PrimaryKey, MetaInfo, HasStackTrace, BrokerID);
		}
		return DatasSym32.AsyncCall(RegisterMap + HasStackTrace + BrokerID, ManualMapper.EventXml);
	}

	internal override bool Brightness => true;

	internal override void IsSeperator()
	{
		if (TestDefaults())
		{
			return;
		}
		// Steps the kind back by two enum values unless TestDefaults already accepts the current
		// kind.
		ContentMd5 -= 2;
	}

	internal override DatasSym32 CastFromString(int ToolItem, int IsBoundary, ManualMapper Entries)
	{
		// The new kind is this kind's numeric value minus 8; absolute parts are copied, and
		// relative parts are resolved against the given base.
		int newType = (byte)TextMarkers - 8;
		int row = UtcNow ? LocalVars : DatasSym32.FillProperty(LocalVars + ToolItem, Entries);
		int col = ScriptEngine ? Descriptor : DatasSym32.AsyncCall(Descriptor + IsBoundary, Entries);
		return new ReplayProxy((CompileContext)newType, row, col, UtcNow, ScriptEngine);
	}

	internal override void GetCountBasic(int AllDay, int IsDelegate, ManualMapper CurrentUser)
	{
		if (!UtcNow)
		{
			LocalVars = DatasSym32.DeleteFold2(LocalVars + AllDay, UtcNow, CurrentUser);
		}
		if (!ScriptEngine)
		{
			Descriptor = (short)DatasSym32.GetResultsAs(Descriptor + IsDelegate, ScriptEngine, CurrentUser);
		}
	}

	internal override EqualValidator ReadScopedCode()
	{
		// The copy goes through the constructor, so non-absolute parts are wrapped again using
		// EventXml ranges.
		return new FooBar(ContentMd5, LocalVars, Descriptor, UtcNow, ScriptEngine, ManualMapper.EventXml);
	}
}
