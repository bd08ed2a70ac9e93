/*
 * Writes two small PDF objects to the stream it is given. RopeTextReader writes a document
 * information object from a TPdfProperties set, adding a producer string and a creation date.
 * EmittedStream writes an object holding a DocMDPName reference. Both take an object number from
 * the SimpleMessage argument, open the object with ZoomTool.CreateAsync, put the entries between
 * CaseStatement.ResumeJob and ChooseNextTest, and close it with ZoomTool.TestFindModulo.
 * EmittedStream caches its number, so CreateTagger and CalcNewSizes use the same one.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Pdf
{
	internal class RopeTextReader: CaseStatement
	{
        /// <summary>
        /// Object number taken in GetBaseAddress; it stays readable afterwards so other objects can
        /// refer to the one written here.
        /// </summary>
        internal int Dictionary;

		internal void GetBaseAddress(PortFinder PresetValues, SimpleMessage SelectedNodes, TPdfProperties CaseToken, DateTime ZoomToWindow)
		{
            Dictionary = SelectedNodes.GitLocalConfig();

            ZoomTool.CreateAsync(SelectedNodes, PresetValues, Dictionary);
            {
                CaseStatement.ResumeJob(PresetValues);

                // Null or empty text fields are skipped, so only filled properties produce
                // entries; each written entry is followed by the same FromExpression call with an
                // empty string.
                if (!string.IsNullOrEmpty(CaseToken.Title))
                {
                    CaseStatement.InState(PresetValues, TPdfToken.TitleName, CaseToken.Title);
                    _FILETIME.FromExpression(PresetValues, "");
                }

                if (!string.IsNullOrEmpty(CaseToken.Author))
                {
                    CaseStatement.InState(PresetValues, TPdfToken.AuthorName, CaseToken.Author);
                    _FILETIME.FromExpression(PresetValues, "");
                }

                if (!string.IsNullOrEmpty(CaseToken.Subject))
                {
                    CaseStatement.InState(PresetValues, TPdfToken.SubjectName, CaseToken.Subject);
                    _FILETIME.FromExpression(PresetValues, "");
                }

                if (!string.IsNullOrEmpty(CaseToken.Keywords))
                {
                    CaseStatement.InState(PresetValues, TPdfToken.KeywordsName, CaseToken.Keywords);
                    _FILETIME.FromExpression(PresetValues, "");
                }

                if (!string.IsNullOrEmpty(CaseToken.Creator))
                {
                    CaseStatement.InState(PresetValues, TPdfToken.CreatorName, CaseToken.Creator);
                    _FILETIME.FromExpression(PresetValues, "");
                }

                string creator = Disconnect(); //We don't set the producer anywhere else, s we don't need to worry about only setting it once

                if (!string.IsNullOrEmpty(creator))
                {
                    CaseStatement.InState(PresetValues, TPdfToken.ProducerName, creator);
                    _FILETIME.FromExpression(PresetValues, "");
                }

                // The creation date is written on every call, converted from ZoomToWindow by
                // CircularBuffer.AddChildUnsafe.
                CaseStatement.EnumTest(PresetValues, TPdfToken.CreationDateName, CircularBuffer.AddChildUnsafe(ZoomToWindow));

                CaseStatement.ChooseNextTest(PresetValues);
            }
            ZoomTool.TestFindModulo(PresetValues); //info.
		}
		

		/// <summary>
		/// Producer text is the Producer token's string with the FlexCel assembly version appended
		/// directly, with no separator added.
		/// </summary>
		public static string Disconnect()
		{
			string Disconnect = TPdfTokens.GetString(TPdfToken.Producer);
			Disconnect += AssemblyHelper.GetFlexCelAssembly().GetName().Version.ToString();
			return Disconnect;
		}

        
    }      

	internal class EmittedStream: CaseStatement
	{
        /// <summary>
        /// -1 means no object number has been taken yet; CreateTagger sets it once.
        /// </summary>
        private int UseInlinePath = -1;

        /// <summary>
        /// Writes the object whose number CreateTagger returns, with a DocMDPName entry referring
        /// to object HasClrType; a negative HasClrType writes nothing at all.
        /// </summary>
        internal void CalcNewSizes(PortFinder Compilation, SimpleMessage IsCharSetAnsi, int HasClrType)
        {
            if (CreateTagger(Compilation, IsCharSetAnsi, HasClrType) < 0) return;

            if (HasClrType < 0) return;
            ZoomTool.CreateAsync(IsCharSetAnsi, Compilation, UseInlinePath);
            {
                CaseStatement.ResumeJob(Compilation);
                CaseStatement.EnumTest(Compilation, TPdfToken.DocMDPName, ZoomTool.TriggerFired(HasClrType));
                CaseStatement.ChooseNextTest(Compilation);
            }
            ZoomTool.TestFindModulo(Compilation);


        }

        /// <summary>
        /// Returns -1 for a negative Layouts without taking a number. Otherwise the first call
        /// takes a number from AcceptUrl and caches it, so if the first call returns 12, every
        /// later call and CalcNewSizes also use 12.
        /// </summary>
        internal int CreateTagger(PortFinder ShowModuleName, SimpleMessage AcceptUrl, int Layouts)
        {
            if (Layouts < 0) return -1;

            if (UseInlinePath < 0)
                UseInlinePath = AcceptUrl.GitLocalConfig(); //only if we actually need it.

            return UseInlinePath;
        }
        
    }
}
