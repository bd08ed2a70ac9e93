/*
 * Holds an entry kind plus two signed offsets, and applies them to move one item of a GenClass
 * relative to another.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal struct JsonSchemaType
	{
        public static JsonSchemaType LineKey;
        public TypePair ContainerJobs;
        public short SecmapSize;
        public short XmlData2;
        public ushort ScriptSources;

        #region Operators
        internal int DecompileType()
        {
            switch (ContainerJobs)
            {
                case TypePair.TrimLock:
                    return 0;

                case TypePair.CodeWScopeCode:
                    return 6;

                case TypePair.DataReader:
                    return 8;

                case TypePair.SumFlushDelay:
                    return 10;

                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    return -1;
            }
        }

        internal void ToBigInt(JsonSchemaType Jobtype, GenClass PreviewLink, double ToExpression, double IntegralSets, int CreatedForm)
        {
            // If either side has kind Inherit, nothing is adjusted. Otherwise the item at position
            // 0 is placed relative to the item at CreatedForm. With anchor LastToken 100,
            // ToExpression 10, own SecmapSize 3 and the other's 5, the result is 100 - (10 - 3 +
            // 5) = 88. CurveR is worked out the same way from XmlData2.
            if (ContainerJobs == TypePair.Inherit || Jobtype.ContainerJobs == TypePair.Inherit) { return; }

            ThreadScope CurrencySign = PreviewLink.GenerateMethod(CreatedForm);
            ThreadScope Override = PreviewLink.GenerateMethod(0);

            Override.LastToken = CurrencySign.LastToken - (ToExpression - SecmapSize + Jobtype.SecmapSize);
            Override.CurveR = CurrencySign.CurveR - (IntegralSets - XmlData2 + Jobtype.XmlData2);

            PreviewLink.AtomNonDigits(0, Override);
        }
        #endregion

    }
}
