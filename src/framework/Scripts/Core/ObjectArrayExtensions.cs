/*
 * Casts each element of an object array to T and drops any element that is null or fails the cast,
 * shrinking the result to the count kept. For example, {1, null, "x"} as int gives {1}.
 */
using System;

namespace BrataRen.Framework.Core {
	public static class ObjectArrayExtensions {
		public static T[] As<T>(this object[] myArr) {
			var result = new T[myArr.Length];
			var len = result.Length;
			int countOfNullValues = 0;

			for (var i = 0; i < len; i++) {
				try {
					result[i - countOfNullValues] = ConvertTo<T>(myArr[i]);
				}
				catch {
					countOfNullValues++;
				}
			}

			// shrink the array in cases where the lists contain null values
			if (countOfNullValues > 0) Array.Resize(ref result, len - countOfNullValues);

			return result;
		}

		static T ConvertTo<T>(object obj) {
			if (obj == null) throw new NullReferenceException("Can't convert!");
			return (T)obj;
		}
	}
}
