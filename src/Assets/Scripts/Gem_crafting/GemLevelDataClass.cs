/*
 * Holds gem crafting level data: a level owns a list of rows, and each row pairs two input items
 * with one result item, each tagged with a GemItemType.
 */
using System.Collections.Generic;

public class GemLevelDataClass
{
    public int Level;
    public List<GemLevelRowDataClass> rows;

    public GemLevelDataClass(int inLevel)
    {
        Level = inLevel;
        rows = new List<GemLevelRowDataClass>();
    }
}

public class GemLevelRowDataClass
{
    public int rowIndex;
    public GemLevelRowItemDataClass first;
    public GemLevelRowItemDataClass second;
    public GemLevelRowResultDataClass result;
}

public class GemLevelRowItemDataClass
{
    public GemItemType type;
    public int progressIdIndex;
    public int[] ids;
    public int id;
    public int count;

    public void SetGemType(string s)
    {
        // Any string other than "prey", "gem" or "portal" leaves type unchanged, which is its
        // default value if it was never set.
        if (s == "prey")
        {
            type = GemItemType.prey;
        }
        else if (s == "gem")
        {
            type = GemItemType.gem;
        }
        else if (s == "portal")
        {
            type = GemItemType.portal;
        }
    }
}

public class GemLevelRowResultDataClass
{
    public GemItemType type;
    public int id;
}
