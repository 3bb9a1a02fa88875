namespace PriroTia.Games
{
    /// <summary>
    /// The standard reasons an effect fails, each with its messages in StandardErrorsEx. Values
    /// are grouped by high byte; BadGameState is the one value with bit 0x1000, so every game-state
    /// error can be told by that bit alone.
    /// </summary>
    public enum StandardErrors
    {
        Unknown = 0x0000,

        ExceptionThrown = 0x0001,
        BadRequest = 0x0002,
        UnknownEffect = 0x0003,
        EffectDisabled = 0x0004,
        CannotParseNumber = 0x0005,
        UnknownSelection = 0x0006,
        AlreadyFailed = 0x0007,

        ConnectorError = 0x0100,
        ConnectorReadFailure = 0x0101,
        ConnectorWriteFailure = 0x0102,
        ConnectorNotConnected = 0x0103,
        ConnectorNotSupported = 0x0104,

        CooldownPerEffect = 0x0200,
        CooldownGlobal = 0x0201,
        RetryMaxTime = 0x0202,
        RetryMaxAttempts = 0x0203,

        PlayerNotFound = 0x0300,
        CharacterNotFound = 0x0301,
        EnemyNotFound = 0x0302,
        ObjectNotFound = 0x0303,
        PrerequisiteNotFound = 0x0304,
        NoEmptyContainers = 0x0305,
        PartyFull = 0x0306,
        InvalidArea = 0x0307,
        InvalidTarget = 0x0308,
        NoValidTargets = 0x0309,
        UnqueueablePending = 0x030A,
        SpawnNotAllowedHere = 0x030B,
        AlreadyMaximum = 0x030C,
        AlreadyMinimum = 0x030D,
        AlreadyAcquired = 0x030E,
        AlreadyFinished = 0x030F,
        ConflictingEffectRunning = 0x0310,
        SettingsError = 0x0311,
        GameObjectNotFound = 0x0312,
        ObjectStateError = 0x0313,
        AlreadyInState = 0x0314,
        RangeError = 0x0315,

        NoSession = 0x0400,
        SessionEnding = 0x0401,

        EffectNotImplemented = 0x0500,
        PackResourceMissing = 0x0501,
        EmulatorNotSupported = 0x0502,
        EmulatorInvalidSetting = 0x0503,

        BadGameState = 0x1000
    }
}
