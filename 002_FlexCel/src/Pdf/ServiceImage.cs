/*
 * Matches a pair of items and applies two records to them. The first item chooses a row in
 * IfRequired, ArrayIndex supplies a second position, and the Dynamic found for the pair supplies
 * records for both positions. TestMinLocal and GetLocalized build the rows. When GetChildByRole
 * has set Sequences, Literal must also set ReturnUrlKey, and the table is then indexed by the
 * classes of both items instead of being searched.
 */
using System;

namespace FlexCel.Pdf
{
	internal class ServiceImage : Asserts
    {
        public Dynamic[][] IfRequired;
        private ShortConstant Sequences;
        private ShortConstant ReturnUrlKey;
        internal void TestMinLocal(int AFloat)
        {
            IfRequired = new Dynamic[AFloat][];
        }
        internal void GetLocalized(int StaticProperty, int BaseStream)
        {
            IfRequired[StaticProperty] = new Dynamic[BaseStream];
        }
        internal void GetChildByRole(ShortConstant DataUri)
        {
            Sequences = DataUri;
        }
        internal void Literal(ShortConstant WordWrap)
        {
            ReturnUrlKey = WordWrap;
        }

        /// <summary>
        /// In class mode, TotalIndexSize is unused and FirstClass is the row. SecondClass is
        /// checked only against the length of row 0, so all rows must be that long.
        /// </summary>
        private bool MaskGamma(int TotalIndexSize, ushort ArgumentNames, ushort MinLength, out Dynamic BookPrice)
        {
            if (this.Sequences != null)
            {
                int FirstClass = this.Sequences.VisitAccessor(ArgumentNames);
                int SecondClass = this.ReturnUrlKey.VisitAccessor(MinLength);
                if (this.IfRequired.Length < 1 || FirstClass < 0 || FirstClass >= this.IfRequired.Length || SecondClass < 0 || SecondClass >= this.IfRequired[0].Length)
                {
                    BookPrice = default(Dynamic);
                    return false;
                }

                BookPrice = this.IfRequired[FirstClass][SecondClass];
                return true;
            }

            // Otherwise, row TotalIndexSize must be sorted by TheService, because the search uses
            // AuthIdentity.RightThumb and needs an exact match on the second item's value.
            Dynamic SearchKey = default(Dynamic);
            SearchKey.TheService = MinLength;
            int FoundIndex = Array.BinarySearch<Dynamic>(this.IfRequired[TotalIndexSize], SearchKey, AuthIdentity.RightThumb);
            if (FoundIndex < 0)
            {
                BookPrice = default(Dynamic);
                return false;
            }

            BookPrice = this.IfRequired[TotalIndexSize][FoundIndex];
            return true;
        }

        public override bool IsWhitespace(IconBarMargin HRefType, TypeCast MaxSideLength, int BackContent, int[] NextChar, int HResult, Int32Enum MySyntaxErrors, ushort NestingLevel)
        {
            int CoverageIndex = this.AuthRequest.Normalize(HRefType.StaleQueries(0));
            if (CoverageIndex < 0 || CoverageIndex >= this.IfRequired.Length)
            {
                return false;
            }

            int NextPosition;
            if (!HRefType.ArrayIndex(MySyntaxErrors, NestingLevel, out NextPosition))
            {
                return false;
            }

            Dynamic PairValue;
            if (!this.MaskGamma(CoverageIndex, HRefType.StaleQueries(0), HRefType.StaleQueries(NextPosition), out PairValue))
            {
                return false;
            }

            // SelectedPlugin acts on the first item and ImportName on the item at NextPosition.
            PairValue.SelectedPlugin.ToEnumerables(HRefType, 0);
            PairValue.ImportName.ToEnumerables(HRefType, NextPosition);
            return true;
        }
	}
}
