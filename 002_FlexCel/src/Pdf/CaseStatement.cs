/*
 * Builds PDF dictionary text from TPdfTokens strings and hands it to the inherited CharNoCast and
 * FromExpression writers. ResumeJob and ChooseNextTest emit the dictionary start and end tokens,
 * and the entry writers go between them. EnumTest joins a key token and a raw value with a space,
 * InState wraps the value in the string delimiter tokens, EnterRunning formats an integer through
 * ParameterData.LoadModules, and JsonInput3 joins two tokens.
 */
using System.Text;
using System.Data;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Contains functions related to names in the pdf document.
    /// </summary>
    internal class CaseStatement: _FILETIME
    {
        #region Tools
        #region Outside.cs (Tool)


        public static void ResumeJob(PortFinder DataStream)
        {
            CharNoCast(DataStream, TPdfTokens.GetString(TPdfToken.StartDictionary));
        }

        public static void ChooseNextTest(PortFinder DataStream)
        {
            FromExpression(DataStream, TPdfTokens.GetString(TPdfToken.EndDictionary));
        }

        public static void EnumTest(PortFinder DataStream, TPdfToken Token, string Value)
        {
            CharNoCast(DataStream, TPdfTokens.GetString(Token) + " " + Value);
        }

        public static void InState(PortFinder DataStream, TPdfToken Token, string Value)
        {
            CharNoCast(DataStream, TPdfTokens.GetString(Token) + TPdfTokens.GetString(TPdfToken.OpenString));
            // The value goes through AddPolygons between the delimiters, while EnumTest appends
            // its value unchanged.
            AddPolygons(DataStream, Value);
            CharNoCast(DataStream, TPdfTokens.GetString(TPdfToken.CloseString));
        }

        public static void EnterRunning(PortFinder DataStream, TPdfToken Token, int Value)
        {
            EnumTest(DataStream, Token, FlexCel.Pdf.ParameterData.LoadModules(Value));
        }

        internal static void JsonInput3(PortFinder DataStream, TPdfToken Key, TPdfToken Value)
        {
            string name = TPdfTokens.GetString(Key);
            string tokenName = TPdfTokens.GetString(Value);
            // A value token starting with '/' needs no separator: key text "/K" with value "/V"
            // gives "/K/V", but with value "5" it gives "/K 5".
            if (tokenName[0] != '/') name += " ";

            CharNoCast(DataStream, name + tokenName);
        }
        #endregion
        


        #endregion




        
    }
}
