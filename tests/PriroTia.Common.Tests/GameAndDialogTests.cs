/*
 * Pins how Game, DialogRequest and DialogResponse are written and read through Newtonsoft.Json or
 * a SerializationInfo, and how the EventSources overload of IGUIProvider.EmitEvent formats its
 * sender. Each test builds a value, writes it, and then reads it back or checks the produced
 * tokens, so a change to names, casing or defaults fails here.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PriroTia.Common.Tests
{
    public class GameAndDialogTests
    {
        [Fact]
        public void Game_PathIsWrittenLowerCaseAndReadInItsPreferredSpelling()
        {
            // Connector 0 is expected to be written as the name Bizhawk, and the path is written
            // lower-cased.
            var json = JObject.FromObject(new Game("Mario", "smw", "SNES", 0));

            Assert.Equal(("snes", "Bizhawk"), (json.Value<string>("path"), json.Value<string>("connector")));
            // Reading maps a lower-case path back to its preferred spelling, such as snes to SNES
            // and wiiu to WiiU, while arcade has no other spelling and stays as written.
            Assert.Equal("SNES", json.ToObject<Game>().Path);
            Assert.Equal("WiiU", JsonConvert.DeserializeObject<Game>("{\"id\":\"a\",\"path\":\"wiiu\"}").Path);
            Assert.Equal("arcade", JsonConvert.DeserializeObject<Game>("{\"id\":\"a\",\"path\":\"arcade\"}").Path);
            var lua = JsonConvert.DeserializeObject<Game>("{\"id\":\"a\",\"connector\":\"Lua\"}");
            // When hidden is absent from the JSON, Hidden defaults to Public, and the connector is
            // read by its name.
            Assert.Equal((Connector.Lua, Game.HiddenState.Public), (lua.Connector, lua.Hidden));

            // Equality looks only at the id, so name, path and connector may differ, but the id
            // comparison is case-sensitive.
            Assert.Equal(new Game("Mario", "smw"), new Game("Other name", "smw", "N64", Connector.Lua));
            Assert.NotEqual(new Game("Mario", "smw"), new Game("Mario", "SMW"));
        }

        [Fact]
        public void DialogRequest_WritesItsIconAsCamelCase()
        {
            var json = JObject.FromObject(new DialogRequest { Title = "Pick", Icon = DialogRequest.IconType.Question });

            Assert.Equal(("Pick", "question"), (json.Value<string>("title"), json.Value<string>("icon")));
            Assert.Equal(DialogRequest.IconType.Question, json.ToObject<DialogRequest>().Icon);
        }

        [Fact]
        public void DialogResponse_RoundTripsAndFallsBackToTextInput()
        {
            var response = new DialogResponse { Identifier = Guid.NewGuid(), ButtonPressed = 2, TextInputs = new[] { "Ann" } };
            var info = new SerializationInfo(typeof(DialogResponse), new FormatterConverter());
            response.GetObjectData(info, default);

            var copy = new DialogResponse(info, default);
            Assert.Equal((response.Identifier, 2), (copy.Identifier, copy.ButtonPressed));
            Assert.Equal(new[] { "Ann" }, copy.TextInputs);

            // The JSON key is textInput, singular, yet it fills TextInputs; when the key is
            // absent, TextInputs stays null rather than empty.
            var read = JsonConvert.DeserializeObject<DialogResponse>($"{{\"identifier\":\"{response.Identifier}\",\"buttonPressed\":1,\"textInput\":[\"Bob\"]}}");
            Assert.Equal((response.Identifier, 1), (read.Identifier, read.ButtonPressed));
            Assert.Equal(new[] { "Bob" }, read.TextInputs);
            Assert.Null(JsonConvert.DeserializeObject<DialogResponse>($"{{\"identifier\":\"{response.Identifier}\",\"buttonPressed\":0}}").TextInputs);
        }

        [Fact]
        public void GuiProvider_EmitsTheSenderCamelCased()
        {
            // RecordingProvider does not implement the EventSources overload, which camel-cases
            // the source and forwards it to the string overload, as sdk and effectPack show.
            IGUIProvider provider = new RecordingProvider();

            provider.EmitEvent(IGUIProvider.EventSources.SDK, "ready", 1);
            provider.EmitEvent(IGUIProvider.EventSources.EffectPack, "loaded");

            // A null value formats as nothing, which leaves a space before the semicolon.
            Assert.Equal("sdk ready 1;effectPack loaded ;", ((RecordingProvider)provider).Emitted);
        }

        private class RecordingProvider : IGUIProvider
        {
            public string Emitted = string.Empty;

            public System.Threading.Tasks.Task<DialogResponse> ShowDialog(DialogRequest request) => throw new NotSupportedException();
            public void ShowErrorBox(string title, string content) => throw new NotSupportedException();
            /// <summary>
            /// Appends every call as sender, name and value followed by a semicolon, so both the
            /// order and the arguments of the calls can be checked as one string.
            /// </summary>
            public void EmitEvent(string sender, string eventName, object value = null) => Emitted += $"{sender} {eventName} {value};";
        }
    }
}
