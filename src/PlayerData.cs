using System.Collections.Generic;

public class PlayerData
{
    public string playerID;
    public string playerName;
    public List<int> cards = new List<int>();
}

[System.Serializable]
public class PlayerSyncData
{
    public string id;
    public string name;
    public int cardCount;
}
