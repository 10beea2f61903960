/*
 * Argument checks that return normally when a value passes and otherwise throw
 * ArgumentNullException for null, or ArgumentException for an empty string, an empty collection or
 * a missing dictionary key, always passing the parameter name.
 */
using System;
using System.Collections;

namespace ProLink.Core.Util
{
    /// <summary>
    /// Argument checks that throw the matching ArgumentException; ArgumentNotNull and
    /// StringNotNullOrEmpty may also be called on the value (value.ArgumentNotNull("name")).
    /// </summary>
    public static class Guard
    {
        /// <summary>
        /// As an extension on object, a value-type argument arrives boxed, and only a nullable with
        /// no value arrives as null.
        /// </summary>
        public static void ArgumentNotNull(this object argumentValue, string argumentName)
        {
            if (argumentValue == null)
                throw new ArgumentNullException(argumentName);
        }

        public static void StringNotNullOrEmpty(this string argumentValue, string argumentName)
        {
            if (argumentValue == null)
                throw new ArgumentNullException(argumentName);
            // Only length zero is rejected, so a string made of spaces passes.
            if (argumentValue.Length == 0)
                throw new ArgumentException("The string is empty.", argumentName);
        }

        public static void CollectionNotNullOrEmpty(ICollection argumentValue, string argumentName)
        {
            if (argumentValue == null)
                throw new ArgumentNullException(argumentName);
            if (argumentValue.Count == 0)
                throw new ArgumentException("The collection is empty.", argumentName);
        }

        public static void ExpectedKeysPresentInDictionary(IDictionary argumentValue, string argumentName, params object[] keys)
        {
            ArgumentNotNull(argumentValue, argumentName);
            // Keys are checked in the order given and the first missing one throws, so an empty
            // keys list only checks the dictionary for null.
            foreach (object key in keys)
            {
                if (!argumentValue.Contains(key))
                    throw new ArgumentException("The key " + key + " is missing.", argumentName);
            }
        }
    }
}
