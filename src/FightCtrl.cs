/*
 * Runs an auto-resolved fight for the current area. FightCtrl listens on the Send message bus and
 * holds the player's delivered power and the target castle's HP as the two sides' strength. It
 * turns each strength into a duration, and while fightStart is set, FightUpdate counts both down,
 * telling the active FightBattle to drop one soldier of a camp each time that side's remaining
 * time passes its next share. FightArea instantiates an area prefab and keys its FightBattle
 * children by their numeric names. Each FightSoldierProxy runs its own state machine in
 * FixedUpdate, from the run-in and melee through ragdoll death, sinking and return to the object
 * pool. The handlers expect AddPower from an elevator unload, then AddSoldier, which computes the
 * durations, then FightStart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using PathCreation;
using DG.Tweening;

public partial class FightCtrl : SingletonMonoBehavior<FightCtrl> {

	/// <summary>
	/// One FightArea per area ID, built the first time that area is visited and kept, so returning
	/// to an area reuses its instantiated prefab.
	/// </summary>
	private Dictionary<int, FightArea> battleDic = new Dictionary<int, FightArea>();
	private FightBattle curBattle;
	public int curCastleID = 0;

	/// <summary>
	/// Player-side strength, copied in AddPower and cleared at FightEnd and Reset; enemyPower
	/// mirrors the target castle's HP.
	/// </summary>
	private BigNumber power = new BigNumber();
	private BigNumber enemyPower = new BigNumber();
	private BigNumber loadingSpeed = new BigNumber();
	public bool fightStart = false;
	/// <summary>
	/// Soldiers still standing versus the count the fight began with; FightUpdate compares their
	/// ratio with the remaining time to decide when the next soldier falls.
	/// </summary>
	private int ourCount = 5;
	private int maxOur = 5;
	private int enemyCount = 5;
	private int maxEnemy = 5;
	/// <summary>
	/// curOurTime and curEnemyTime count down in seconds from ourTime and enemyTime.
	/// </summary>
	private double curOurTime = 0;
	private double ourTime = 10;
	private double curEnemyTime = 0;
	private double enemyTime = 10;
	private int areaID = 1001;
	private bool isNeutral = false;
	/// <summary>
	/// minFightTime is a per-soldier lower bound on a side's duration and maxFightTime caps every
	/// duration.
	/// </summary>
	private float minFightTime = 1.5f;
	private float maxFightTime = 20f;

	/// <summary>
	/// Resolves the area's castle and battle before subscribing, so handlers that fire after
	/// registration already have curBattle.
	/// </summary>
	public void InitCtrl () {
		areaID = AreaMgr.Instance.CurAreaID;
		GetCurFightCastle ();
		InitMsg ();
	}

  /// <summary>
  /// Removes every handler InitMsg added, so the bus keeps no delegates to a destroyed controller.
  /// </summary>
  private void OnDestroy() {
    ClearMsg();
  }

  #region Msg
  private void InitMsg () {
		Send.RegisterMsg (SendType.ReadySpawnEnemy, ReadySpawnEnemy);
		Send.RegisterMsg (SendType.ElevatorUnload, ElevatorUnload);
		Send.RegisterMsg (SendType.AddSoldierToFight, AddSoldierToFight);
		Send.RegisterMsg (SendType.CastleOwnerChange, CastleOwnerChange);
		Send.RegisterMsg (SendType.FightStart, FightStart);
		Send.RegisterMsg (SendType.FightEnd, FightEnd);
        // AreaChange and AreaRespawn both reread the area ID and rebuild fight state through
        // Reset.
        Send.RegisterMsg(SendType.AreaChange, Reset);
        Send.RegisterMsg(SendType.AreaRespawn, Reset);
  }

  private void ClearMsg() {
		Send.UnregisterMsg (SendType.ReadySpawnEnemy, ReadySpawnEnemy);
		Send.UnregisterMsg (SendType.ElevatorUnload, ElevatorUnload);
		Send.UnregisterMsg (SendType.AddSoldierToFight, AddSoldierToFight);
		Send.UnregisterMsg (SendType.CastleOwnerChange, CastleOwnerChange);
		Send.UnregisterMsg (SendType.FightStart, FightStart);
		Send.UnregisterMsg (SendType.FightEnd, FightEnd);
        Send.UnregisterMsg(SendType.AreaChange, Reset);
        Send.UnregisterMsg(SendType.AreaRespawn, Reset);
    }

  /// <summary>
  /// Refreshes castle and battle first. Enemies spawn only for a non-neutral castle with an active
  /// battle; otherwise the enemy side is set to zero soldiers, which CountFightTime then copies.
  /// </summary>
  private void ReadySpawnEnemy (object[] objs) {
		int enemyCount = (int)objs [0];
		GetCurFightCastle ();
		CastleInfo castle = CastleMgr.Instance.GetFightCastle (areaID);
		if (curBattle != null && !castle.IsNeutral) {
			this.enemyCount = Mathf.Clamp (enemyCount, 1, enemyCount);
			maxEnemy = this.enemyCount;
			curBattle.SpawnEnemy (this.enemyCount);
		} else {
			this.enemyCount = 0;
			maxEnemy = 0;
		}
	}

	/// <summary>
	/// Forwards the unloaded power and loading speed to AddPower.
	/// </summary>
	private void ElevatorUnload (object[] objs) {
		int isNeutral = (int)objs [0];
		BigNumber ourPower = (BigNumber)objs [1];
		BigNumber loadingSpeed = (BigNumber)objs [2];
		AddPower (ourPower, loadingSpeed);
	}

	private void AddSoldierToFight (object[] objs) {
		List<Transform> list = (List<Transform>)objs [0];
		AddSoldier (list);
	}

	private void CastleOwnerChange (object[] objs) {
		int owner = (int)objs [0];
	}

	private void FightStart (object[] objs) {
		fightStart = true;
	}

	/// <summary>
	/// If the player brought any power, coins pop at fightPoint while the castle still had HP, or
	/// at enemySpawnPoint otherwise, and CastleDamage carries the full power. The UI is then hidden
	/// with a 1-based battle index and whether the enemy side has no soldiers left.
	/// </summary>
	private void FightEnd (object[] objs) {
		fightStart = false;
		if (power.Number > 0) {
			GainCoinCtrl.Instance.ShowStationCoin (power, enemyPower.Number > 0 ? curBattle.fightPoint.position : curBattle.enemySpawnPoint.position);
			Send.SendMsg (SendType.CastleDamage, areaID, curCastleID, power);
			SettingsMgr.Instance.Vibrate(VibrateType.Little);
		}
		// Cleared after CastleDamage is sent, so the damage message still carries the delivered
		// amount.
		power.ResetBigNum ();
		Send.SendMsg (SendType.HideFightUI, curBattle.index + 1, enemyCount <= 0);
	}

	private void Reset (object[] objs) {
		areaID = AreaMgr.Instance.CurAreaID;
		Reset ();
	}
  #endregion

  private void Update () {}
  private void FixedUpdate () {}
}

#region Prop & Func
public partial class FightCtrl {

	/// <summary>
	/// curCastleID is the castle's ID when it has HP left, or when it is neutral and not unlocked;
	/// otherwise it is 0. GetCurBattle then picks the matching battle.
	/// </summary>
	public void GetCurFightCastle () {
		CastleInfo castle = CastleMgr.Instance.GetFightCastle (areaID);
		isNeutral = castle != null && castle.IsNeutral;
		curCastleID = castle != null && castle.CastleHP.Number > 0 || (isNeutral && !castle.IsUnlock()) ? castle.castleID : 0;
		GetCurBattle ();
	}

	/// <summary>
	/// Instantiates the FightArea/&lt;areaID&gt; prefab once under this transform and activates
	/// only the current area's object. The battle chosen is the child numbered castleID - 1. If no
	/// castle is found, curBattle keeps its previous value, and it is null when no child has that
	/// number.
	/// </summary>
	private void GetCurBattle () {
		GameObject go;
		if (!battleDic.ContainsKey (areaID)) {
			go = Instantiate (LocalAssetMgr.Instance.Load_Prefab ("FightArea/" + areaID), transform);
			battleDic.Add (areaID, new FightArea (go));
		}
		foreach (KeyValuePair<int, FightArea> item in battleDic) {
			item.Value.go.SetActive (areaID == item.Key);
		}
		CastleInfo castle = CastleMgr.Instance.GetFightCastle (areaID);
		if (castle != null) {
			curBattle = battleDic [areaID].GetFightBattle (castle.castleID - 1);
		}
	}

	/// <summary>
	/// Loads curCastleID's HP into enemyPower; if no castle is found, enemyPower keeps its old
	/// value.
	/// </summary>
	private void GetEnemyPower () {
		CastleInfo castle = CastleMgr.Instance.GetCastleInfo (areaID, curCastleID);
		if (castle != null) {
			enemyPower.SetNumber (castle.CastleHP);
		}
	}

	/// <summary>
	/// Does nothing without an active battle; the fight UI opens only when the castle still has HP.
	/// </summary>
	public void AddPower (BigNumber value, BigNumber speed) {
		if (curBattle == null)
			return;
		power.SetNumber (value);
		loadingSpeed.SetNumber (speed);
		GetEnemyPower ();
		if (enemyPower.Number > 0) {
			Send.SendMsg (SendType.ShowFightUI, curBattle.fightPoint.position, power, enemyPower);
		}
	}

	/// <summary>
	/// maxOur comes from the list even when there is no battle or castle. A neutral castle gets
	/// zero enemies, and the durations are recomputed in every case.
	/// </summary>
	public void AddSoldier (List<Transform> list) {
		maxOur = list.Count;
		CastleInfo castle = CastleMgr.Instance.GetCastleInfo (areaID, curCastleID);
		if (castle != null && curBattle != null) {
			curBattle.AddSoldier (list, castle.IsNeutral ? 0 : maxEnemy);
		}
		CountFightTime ();
	}

	/// <summary>
	/// Each duration is strength over loadingSpeed, clamped to [min(1.5 × soldiers, 20), 20].
	/// Example: power 30 and speed 5 give 6 s, but 5 soldiers raise the floor to 7.5 s; enemyPower
	/// 100 gives 20 s. On an exact tie, the stronger side (ties go to the player) gets one extra
	/// second, so the two sides never run out together.
	/// </summary>
	private void CountFightTime () {
		ourCount = maxOur;
		enemyCount = maxEnemy;
		ourTime = Mathf.Clamp ((float)(power / loadingSpeed).ToDouble (), Mathf.Min (minFightTime * ourCount, maxFightTime), maxFightTime);
		enemyTime = Mathf.Clamp ((float)(enemyPower / loadingSpeed).ToDouble (), Mathf.Min (minFightTime * enemyCount, maxFightTime), maxFightTime);
		if (ourTime == enemyTime) {
			if (power >= enemyPower)
				ourTime++;
			else
				enemyTime++;
		}
		curOurTime = ourTime;
		curEnemyTime = enemyTime;
		// The countdown waits for an explicit FightStart message.
		fightStart = false;
	}

	/// <summary>
	/// Advances by fixedDeltaTime, so it belongs in a fixed-step loop. A soldier falls when the
	/// remaining fraction reaches (count - 1) / max. With max 5 and 10 s, this happens at 2, 4, 6,
	/// 8 and 10 s, at most one per side per step. It stops once either side is empty.
	/// </summary>
	public void FightUpdate () {
		if (!fightStart)
			return;
		if (ourCount > 0 && enemyCount > 0) {
			curOurTime -= Time.fixedDeltaTime;
			if ((curOurTime / ourTime) <= (float)(ourCount - 1) / (float)maxOur) {
				ourCount--;
				curBattle.SoldierReadyDead (SoldierCamp.Friendly);
			}

			curEnemyTime -= Time.fixedDeltaTime;
			if ((curEnemyTime / enemyTime) <= (float)(enemyCount - 1) / (float)maxEnemy) {
				enemyCount--;
				curBattle.SoldierReadyDead (SoldierCamp.Enemy);
			}

			// Progress bars get each side's remaining fraction, clamped to 0..1.
			Send.SendMsg (SendType.FightUIProgress, Mathf.Clamp ((float)(curOurTime / ourTime), 0, 1), Mathf.Clamp ((float)(curEnemyTime / enemyTime), 0, 1));
		}
	}

	/// <summary>
	/// Clears the old battle's soldiers before nulling it. Then it rebinds the castle and battle
	/// for areaID and zeroes all three strengths.
	/// </summary>
	private void Reset () {
		if (curBattle != null) {
			curBattle.ClearSoldierRig ();
			curBattle = null;
		}
		GetCurFightCastle ();
		power.ResetBigNum ();
		enemyPower.ResetBigNum ();
		loadingSpeed.ResetBigNum ();
		fightStart = false;
	}
}
#endregion

/// <summary>
/// Wraps an instantiated area prefab. Each direct child becomes a FightBattle keyed by its name
/// parsed as an int, so a non-numeric child name makes int.Parse throw. With duplicate numbers,
/// every child is initialised but the first one is kept.
/// </summary>
public class FightArea {

	private Dictionary<int, FightBattle> dic = new Dictionary<int, FightBattle> ();
	public GameObject go;

	public FightArea (GameObject _go) {
		go = _go;
		FightBattle battle;
		int index;
		foreach (Transform trans in go.transform) {
			battle = Util.AddMissingComponent<FightBattle> (trans);
			index = int.Parse (trans.name);
			battle.InitCtrl (index);
			if (!dic.ContainsKey (index)) {
				dic.Add (index, battle);
			}
		}
	}

	/// <summary>
	/// Returns null when no child carries that number.
	/// </summary>
	public FightBattle GetFightBattle (int index) {
		if (dic.ContainsKey (index)) {
			return dic [index];
		}
		return null;
	}
}

/// <summary>
/// Inherits all soldier behaviour unchanged.
/// </summary>
public class FightFlagProxy : FightSoldierProxy {
	
}
/// <summary>
/// A pooled fighter: Spawn configures it, FixedUpdate drives its states, and after death it returns
/// itself to ObjectPool.
/// </summary>
public class FightSoldierProxy : MonoBehaviour {

	#region prop
	private Vector3 spawnPos;
	private Vector3 finalPos;
	/// <summary>
	/// The corpse sinks to world y -7, then MoveDead parks the object at spawnPos offset by this
	/// vector.
	/// </summary>
	private Vector3 deadPos = new Vector3 (0, -7, 0);
	private float minPosX = -7.5f;
	private float minPosZ = -7.5f;
	private float maxPosX = 7.5f;
	private float maxPosZ = 7.5f;
	public SoldierState state = SoldierState.Run;
	/// <summary>
	/// walkTime bounds the Run phase, toFinalTime the walk to finalPos, and delayDeadTime the pause
	/// before a marked soldier dies while hitting.
	/// </summary>
	private float walkTime = 1f;
	private float toFinalTime = 3f;
	private float delayDeadTime = 0.5f;
	public SoldierCamp soldierCamp = SoldierCamp.Friendly;
	public float curTime = 0;
	public bool hit = false;
	public bool isReadyDead = false;
	private bool isNoEnemy = false;
	public bool isReadyFight = false;
	/// <summary>
	/// Melee range used by CheckTargetPos.
	/// </summary>
	private float closeDistance = 2f;
	private float speed = 1f;
	private float fightSpeed = 5f;
	private List<SoldierWeapon> weaponList = new List<SoldierWeapon> ();
	#endregion

	public Transform model;
	private Collider m_collider;
	private Animator soldierAnim;
	private SkinnedMeshRenderer m_mesh;
	private RootMotion.Dynamics.PuppetMaster puppetMaster;
	private Transform fightPoint;
	private Transform readyPoint;
	private FightBattle fightBattle;
	private Coroutine coDelay;
	private float changeTime = 0;
	private float changeTargetTime = 1;
	private Vector3 offsetWithLeader;
	private Quaternion lookRot;
	private Transform target;
	private Vector3 targetPos;
	private Vector3 lastPos;
	private Pathfinding.RVO.RVOController m_RvoCtrl;
	private Transform weapon;

	/// <summary>
	/// Looks components up again on every spawn. weaponList is filled only while empty, because the
	/// list survives pool reuse.
	/// </summary>
	private void InitCtrl () {
		model = Util.GetChildControl<Transform> (gameObject, "model");
		m_collider = Util.GetChildControl<Collider> (gameObject, "model");
		m_collider.enabled = true;
		soldierAnim = Util.GetChildControl<Animator> (gameObject, "model");
		soldierAnim.Rebind ();
		m_mesh = Util.GetChildControl<SkinnedMeshRenderer> (gameObject, "model/body");
		puppetMaster = Util.GetChildControl<RootMotion.Dynamics.PuppetMaster> (gameObject, "PuppetMaster");
		puppetMaster.gameObject.SetActive (false);
		m_RvoCtrl = model.GetComponent<Pathfinding.RVO.RVOController> ();
		weapon = Util.GetChildControl<Transform> (gameObject,
			"model/Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand/Weapon");

		if (weapon != null && weaponList.Count <= 0) {
			foreach (Transform item in weapon) {
				weaponList.Add (new SoldierWeapon (item));
			}
		}
	}

	/// <summary>
	/// The state step runs first, then CheckTargetPos, which acts only in Fight.
	/// </summary>
	private void FixedUpdate () {
		switch (state) {
			case SoldierState.Idle:
				Idle ();
				break;
			case SoldierState.Run:
				Run ();
				break;
			case SoldierState.Ready:
				Ready ();
				break;
			case SoldierState.Fight:
				Fight ();
				break;
			case SoldierState.Dead:

				break;
			case SoldierState.GoToFinal:
				GoToFinal ();
				break;
		}
		CheckTargetPos ();
	}

	#region state
	/// <summary>
	/// Reached when no target remains after the battle starts; it lasts one step and sends the
	/// soldier toward finalPos from where it stands.
	/// </summary>
	public virtual void Idle () {
		curTime = 0;
		lastPos = model.position;
		SetAnim ("Run", true);
		state = SoldierState.GoToFinal;
	}

	/// <summary>
	/// Moves toward the target plus the leader offset for walkTime seconds. Speed is the distance
	/// from spawnPos over walkTime, so a point 6 units away gives 6 units/s, with an RVO cap of 1.2
	/// times that. Afterwards the soldier either walks off (no enemy) or waits in Ready, and each
	/// arrival triggers CheckReady.
	/// </summary>
	public virtual void Run () {
		if (target == null)
			return;
		curTime += Time.fixedDeltaTime;
		if (curTime >= walkTime) {
			curTime = 0f;
			isReadyFight = true;
			if (isNoEnemy) {
				lastPos = model.position;
				state = SoldierState.GoToFinal;
			} else {
				if (soldierCamp == SoldierCamp.Enemy) {
					SetAnim ("Run", false);
				}
				state = SoldierState.Ready;
			}
			fightBattle.CheckReady ();
		} else {
			Vector3 offsetPos = target.position + offsetWithLeader;
			speed = Vector3.Distance (offsetPos, spawnPos) / walkTime;
			m_RvoCtrl.SetTarget (offsetPos, speed, speed * 1.2f);
			model.transform.position += m_RvoCtrl.CalculateMovementDelta (Time.fixedDeltaTime);
			Rotate (fightPoint.position);
		}
	}

	/// <summary>
	/// Holds position until the battle reports it has started.
	/// </summary>
	public virtual void Ready () {
		if (fightBattle.battleStart) {
			FindTarget ();
			SetAnim ("Run", true);
			state = SoldierState.Fight;
		}
	}

	/// <summary>
	/// Chases the target at fightSpeed and re-picks the closest one every changeTargetTime seconds
	/// while not hitting. While hitting with isReadyDead set, it dies after delayDeadTime.
	/// </summary>
	public virtual void Fight () {
		if (target == null) {
			FindTarget ();
			return;
		}
		Rotate (target.position);
		if (!hit) {
			speed = fightSpeed;
			m_RvoCtrl.SetTarget (target.position, speed, speed * 1.2f);
			model.transform.position += m_RvoCtrl.CalculateMovementDelta (Time.fixedDeltaTime);
			changeTime += Time.fixedDeltaTime;
			if (changeTime >= changeTargetTime) {
				changeTime = 0;
				FindTarget ();
			}
		} else if (isReadyDead) {
			curTime += Time.fixedDeltaTime;
			if (curTime > delayDeadTime) {
				curTime = 0;
				Dead ();
			}
		}
	}

	/// <summary>
	/// Covers lastPos to finalPos at constant speed over toFinalTime. It then dies forcibly,
	/// skipping the ragdoll and sinking.
	/// </summary>
	public virtual void GoToFinal () {
		Rotate (finalPos);
		curTime += Time.fixedDeltaTime;
		if (curTime >= toFinalTime) {
			curTime = 0;
			Dead (true, true);
		} else {
			speed = Vector3.Distance (finalPos, lastPos) / toFinalTime;
			m_RvoCtrl.SetTarget (finalPos, speed, speed * 1.2f);
			model.transform.position += m_RvoCtrl.CalculateMovementDelta (Time.fixedDeltaTime);
		}
	}
	#endregion  state

	private void SetAnim (string animStr, bool open) {
		if (soldierAnim != null) {
			soldierAnim.SetBool (animStr, open);
		}
	}

	/// <summary>
	/// Starts hitting within closeDistance, and stops and retargets once the target is farther
	/// away.
	/// </summary>
	private void CheckTargetPos () {
		if (state != SoldierState.Fight)
			return;
		if (target == null) {
			FindTarget ();
		}
		if (target != null) {
			if (Vector3.Distance (model.position, target.position) <= closeDistance) {
				if (!hit)
					HitEnemy (true);
			} else {
				if (hit) {
					HitEnemy (false);
					FindTarget ();
				}
			}
		}
	}

	/// <summary>
	/// Ignored during Run or when nothing changes; only the switch on sets the Fight animation, and
	/// FindTarget clears it.
	/// </summary>
	private void HitEnemy (bool _hit) {
		if (state == SoldierState.Run)
			return;
		if (hit == _hit)
			return;
		hit = _hit;
		if (hit) {
			SetAnim ("Fight", true);
		}
	}

	/// <summary>
	/// The target's height is replaced by the model's, so only yaw changes. Each step covers
	/// fixedDeltaTime × 10 of the remaining turn, for example 0.2 at a 0.02 s step.
	/// </summary>
	private void Rotate (Vector3 pos) {
		#region rotate2
		targetPos = pos;
		targetPos.y = model.position.y;
		lookRot = Quaternion.LookRotation (targetPos - model.position);
		model.rotation = Quaternion.Lerp (model.rotation, lookRot, Time.fixedDeltaTime * 10);
		#endregion
	}

	#region fun
	/// <summary>
	/// Acts only in Ready or Fight. Finding nothing after the battle starts turns the soldier Idle,
	/// which leads to GoToFinal.
	/// </summary>
	public void FindTarget () {
		if (state == SoldierState.Idle || state == SoldierState.Run || state == SoldierState.GoToFinal || state == SoldierState.Dead)
			return;
		hit = false;
		SetAnim ("Fight", false);
		target = fightBattle.GetClosestTarget (soldierCamp, model.position);
		if (target == null && fightBattle.battleStart) {
			SetAnim ("Run", false);
			SetAnim ("Walk", false);
			state = SoldierState.Idle;
		}
	}

	/// <summary>
	/// InitCtrl must run before positioning because model is fetched there. A soldier with no enemy
	/// targets fightPoint instead of readyPoint and skips the fight after Run.
	/// </summary>
	public void Spawn (FightBattle _fightBattle, SoldierCamp _camp, Vector3 _startPos, Vector3 _finalPos, Transform _fightPoint, Transform _readyPoint, bool _isNoEnemy = false) {
		fightBattle = _fightBattle;
		soldierCamp = _camp;
		fightPoint = _fightPoint;
		readyPoint = _readyPoint;
		target = readyPoint;
		InitCtrl ();
		spawnPos = _startPos;
		finalPos = _finalPos;
		transform.position = spawnPos;
		transform.forward = finalPos - spawnPos;
		model.localPosition = Vector3.zero;
		model.localEulerAngles = Vector3.zero;
		state = SoldierState.Run;
		m_RvoCtrl.enabled = true;
		m_RvoCtrl.radius = 0.75f;
		gameObject.SetActive (true);
		SetAnim ("Run", true);
		m_mesh.sharedMaterial = ObjectPool.Instance.GetMaterial (soldierCamp == SoldierCamp.Friendly ? "ours" : "enemy");
		curTime = 0;
		changeTime = 0;
		hit = false;
		isReadyFight = false;
		isReadyDead = false;
		lookRot = model.rotation;
		isNoEnemy = _isNoEnemy;
    if (_isNoEnemy) {
			target = fightPoint;
    }
	}

	/// <summary>
	/// removeList takes the soldier out of the battle's list. force skips the ragdoll and goes
	/// straight to MoveDead. Otherwise the chain is: ragdoll killed, 3 s Delay, 3 s sink, MoveDead,
	/// then a 3 s RespawnDelay before pooling.
	/// </summary>
	public void Dead (bool removeList = true, bool force = false) {
		isReadyDead = true;
		target = null;
		SetAnim ("Fight", false);
		m_collider.enabled = false;
		m_RvoCtrl.enabled = false;
		state = SoldierState.Dead;
		m_mesh.sharedMaterial = ObjectPool.Instance.GetMaterial (soldierCamp == SoldierCamp.Friendly ? "dead_our" : "dead_enemy");
		if (force) {
			ClearDead (true);
		} else {
			puppetMaster.gameObject.SetActive (true);
			puppetMaster.Kill ();
			coDelay = StartCoroutine (Delay ());
		}
		if (removeList) {
			fightBattle.RemoveSoldier (this);
		}
	}

	Tweener tweener;
	/// <summary>
	/// The non-forced path freezes the ragdoll and tweens the model down over 3 s before MoveDead.
	/// </summary>
	public void ClearDead (bool force = false) {
		if (force) {
			MoveDead ();
		} else {
			puppetMaster.OnFreezeFlag (true);
			float time = 3f;
			tweener = model.DOMoveY (deadPos.y, time)
				.SetEase (Ease.InSine)
				.OnComplete (() => {
					MoveDead();
				});
		}
	}

	/// <summary>
	/// Stops any pending coroutine and sink tween so neither runs again. It then restores pose and
	/// live material, resurrects the puppet and schedules the return to the pool.
	/// </summary>
	private void MoveDead () {
		if (coDelay != null) StopCoroutine (coDelay);
		if (tweener != null) tweener.Kill ();
		transform.position = spawnPos + deadPos;
		model.localPosition = Vector3.zero;
		transform.localEulerAngles = Vector3.zero;
		model.localEulerAngles = Vector3.zero;
		puppetMaster.Resurrect ();
		m_mesh.sharedMaterial = ObjectPool.Instance.GetMaterial (soldierCamp == SoldierCamp.Friendly ? "ours" : "enemy");
		coDelay = StartCoroutine (RespawnDelay ());
	}

	public void SetOffsetWithLeader (Vector3 _offset) {
		offsetWithLeader = _offset;
	}
	#endregion

	#region Coroutine
	/// <summary>
	/// Starts the sink three seconds after death.
	/// </summary>
	private IEnumerator Delay () {
		yield return new WaitForSeconds (3);
		StopCoroutine (coDelay);
		ClearDead ();
	}

	/// <summary>
	/// Three seconds after MoveDead, the soldier leaves the battle's dead list, deactivates and
	/// returns to the pool. Disabling the component stops its FixedUpdate.
	/// </summary>
	private IEnumerator RespawnDelay () {
		yield return new WaitForSeconds (3);
		StopCoroutine (coDelay);
		fightBattle.ClearDead (this);
		gameObject.SetActive (false);
		ObjectPool.Instance.Reclaim (gameObject);
		enabled = false;
	}
	#endregion

	#region Weapon
	/// <summary>
	/// An index past the end clamps to the last group, and only that group is shown, at level 0.
	/// </summary>
	public void ShowWeapon (int weaponIndex) {
		int areaID = AreaMgr.Instance.CurAreaID;

		weaponIndex = weaponIndex >= weaponList.Count ? weaponList.Count - 1 : weaponIndex;
		for (int i = 0; i < weaponList.Count; i++) {
			weaponList [i].Show (i == weaponIndex, 0);
		}
	}
	#endregion

	public enum SoldierState {
		Idle, Run, Ready, Fight, Dead, GoToFinal
	}
}

/// <summary>
/// One weapon group whose children are its level variants.
/// </summary>
public class SoldierWeapon {
	private Transform model;
	private List<Transform> weaponList = new List<Transform> ();

	public SoldierWeapon (Transform _model) {
		model = _model;
		foreach (Transform item in model) {
			weaponList.Add (item);
		}
	}

	/// <summary>
	/// A level past the end clamps to the last child; for example, three children with _lv 5 shows
	/// index 2.
	/// </summary>
	public void Show (bool _show, int _lv) {
		model.gameObject.SetActive (_show);
		int index = _lv >= weaponList.Count ? weaponList.Count - 1 : _lv;
		for (int i = 0; i < weaponList.Count; i++) {
			weaponList [i].gameObject.SetActive (i == index);
		}
	}
}
