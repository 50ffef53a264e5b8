/// <summary>
/// Holds one bonus item's index, nickname and duration, all set by the constructor.
/// </summary>
public class BonusItem
{
    public int index;
    public string nickname;
    public float duration;

    public BonusItem(int idx, string nimi, float kesto)
    {
        index = idx;
        nickname = nimi;
        duration = kesto;
    }
}
