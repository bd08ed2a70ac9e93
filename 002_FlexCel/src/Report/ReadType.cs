using FlexCel.Core;
using System;
using System.Drawing;
using System.Drawing.Text;
#if (WPF)
using Float = System.Double;
#else
using Float = System.Single;
#endif
using FlexCel.Render;
#if(!COREPDF)
using FlexCel.Pdf;
using System.Security.Cryptography;
#endif
#if(CORE)
using DrawingSize = FlexCel.Core.TSize;
#else
using DrawingSize = System.Drawing.Size;
#endif
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;

namespace FlexCel.Report
{
#pragma warning disable 1591
	internal class ReadType : TTagValue
	{
		internal object Comparisons;

		internal ReadType(string name, TOneCellValue rest, object target, int paasNeededInParent)
			: base(name, TValueType.Property, paasNeededInParent)
		{
			object o = target;
			if (o is string s && s.IndexOf('\r') >= 0)
				o = s.Replace('\r', ' ');

			Comparisons = o;
		}

		protected override void DoEvaluate(int op1, int op2, int op3, int op4, TReportValue value)
		{
			value.Value = Comparisons;
			value.ValueType = ValueType;
		}
	}
}
