using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;
using System.Text;
#if (MONOTOUCH || MONODROID)
	using PointF = FlexCel.Core.TPointF;
	using RectangleF = FlexCel.Core.TUIRectangle;
#else
	using PointF = System.Drawing.PointF;
	using RectangleF = System.Drawing.RectangleF;
#endif

namespace FlexCel.Pdf
{
#region ShadingPattern
internal class FieldsWrapper:HelloJob, IComparable
{
    private AXmlTag gradientType;
    private InstallHost shadingFunction;
    private TUIRectangle FOrdinal;
    private TUIRectangle Accessibility;
    private TPointF Unique;
	private String LocalIndex;

	public FieldsWrapper(int pattern, AXmlTag type, TUIColorBlend colorBlend, TUIRectangle bounds, TPointF midPoint, TUIRectangle extend, string matrix, List<InstallHost> funcList, HashSet hash):base(pattern, TPdfToken.GradientPrefix)
	{
        gradientType = type;
        shadingFunction = GetXPos(colorBlend, funcList, hash);
        Unique = midPoint;
        FOrdinal = bounds;
        Accessibility = extend;
		LocalIndex = matrix;
	}

    private InstallHost GetXPos(TUIColorBlend colorBlend, List<InstallHost> funcList, HashSet hash)
    {
        InstallHost res = CheckGeneral(colorBlend, funcList);

        int i = funcList.BinarySearch(0, funcList.Count, res, null);
        if (i < 0)
        {
            funcList.Insert(~i, res);
        }
        else
        {
            res = funcList[i];
        }

        if (hash != null)
		{
			hash.GetOutput(res);
		}

        return res;
    }

    private InstallHost CheckGeneral(TUIColorBlend colorBlend, List<InstallHost> allFuncs)
    {
        if (colorBlend.Count == 1)
        {
            return new AXmlParser(new[] { 0.0, 1.0 }, null, HeadAsync(colorBlend, 0), HeadAsync(colorBlend, 0), 1.0);
        }

        if (colorBlend.Count == 2)
        {
            return new AXmlParser(new[] { 0.0, 1.0 }, null, HeadAsync(colorBlend, 1), HeadAsync(colorBlend, 0), 1.0);
        }

        if (MetastreamOf(colorBlend))
        {
            return new AstBuilder(new[] { 0.0, 1.0 }, new[] { 0.0, 1.0, 0.0, 1.0, 0.0, 1.0 }, OpenIdSelector(colorBlend), 8, new[] { colorBlend.Count });
        }

        return new FancyWriter(new[] { 0.0, 1.0 }, null, MergeEnd(colorBlend, allFuncs), IndexExists(colorBlend), WriteMeta(colorBlend));
    }

    static InstallHost[] MergeEnd(TUIColorBlend colorBlend, List<InstallHost> allFuncs)
    {
        int fCount = colorBlend.Count - 1;
        InstallHost[] subFuncs = new InstallHost[fCount];
        for (int i = 1; i <= fCount; i++)
        {
            InstallHost f = new AXmlParser(new[] { 0.0, 1.0 }, null, HeadAsync(colorBlend, i), HeadAsync(colorBlend, i - 1), 1.0);

            int j = allFuncs.BinarySearch(0, allFuncs.Count, f, null);
            if (j < 0)
            {
                allFuncs.Insert(~j, f);
            }
            else
            {
                f = allFuncs[j];
            }

            subFuncs[fCount - i] = f;
        }

        return subFuncs;
    }

    static double[] IndexExists(TUIColorBlend colorBlend)
    {
        double[] CalculateInput = new double[colorBlend.Count - 2];
        for (int i = colorBlend.Count - 2; i > 0; i--)
        {
            CalculateInput[CalculateInput.Length - i] = 1 - colorBlend[i].Position;
        }
        return CalculateInput;
    }

    double[] WriteMeta(TUIColorBlend colorBlend)
    {
        int fCount = colorBlend.Count - 1;

        double[] encode = new double[2 * fCount];
        for (int i = 1; i < encode.Length; i += 2)
        {
            encode[i] = 1;
        }
        return encode;
    }

    static bool MetastreamOf(TUIColorBlend colorBlend)
    {
        int count = colorBlend.Count;
        if (count <= 2) return true;

        TUIGradientStop stop1 = colorBlend[1];
        double d_initial = stop1.Position - colorBlend[0].Position;
        for (int i = 2; i < count; i++)
        {
            TUIGradientStop stop = colorBlend[i];
            double d = stop.Position - colorBlend[i - 1].Position;
            if (!MarshalHelper(d_initial, d)) return false;
        }

        return true;
    }

