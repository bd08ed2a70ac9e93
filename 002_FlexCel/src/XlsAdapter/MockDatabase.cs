/*
 * Builds and reads a record whose buffer holds 449 at offset 0 and a long at offset 4, accessed
 * through Languages. TestOkFalse writes a standalone 12-byte form whose long comes from
 * ReadCustomMods. ReadCustomMods maps a TRecalcVersion to a fixed number.
 */
namespace FlexCel.XlsAdapter
{
    internal class MockDatabase : BsonException
    {
        public const int MoreData = 8;

        internal MockDatabase(int nameForTest, byte[] testUTFUsing, MongoGridFS destinationVersion)
            :
            base(nameForTest, testUTFUsing, destinationVersion)
        {
        }

        /// <summary>
        /// CheckLenght runs before Languages is set. The base already made an 8-byte buffer, so the
        /// setter does not reallocate.
        /// </summary>
        public MockDatabase(long calcIDVersion)
            : base(449, new byte[8], null)
        {
            CheckLenght();
            Languages = calcIDVersion;
        }

        public long Languages
        {
            get
            {
                // A missing or short buffer reads as 0 rather than failing.
                return CommentRegEx == null || CommentRegEx.Length < 8 ? 0 : ProcessType(4);
            }
            set
            {
                // A short buffer is replaced with a zeroed 8-byte one, which loses offset 0, so
                // CheckLenght restores 449 before the long is stored.
                if (CommentRegEx == null || CommentRegEx.Length < 8)
                {
                    CommentRegEx = new byte[8];
                    CheckLenght();
                }
                ShowPolicy(4, value);
            }
        }

        private void CheckLenght()
        {
            LengthShouldBe(0, 449);
        }

        internal static void TestOkFalse(ComponentDTO GC, OutputBehavior needMivilla, FlexCel.Core.TRecalcVersion mergedAssemblies)
        {
            // The value 8 at offset 2 equals the number of bytes from offset 4 to the end of the
            // 12-byte array.
            byte[] s = new byte[12];
            FlexCel.Core.TableHeap.ClassNameTest(s, 0, 449);
            FlexCel.Core.TableHeap.ClassNameTest(s, 2, 8);
            FlexCel.Core.TableHeap.ClassNameTest(s, 4, 449);
            FlexCel.Core.TableHeap.WriteFatHeader(s, 8, MockDatabase.ReadCustomMods(mergedAssemblies));
            GC.SetupBase(s, s.Length);
        }

        public static long ReadCustomMods(FlexCel.Core.TRecalcVersion ProjectDir)
        {
            // AlwaysRecalc, SameAsInputFile and unlisted values go to ThrowException with
            // ErrInternal, falling through to return 0 if that call returns.
            // LatestKnownExcelVersion shares Excel2021's number.
            switch (ProjectDir)
            {
                case FlexCel.Core.TRecalcVersion.AlwaysRecalc:
                case FlexCel.Core.TRecalcVersion.SameAsInputFile:
                    {
                        FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
                        break;
                    }
                case FlexCel.Core.TRecalcVersion.Excel2003:
                    return 114210;
                case FlexCel.Core.TRecalcVersion.Excel2007:
                    return 125725;
                case FlexCel.Core.TRecalcVersion.Excel2010:
                    return 145621;
                case FlexCel.Core.TRecalcVersion.Excel2013:
                    return 152511;
                case FlexCel.Core.TRecalcVersion.Excel2016:
                    return 171027;
                case FlexCel.Core.TRecalcVersion.Excel2019:
                    return 179021;
                case FlexCel.Core.TRecalcVersion.LatestKnownExcelVersion:
                case FlexCel.Core.TRecalcVersion.Excel2021:
                    return 191029;
                default:
                    FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
                    break;
            }
            return 0;
        }
    }
}
