/// <summary>
/// The ore the player carries: collectibles add to it, repairs spend it and the HUD shows it.
/// </summary>
[System.Serializable]
public class PlayerData
{
    public int iron;
    public int silver;
    public int gold;
}
