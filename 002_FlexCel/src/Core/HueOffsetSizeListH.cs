#pragma warning disable 1591

namespace FlexCel.Core
{
}
