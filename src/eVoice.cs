/// <summary>
/// Leading Int32 of a voice message (1540): 0 names the speaker, 1 is a slice of the clip, 2 the
/// last slice.
/// </summary>
public enum eVoice
{
    Speaker = 0,
    Cutting = 1,
    Over = 2,
}
