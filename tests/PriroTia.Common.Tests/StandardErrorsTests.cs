/*
 * Pins the text that the StandardErrors catalogue produces for different argument shapes, and
 * checks that WithFriendly and WithTechnical return copies without changing the catalogue. It also
 * checks the source and abnormal flags of errors and methods, and the connector hint that
 * ConnectorNotConnected picks by type. The generic classes declared here give that hint types to
 * classify by their base class.
 */
using System.Reflection;
using PriroTia.Common;
using PriroTia.Games;
using Xunit;

namespace PriroTia.Common.Tests
{
    /// <summary>
    /// Connector classes of the caller's own program, as StandardErrorsEx finds them by name.
    /// </summary>
    public abstract class SimpleTCPBase<T> { }
    /// <summary>
    /// Derives from SimpleTCPBase, so it is expected to get the IP/port hint.
    /// </summary>
    public class GameTcpConnector<T> : SimpleTCPBase<T> { }
    /// <summary>
    /// Has no such base class, so its message stays plain.
    /// </summary>
    public class OtherConnector<T> { }

    public class StandardErrorsTests
    {
        [Fact]
        public void Messages_FollowTheirArguments()
        {
            Assert.Equal("This effect can't be used right now. Try again later.", StandardErrors.PrerequisiteNotFound.GetFriendlyMessage());
            Assert.Equal("A required object is needed but was not found.", StandardErrors.PrerequisiteNotFound.GetTechnicalMessage());
            // A bool picks the plural wording, a string replaces the subject, and a string
            // followed by false keeps the singular verb for that subject.
            Assert.Equal("Required objects are needed but were not found.", StandardErrors.PrerequisiteNotFound.GetTechnicalMessage(true));
            Assert.Equal("Keys are needed but were not found.", StandardErrors.PrerequisiteNotFound.GetTechnicalMessage("Keys"));
            Assert.Equal("Glass is needed but was not found.", StandardErrors.PrerequisiteNotFound.GetTechnicalMessage("Glass", false));

            Assert.Equal("The selected target is not valid for this effect.", StandardErrors.InvalidTarget.GetTechnicalMessage());
            Assert.Equal("Goombas are not valid targets for this effect.", StandardErrors.InvalidTarget.GetTechnicalMessage("Goombas"));
            // With three arguments, the first is the target and the third names the effect; the
            // second does not appear in the message.
            Assert.Equal("Bowser is not a valid target for shrinking.", StandardErrors.InvalidTarget.GetTechnicalMessage("Bowser", "growing", "shrinking"));
            Assert.Equal("Boss are not valid targets for this effect.", StandardErrors.InvalidTarget.GetTechnicalMessage("Boss", 3, true));

            Assert.Equal("Effect not applicable or not allowed here.", StandardErrors.InvalidArea.GetTechnicalMessage());
            // One argument replaces the place; two arguments replace the subject and then the
            // place.
            Assert.Equal("Effect not applicable or not allowed in water.", StandardErrors.InvalidArea.GetTechnicalMessage("in water"));
            Assert.Equal("Flying not applicable or not allowed indoors.", StandardErrors.InvalidArea.GetTechnicalMessage("Flying", "indoors"));

            // A GameState value yields a sentence for that state, a string yields fixed text
            // naming GameState.Ready, and no argument yields a generic line.
            Assert.Equal("The game is paused.", StandardErrors.BadGameState.GetTechnicalMessage(GameState.Paused));
            Assert.Equal("The game state was not GameState.Ready.", StandardErrors.BadGameState.GetTechnicalMessage("paused"));
            Assert.Equal("The game was not ready to process the effect.", StandardErrors.BadGameState.GetTechnicalMessage());

            // An EffectRequest is reported by its ID, and other values, such as 42, are printed as
            // they are.
            Assert.Equal("Unknown effect ID: spawn", StandardErrors.UnknownEffect.GetTechnicalMessage(new EffectRequest("spawn")));
            Assert.Equal("Unknown effect ID: 42", StandardErrors.UnknownEffect.GetTechnicalMessage(42));
            Assert.Equal("Effect not available. Please report this to support.", StandardErrors.UnknownEffect.GetFriendlyMessage());

            Assert.Equal("This effect is disabled by the pack configuration.", StandardErrors.EffectDisabled.GetTechnicalMessage(true));
            Assert.Equal("No active game session.", StandardErrors.NoSession.GetTechnicalMessage());
            Assert.Equal("The effect request was invalid.", StandardErrors.BadRequest.GetTechnicalMessage());
            // A value with no catalogue entry gives ErrorMessage.Unknown.
            Assert.Equal(ErrorMessage.Unknown, ((StandardErrors)0x7777).GetMessage());
        }

