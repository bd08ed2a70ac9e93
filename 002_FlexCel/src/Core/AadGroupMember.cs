/*
 * Holds a node with a byte buffer, a string, a Direction value and a list of child nodes, and can
 * produce a deep copy of the whole tree.
 */
using System;
using System.Collections.Generic;


namespace FlexCel.Core
{
    internal class AadGroupMember
    {

        internal List<AadGroupMember> ResetPassword = new List<AadGroupMember>();

        internal byte[] WowBuffer;

        internal string DivInteger;
        internal Direction Tokenizer;


        /// <summary>
        /// Returns a deep copy in which the byte array is duplicated, while the string and
        /// Tokenizer are assigned as they are.
        /// </summary>
        internal AadGroupMember RemoveGotos()
        {
            AadGroupMember BlockDuration = new AadGroupMember();
            if (WowBuffer != null)
            {
                BlockDuration.WowBuffer = new byte[WowBuffer.Length];
                Array.Copy(WowBuffer, BlockDuration.WowBuffer, BlockDuration.WowBuffer.Length);
            }

            BlockDuration.DivInteger = DivInteger;
            BlockDuration.Tokenizer = Tokenizer;

            if (ResetPassword != null)
            {
                // Each child is copied recursively into the new node's own list; if the original
                // list is null, the copy keeps an empty list.
                for (var i = 0; i < ResetPassword.Count; i++) BlockDuration.ResetPassword.Add(ResetPassword[i].RemoveGotos());
            }
            return BlockDuration;
        }

    }
}
