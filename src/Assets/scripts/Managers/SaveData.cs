/*
 * Serializable save record: car data keyed by string, plus one index.
 */
using System.Collections.Generic;

[System.Serializable]
public class SaveData
{
    public Dictionary<string, CarData> cars;
    public int index;
}
