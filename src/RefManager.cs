/*
 * A row of the manager table, with identity, rarity, effect, post, value, timing and purchase
 * columns. LoadByLine also adds each row to the list in postDic for its Post, so managers can be
 * listed by post as well as looked up by ID through cacheMap. GetRef logs an error and returns
 * null for an unknown ID.
 */
using System.Collections.Generic;
using UnityEngine;

public class RefManager : RefBase
{
    static public Dictionary<int, RefManager> cacheMap = new Dictionary<int, RefManager>();
    /// <summary>
    /// Static and never cleared here. Loading the same rows again appends them a second time.
    /// </summary>
    static public Dictionary<ManagerPost, List<RefManager>> postDic = new Dictionary<ManagerPost, List<RefManager>>();

    public int ManagerID;
    public string Name;
    public int GenderId;
    public int RarityID;
    public int EffectID;
    public ManagerPost Post;
    public float ValueX;
    public int ActiveTime;
    public int Cooldown;
    public int CanPurchase;
    public int ManagerBuyOrder;

    public override string GetFirstKeyName()
    {
        return "ManagerID";
    }

    public override void LoadByLine(Dictionary<string, string> _value, int _line)
    {
        base.LoadByLine(_value, _line);
        ManagerID = GetInt("ManagerID");
        Name = GetString("Name");
        GenderId = GetInt("GenderId");
        RarityID = GetInt("RarityID");
        EffectID = GetInt("EffectID");
        Post = (ManagerPost)GetEnum("Post", typeof(ManagerPost));
        ValueX = GetFloat("ValueX");
        ActiveTime = GetInt("ActiveTime");
        Cooldown = GetInt("Cooldown");
        CanPurchase = GetInt("CanPurchase");
        ManagerBuyOrder = GetInt("ManagerBuyOrder");

        // The first row for a post creates its list, and later rows are appended in load order.
        if (!postDic.ContainsKey(Post))
        {
            postDic.Add(Post, new List<RefManager>());
        }
        postDic[Post].Add(this);
    }

    public static RefManager GetRef(int index)
    {
        RefManager data = null;
        if (cacheMap.TryGetValue(index, out data))
        {
            return data;
        }
        if (data == null)
        {
            Debug.LogError("error RefManager key:" + index);
        }
        return data;
    }
}
