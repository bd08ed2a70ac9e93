/*
 * Declares a disposable writer for tagged output. It has calls to open and close tags, add
 * attributes with or without a prefix and namespace, write raw, escaped, date, span and file
 * values, write comments, and flush.
 */
using System;
using System.Collections.Generic;

namespace XbrlExport.Writers
{
  internal interface IHtmlWriter : IDisposable
  {
    string CurrentTag { get; }

    /// <summary>
    /// Prefixes are kept as a set, so each one appears in it at most once.
    /// </summary>
    ISet<string> UsedPrefixes { get; }

    void WriteStartDocument();

    void AddAttribute(string localName, string value);

    void AddAttribute(string prefix, string localName, string ns, string value);

    void StartTag(string tagName);

    void StartTag(string tagName, string ns);

    void StartTag(string prefix, string tagName, string ns);

    void EndTag();

    void EndCurrentTags(string tagName);

    void WriteRawValue(string text);

    void WriteValue(string text);

    void WriteFileAsBase64(string filePath);

    void WriteValue(DateTime date);

    void WriteComment(string comment);

    void WriteSpanValue(string text);

    void WriteInstanceGeneratorInformation(string applicationName, string applicationVersion);

    void Flush();
  }
}
