/// <summary>
/// The sound banks, in the order of SFXManager.SFXBanks.
/// </summary>
public enum FXType
{
    GUI_BUTTON,
    Cash,
    Pop,
    Sting,
    PlayerFall,
    PlayerImpact,
    Impacts,
    EndGameSting,
    PageTurn,
}
