/*
 * Defines operator nodes that combine operand values: an arc tangent, a scaled cosine, a maximum,
 * a minimum and a square root. The first four derive from EnumUtils and read two operands,
 * JobFired and SystemStats; the square root derives from Desaturate and reads only SystemStats.
 * Each class pairs its arithmetic in IsDigit2 with a short text name from EscapeTest, and TDivIEx
 * builds a fresh node of the same class through a base helper that also receives the MessageBase
 * argument.
 */
using System;
using FlexCel.Core;   

namespace FlexCel.Core
{
    internal class TwistData : EnumUtils
    {
        protected override double IsDigit2(int TokenPosition, TDrawingRelativeRect SignUpCommand, Guid TargetForm)
        {
            // Math.Atan2 takes the y value first, so JobFired acts as y and SystemStats as x; for
            // example 1 and 1 give about 0.785 (π/4) before WriteStream is applied.
            return WriteStream(Math.Atan2(JobFired.InsertAsRight(TokenPosition, SignUpCommand, TargetForm), SystemStats.InsertAsRight(TokenPosition, SignUpCommand, TargetForm)));
        }
        internal override string EscapeTest()
        {
            return "at2";
        }

        public override NodeLocation TDivIEx(MessageBase ParentFolder)
        {
            return SetFontStyle(new TwistData(), ParentFolder);
        }
    }

    internal class CancelRef : EnumUtils
    {
        protected override double IsDigit2(int StartTag, TDrawingRelativeRect Provenance, Guid ShouldBeMapped)
        {
            // SystemStats scales the cosine, and the angle is JobFired after FromBgra; if FromBgra
            // yields 0 and SystemStats is 2, the result is 2 * cos(0) = 2.
            return SystemStats.InsertAsRight(StartTag, Provenance, ShouldBeMapped) * Math.Cos(FromBgra(JobFired.InsertAsRight(StartTag, Provenance, ShouldBeMapped)));
        }
        internal override string EscapeTest()
        {
            return "cos";
        }

        public override NodeLocation TDivIEx(MessageBase AsyncState)
        {
            return SetFontStyle(new CancelRef(), AsyncState);
        }
    }

    internal class MemberAccessor : EnumUtils
    {
        protected override double IsDigit2(int AcceptLanguage, TDrawingRelativeRect LabelToken, Guid ReleaseDate)
        {
            // Math.Max returns NaN when either operand is NaN, so one NaN operand makes the whole
            // result NaN.
            return Math.Max(SystemStats.InsertAsRight(AcceptLanguage, LabelToken, ReleaseDate), JobFired.InsertAsRight(AcceptLanguage, LabelToken, ReleaseDate));
        }
        internal override string EscapeTest()
        {
            return "max";
        }

        public override NodeLocation TDivIEx(MessageBase AssemblyList)
        {
            return SetFontStyle(new MemberAccessor(), AssemblyList);
        }
    }

    internal class BindingContext : EnumUtils
    {
        protected override double IsDigit2(int Association, TDrawingRelativeRect EnableSsl, Guid Customers)
        {
            // Like the maximum, Math.Min passes a NaN operand through, and equal operands return
            // that same value.
            return Math.Min(SystemStats.InsertAsRight(Association, EnableSsl, Customers), JobFired.InsertAsRight(Association, EnableSsl, Customers));
        }
        internal override string EscapeTest()
        {
            return "min";
        }

        public override NodeLocation TDivIEx(MessageBase FavoriteSites)
        {
            return SetFontStyle(new BindingContext(), FavoriteSites);
        }
    }

    internal class TypeDefProps : Desaturate
    {
        protected override double IsDigit2(int Rulers, TDrawingRelativeRect BaseString, Guid EvalContext)
        {
            // A negative SystemStats value gives NaN from Math.Sqrt rather than an exception.
            return Math.Sqrt(SystemStats.InsertAsRight(Rulers, BaseString, EvalContext));
        }
        internal override string EscapeTest()
        {
            return "sqrt";
        }

        public override NodeLocation TDivIEx(MessageBase Following)
        {
            // The square root uses CreateOutRec rather than SetFontStyle, matching its one-operand
            // Desaturate base.
            return CreateOutRec(new TypeDefProps(), Following);
        }
    }
 }
