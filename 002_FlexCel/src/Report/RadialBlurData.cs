/*
 * Stores a data adapter, a culture and a flag exactly as given; GeoJson maps adapter names to
 * these.
 */
using System.Data;
using FlexCel.Core;
using System.Globalization;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
internal class RadialBlurData
{
	internal IDbDataAdapter ProfilingOff;
	internal CultureInfo UncheckedState;
	internal bool EnvPrefix;

	internal RadialBlurData(IDbDataAdapter GridFileInfo, CultureInfo ConfigManager, bool DumbName)
	{
		ProfilingOff = GridFileInfo;
		UncheckedState = ConfigManager;
		EnvPrefix = DumbName;
	}

}}