    static byte[] OpenIdSelector(TUIColorBlend colorBlend)
    {
        int count = colorBlend.Count;
        byte[] result = new byte[count * 3];
        int j = 0;
        for (int i = 0; i < count; i++)
        {
            TUIColor c = colorBlend[count - i - 1].Color;
            result[j] = c.R; j++;
            result[j] = c.G; j++;
            result[j] = c.B; j++;
        }
        return result;
    }

    static double[] HeadAsync(TUIColorBlend colorBlend, int index)
    {
        TUIGradientStop stop = colorBlend[index];
        TUIColor c = stop.Color;
        return new[] { c.R / (double)255, c.G / (double)255, c.B / (double)255 };
    }


    private static bool MarshalHelper(double first, double second)
	{
		return Math.Abs(first - second) < 0.0005;
	}

	
	private string CreateTable()
	{
		StringBuilder ThisValue = new StringBuilder();
		ThisValue.Append(RunnerForm.GetJobBuilder(TPdfToken.OpenArray));
		ThisValue.Append(MessageHeader.CheckError(Accessibility.Left));
		ThisValue.Append(" ");
		ThisValue.Append(MessageHeader.CheckError(Accessibility.Top));
		ThisValue.Append(" ");
		ThisValue.Append(MessageHeader.CheckError(Accessibility.Right));
		ThisValue.Append(" ");
		ThisValue.Append(MessageHeader.CheckError(Accessibility.Bottom));
		ThisValue.Append(RunnerForm.GetJobBuilder(TPdfToken.CloseArray));
		return ThisValue.ToString();
    }
    
    private string OnStop()
    {
        StringBuilder ThisValue = new StringBuilder();
        double X1 = Unique.X;

        double Y1 = Unique.Y;

        TPointF changeUser = FOrdinal.Location;

        if (Math.Abs(Unique.X - FOrdinal.X) < Math.Abs(Unique.X - FOrdinal.Right))
            changeUser.X = FOrdinal.Right;

        if (Math.Abs(Unique.Y - FOrdinal.Y) < Math.Abs(Unique.Y - FOrdinal.Bottom))
            changeUser.Y = FOrdinal.Bottom;

        double r = Math.Sqrt(Math.Pow(changeUser.X - Unique.X, 2) + Math.Pow(changeUser.Y - Unique.Y, 2));

        ThisValue.Append(RunnerForm.GetJobBuilder(TPdfToken.OpenArray));
        ThisValue.Append(MessageHeader.CheckError(X1));
        ThisValue.Append(" ");
        ThisValue.Append(MessageHeader.CheckError(Y1));
        ThisValue.Append(" ");
        ThisValue.Append(MessageHeader.CheckError(0.0));
        ThisValue.Append(" ");
        ThisValue.Append(MessageHeader.CheckError(X1));
        ThisValue.Append(" ");
        ThisValue.Append(MessageHeader.CheckError(Y1));
        ThisValue.Append(" ");
        ThisValue.Append(MessageHeader.CheckError(r));
        ThisValue.Append(" ");
        ThisValue.Append(RunnerForm.GetJobBuilder(TPdfToken.CloseArray));
        return ThisValue.ToString();
    }


	
    private void AddToCache(JsonLists pdfWriter, Watcher objectNumber)
    {
        ArrayHelper.StartEditing(pdfWriter, RunnerForm.GetJobBuilder(TPdfToken.ShadingName));
        Required.SpecTestDivInt(pdfWriter);
        if ((gradientType) == AXmlTag.Straightcolorline)
        {
            Required.RadioToggle(pdfWriter, TPdfToken.ShadingTypeName, "2");
            Required.TestJoin(pdfWriter, TPdfToken.ColorSpaceName, TPdfToken.DeviceRGBName);
            Required.RadioToggle(pdfWriter, TPdfToken.ExtendName, RunnerForm.GetJobBuilder(TPdfToken.OpenArray) + "true true" + RunnerForm.GetJobBuilder(TPdfToken.CloseArray));
            Required.RadioToggle(pdfWriter, TPdfToken.CoordsName, CreateTable());
            shadingFunction.SessionStarted(objectNumber);
            Required.RadioToggle(pdfWriter, TPdfToken.FunctionName, SpecialMessage.CanBind(shadingFunction.MapDefined));
        }
        else
        {
            Required.RadioToggle(pdfWriter, TPdfToken.ShadingTypeName, "3");
            Required.TestJoin(pdfWriter, TPdfToken.ColorSpaceName, TPdfToken.DeviceRGBName);
            Required.RadioToggle(pdfWriter, TPdfToken.ExtendName, RunnerForm.GetJobBuilder(TPdfToken.OpenArray) + "true true" + RunnerForm.GetJobBuilder(TPdfToken.CloseArray));
            Required.RadioToggle(pdfWriter, TPdfToken.CoordsName, OnStop());
            shadingFunction.SessionStarted(objectNumber);
            Required.RadioToggle(pdfWriter, TPdfToken.FunctionName, SpecialMessage.CanBind(shadingFunction.MapDefined));
        }
        Required.MixinWithArgs(pdfWriter);
    }

    
	public void AppendHeader(JsonLists pdfWriter, Watcher objectNumber)
	{
        SpecialMessage.GetTextRun(objectNumber, pdfWriter, TypeParameter);
        Required.SpecTestDivInt(pdfWriter);
        Required.TestJoin(pdfWriter, TPdfToken.TypeName, TPdfToken.PatternName);
		Required.RadioToggle(pdfWriter, TPdfToken.PatternTypeName, "2");
		Required.RadioToggle(pdfWriter, TPdfToken.MatrixName, LocalIndex);
		
		AddToCache(pdfWriter, objectNumber);
		Required.MixinWithArgs(pdfWriter);

        SpecialMessage.UpdateToken(pdfWriter); 
	}

