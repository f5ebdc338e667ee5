namespace TalbeNor
{
    /// <summary>
    /// Handlers receive the component that raised the change and a Highscore value.
    /// </summary>
    public delegate void HighscoresChanged(HighscoreComponent sender, Highscore highestScore);
}
