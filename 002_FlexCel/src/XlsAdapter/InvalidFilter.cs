/*
 * Turns a path string into a ServiceRemoved node. A leading backslash carries a 1-based root
 * number and then a backslash-separated list of child indices; a leading @ or | looks an object up
 * by name through two lookups on CatchToken.Preprompting; any other string uses KeyRemapMode as
 * the root index and the whole string as the child path. The root comes from
 * CatchToken.CreateIndexes, and ParseEmpty then walks the children recursively, reporting
 * ErrObjectNotFound with the full path on any bad step.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal static class InvalidFilter
    {
        internal static ServiceRemoved ShowTasks(FileMetadata CatchToken, int KeyRemapMode, string SmtpPassword)
        {
            string originalPath = SmtpPassword;
            // A null path skips the prefix handling, and the walk below then returns the root
            // itself.
            if (SmtpPassword != null)
            {
                if (SmtpPassword.StartsWith("\\", StringComparison.Ordinal))
                {
                    UseHostBuilder(ref KeyRemapMode, ref SmtpPassword);
                }
                else if (SmtpPassword.StartsWith("@", StringComparison.Ordinal))
                {
                    MockSocket namedObject = CatchToken.Preprompting.DockTarget(SmtpPassword.Substring(1));
                    if (namedObject == null)
                    {
                        XlsMessages.ThrowException(XlsErr.ErrObjectNotFound, new object[]
                        {
                            originalPath
                        });
                    }
                    return namedObject.NotNullTwo;
                }
                else if (SmtpPassword.StartsWith("|", StringComparison.Ordinal))
                {
                    MockSocket otherObject = CatchToken.Preprompting.MediaBubbling4(SmtpPassword.Substring(1));
                    if (otherObject == null)
                    {
                        XlsMessages.ThrowException(XlsErr.ErrObjectNotFound, new object[]
                        {
                            originalPath
                        });
                    }
                    return otherObject.NotNullTwo;
                }
            }
            // Also catches the -2 that UseHostBuilder produces for a number it cannot read.
            if (KeyRemapMode < 0 || KeyRemapMode >= CatchToken.CreateIndexes.ScopeVariables)
            {
                XlsMessages.ThrowException(XlsErr.ErrObjectNotFound, new object[]
                {
                    originalPath
                });
            }
            // A root that is not a ServiceRemoved gives null rather than an error.
            ServiceRemoved root = CatchToken.CreateIndexes.ReadEvents(KeyRemapMode).AvailableSeats() as ServiceRemoved;
            if (root == null)
            {
                return null;
            }
            return PutConvention(root, SmtpPassword) as ServiceRemoved;
        }

        /// <summary>
        /// Strips the leading backslash, splits off the root number and makes it 0-based: \3\0\2
        /// gives MyAddress 2 and remaining path 0\2. With no further separator the remaining path
        /// becomes null, so the root itself is selected.
        /// </summary>
        private static void UseHostBuilder(ref int MyAddress, ref string ByteProperty)
        {
            ByteProperty = ByteProperty.Substring(1);
            int separatorPos = ByteProperty.IndexOf("\\", StringComparison.Ordinal);
            if (separatorPos >= 0)
            {
                if (!DoubleClass.ReadMethod(ByteProperty.Substring(0, separatorPos), out MyAddress))
                {
                    // An unreadable number becomes -2 after the decrement, which the caller's
                    // range check rejects.
                    MyAddress = -1;
                }
                MyAddress--;
                ByteProperty = ByteProperty.Substring(separatorPos + 1);
                return;
            }
            if (!DoubleClass.ReadMethod(ByteProperty, out MyAddress))
            {
                MyAddress = -1;
            }
            MyAddress--;
            ByteProperty = null;
        }

        internal static VenuePage PutConvention(ServiceRemoved IsShadowing, string InXmlMode)
        {
            return ParseEmpty(IsShadowing, InXmlMode, InXmlMode);
        }

        private static VenuePage ParseEmpty(ServiceRemoved PreviousPath, string IsUnique, string FormattingType)
        {
            // An empty or null remainder ends the walk at the current node.
            if (string.IsNullOrEmpty(IsUnique))
            {
                return PreviousPath;
            }
            int separatorPos = IsUnique.IndexOf("\\", StringComparison.Ordinal);
            string head = IsUnique;
            string rest = null;
            if (separatorPos >= 0)
            {
                head = IsUnique.Substring(0, separatorPos);
                rest = IsUnique.Substring(separatorPos + 1);
            }
            int index;
            if (!DoubleClass.ReadMethod(head, out index))
            {
                index = -1;
            }
            // Each step must be a valid index into the node's children, and that child must itself
            // be a ServiceRemoved; FormattingType keeps the full original path for the message.
            if (index < 0 || index >= PreviousPath.DumbName.ExtraParam)
            {
                XlsMessages.ThrowException(XlsErr.ErrObjectNotFound, new object[]
                {
                    FormattingType
                });
            }
            ServiceRemoved child = PreviousPath.DumbName[index] as ServiceRemoved;
            if (child == null)
            {
                XlsMessages.ThrowException(XlsErr.ErrObjectNotFound, new object[]
                {
                    FormattingType
                });
            }
            return ParseEmpty(child, rest, FormattingType);
        }
    }
}