    public void IsHostInList(JsonLists pdfWriter)
	{
		ArrayHelper.StartEditing(pdfWriter, RunnerForm.GetJobBuilder(TPdfToken.PatternName) + " " + RunnerForm.GetJobBuilder(TPdfToken.Commandcs) + " " + RunnerForm.GetJobBuilder(TPdfToken.GradientPrefix) + InputBindings.ToString(CultureInfo.InvariantCulture) + " " + RunnerForm.GetJobBuilder(TPdfToken.Commandscn));
	}
	
	
	
	internal Payload ArrayInsert()
	{
		StringBuilder sb = new StringBuilder();
		
		sb.Append(RunnerForm.GetJobBuilder(TPdfToken.PatternName));
		sb.Append(" ");
		sb.Append(RunnerForm.GetJobBuilder(TPdfToken.Commandcs));
		sb.Append(" ");
		sb.Append(RunnerForm.GetJobBuilder(TPdfToken.GradientPrefix));
		sb.Append(Convert.ToString(InputBindings, CultureInfo.InvariantCulture));
		sb.Append(" ");
		sb.Append(RunnerForm.GetJobBuilder(TPdfToken.Commandscn));
		sb.Append(" ");
		
		sb.Append(MessageHeader.SetTextEffects(FOrdinal, false));
		sb.Append(" ");
		sb.Append(RunnerForm.GetJobBuilder(TPdfToken.CommandRectangle));
		sb.Append(" ");
		sb.Append(RunnerForm.GetJobBuilder(TPdfToken.CommandFillPath));


		return new Payload(sb.ToString(), FixUpOldFormat);
	}
	
	private string FixUpOldFormat(JsonLists pdfWriter, Watcher objectNumber)
	{
		if (TypeParameter <= 0) TypeParameter = objectNumber.ForJob();

        return RunnerForm.GetJobBuilder(TPdfToken.PatternName) + RunnerForm.GetJobBuilder(TPdfToken.StartDictionary) + RunnerForm.GetJobBuilder(TPdfToken.GradientPrefix) + Convert.ToString(InputBindings, CultureInfo.InvariantCulture) + " " + SpecialMessage.CanBind(TypeParameter) + RunnerForm.GetJobBuilder(TPdfToken.EndDictionary);
	}

    public int CompareTo(object obj)
    {
        FieldsWrapper isp = obj as FieldsWrapper;
        if (isp == null) return -1;

        int idiff;
        idiff = ((Enum)gradientType).CompareTo(isp.gradientType);
        if (idiff != 0) return idiff;

        idiff = InformToken(FOrdinal, isp.FOrdinal);
        if (idiff != 0) return idiff;

        idiff = InformToken(Accessibility, isp.Accessibility);
        if (idiff != 0) return idiff;

        if (gradientType == AXmlTag.Prototype)
        {
            double fdiff = Unique.X;

            idiff = fdiff.CompareTo(isp.Unique.X);
            if (idiff != 0) return idiff;

            idiff = Unique.Y.CompareTo(isp.Unique.Y);
            if (idiff != 0) return idiff;
        }

        idiff = shadingFunction.CompareTo(isp.shadingFunction);
        if (idiff != 0) return idiff;

        idiff = String.CompareOrdinal(LocalIndex, isp.LocalIndex);
        if (idiff != 0) return idiff;

        return 0;
    }

    private static int InformToken(TUIRectangle a, TUIRectangle b)
    {
        int idiff;
        double fdiff = a.Left;

        idiff = fdiff.CompareTo(b.Left);
        if (idiff != 0) return idiff;

        fdiff = a.Top;
        idiff = fdiff.CompareTo(b.Top);
        if (idiff != 0) return idiff;

        fdiff = a.Right;
        idiff = fdiff.CompareTo(b.Right);
        if (idiff != 0) return idiff;

        idiff = a.Bottom.CompareTo(b.Bottom);
        if (idiff != 0) return idiff;

        return 0;
    }
}
#endregion

