/*
 * Turns one serialized string into a dictionary of chunks that a dictionary provider can store,
 * and joins the cached chunks back into one string when reading.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Valtanix.Data
{
	public class StringContainerToDictionaryProviderFormatter : DictionaryProviderFormatter, IStringContainerFormatter
	{
		#region Constants

		private const int MaxStringLength = 262139;

		private const string DataKeyFormat = "chunk_{0}_{1}";

		#endregion

		#region Implementation of IStringContainerFormatter

		public string PullData()
		{
			var builder = new StringBuilder();
			foreach (var chunk in cache)
			{
				builder.Append(chunk.Value);
			}

			return builder.ToString();
		}

		public void PushData(string data, string dataIdentifier)
		{
			if (data == null)
			{
				Exceptions.Throw(new System.ArgumentNullException("data"));
				return;
			}

			// A fresh dictionary replaces the cache, so chunks left from longer earlier data are
			// not kept.
			cache = new Dictionary<string, string>();
			var chunks = ChunksUpto(data, MaxStringLength);
			int i = 0;
			foreach (string chunk in chunks)
			{
				// Chunks are numbered from 0, e.g. 600000 characters with identifier "save" give
				// "chunk_save_0" and "chunk_save_1" of 262139 characters and "chunk_save_2" of
				// 75722; an empty string gives no chunks.
				cache.Add(string.Format(DataKeyFormat, dataIdentifier, i++), chunk);
			}
		}

		#endregion

		IEnumerable<string> ChunksUpto(string input, int maxChunkLength)
		{
			for (int i = 0; i < input.Length; i += maxChunkLength)
			{
				yield return input.Substring(i, Mathf.Min(maxChunkLength, input.Length - i));
			}
		}
	}
}
