/// <summary>
/// Side of a fish; the login answer puts odd role ids on the left and even ones on the right.
/// </summary>
public enum eCamp
{
    None,
    Left,
    Right,
}
