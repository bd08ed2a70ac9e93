using System.Xml.XPath;
using System.Net.Mail;
using System.Linq.Expressions;

#if (FRAMEWORK30) 
using System.Security.Cryptography.X509Certificates;
#endif

#if (COMPACTFRAMEWORK)
using OpenNETCF.ComponentModel;
#else
using System.Runtime.CompilerServices;
#endif              

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
internal interface IsMatch
{
#region Methods
	void RemoveJob(TXFRecordFields IsMissing, JsonArray Tenant, int Descrption);

	void WithMany(MyTable AuthorAge, int CurrentChunk, ListDependency PrefixString);

#endregion Methods
}
}
