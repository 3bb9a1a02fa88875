/*
 * Contract for a media-effects component holding a pack, an operation mode, an optional media path
 * and an optional async handler that maps two strings to a nullable string array.
 */
using System;
using System.Threading.Tasks;
using PriroTia.Common.Packs;
using Newtonsoft.Json.Linq;

namespace PriroTia.Common
{
    public interface IMediaEffects
    {
        public PackFile PackFile { get; set; }
        public OperationMode Mode { get; set; }
        public Func<string, string, Task<string?[]?>>? MediaMessageHandler { get; set; }
        public string? MediaPath { get; set; }
        
        public enum OperationMode
        {
            External,
            Internal,
        }
    }
}