    #region Utility
    internal abstract class InstallHost : IComparable
	{
        protected readonly int AcceptLanguage;

        protected double[] Interface;


        protected double[] Responding;

        public int MapDefined;

        protected abstract void DoDeactivated(JsonLists Install, Watcher IsUnhandled, bool IsAggregate);

        protected InstallHost(int fType, double[] domain, double[] range)
        {
            AcceptLanguage = fType;
            Interface = domain;
            Responding = range;

        }

        public virtual int CompareTo(object obj)
        {
            InstallHost psf = obj as InstallHost;
            if (psf == null) return 1;

            int j = AcceptLanguage.CompareTo(psf.AcceptLanguage);
            if (j != 0) return j;

            j = RegistryImport.Operate(Interface, psf.Interface);
            if (j != 0) return j;

            j = RegistryImport.Operate(Responding, psf.Responding);
            if (j != 0) return j;

            return 0;
        }

        public override bool Equals(object obj)
        {
            return CompareTo(obj) == 0;
        }

        protected static int Equality1(double[] a)
        {
            if (a == null) return 0;
            int Result = a.Length;
            foreach (double d in a) Result = unchecked(Result * 31 + d.GetHashCode());
            return Result;
        }

        public override int GetHashCode()
        {
            return PostalCode.StackAlloc(AcceptLanguage.GetHashCode(), Equality1(Interface), Equality1(Responding));
        }

        #region PDF Writing
        public void EncryptWith(JsonLists pdfWriter, Watcher objectNumber, bool AXmlWriter)
        {
            SessionStarted(objectNumber);

            SpecialMessage.GetTextRun(objectNumber, pdfWriter, MapDefined);

            Required.SpecTestDivInt(pdfWriter);
            Required.ReadAssembly(pdfWriter, TPdfToken.FunctionTypeName, AcceptLanguage);

            if (Interface != null)
            {
                Required.RadioToggle(pdfWriter, TPdfToken.DomainName, MessageHeader.TestMapUInt64(Interface, true));
            }

            if (Responding != null)
            {
                Required.RadioToggle(pdfWriter, TPdfToken.RangeName, MessageHeader.TestMapUInt64(Responding, true));
            }

            DoDeactivated(pdfWriter, objectNumber, AXmlWriter);

            Required.MixinWithArgs(pdfWriter);

            CompareAge(pdfWriter, objectNumber, AXmlWriter);

            SpecialMessage.UpdateToken(pdfWriter);
        }

        protected virtual void CompareAge(JsonLists PdfWriter, Watcher Token, bool AccessTokenUrl)
        {
        }
        #endregion


        internal void SessionStarted(Watcher u)
        {
            if (MapDefined == 0) MapDefined = u.ForJob();
        }

    }

    internal static class GetPath
    {
        public static uint ParentChain(long exampleId, long isValid)
        {
            return (uint)((exampleId << 16) + isValid);
        }

        public static double GetCurFile(int id, int[] t)
        {
            if (id >= t.Length) id = t.Length - 1;
            if (id < 0) id = 0;

            if (id < t.Length)
                return t[id];
            else
                return 0;
        }
        public static double PrepareMessage(int[] Callstack, int[] t, NullExpression b, double scale, bool[] OnceProperties)
        {
            double res = 0;

            if (Callstack.Length <= 0) return res;

            int lastexampleId = Callstack[0];

            if (!OnceProperties[0]) res += (GetCurFile(lastexampleId, t) * 1000) / scale;
            for (int i = 1; i < Callstack.Length; i++)
            {
                int exampleId = Callstack[i];
                double h = 0;
                uint j = ParentChain(lastexampleId, exampleId);
                if (b != null && b.ContainsKey(j)) { h = b[j] * 1000 / scale; };
                if (!OnceProperties[i]) res += (GetCurFile(exampleId, t) * 1000) / scale + h;

                lastexampleId = exampleId;
            }

            return res;
        }

        public static PersonList[] AddDirectory(string s, int[] oct, NullExpression b, double scale)
        {
            if (oct.Length <= 0) return new PersonList[0];

            List<PersonList> l = new List<PersonList>();
            int iIni = 0;
            int lastexampleId = oct[0];
            int lastTime = 0;
            for (int i = 1; i < oct.Length; i++)
            {
                int exampleId = oct[i];
                uint j = ParentChain(lastexampleId, exampleId);
                if (b != null && b.ContainsKey(j))
                {
                    l.Add(new PersonList(lastTime, s.Substring(iIni, i - iIni)));
                    lastTime = (int)Math.Round(b[j] * 1000 / scale);

                    iIni = i;
                }

                lastexampleId = exampleId;
            }

            if (iIni < oct.Length)
            {
                l.Add(new PersonList(lastTime, s.Substring(iIni, oct.Length - iIni)));
            }
            return l.ToArray();
        }

    }

    #endregion
}
