/*
 * Dictionary keyed by string, holding one JsonSettings value per key.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf;

internal sealed class ImportAction : Dictionary<string, JsonSettings>
{
	public ImportAction()
	{
	}
}