        [Fact]
        public void WithFriendlyAndWithTechnical_LeaveTheCatalogueAlone()
        {
            // Each call returns a separate message whose other half still comes from the
            // catalogue, and the last two asserts show that the catalogue entries are unchanged.
            var friendly = StandardErrors.PartyFull.WithFriendly("No room.");
            // The function receives the arguments as an array, so x[0] is the first argument
            // passed to Technical.
            var technical = StandardErrors.CannotParseNumber.WithTechnical(x => $"Bad number {x[0]}");

            Assert.Equal(("No room.", "The player's group or party is full."), (friendly.Friendly(), friendly.Technical()));
            Assert.Equal("Bad number 1x", technical.Technical("1x"));
            Assert.Equal("Unable to parse an embedded quantity. Please report this to support.", technical.Friendly("1x"));
            Assert.Equal("The player's group or party is full.", StandardErrors.PartyFull.GetFriendlyMessage());
            Assert.Equal("Invalid quantity: 1x", StandardErrors.CannotParseNumber.GetTechnicalMessage("1x"));
        }

        [Fact]
        public void Errors_HaveASourceAndAreAbnormalOrNot()
        {
            // Errors from one source can differ in whether they are abnormal, so both values are
            // checked for each error.
            Assert.Equal((ErrorSource.Game, false), (StandardErrors.BadGameState.SourceType(), StandardErrors.BadGameState.IsAbnormal()));
            Assert.Equal((ErrorSource.Connector, true), (StandardErrors.ConnectorWriteFailure.SourceType(), StandardErrors.ConnectorWriteFailure.IsAbnormal()));
            Assert.Equal((ErrorSource.Connector, false), (StandardErrors.ConnectorNotSupported.SourceType(), StandardErrors.ConnectorNotSupported.IsAbnormal()));
            Assert.Equal((ErrorSource.Unknown, true), (StandardErrors.PartyFull.SourceType(), StandardErrors.PartyFull.IsAbnormal()));

            // A method declared in this test class is classed as External, while a DynamicMethod
            // always has a null DeclaringType and is classed as Unknown.
            Assert.Equal(ErrorSource.External, MethodBase.GetCurrentMethod().SourceType());
            Assert.Equal(ErrorSource.Unknown, new System.Reflection.Emit.DynamicMethod("noType", null, null).SourceType());
        }

        [Fact]
        public void ConnectorNotConnected_HintsForTheCallersConnectorTypes()
        {
            // The hint is added only for a type deriving from SimpleTCPBase; an unrelated generic
            // type and a non-generic class get the plain text.
            Assert.Equal("Connector could not connect to the game. Check the IP/port and try again.", StandardErrors.ConnectorNotConnected.GetTechnicalMessage(typeof(GameTcpConnector<int>)));
            Assert.Equal("Connector could not connect to the game.", StandardErrors.ConnectorNotConnected.GetTechnicalMessage(typeof(OtherConnector<int>)));
            Assert.Equal("Connector could not connect to the game.", StandardErrors.ConnectorNotConnected.GetTechnicalMessage(typeof(StandardErrorsTests)));
            // The friendly text does not carry the hint.
            Assert.Equal("Unable to activate at this time.", StandardErrors.ConnectorNotConnected.GetFriendlyMessage(typeof(GameTcpConnector<int>)));
        }
    }
}
