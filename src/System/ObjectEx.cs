namespace System
{
    public static class ObjectEx
    {
        /// <summary>
        /// Hands value to func and returns its result, so a call can follow a ?. chain.
        /// </summary>
        public static TResult Pipe<T, TResult>(this T value, Func<T, TResult> func) => func(value);

        /// <summary>
        /// The value of the named public field, read by reflection.
        /// </summary>
        public static object GetField(this object value, string name) => value.GetType().GetField(name).GetValue(value);
    }
}
