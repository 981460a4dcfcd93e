/// <summary>
/// The five wills, numbered 1 to 5 as statues, inventory slots and achievements use them; None
/// marks a statue that only sets the respawn point.
/// </summary>
public enum Will
{
    None = 0,
    First = 1,
    Second,
    Third,
    Fourth,
    Fifth
}
