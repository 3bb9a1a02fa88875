/*
 * Keeps one ErrorMessage per listed StandardErrors value in a static table, and its extension
 * methods read that table, falling back to ErrorMessage.Unknown for unlisted values. Many entries
 * take a lambda over an object array of caller arguments. A null or empty array gives fixed
 * wording, and otherwise the leading elements are spliced in, often with a default for a null
 * element. The connector-not-connected lambda resolves connector base types by name on each call
 * through TryLoadConnectorTypes and the shared concurrent dictionary, then picks a hint from the
 * first match. Separate extensions sort an error, or the method that raised it, into an
 * ErrorSource, and flag which errors count as abnormal.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PriroTia.Games;

namespace PriroTia.Common;

public static class StandardErrorsEx
{
    /// <summary>
    /// Each connector type is stored only when it can be found by name among the program's loaded
    /// types. A missing name leaves no dictionary entry, and the ConnectorNotConnected lookups
    /// below then match nothing for it.
    /// </summary>
    private static void TryLoadConnectorTypes()
    {
        // The key string is exactly the name searched for, generic marker included, and the
        // message lambda reads the dictionary with that same literal, so the two must change
        // together. Indexer assignment overwrites, so repeated calls replace entries instead of
        // failing on a key that already exists.
        if (TypeEx.TryFindByName("SimpleTCPBase<>", out var type)) _connectorTypes["SimpleTCPBase<>"] = type;
        if (TypeEx.TryFindByName("FileConnector", out type)) _connectorTypes["FileConnector"] = type;
        if (TypeEx.TryFindByName("MemoryBufferConnector", out type)) _connectorTypes["MemoryBufferConnector"] = type;
        if (TypeEx.TryFindByName("LuaConnector", out type)) _connectorTypes["LuaConnector"] = type;
        if (TypeEx.TryFindByName("BizhawkConnector", out type)) _connectorTypes["BizhawkConnector"] = type;
        if (TypeEx.TryFindByName("DolphinConnector", out type)) _connectorTypes["DolphinConnector"] = type;
        if (TypeEx.TryFindByName("CemuConnector", out type)) _connectorTypes["CemuConnector"] = type;
        if (TypeEx.TryFindByName("PCSX2Connector", out type)) _connectorTypes["PCSX2Connector"] = type;
        if (TypeEx.TryFindByName("ScummVMConnector", out type)) _connectorTypes["ScummVMConnector"] = type;
        if (TypeEx.TryFindByName("InjectConnector", out type)) _connectorTypes["InjectConnector"] = type;
    }
    /// <summary>
    /// Filled by TryLoadConnectorTypes each time the ConnectorNotConnected message reads it, so
    /// connector types loaded after this class still count.
    /// </summary>
    private static ConcurrentDictionary<string, Type> _connectorTypes = new ConcurrentDictionary<string, Type>();

    /// <summary>
    /// Built once when the class is initialized and not changed afterwards. Every lambda below
    /// first tests for a null or empty argument array, so formatting with no arguments returns that
    /// entry's fixed default wording.
    /// </summary>
    private static readonly IReadOnlyDictionary<StandardErrors, ErrorMessage> _messages = new Dictionary<StandardErrors, ErrorMessage>
    {
        { StandardErrors.Unknown, ErrorMessage.Unknown },
        {
            StandardErrors.ExceptionThrown, new ErrorMessage(
                "Unable to activate at this time due to an error. Please report this to support.",
                "An exception was thrown attempting to run the effect."
            )
        },
        {
            StandardErrors.BadRequest, new ErrorMessage("The effect request was invalid.")
        },
        {
            StandardErrors.UnknownEffect, new ErrorMessage(
                "Effect not available. Please report this to support.",
                x =>
                {
                    if (x == null || x.Length == 0)
                        return "Unknown effect.";
                    // An EffectRequest argument reports its EffectID, showing [null] when that is
                    // null. Any other first argument is interpolated directly, so passing the
                    // string "boost" gives "Unknown effect ID: boost".
                    if (x[0] is EffectRequest r)
                        return $"Unknown effect ID: {r.EffectID ?? "[null]"}";

                    return $"Unknown effect ID: {x[0] ?? "[null]"}";
                }
            )
        },
        {
            StandardErrors.EffectDisabled, new ErrorMessage(
                "This effect is disabled.",
                x =>
                {
                    if (x == null || x.Length == 0) return "This effect is disabled.";
                    // Only a bool true adds the configuration clause; false or a non-bool first
                    // argument gives the plain sentence.
                    if (x[0] is bool b) return $"This effect is disabled{(b ? " by the pack configuration" : string.Empty)}.";
                    return "This effect is disabled.";
                }
            )
        },
        {
            StandardErrors.CannotParseNumber, new ErrorMessage(
                "Unable to parse an embedded quantity. Please report this to support.",
                x =>
                {
                    if (x == null || x.Length == 0)
                        return "Invalid quantity.";
                    // Only the first argument is used, and a null one is shown as [null]; passing
                    // "ten" gives "Invalid quantity: ten". The selection entry below works the
                    // same way.
                    return $"Invalid quantity: {x[0] ?? "[null]"}";
                }
            )
        },
        {
            StandardErrors.UnknownSelection, new ErrorMessage(
                "Unable to parse an option selection. Please report this to support.",
                x =>
                {
                    if (x == null || x.Length == 0)
                        return "Invalid selection.";
                    return $"Invalid selection: {x[0] ?? "[null]"}";
                }
            )
        },
        {
            StandardErrors.AlreadyFailed, new ErrorMessage(
                "Resent effect already failed."
            )
        },
        {
            StandardErrors.ConnectorReadFailure, new ErrorMessage(
                "Unable to activate at this time.",
                "Connector could not read from the game."
            )
        },
        {
            StandardErrors.ConnectorWriteFailure, new ErrorMessage(
                "Unable to activate at this time.",
                "Connector could not write to the game."
            )
        },
        {
            StandardErrors.ConnectorNotConnected, new ErrorMessage(
                "Unable to activate at this time.",
                x =>
                {
                    if (x == null || x.Length == 0) return $"Connector could not connect to the game.";
                    // Only a first argument that is itself a Type picks a hint; an instance or a
                    // name string falls through to the generic sentence here.
                    if (x[0] is not Type t) return $"Connector could not connect to the game.";

                    if (t.IsConstructedGenericType) t = t.GetGenericTypeDefinition();
                    // The refresh runs inside the lambda, so each formatting of this message
                    // repeats all ten name lookups before matching.
                    TryLoadConnectorTypes();
                    // Types are matched in the order written, so the first base that matches
                    // decides the hint. A constructed generic type is matched by its definition.
                    if (TypeEx.InheritsOpenGeneric(t, _connectorTypes.GetValueOrDefault("SimpleTCPBase<>")))
                        return $"Connector could not connect to the game. Check the IP/port and try again.";
                    if (TypeEx.InheritsOpenGeneric(t, _connectorTypes.GetValueOrDefault("FileConnector")))
                        return $"Connector could not connect to the game. Check the connector file paths and try again.";
                    if (TypeEx.InheritsOpenGeneric(t, _connectorTypes.GetValueOrDefault("MemoryBufferConnector")))
                        return $"Connector could not connect to the game. Check that the target game is running and verify the buffer addresses.";
                    // IsAssignableTo is true when the type or its definition derives from or
                    // implements the connector type.
                    if (t.IsAssignableTo(_connectorTypes.GetValueOrDefault("LuaConnector")))
                        return $"Connector could not connect to the game. Check that the emulator and connector script are both running.";
                    // GetValueOrDefault yields null for a connector name that was not found, and
                    // Type.IsAssignableTo returns false for a null target, so an unloaded
                    // connector type simply skips its hint.
                    if (t.IsAssignableTo(_connectorTypes.GetValueOrDefault("BizhawkConnector")))
                        return $"Connector could not connect to the game. Check that BizHawk and the connector plugin are both running.";
                    if (t.IsAssignableTo(_connectorTypes.GetValueOrDefault("DolphinConnector")))
                        return $"Connector could not connect to the game. Check that you are using the PriroTia edition of Dolphin and that it is running.";
                    if (t.IsAssignableTo(_connectorTypes.GetValueOrDefault("CemuConnector")))
                        return $"Connector could not connect to the game. Check that you are using a supported version of Cemu and that it is running.";
                    if (t.IsAssignableTo(_connectorTypes.GetValueOrDefault("PCSX2Connector")))
                        return $"Connector could not connect to the game. Check that you are using a supported version of PCSX2 and that it is running.";
                    if (t.IsAssignableTo(_connectorTypes.GetValueOrDefault("ScummVMConnector")))
                        return $"Connector could not connect to the game. Check that you are using a supported version of ScummVM and that it is running.";
                    if (t.IsAssignableTo(_connectorTypes.GetValueOrDefault("InjectConnector")))
                        return $"Connector could not connect to the game. Check that the target game is the correct version and is running.";
                    // Reached when the type matches none of the loaded connector types, including
                    // when none of them were found by name.
                    return $"Connector could not connect to the game.";
                }
            )
        },
        {
            StandardErrors.ConnectorNotSupported, new ErrorMessage(
                "Unable to activate for this connection method.",
                "Effect not supported by the current connector."
            )
        },
        {
            StandardErrors.CooldownPerEffect, new ErrorMessage(
                "Too many pending effects."
            )
        },
        {
            StandardErrors.CooldownGlobal, new ErrorMessage(
                "Too many pending effects."
            )
        },
        {
            StandardErrors.RetryMaxTime, new ErrorMessage(
                "Maximum retry time exceeded."
            )
        },
        {
            StandardErrors.RetryMaxAttempts, new ErrorMessage(
                "Maximum number of retries exceeded."
            )
        },
        {
            StandardErrors.PlayerNotFound, new ErrorMessage(
                x =>
                {
                    if (x == null || x.Length == 0)
                        return "The targeted player was not found.";
                    // A null first argument restores the default subject; a name such as "Player
                    // 2" gives "Player 2 was not found." The character and enemy entries below
                    // follow the same pattern.
                    return $"{x[0] ?? "The targeted player"} was not found.";
                }
            )
        },
        {
            StandardErrors.CharacterNotFound, new ErrorMessage(
                x =>
                {
                    if (x == null || x.Length == 0)
                        return "The targeted character or party member was not found.";
                    return $"{x[0] ?? "The targeted character or party member"} was not found.";
                }
            )
        },
        {
            StandardErrors.EnemyNotFound, new ErrorMessage(
                x =>
                {
                    if (x == null || x.Length == 0)
                        return "The targeted enemy was not found.";
                    return $"{x[0] ?? "The targeted enemy"} was not found.";
                }
            )
        },
        {
            StandardErrors.ObjectNotFound, new ErrorMessage(
                "The targeted object was not found."
            )
        },
        {
            StandardErrors.PrerequisiteNotFound, new ErrorMessage(
                "This effect can't be used right now. Try again later.",
                x =>
                {
                    if (x == null || x.Length == 0)
                        return "A required object is needed but was not found.";
                    // A lone bool only chooses between the singular and plural default sentences;
                    // it is not used as a name.
                    if (x.Length == 1 && x[0] is bool p)
                        return p
                            ? "Required objects are needed but were not found."
                            : "A required object is needed but was not found.";

                    var type = x[0]?.ToString() ?? "A required object";
                    // A bool second argument overrides the guess from IsPlural, which only looks
                    // for a trailing lowercase s. For example, ("Keys") gives "Keys are needed but
                    // were not found.", while ("Key") or ("Keys", false) gives "is needed but was
                    // not found".
                    var plural = x.Length >= 2 && x[1] is bool b ? b : IsPlural(type);

                    return $"{type} {(plural ? "are" : "is")} needed but {(plural ? "were" : "was")} not found.";
                }
            )
        },
        {
            StandardErrors.NoEmptyContainers, new ErrorMessage(
                x =>
                {
                    if (x == null || x.Length == 0)
                        return "No empty containers or slots available.";
                    // The argument is a noun phrase placed after "No empty", so "bottles" gives
                    // "No empty bottles available."
                    return $"No empty {x[0] ?? "containers or slots"} available.";
                }
            )
        },
        {
            StandardErrors.PartyFull, new ErrorMessage(
                "The player's group or party is full."
            )
        },
        {
            StandardErrors.InvalidArea, new ErrorMessage(
                "This effect can't be used right now. Try again later.",
                x =>
                {
                    if (x == null || x.Length == 0)
                        return "Effect not applicable or not allowed here.";
                    // With one argument it is the location phrase, so "in menus" gives "Effect not
                    // applicable or not allowed in menus." With two or more, the first is the
                    // subject and the second the location, and any extra arguments are ignored.
                    if (x.Length == 1)
                        return $"Effect not applicable or not allowed {x[0] ?? "here"}.";
                    return $"{x[0] ?? "Effect"} not applicable or not allowed {x[1] ?? "here"}.";
                }
            )
        },
        {
            StandardErrors.InvalidTarget, new ErrorMessage(
                "This effect can't be used right now. Try again later.",
                x =>
                {
                    if (x == null || x.Length == 0)
                        return "The selected target is not valid for this effect.";
                    // As with the prerequisite message, a lone bool only chooses between the
                    // singular and plural default wording.
                    if (x.Length == 1 && x[0] is bool p)
                        return p
                            ? "The selected targets are not valid for this effect."
                            : "The selected target is not valid for this effect.";

                    var name = x[0]?.ToString() ?? "The selected target";
                    // Plurality starts from the name's trailing s and the predicate starts as
                    // "this effect"; the second and third arguments can override either one.
                    var (plural, predicate) = (IsPlural(name), "this effect");

                    // Parse lets a bool set plurality and a string set the predicate, so the two
                    // may come in either order. For example, ("Goblin", "healing") gives "Goblin
                    // is not a valid target for healing.", and ("Goblin", "healing", true) gives
                    // the plural wording.
                    if (x.Length >= 2)
                        (plural, predicate) = Parse(x[1], plural, predicate);
                    if (x.Length >= 3)
                        (plural, predicate) = Parse(x[2], plural, predicate);

                    return $"{name} {(plural ? "are" : "is")} not {(plural ? "valid targets" : "a valid target")} for {predicate}.";
                }
            )
        },
        {
            StandardErrors.NoValidTargets, new ErrorMessage(
                x =>
                {
                    if (x == null || x.Length == 0)
                        return "No valid targets found.";
                    // The argument replaces "valid targets", so "enemies in range" gives "No
                    // enemies in range found."
                    return $"No {x[0] ?? "valid targets"} found.";
                }
            )
        },
        {
            StandardErrors.UnqueueablePending, new ErrorMessage(
                x =>
                {
                    if (x == null || x.Length == 0)
                        return "This effect is already pending and cannot be queued.";
                    // A null first argument restores "This effect" as the subject, as in the spawn
                    // entry below.
                    return $"{x[0] ?? "This effect"} is already pending and cannot be queued.";
                }
            )
        },
        {
            StandardErrors.SpawnNotAllowedHere, new ErrorMessage(
                x =>
                {
                    if (x == null || x.Length == 0)
                        return "The selected object or enemy cannot be spawned here.";
                    return $"{x[0] ?? "The selected object or enemy"} cannot be spawned here.";
                }
            )
        },
        {
            StandardErrors.AlreadyMaximum, new ErrorMessage(
                x =>
                {
                    if (x == null || x.Length == 0)
                        return "Can't increase this any further.";
                    // The argument names what is at its limit, as in "Can't increase health any
                    // further."; the minimum entry below mirrors this with "decrease".
                    return $"Can't increase {x[0] ?? "this"} any further.";
                }
            )
        },
        {
            StandardErrors.AlreadyMinimum, new ErrorMessage(
                x =>
                {
                    if (x == null || x.Length == 0)
                        return "Can't decrease this any further.";
                    return $"Can't decrease {x[0] ?? "this"} any further.";
                }
            )
        },
        {
            StandardErrors.AlreadyAcquired, new ErrorMessage(
                x =>
                {
                    if (x == null || x.Length == 0)
                        return "Item or object already acquired.";
                    // The argument becomes the subject, as in "Sword already acquired.", and a
                    // null one gives "this".
                    return $"{x[0] ?? "this"} already acquired.";
                }
            )
        },
        {
            StandardErrors.AlreadyFinished, new ErrorMessage(
                x =>
                {
                    if (x == null || x.Length == 0)
                        return "Selected objective already finished.";
                    if (x.Length == 1)
                        return $"{x[0] ?? "Selected objective"} already finished.";
                    // A second argument replaces the word "finished", so ("Quest", "completed")
                    // gives "Quest already completed."; a null in either slot keeps that slot's
                    // default.
                    return $"{x[0] ?? "Selected objective"} already {x[1] ?? "finished"}.";
                }
            )
        },
        {
            StandardErrors.ConflictingEffectRunning, new ErrorMessage(
                "A conflicting effect is already running."
            )
        },
        {
            StandardErrors.ConnectorError, new ErrorMessage(
                "Can't connect to game. Check the game guide, try reconnecting, or contact support.",
                x =>
                {
                    if (x == null || x.Length == 0)
                        return "Connector encountered an error.";
                    // This entry and the settings, object, state, range and resource entries below
                    // append the first argument as detail, writing [null] for a null one.
                    return $"Connector encountered an error: {x[0] ?? "[null]"}";
                }
            )
        },
        {
            StandardErrors.SettingsError, new ErrorMessage(
                "This effect can't be used right now. Try again later.",
                x =>
                {
                    if (x == null || x.Length == 0)
                        return "Effect settings error.";
                    return $"Effect settings error: {x[0] ?? "[null]"}";
                }
            )
        },
        {
            StandardErrors.GameObjectNotFound, new ErrorMessage(
                "This effect can't be used right now. Try again later.",
                x =>
                {
                    if (x == null || x.Length == 0)
                        return "An object was not found.";
                    return $"An object was not found: {x[0] ?? "[null]"}";
                }
            )
        },
        {
            StandardErrors.ObjectStateError, new ErrorMessage(
                "This effect can't be used right now. Try again later.",
                x =>
                {
                    if (x == null || x.Length == 0)
                        return "An object was in the wrong state.";
                    return $"An object was in the wrong state: {x[0] ?? "[null]"}";
                }
            )
        },
        {
            StandardErrors.AlreadyInState, new ErrorMessage(
                "This effect can't be used right now. Try again later.",
                x =>
                {
                    if (x == null || x.Length == 0)
                        return "The object to modify is already in the target state.";
                    // One argument names the object. A second argument replaces "in the target
                    // state" and is used after "is already".
                    if (x.Length == 1)
                        return $"The {x[0] ?? "object to modify"} is already in the target state.";

                    return $"The {x[0] ?? "object to modify"} is already {x[1] ?? "in the target state"}.";
                }
            )
        },
        {
            StandardErrors.RangeError, new ErrorMessage(
                "This effect can't be used right now. Try again later.",
                x =>
                {
                    if (x == null || x.Length == 0)
                        return "A value range error occurred.";
                    return $"A value range error occurred: {x[0] ?? "[null]"}";
                }
            )
        },
        {
            StandardErrors.NoSession, new ErrorMessage(
                "No active game session."
            )
        },
        {
            StandardErrors.SessionEnding, new ErrorMessage(
                "The game session ended before the effect could be run."
            )
        },
        {
            StandardErrors.EffectNotImplemented, new ErrorMessage(
                "The effect is not implemented."
            )
        },
        {
            StandardErrors.PackResourceMissing, new ErrorMessage(
                "A required file or resource was missing. Please report this to support.",
                x =>
                {
                    if (x == null || x.Length == 0)
                        return "A required file or resource was missing.";
                    return $"A required file or resource was missing: {x[0] ?? "[null]"}";
                }
            )
        },
        {
            StandardErrors.EmulatorNotSupported, new ErrorMessage(
                "The emulator in use does not support this effect."
            )
        },
        {
            StandardErrors.EmulatorInvalidSetting, new ErrorMessage(
                "The emulator was not properly configured. Please refer to the game setup guide for more information.",
                x =>
                {
                    if (x == null || x.Length == 0)
                        return "The emulator was not properly configured. Please refer to the game setup guide for more information.";
                    // The argument replaces only the second sentence, leaving the opening "not
                    // properly configured" sentence in place.
                    return $"The emulator was not properly configured. {x[0] ?? "Please refer to the game setup guide for more information."}";
                }
            )
        },
        {
            StandardErrors.BadGameState, new ErrorMessage(
                "This effect can't be used right now. Try again later.",
                x =>
                {
                    if (x == null || x.Length == 0)
                        return "The game was not ready to process the effect.";
                    // A GameState first argument picks one sentence per state, and states not
                    // listed fall to a sentence that prints the value. Any other first argument
                    // gives the generic not-ready sentence. Ready has its own text because the
                    // message reports that combination as contradictory.
                    return x[0] is GameState state ? state switch
                    {
                        GameState.Unknown => "The game state is unknown.",
                        GameState.Ready => "Unknown error. (A bad game state was reported but the game state was GameState.Ready.)",
                        GameState.Error => "The game is in an error state or has crashed.",
                        GameState.Unmodded => "The game is not modded. Please check the game guide or contact support.",
                        GameState.WrongVersion => "The game is an unsupported version. Please check the game guide or contact support.",
                        GameState.NotFocused => "The game window is not focused.",
                        GameState.Loading => "The game is loading.",
                        GameState.Paused => "The game is paused.",
                        GameState.WrongMode => "The game is in a non-gameplay state (title, credits, etc).",
                        GameState.SafeArea => "The player is in a safe area.",
                        GameState.UntimedArea => "The player is in an untimed area.",
                        GameState.Cutscene => "The game is playing a cutscene.",
                        GameState.BadPlayerState => "The player is not in the correct state.",
                        GameState.Menu => "The game is in a menu.",
                        GameState.Map => "The game is in a map.",
                        GameState.InCombat => "The player is in combat.",
                        GameState.NotInCombat => "The player is not in combat.",
                        _ => $"The game state ({state}) was not GameState.Ready.",
                    } : "The game state was not GameState.Ready.";
                }
            )
        }
    };

    /// <summary>
    /// Values with no table entry resolve to ErrorMessage.Unknown instead of throwing.
    /// </summary>
    public static ErrorMessage GetMessage(this StandardErrors error)
        => _messages.TryGetValue(error, out var message) ? message : ErrorMessage.Unknown;

    /// <summary>
    /// This method and GetTechnicalMessage forward the params array unchanged to the looked-up
    /// message. The lambdas in the table read their meaningful arguments from the leading
    /// positions.
    /// </summary>
    public static string GetFriendlyMessage(this StandardErrors error, params object[] parameters)
        => error.GetMessage().Friendly(parameters);

    public static string GetTechnicalMessage(this StandardErrors error, params object[] parameters)
        => error.GetMessage().Technical(parameters);

    /// <summary>
    /// These four start from the standard message for the error, or from ErrorMessage.Unknown when
    /// it has none, and pass the replacement text or source to that message's own With method.
    /// </summary>
    public static ErrorMessage WithFriendly(this StandardErrors error, string message)
        => error.GetMessage().WithFriendly(message);
    public static ErrorMessage WithFriendly(this StandardErrors error, ErrorMessage.MessageSource message)
        => error.GetMessage().WithFriendly(message);
    public static ErrorMessage WithTechnical(this StandardErrors error, string message)
        => error.GetMessage().WithTechnical(message);
    public static ErrorMessage WithTechnical(this StandardErrors error, ErrorMessage.MessageSource message)
        => error.GetMessage().WithTechnical(message);

    /// <summary>
    /// Classifies by the name of the declaring type's assembly. The exact matches are checked
    /// before the "PriroTia.Games.Packs." prefix, and a method with no declaring type or assembly
    /// name gives Unknown.
    /// </summary>
    public static ErrorSource SourceType(this MethodBase method)
    {
        // The property pattern binds the assembly's simple name, without version or culture, to
        // name, and only when that name is non-null.
        if (method.DeclaringType?.Assembly?.GetName() is not { Name: { } name }) return ErrorSource.Unknown;
        // Checked first, so any assembly whose name starts with this prefix counts as a connector
        // before the exact names are compared.
        if (name.StartsWith("ConnectorLib.")) return ErrorSource.Connector;
        if (name.Equals("PriroTia.Games")) return ErrorSource.PackCore;
        if (name.Equals("PriroTia.Client.Slim")) return ErrorSource.RPC;
        if (name.StartsWith("PriroTia.Games.Packs.")) return ErrorSource.GamePack;
        // Any other named assembly, including system libraries, is treated as External.
        return ErrorSource.External;
    }

    public static ErrorSource SourceType(this StandardErrors error)
    {
        // The mask arm comes right after Unknown, so any value carrying every bit of BadGameState
        // maps to Game before the named cases are tried. Values not listed, such as PlayerNotFound
        // or InvalidTarget, fall to Unknown unless they carry those bits.
        return error switch
        {
            StandardErrors.Unknown => ErrorSource.Unknown,
            _ when (error & StandardErrors.BadGameState) == StandardErrors.BadGameState => ErrorSource.Game,
            StandardErrors.BadRequest => ErrorSource.External,
            StandardErrors.UnknownEffect => ErrorSource.GamePack,
            StandardErrors.EffectDisabled => ErrorSource.GamePack,
            StandardErrors.AlreadyFailed => ErrorSource.External,
            StandardErrors.CannotParseNumber => ErrorSource.External,
            StandardErrors.UnknownSelection => ErrorSource.External,
            StandardErrors.ConnectorError => ErrorSource.Connector,
            StandardErrors.ConnectorReadFailure => ErrorSource.Connector,
            StandardErrors.ConnectorWriteFailure => ErrorSource.Connector,
            StandardErrors.ConnectorNotConnected => ErrorSource.Connector,
            StandardErrors.ConnectorNotSupported => ErrorSource.Connector,
            StandardErrors.SettingsError => ErrorSource.GamePack,
            StandardErrors.RetryMaxTime => ErrorSource.PackCore,
            StandardErrors.RetryMaxAttempts => ErrorSource.PackCore,
            StandardErrors.CooldownPerEffect => ErrorSource.PackCore,
            StandardErrors.CooldownGlobal => ErrorSource.PackCore,
            StandardErrors.NoSession => ErrorSource.Session,
            StandardErrors.SessionEnding => ErrorSource.Session,
            StandardErrors.EffectNotImplemented => ErrorSource.GamePack,
            StandardErrors.PackResourceMissing => ErrorSource.GamePack,
            _ => ErrorSource.Unknown,
        };
    }

    public static bool IsAbnormal(this StandardErrors error)
    {
        // Errors carrying all bits of BadGameState are treated as expected game conditions and
        // return false before the switch.
        if ((error & StandardErrors.BadGameState) == StandardErrors.BadGameState) return false;

        // Six further errors, covering unsupported connectors, retry limits, cooldowns and a
        // session ending, also return false; every other value returns true.
        return error switch
        {
            StandardErrors.ConnectorNotSupported => false,
            StandardErrors.RetryMaxTime => false,
            StandardErrors.RetryMaxAttempts => false,
            StandardErrors.CooldownPerEffect => false,
            StandardErrors.CooldownGlobal => false,
            StandardErrors.SessionEnding => false,
            _ => true,
        };
    }

    private static bool IsPlural(string? value)
    {
        if (string.IsNullOrWhiteSpace(value)) return false;
        // Null or whitespace is never plural. EndsWith(char) compares exactly, so "Keys" is plural
        // while "KEYS" and "Key" are not.
        return value.EndsWith('s');
    }

    /// <summary>
    /// Reads one optional argument of the invalid-target message. A bool replaces plural, a string
    /// replaces predicate, and anything else, null included, keeps both values passed in.
    /// </summary>
    private static (bool, string) Parse(object value, bool plural, string predicate)
    {
        if (value is bool p) return (p, predicate);
        if (value is string a) return (plural, a);
        return (plural, predicate);
    }
}
