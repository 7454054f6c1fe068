/// <summary>
/// Sound effects play on Main, the music on Music; each layer is muted and paused on its own.
/// </summary>
public enum SoundLayer
{
    Main,
    Music
}
