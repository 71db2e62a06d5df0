/*
 * Singleton whose Init, Clear and StartBattle have empty bodies.
 */
using UnityEngine;

public class PlayerMgr : Singleton<PlayerMgr> {

	public void Init () {
		
	}

	public void Clear () {
		
	}

	public void StartBattle () {
		
	}
}
