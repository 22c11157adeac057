/// <summary>
/// State of the battle mic button.
/// </summary>
public enum eVoiceState
{
    disable,
    enable,
    selected,
}
