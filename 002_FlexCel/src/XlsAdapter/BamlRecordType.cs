/*
 * Stores a secret, a salt and a compare length for checking a password, either taken as given or
 * created from an Output1. The creating constructor and OperatorIs set up a fresh ResultHelper the
 * same way and pass it the secret and then the salt. OperatorIs then hashes the processed secret
 * and checks it against the processed salt.
 */
using System;
using System.Security.Cryptography;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
    internal class BamlRecordType: ArraySeq_float
    {
        public byte[] LeftShiftRole;
        public int ResetAllData;
        public byte[] Digits;

        /// <summary>
        /// Takes values already stored; here the compare length is the full salt length.
        /// </summary>
        internal BamlRecordType(byte[] hashedSecret, byte[] salt): base()
        {
            LeftShiftRole = hashedSecret;
            ResetAllData = salt.Length;
            Digits = salt;
        }

        internal BamlRecordType(Output1 passwordProtected)
        {
            // The salt is the hash of these 16 bytes, taken before ResultHelper processes either
            // array, and the compare length is fixed at 20 here rather than the salt length.
            LeftShiftRole = EvalState.PropertyTests(16);
            ResetAllData = 20;

            using (HashAlgorithm hashAlgorithm = passwordProtected.TestMonth())
            {
                Digits = hashAlgorithm.ComputeHash(LeftShiftRole);
            }

            passwordProtected.ComputeDt(ScriptServices.NotJoinMeeting, null);
            ResultHelper msUIntS = new ResultHelper();
            msUIntS.InvokeDispose(passwordProtected.BirthDateRaw, passwordProtected.YuiLoaderHttps);
            msUIntS.AnalyzeNode(LeftShiftRole, 0, LeftShiftRole.Length);
            msUIntS.AnalyzeNode(Digits, 0, Digits.Length);
        }

        internal override bool OperatorIs(string passwordToValidate, StubAsset locked, Output1 passwordProtected, int size)
        {
            if (!base.OperatorIs(passwordToValidate, locked, passwordProtected, size)) return false;

            passwordProtected.ComputeDt(ScriptServices.NotJoinMeeting, null);
            ResultHelper msUIntS = new ResultHelper();
            msUIntS.InvokeDispose(passwordProtected.BirthDateRaw, passwordProtected.YuiLoaderHttps);
            // Works on copies so the stored LeftShiftRole and Digits stay unchanged for later
            // calls; the order, secret then salt, matches the constructor.
            byte[] secret = new byte[LeftShiftRole.Length];
            Array.Copy(LeftShiftRole, 0, secret, 0, LeftShiftRole.Length);
            byte[] Salt = new byte[Digits.Length];
            Array.Copy(Digits, 0, Salt, 0, Digits.Length);
            msUIntS.AnalyzeNode(secret, 0, secret.Length);
            msUIntS.AnalyzeNode(Salt, 0, Salt.Length);

            using (HashAlgorithm hashAlgorithm = passwordProtected.TestMonth())
            {
                byte[] hashed = hashAlgorithm.ComputeHash(secret);
                // Passes the processed salt, the fresh hash and ResetAllData as the count to
                // ExecuteMethod.ListTemplates; a false result rejects the password.
                if (!ExecuteMethod.ListTemplates(Salt, 0, hashed, 0, ResetAllData)) return false;
            }

            return true;
        }
    }
}
