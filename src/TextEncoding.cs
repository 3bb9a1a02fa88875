namespace PriroTia.Common
{
    /// <summary>
    /// Text encoding formats for converting strings to byte arrays.
    /// </summary>
    public enum TextEncoding
    {
        /// <summary>
        /// Without a converter attribute, Newtonsoft.Json writes these as integers, so member order
        /// matters.
        /// </summary>
        UTF8,
        Ascii,
        Latin1,
    }
}
