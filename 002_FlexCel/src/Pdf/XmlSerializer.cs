/*
 * Builds one gradient fill for PDF output. It keeps the gradient's kind, two rectangles, a center
 * point, a matrix string and a color function. The color function is made from a color blend and
 * looked up in a caller-supplied sorted list, so equal functions are shared. PortInUse writes the
 * Pattern dictionary and its nested Shading dictionary. Compound and SetSave produce the
 * content-stream text that selects the pattern by name, and ResolveBuilder produces the resource
 * entry for that name. CompareTo orders instances so equal gradients compare as 0.
 */
using System;
using System.Collections.Generic;
using System.Text;

using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Pdf
{
 internal class XmlSerializer : ValueResolver, IComparable
    {
        /// <summary>
        /// Gradient kind: ArgReader.TestField1 gives ShadingType 2 with Coords taken from
        /// WhenToKill, and any other value gives ShadingType 3 with circle coordinates.
        /// </summary>
        private ArgReader Ldtoken;
        /// <summary>
        /// Color function returned by GatherMethods; it may be an instance already held in the
        /// shared list.
        /// </summary>
        private ChainSearch Canonicalizer;
        /// <summary>
        /// Rectangle that SetSave fills, and whose corners TestAggregate uses to size the radius.
        /// </summary>
        private TUIRectangle DatabaseStatus;
        private TUIRectangle WhenToKill;
        /// <summary>
        /// Center of the circle written by TestAggregate.
        /// </summary>
        private TPointF ArgType;
        /// <summary>
        /// Written verbatim as the pattern's Matrix value.
        /// </summary>
        private string Acquired;

        public  XmlSerializer(int ListItemText, ArgReader IndentSize, TUIColorBlend LastCallToGo,
            TUIRectangle BuiltinTypes, TPointF ReceiveCalls, TUIRectangle PreviousNodes,
            string PublicKey, List<ChainSearch> BucketColumn, AtomicInteger OriginalAssets)
            : base(ListItemText, TPdfToken.GradientPrefix)
        {
            Ldtoken = IndentSize;
            // GatherMethods may insert into BucketColumn, so callers sharing that list see the new
            // function.
            Canonicalizer = GatherMethods(LastCallToGo, BucketColumn, OriginalAssets);
            ArgType = ReceiveCalls;
            DatabaseStatus = BuiltinTypes;
            WhenToKill = PreviousNodes;
            Acquired = PublicKey;
        }

        /// <summary>
        /// BinarySearch with a null comparer uses the default comparison of ChainSearch. Inserting
        /// at ~i keeps the list sorted, which later searches rely on. When an equal function is
        /// already present, that instance replaces the new one.
        /// </summary>
        private ChainSearch GatherMethods(TUIColorBlend AddAccessor, List<ChainSearch> IdentifierType, AtomicInteger PocoChild)
        {
            ChainSearch SeedTerm = CreateSeed(AddAccessor, IdentifierType);

            int i = IdentifierType.BinarySearch(0, IdentifierType.Count, SeedTerm, null);
            if (i < 0)
            {
                IdentifierType.Insert(~i, SeedTerm);
            }
            else
                SeedTerm = IdentifierType[i];

            if (PocoChild != null) PocoChild.TryReadNull(SeedTerm);

            return SeedTerm;
        }

        /// <summary>
        /// With one color, both ends use color 0; with two colors, the ends are color 1 then color
        /// 0. Evenly spaced blends get 8-bit samples sized by the color count, and the rest get a
        /// piecewise function assembled from two-color pieces.
        /// </summary>
        private ChainSearch CreateSeed(TUIColorBlend FieldCount, List<ChainSearch> Defaults)
        {
            if (FieldCount.Count == 1)
            {
                return new ButtonMixin(new double[] { 0, 1 }, null, OnCopy(FieldCount, 0), OnCopy(FieldCount, 0), 1);
            }

            if (FieldCount.Count == 2)
            {
                return new ButtonMixin(new double[] { 0, 1 }, null, OnCopy(FieldCount, 1), OnCopy(FieldCount, 0), 1);
            }

            if (FindUser(FieldCount))
            {
                return new HueFunction(new double[] { 0, 1,}, new double[] {0,1,0,1,0,1}, LiftExpression(FieldCount), 8, new int[] { FieldCount.Count});
            }
            else
            {
                return new ClipperBase(new double[] { 0, 1 }, null, GoBack(FieldCount, Defaults), CompareLambda(FieldCount), CountDocs(FieldCount));
            }
        }

        /// <summary>
        /// Builds Count-1 two-color pieces, each from color i to color i-1, and dedups each through
        /// the shared list. Piece i is stored at ExponentCount-i, so the order is reversed. For 4
        /// colors, the piece for colors 1-0 lands at index 2 and the piece for colors 3-2 at index
        /// 0.
        /// </summary>
        private static ChainSearch[] GoBack(TUIColorBlend ListBox, List<ChainSearch> Aggregator)
        {
            int ExponentCount = ListBox.Count - 1;
            ChainSearch[] Exponent = new ChainSearch[ExponentCount];

            for (int i = 1; i <= ExponentCount; i++)
            {
                ChainSearch SeedTerm = new ButtonMixin(new double[] { 0, 1 }, null, OnCopy(ListBox, i), OnCopy(ListBox, i - 1), 1);
                int j = Aggregator.BinarySearch(0, Aggregator.Count, SeedTerm, null);
                if (j < 0)
                {
                    Aggregator.Insert(~j, SeedTerm);
                }
                else
                    SeedTerm = Aggregator[j];

                Exponent[ExponentCount - i] = SeedTerm;   
            }
            return Exponent;
        }

        /// <summary>
        /// Takes the Count-2 inner stop positions, mirrored as 1-position and reversed, so they
        /// ascend. For positions 0, 0.2, 0.7, 1 the loop gives i=2 → [0]=0.3 and i=1 → [1]=0.8.
        /// </summary>
        private static double[] CompareLambda(TUIColorBlend LastYYValue)
        {
            double[] LastYY = new double[LastYYValue.Count - 2];
            for (int i = LastYYValue.Count - 2; i > 0; i--)
            {
                LastYY[LastYY.Length - i] = 1 - LastYYValue[i].Position; 
            }
            return LastYY;

        }

        /// <summary>
        /// Gives 2*(Count-1) values alternating 0,1; 3 colors yield 0,1,0,1, one pair per piece
        /// from GoBack.
        /// </summary>
        private double[] CountDocs(TUIColorBlend IsUnmanaged)
        {
            int ExecuteAndConvert = IsUnmanaged.Count - 1;
            double[] Domain = new double[2 * ExecuteAndConvert];
            for (int i = 1; i < Domain.Length; i += 2)
            {
                Domain[i] = 1;
            }
            return Domain;
        }

        /// <summary>
        /// True for two or fewer colors, or when every gap between positions equals the first
        /// within 0.0005. For example, 0, 0.5, 1 passes and 0, 0.3, 1 fails.
        /// </summary>
        private static bool FindUser(TUIColorBlend ShowBaseTypes)
        {
            int IsParentName = ShowBaseTypes.Count;
            if (IsParentName <= 2) return true;

            double DataLengthCache = ShowBaseTypes[1].Position - ShowBaseTypes[0].Position;
            for (int i = 2; i < IsParentName; i++)
            {
                double FullNameCache = ShowBaseTypes[i].Position - ShowBaseTypes[i - 1].Position;
                if (!AcquireChunk(DataLengthCache, FullNameCache)) return false;
            }
            return true;
        }

        /// <summary>
        /// Three bytes (R, G, B) per color, with colors taken from last to first to match the
        /// reversed order used elsewhere.
        /// </summary>
        private static byte[] LiftExpression(TUIColorBlend SymDocuments)
        {
            int SymDocumentsCount = SymDocuments.Count;

            byte[] Person = new byte[SymDocumentsCount * 3];
            int HasInheritName = 0;

            for (int i = 0; i < SymDocumentsCount; i++)
            {
                TUIColor Info = SymDocuments[SymDocumentsCount - i - 1].Color;
                Person[HasInheritName] = Info.R; HasInheritName++;
                Person[HasInheritName] = Info.G; HasInheritName++;
                Person[HasInheritName] = Info.B; HasInheritName++;
            }

            return Person;
        }

        /// <summary>
        /// Scales the color's 0-255 channels to 0..1, so 255 gives 1.0 and 51 gives 0.2.
        /// </summary>
        private static double[] OnCopy(TUIColorBlend HasFiles, int HasReturnLabel)
        {
            TUIColor Person = HasFiles[HasReturnLabel].Color;
            return new double[] { Person.R / (double)255, Person.G / (double)255, Person.B / (double)255 };
        }

        private static bool AcquireChunk(double Weight, double FullNameCache)
        {
            return Math.Abs(Weight - FullNameCache) < 0.0005;
        }

        /// <summary>
        /// Writes the four edges of WhenToKill, in the order Left Top Right Bottom, as the Coords
        /// array.
        /// </summary>
        private string DocumentBody()
        {
            StringBuilder DecideAction = new StringBuilder();
            DecideAction.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
            DecideAction.Append(BigInt.IsHtmlResponse(WhenToKill.Left));
            DecideAction.Append(" ");
            DecideAction.Append(BigInt.IsHtmlResponse(WhenToKill.Top));
            DecideAction.Append(" ");
            DecideAction.Append(BigInt.IsHtmlResponse(WhenToKill.Right));
            DecideAction.Append(" ");
            DecideAction.Append(BigInt.IsHtmlResponse(WhenToKill.Bottom));
            DecideAction.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
            return DecideAction.ToString();
        }

        /// <summary>
        /// Writes [x y 0 x y r]: two circles share the ArgType center, the first with radius 0. For
        /// each axis, the rectangle edge farther from the center is kept, so r reaches the farthest
        /// corner. With X 0..100, Y 0..50 and center (20,10), the corner is (100,50) and r =
        /// sqrt(80²+40²) ≈ 89.44. On a tie the Left/Top edge stays.
        /// </summary>
        private string TestAggregate()
        {
            StringBuilder VariableRef = new StringBuilder();

            double StaticType1 = ArgType.X;
            double VariableRef1 = ArgType.Y;

            TPointF MetadataSystem = DatabaseStatus.Location;
            if (Math.Abs(ArgType.X - DatabaseStatus.X) < Math.Abs(ArgType.X - DatabaseStatus.Right))
            {
                MetadataSystem.X = DatabaseStatus.Right;
            }

            if (Math.Abs(ArgType.Y - DatabaseStatus.Y) < Math.Abs(ArgType.Y - DatabaseStatus.Bottom))
            {
                MetadataSystem.Y = DatabaseStatus.Bottom;
            }

            double r = Math.Sqrt(Math.Pow(MetadataSystem.X - ArgType.X, 2) + Math.Pow(MetadataSystem.Y - ArgType.Y, 2));

            VariableRef.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
            VariableRef.Append(BigInt.IsHtmlResponse(StaticType1));
            VariableRef.Append(" ");
            VariableRef.Append(BigInt.IsHtmlResponse(VariableRef1));
            VariableRef.Append(" ");
            VariableRef.Append(BigInt.IsHtmlResponse(0));
            VariableRef.Append(" ");
            VariableRef.Append(BigInt.IsHtmlResponse(StaticType1));
            VariableRef.Append(" ");
            VariableRef.Append(BigInt.IsHtmlResponse(VariableRef1));
            VariableRef.Append(" ");
            VariableRef.Append(BigInt.IsHtmlResponse(r));
            VariableRef.Append(" ");
            VariableRef.Append(TPdfTokens.GetString(TPdfToken.CloseArray));

            return VariableRef.ToString();
        }

        

        private void ExpectWeak(LeafVFTPath Descendents, ChunkedCons TypeExpression)
        {
            // The Shading key comes before the IsLower/SendAll pair that encloses the shading
            // entries.
            ImportExpr.AnimateShow(Descendents, TPdfTokens.GetString(TPdfToken.ShadingName));
            PolicyServer.IsLower(Descendents);

            if (Ldtoken == ArgReader.TestField1)
            {
                PolicyServer.EnterIdle(Descendents, TPdfToken.ShadingTypeName, "2");
            }
            else
            {
                PolicyServer.EnterIdle(Descendents, TPdfToken.ShadingTypeName, "3");
            }

            PolicyServer.CreateFrom(Descendents, TPdfToken.ColorSpaceName, TPdfToken.DeviceRGBName);
            // Extend [true true] carries the end colors past both ends of the Coords.
            PolicyServer.EnterIdle(Descendents, TPdfToken.ExtendName, TPdfTokens.GetString(TPdfToken.OpenArray)+  "true true" + TPdfTokens.GetString(TPdfToken.CloseArray));

            if (Ldtoken == ArgReader.TestField1)
            {
                PolicyServer.EnterIdle(Descendents, TPdfToken.CoordsName, DocumentBody());
            }
            else
            {
                PolicyServer.EnterIdle(Descendents, TPdfToken.CoordsName, TestAggregate());
            }

            // WithOptions is called before AssertVar is read for the Function value.
            Canonicalizer.WithOptions(TypeExpression);
            PolicyServer.EnterIdle(Descendents, TPdfToken.FunctionName, PortableServer.Unprotect(Canonicalizer.AssertVar));

            PolicyServer.SendAll(Descendents);
        }

        /// <summary>
        /// MetadataSystem comes from the base class and is assigned in ResolveBuilder when not yet
        /// positive.
        /// </summary>
        public void PortInUse(LeafVFTPath SomeValuefff, ChunkedCons Location)
        {
            PortableServer.SetHeader(Location, SomeValuefff, MetadataSystem);

            PolicyServer.IsLower(SomeValuefff);
            PolicyServer.CreateFrom(SomeValuefff, TPdfToken.TypeName, TPdfToken.PatternName);
            PolicyServer.EnterIdle(SomeValuefff, TPdfToken.PatternTypeName, "2");
            PolicyServer.EnterIdle(SomeValuefff, TPdfToken.MatrixName, Acquired);
            ExpectWeak(SomeValuefff, Location);
            PolicyServer.SendAll(SomeValuefff);            

            PortableServer.TryStart(SomeValuefff);

        }

        /// <summary>
        /// Emits the operators that switch the fill color space to Pattern and select this gradient
        /// as GradientPrefix followed by Namespaces, formatted with the invariant culture.
        /// </summary>
        public void Compound(LeafVFTPath BlobName)
        {
            ImportExpr.AnimateShow(BlobName, TPdfTokens.GetString(TPdfToken.PatternName) + " "
			+ TPdfTokens.GetString(TPdfToken.Commandcs) + " "
			+ TPdfTokens.GetString(TPdfToken.GradientPrefix) + this.Namespaces.ToString(CultureInfo.InvariantCulture) + " "
			+ TPdfTokens.GetString(TPdfToken.Commandscn) 
			);
        }



        /// <summary>
        /// Same selection as Compound, followed by DatabaseStatus as a rectangle and a fill. The
        /// returned object pairs this text with ResolveBuilder for the resource entry.
        /// </summary>
        internal ConstantTable SetSave()
        {
            StringBuilder MetadataSystem = new StringBuilder();
            MetadataSystem.Append(TPdfTokens.GetString(TPdfToken.PatternName));
            MetadataSystem.Append(" ");
            MetadataSystem.Append(TPdfTokens.GetString(TPdfToken.Commandcs));
            MetadataSystem.Append(" ");
            MetadataSystem.Append(TPdfTokens.GetString(TPdfToken.GradientPrefix));
            MetadataSystem.Append(Convert.ToString(this.Namespaces, CultureInfo.InvariantCulture));
            MetadataSystem.Append(" ");
            MetadataSystem.Append(TPdfTokens.GetString(TPdfToken.Commandscn));
            MetadataSystem.Append(" ");
			MetadataSystem.Append(BigInt.AddIfNotNull(DatabaseStatus, false));
			MetadataSystem.Append(" ");
			MetadataSystem.Append(TPdfTokens.GetString(TPdfToken.CommandRectangle));
			MetadataSystem.Append(" ");
			MetadataSystem.Append(TPdfTokens.GetString(TPdfToken.CommandFillPath));

            return new ConstantTable(MetadataSystem.ToString(), ResolveBuilder);
        }

        /// <summary>
        /// MetadataSystem is taken from InSendBytes only while it is 0 or negative, so repeated
        /// calls keep the first value.
        /// </summary>
        private string ResolveBuilder(LeafVFTPath Authors, ChunkedCons InSendBytes)
        {
            if (MetadataSystem <= 0) MetadataSystem = InSendBytes.GetNestedType();

            return TPdfTokens.GetString(TPdfToken.PatternName) + 
			TPdfTokens.GetString(TPdfToken.StartDictionary) +
			TPdfTokens.GetString(TPdfToken.GradientPrefix) + Convert.ToString(this.Namespaces, CultureInfo.InvariantCulture)
			+ " " + PortableServer.Unprotect(MetadataSystem) +
			TPdfTokens.GetString(TPdfToken.EndDictionary);
        }

        #region IComparable Members

        /// <summary>
        /// Any object that is not an XmlSerializer sorts as -1. Fields are compared in a fixed
        /// order, and the first difference decides. The center is compared only for the
        /// ArgReader.HttpForm kind, and the matrix text is compared ordinally.
        /// </summary>
        public int CompareTo(object ExecutingQuery)
        {
            XmlSerializer rsp = ExecutingQuery as XmlSerializer;
            if (rsp == null) return -1;

            int Result = Ldtoken.CompareTo(rsp.Ldtoken);
            if (Result != 0) return Result;

            Result = SimpleEdit4(DatabaseStatus, rsp.DatabaseStatus);
            if (Result != 0) return Result;

            Result = SimpleEdit4(WhenToKill, rsp.WhenToKill);
            if (Result != 0) return Result;

            if (Ldtoken == ArgReader.HttpForm)
            {
                Result = ArgType.X.CompareTo(rsp.ArgType.X);
                if (Result != 0) return Result;

                Result = ArgType.Y.CompareTo(rsp.ArgType.Y);
                if (Result != 0) return Result;
            }

            Result = Canonicalizer.CompareTo(rsp.Canonicalizer);
            if (Result != 0) return Result;

            Result = String.Compare(Acquired, rsp.Acquired, StringComparison.Ordinal);
            if (Result != 0) return Result;

            return 0; //the same color
        }

        /// <summary>
        /// Compares edges lexicographically in the order Left, Top, Right, Bottom.
        /// </summary>
        private static int SimpleEdit4(TUIRectangle UnixEpoch, TUIRectangle EndTimeOfDay)
        {
            int i = UnixEpoch.Left.CompareTo(EndTimeOfDay.Left);
            if (i != 0) return i;

            i = UnixEpoch.Top.CompareTo(EndTimeOfDay.Top);
            if (i != 0) return i;

            i = UnixEpoch.Right.CompareTo(EndTimeOfDay.Right);
            if (i != 0) return i;

            i = UnixEpoch.Bottom.CompareTo(EndTimeOfDay.Bottom);
            if (i != 0) return i;

            return 0;
        }

        #endregion
    }
}
