/*
 * Groups integer constants and byte classifiers. Most classifiers accept one base value together
 * with that value plus 32 and plus 64, so each matches three bytes, for example 33, 65 and 97. Two
 * others test the plain ranges 3..17 and 18..21. NumberCast ORs twelve of the families, and
 * RecordLogging first folds a byte down by 32 or 64 and then tests a set of base values.
 */
namespace FlexCel.XlsAdapter   
{
    internal static class UInt32Enum
    {
        /// <summary>
        /// Several names share a number: 2 appears three times, and 6 and -2 twice each.
        /// </summary>
        internal const int ScriptSources = 1;
        internal const int DocA1 = 2;
        internal const int BeginButton = 22;
        internal const int HmacSha256 = 23;
        internal const int Barrier = 25;
        internal const int WinExe = 26;
        internal const int HalfBlock = 27;
        internal const int LessThanRole = 28;
        internal const int LockErr = 29;
        internal const int OmitDebugInfo = 30;
        internal const int PopCount = 31;
        internal const int ExcExpr = 38;
        internal const int CommitCountCmd = 39;
        internal const int VarianceRole = 40;
        internal const int OffExHdlr = 41;
        internal const int ExcludeRules = 46;
        internal const int Insert = 47;
        internal const int FieldMarshals = 6;
        internal const int Orderer = 6;
        internal const int PtMaxTrackSize = 2;
        internal const int Hseparator1 = 2;
        internal const int FixedText = -2;
        internal const int PRIME4 = -2;

        /// <summary>
        /// True for 3 through 17 inclusive; 2 and 18 are outside.
        /// </summary>
        internal static bool FindSection(byte Hierarchical)
        {
            return Hierarchical >= 3 && Hierarchical <= 17;
        }

        /// <summary>
        /// True for 18 through 21 inclusive, the range just after FindSection's.
        /// </summary>
        internal static bool RemoveTarget(byte MaxLines)
        {
            return MaxLines >= 18 && MaxLines <= 21;
        }

        /// <summary>
        /// Each family test matches base, base+32 and base+64; here those are 33, 65 and 97.
        /// </summary>
        internal static bool DrawLine(byte DecimalRange)
        {
            switch (DecimalRange)
            {
                case 33:
                case 33 + 32:
                case 33 + 64:
                    return true;
                default:
                    return false;
            }
        }

        internal static bool FixType(byte TileHeight)
        {
            switch (TileHeight)
            {
                case 34:
                case 34 + 32:
                case 34 + 64:
                    return true;
                default:
                    return false;
            }
        }

        internal static bool CurrentSearch1(byte IsConnecting)
        {
            switch (IsConnecting)
            {
                case 32:
                case 32 + 32:
                case 32 + 64:
                    return true;
                default:
                    return false;
            }
        }

        internal static bool GetOrAdd(byte IsRecording)
        {
            switch (IsRecording)
            {
                case 35:
                case 35 + 32:
                case 35 + 64:
                    return true;
                default:
                    return false;
            }
        }

        internal static bool GetModel(byte IsObjectId)
        {
            switch (IsObjectId)
            {
                case 36:
                case 36 + 32:
                case 36 + 64:
                    return true;
                default:
                    return false;
            }
        }

        internal static bool EndPutBlock(byte Verifier)
        {
            switch (Verifier)
            {
                case 37:
                case 37 + 32:
                case 37 + 64:
                    return true;
                default:
                    return false;
            }
        }

        internal static bool FormsAuth(byte QuotedName)
        {
            switch (QuotedName)
            {
                case 42:
                case 42 + 32:
                case 42 + 64:
                    return true;
                default:
                    return false;
            }
        }

        internal static bool ThrowInternal(byte MaximumLength)
        {
            switch (MaximumLength)
            {
                case 43:
                case 43 + 32:
                case 43 + 64:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Written with literal values, which equal 44, 44+32 and 44+64, the same pattern as the
        /// others.
        /// </summary>
        internal static bool TestBadInsert(byte IsPartialPart)
        {
            switch (IsPartialPart)
            {
                case 44:
                case 76:
                case 108:
                    return true;
                default:
                    return false;
            }
        }

        internal static bool IsDirty(byte ItemConverter)
        {
            switch (ItemConverter)
            {
                case 45:
                case 45 + 32:
                case 45 + 64:
                    return true;
                default:
                    return false;
            }
        }

        internal static bool WriteBlock(byte AllowNullItems)
        {
			switch (AllowNullItems)
            {
                case 57:
                case 57 + 32:
                case 57 + 64:
					return true;
				default:
					return false;
			}
		}

        internal static bool TestToArray(byte SymDocuments)
        {
			switch (SymDocuments)
            {
                case 58:
                case 58 + 32:
                case 58 + 64:
					return true;
				default:
					return false;
			}
		}

        internal static bool DeleteBlob(byte SendCallbacks)
        {
			switch (SendCallbacks)
            {
                case 59:
                case 59 + 32:
                case 59 + 64:
					return true;
				default: 
					return false;
			}
		}

        internal static bool ThenIdIs(byte CompensationId)
        {
			switch (CompensationId)
            {
                case 60:
                case 60 + 32:
                case 60 + 64:
					return true;
				default: 
					return false;
			}
		}

        internal static bool ReadInterfaces(byte FlowDirection)
        {
			switch (FlowDirection)
            {
                case 61:
                case 61 + 32:
                case 61 + 64:
					return true;
				default: 
					return false;
			}
		}

        /// <summary>
        /// True when the byte is in any of the twelve families with bases 35 to 37, 42 to 45 and 57
        /// to 61, each with its +32 and +64 forms. Bases 32, 33 and 34 and their forms are not
        /// included.
        /// </summary>
        internal static bool NumberCast(byte ParentControls)
        {
            return UInt32Enum.GetOrAdd(ParentControls) || UInt32Enum.GetModel(ParentControls) || EndPutBlock(ParentControls) || UInt32Enum.FormsAuth(ParentControls) || UInt32Enum.ThrowInternal(ParentControls) ||
                UInt32Enum.TestBadInsert(ParentControls) || UInt32Enum.IsDirty(ParentControls) ||
                UInt32Enum.WriteBlock(ParentControls) || UInt32Enum.TestToArray(ParentControls) ||
                 UInt32Enum.DeleteBlob(ParentControls) || UInt32Enum.ThenIdIs(ParentControls) ||
                 UInt32Enum.ReadInterfaces(ParentControls);
        }

        /// <summary>
        /// Folds 96..125 down by 64 and 64..93 down by 32, so each maps onto 32..61, and tests
        /// 32..61 unchanged. For example, 99 becomes 35 and is true, 74 becomes 42 and is true, and
        /// 65 becomes 33 and is false. The result matches NumberCast exactly, plus 32, 64 and 96.
        /// </summary>
        internal static bool RecordLogging(byte MappedType)
        {
            if (MappedType >= 32 + 64 && MappedType <= 32 + 93) MappedType -= 64;
            else if (MappedType >= (byte)64 && MappedType <= (byte)93) MappedType -= 32;

            switch (MappedType)
            {
                case 32:
                case 35:
                case 36:
                case 37:
                case 42:
                case 43:
                case 44:
                case 45:

                case 57:
                case 58:
                case 59:
                case 60:
                case 61:
					return true;
                default:
                    return false;
            }
        }
    }
}
