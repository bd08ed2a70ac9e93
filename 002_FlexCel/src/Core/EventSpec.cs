/*
 * Sheet-qualified cell token whose row and column pass through DenialReason conversions using the
 * given format when it is built. For a fixed coordinate, ProcessPackage and StartImmortal defer to
 * InstallHost. For any other coordinate they convert value plus offset plus extra with
 * Assign.CtorDef, and ApiVersion always reports true.
 */
using System.Runtime.CompilerServices;

namespace FlexCel.Core
{
	internal sealed class EventSpec : InstallHost
	{
		internal EventSpec(LoggerCacheKey tokenId, int sheetIndex, int row, int col, bool rowFlag, bool colFlag, Assign format) : base(tokenId, sheetIndex, DenialReason.TestBsonMinKey(row, rowFlag, format), DenialReason.GenerateNewId(col, colFlag, format), rowFlag, colFlag)
		{
		}

		internal override int ProcessPackage(int value, bool isFixed, bool flag, int offset, int extra)
		{
			if (isFixed)
			{
				return base.ProcessPackage(value, isFixed, flag, offset, extra);
			}
			return DenialReason.TestOfTypeD(checked(value + offset + extra), Assign.CtorDef);
		}

		internal override int StartImmortal(int value, bool isFixed, bool flag, int offset, int extra)
		{
			if (isFixed)
			{
				return base.StartImmortal(value, isFixed, flag, offset, extra);
			}
			return DenialReason.AsyncNewArray(checked(value + offset + extra), Assign.CtorDef);
		}

		internal override bool ApiVersion
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Only coordinates whose flag is false move: Expect guards the row (AzureMaps) and
		/// ActionResolver guards the column (TestContent), which is narrowed back to short with an
		/// overflow check.
		/// </summary>
		internal override void TemplateId(int rowOffset, int colOffset, Assign format)
		{
			if (!this.Expect)
			{
				this.AzureMaps = DenialReason.TestBsonMinKey(checked(this.AzureMaps + rowOffset), this.Expect, format);
			}
			if (!this.ActionResolver)
			{
				this.TestContent = checked((short)DenialReason.GenerateNewId(this.TestContent + colOffset, this.ActionResolver, format));
			}
		}

		/// <summary>
		/// The copy is rebuilt with Assign.CtorDef, not the format first given, so the stored row
		/// and column go through conversion again.
		/// </summary>
		internal override TParsedToken SplitLines()
		{
			return new EventSpec(this.SetKW, this.StatementRole, this.AzureMaps, this.TestContent, this.Expect, this.ActionResolver, Assign.CtorDef);
		}
	}
}
