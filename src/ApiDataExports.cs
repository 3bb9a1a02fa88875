/*
 * Defines the dialog and event interface that a GUI host implements, plus the JSON payloads passed
 * through it. A caller builds a DialogRequest and passes it to ShowDialog, then awaits a
 * DialogResponse. The response carries an Identifier, the pressed button index and the text input
 * values, which line up by position with the request's arrays. DialogResponse can also round-trip
 * through ISerializable, using the same key names as its JSON.
 */
using System;
using Newtonsoft.Json;

namespace PriroTia.Common
{
    public interface IGUIProvider
    {
        public enum EventSources
        {
            EffectPack,
            Connector,
            Client,
            SDK
        }

        System.Threading.Tasks.Task<DialogResponse> ShowDialog(DialogRequest request);
        void ShowErrorBox(string title, string content);
        void EmitEvent(string sender, string eventName, object value = null);

        /// <summary>
        /// Default method: the enum source is converted with ToCamelCase and sent to the string
        /// overload, so implementers only write the string form.
        /// </summary>
        public void EmitEvent(EventSources sender, string eventName, object value = null) =>
            EmitEvent(sender.ToCamelCase(), eventName, value);
    }

    [Serializable]
    public class DialogRequest
    {
        [JsonProperty(PropertyName = "origin")] public string Origin;

        [JsonProperty(PropertyName = "title")] public string Title;

        [JsonProperty(PropertyName = "text")] public string Text;

        [JsonProperty(PropertyName = "buttons")]
        public string[] Buttons;

        [JsonProperty(PropertyName = "textInputs")]
        public string[] TextInputs;

        [JsonProperty(PropertyName = "textInputDefaults")]
        public string[] TextInputDefaults;

        [JsonProperty(PropertyName = "icon")] public IconType? Icon;

        /// <summary>
        /// Every new request gets a fresh random Guid unless the caller or deserialization
        /// overwrites it.
        /// </summary>
        [JsonProperty(PropertyName = "identifier")] public Guid Identifier = Guid.NewGuid();

        /// <summary>
        /// Serialized as a camel-case string through the named converter; Icon is nullable, so it
        /// can stay unset, which differs from None.
        /// </summary>
        [JsonConverter(typeof(Converters.CamelCaseStringEnumConverter<IconType>))]
        public enum IconType
        {
            None = 0,
            Question,
            Alert,
            Error
        }
    }

    [Serializable]
    public class DialogResponse : System.Runtime.Serialization.ISerializable
    {
        [JsonProperty(PropertyName = "identifier")]
        public Guid Identifier;

        [JsonProperty(PropertyName = "buttonPressed")]
        public int ButtonPressed;

        [JsonProperty(PropertyName = "textInputs")]
        public string[] TextInputs;

        public DialogResponse()
        {
        }

        /// <summary>
        /// Deserialization constructor: Identifier is stored as a string and parsed. TextInputs
        /// comes from the textInputs key, falls back to textInput, and stays null when neither is
        /// found.
        /// </summary>
        public DialogResponse(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        {
            Identifier = Guid.Parse(info.GetString("identifier"));
            ButtonPressed = info.GetInt32("buttonPressed");
            string[] @out;
            TextInputs = info.TryGetValue("textInputs", typeof(string[]), out @out) ? @out :
                info.TryGetValue("textInput", typeof(string[]), out @out) ? @out : null;
        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        {
            // Only the textInputs key is written, so a round trip through this method and the
            // constructor always takes the first lookup.
            info.AddValue("identifier", Identifier);
            info.AddValue("buttonPressed", ButtonPressed);
            info.AddValue("textInputs", TextInputs);
        }
    }
}
