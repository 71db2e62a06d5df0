/*
 * Pairs a RefWorld with an unlock flag kept in LocalSave. Setting IsUnlock writes the save at
 * once.
 */
using UnityEngine;

public class WorldInfo{
    public RefWorld refWorld;

    private bool m_unlock;
    public bool IsUnlock{
        get{
            return m_unlock;
        }
        set{
            m_unlock = value;
            LocalSave.SetBool(WORLD_UNLOCK_KEY, value);
        }
    }

    string WORLD_UNLOCK_KEY = "World_Unlock_";

    public WorldInfo(RefWorld _ref){
        refWorld = _ref;
        // Makes the key per world, for example "World_Unlock_1000".
        WORLD_UNLOCK_KEY += refWorld.WorldID;

        m_unlock = LocalSave.GetBool(WORLD_UNLOCK_KEY, false);

        // World 1000 is unlocked and saved on first load.
        if(!IsUnlock && refWorld.WorldID == 1000){
            Unlock();
        }
        
    }

    void Unlock(){
        IsUnlock = true;
    }
}
