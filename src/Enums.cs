namespace Spacewar
{
    /// <summary>
    /// The states RunnerGame.ChangeState moves between. Screens return None from Update to stay
    /// where they are.
    /// </summary>
    public enum GameState
    {
        None,
        Started,
        Loop,
        MainMenu,
        RaceSelection,
        RunnerSelection,
        MultiRunnerSelection,
        RelayRunnerSelection,
        AlternateRunnerSelection,
        MixedRunnerSelection,
        FastestTimes,
        Racing,
        NetworkRacing,
        RaceResults,
        CampaignSelection,
        CampaignRunnerSelection,
        Credits,
        MultiplayerSelection,
        NetworkRaceSelection,
        NetworkRunnerSelection,
    }

    /// <summary>
    /// The button a runner must press next. Runner.Step casts random.Next(4), so there are exactly
    /// four, in A, B, X, Y order.
    /// </summary>
    public enum Leg
    {
        ALeg,
        BLeg,
        XLeg,
        YLeg,
    }

    /// <summary>
    /// Music cues, in the order of Sound.cueNames.
    /// </summary>
    public enum Sounds
    {
        RunSong,
        MenuSong,
    }
}
