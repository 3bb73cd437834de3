/*
 * Adds a lazy Fisher–Yates shuffle: the source is copied to a list on first enumeration and yields
 * one random remaining item per step, so Take(1) draws only one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CockFighter.Server{
	public static class EnumerableExtensions  {
		public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source){
			return source.Shuffle(new Random());
		}
		public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source, Random rng) {
			if (source == null) throw new ArgumentNullException("source");
			if (rng == null) throw new ArgumentNullException("rng");

			return source.ShuffleIterator(rng);
		}
		private static IEnumerable<T> ShuffleIterator<T>(this IEnumerable<T> source, Random rng) {
			var buffer = source.ToList();
			for (int i = 0; i < buffer.Count; i++) {
				// Picks from i onward; the unreturned item at i then moves into slot j.
				int j = rng.Next(i, buffer.Count);
				yield return buffer[j];
				buffer[j] = buffer[i];
			}
		}
	}
}
