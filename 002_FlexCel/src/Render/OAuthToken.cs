/*
 * Groups two border style values, under the names FauxPassword and DownFilename, into one small
 * struct.
 */
using FlexCel.Core;
using FlexCel.Report;
using FlexCel.Render;
using FlexCel.XlsAdapter;

namespace FlexCel.Render
{
    internal struct OAuthToken{
		public TFlxBorderStyle FauxPassword, DownFilename;
    }
}
