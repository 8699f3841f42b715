/// <summary>
/// The online account's details, as SaveManager keeps them.
/// </summary>
public class PlayerDetails
{
    public string DisplayName;
    public string UserName;
    public string OnlinePassword;
    public string PlayerID;
}
