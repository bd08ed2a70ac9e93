/*
 * Caches parsed tokens for reuse. Function tokens sit in a dictionary keyed by EvalReader, which
 * callers fill after a failed TryGetToken. Other tokens sit in a MutexProtector, where each is
 * created on the first request for a kind, code and flag and returned after that.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class TTokenCache
	{
		private readonly Dictionary<EvalReader, TFunctionToken> BufferStream;
		private readonly MutexProtector TargetThread;

		internal TTokenCache() {
			BufferStream = new Dictionary<EvalReader, TFunctionToken>();
			TargetThread = new MutexProtector();
        }

        internal bool TryGetToken(int configsJson, TParsedTokenKind commitIdIndex, int commitsRate, out TFunctionToken message)
		{
			return BufferStream.TryGetValue(new EvalReader(configsJson, commitIdIndex, commitsRate), out message);
		}

		internal void AddToken(int configsJson, TParsedTokenKind commitIdIndex, int commitsRate, TFunctionToken message)
		{
			// Once more than 1024 entries are held, the whole cache is dropped, so it never holds
			// more than 1025 entries.
			if (BufferStream.Count > 1024) BufferStream.Clear();
            // Add throws on a duplicate key, so callers must check TryGetToken first.
            BufferStream.Add(new EvalReader(configsJson, commitIdIndex, commitsRate), message);
		}

		internal TParsedToken PlusTest(ConferenceDao kind, byte code, bool secondary)
		{
			if (TargetThread.AskTaskContent(kind, code, secondary, out var entry)) return entry;

            entry = new LeaseStatus(kind, code, secondary);
			TargetThread.WasObserved(kind, code, secondary, entry);
			return entry;
		}
	}
}
