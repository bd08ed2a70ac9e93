/*
 * A Property-type report value holding one fixed object, captured at construction, that every
 * output call copies unchanged into BlobIndex.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class ObjChain2: CustomLanguage
	{
		internal object StartPoint;

        internal ObjChain2(string DocumentRootDirectory, TOneCellValue minusSign, object DebugToFile, int LocationX) : base(DocumentRootDirectory, TValueType.Property, LocationX)
        {
        	object value = DebugToFile;
        	string stringValue = value as string;
			// Only carriage returns in string values become spaces, so "a\r\nb" is stored as "a
			// \nb"; values that are not strings are kept as given.
			if (stringValue != null && stringValue.IndexOf('\r') >= 0) value = stringValue.Replace('\r', ' ');
			StartPoint = value;
        }

		protected override void OutputToJson(int PlayIndex, int WithBlock, int HasBeenRetrieved, int PollResponse, IsExpression RelevantValue)
		{
			RelevantValue.BlobIndex = StartPoint;
			RelevantValue.DomainLength = PixAutoHide;
		}
	}
}
