using System.Security.Cryptography.X509Certificates;

namespace FlexCel.Core
{
}
