/*
 * Holds one world's coin balance as a BigNumber saved under a per-world key and seeded with 20,
 * and broadcasts GoldChange after every add or subtract.
 */
using UnityEngine;

public class CoinInfo {
    private int worldID;
    private string COIN_KEY = "CoinKey_";
    public BigNumber curCoin;
    public CoinInfo(int _worldID) {
        worldID = _worldID;
        curCoin = new BigNumber(COIN_KEY + worldID, 20);
    }
    public void Add(BigNumber _num) {
        curCoin.Add(_num);
        Send.SendMsg(SendType.GoldChange, new object[] {});
    }
    public void Minus(BigNumber _num) {
        curCoin.Minus(_num);
        Send.SendMsg(SendType.GoldChange, new object[] { });

    }
}
