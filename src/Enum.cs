/*
 * Shared enumerations for attach state, formula variable kinds, item kinds and log severity;
 * Description attributes supply display text for two item kinds.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PriroTia.Common
{
    public enum AttachState
    {
        Detached,
        Attached
    }

    public enum FormulaVariableType : byte
    {
        Effect,
        EffectRequest,
        InventoryItem,
        RemoteItem,
        /// <summary>
        /// FormulaBox is 16, clear of the implicit values 0 to 3 above.
        /// </summary>
        FormulaBox = 1 << 4
    }


    public enum ItemKind : byte
    {
        Effect,
        [Description("Effect Parameter")] Usable,
        Folder,
        BidWar = 4,
        BidWarValue = 5,
        [Description("Hidden Folder")] HiddenFolder = 8
    }

    public enum LogLevel
    {
        /// <summary>
        /// Debug is -1, so Message, Warning and Error take 0, 1 and 2.
        /// </summary>
        Debug = -1,
        Message,
        Warning,
        Error,
    }
}
