namespace System
{
    public static class StringEx
    {
        /// <summary>
        /// Replaces every one of the given characters with replacement.
        /// </summary>
        public static string Replace(this string value, char[] characters, string replacement)
            => string.Join(replacement, value.Split(characters));
    }
}
