/*
 * Animates one soldier in a castle's queue: it walks to its slot, then idles or, at the front,
 * waits, and after Enter walks the rest of the way. Timing comes from the owning CastleInfo's
 * length and Speed, and each frame's progress is broadcast as CastleSoldierMove for the area on
 * display. ChangeIndex reorders the queue and Enter releases the front soldier.
 */
using UnityEngine;

public class CastleSoldierInfo {
    private CastleInfo castleInfo;
    public int index;
    private float targetTime;
    private float scaleTime;
    private float progress;
    private CastleSoldierState state = CastleSoldierState.Walk;
    private float curTime = 0;
    private float maxTime = 1f;
    private float scaleLength = 0.15f;
    private float spawnTime = 1f;
    private bool canEnter = false;
    private float idleProgress = 0.9f;
    private int roundCount = 2;
    public CastleSoldierInfo(CastleInfo _info, int _index, int offsetIndex = 0) {
        castleInfo = _info;
        index = _index;
        SetTarget();
        // A negative start time staggers spawning by spawnTime (1 s) per position after
        // offsetIndex; nothing is sent until curTime turns positive.
        curTime = -(spawnTime * (index - offsetIndex));
    }
    public void Update() {
        switch (state) {
            case CastleSoldierState.Idle:
                break;
            case CastleSoldierState.Walk:
                curTime += Time.deltaTime;
                if (curTime >= targetTime) {
                    curTime = targetTime;
                    float idleTime = maxTime * idleProgress;
                    // A target at or past 90% of the trip is the front slot, which waits to enter;
                    // lower slots idle until ChangeIndex moves them.
                    if (targetTime >= idleTime) {
                        state = CastleSoldierState.WaitEnter;
                    } else {
                        state = CastleSoldierState.Idle;
                    }
                }
                break;
            case CastleSoldierState.WaitEnter:
                if (canEnter) {
                    state = CastleSoldierState.Enter;
                }
                break;
            case CastleSoldierState.Enter:
                curTime += Time.deltaTime;
                if (curTime >= maxTime) {
                    return;
                }
                break;
        }
        if (castleInfo.areaCastle.IsThisArea() && curTime > 0) {
            progress = Mathf.Clamp(curTime / maxTime, 0f, 1f);
            Send.SendMsg(SendType.CastleSoldierMove, new object[] { castleInfo.castleID, index, state, progress, CanShowTip() });
        }
    }

    private bool CanShowTip() {
        return castleInfo.CanShowCustomerTip() && state == CastleSoldierState.WaitEnter;
    }

    public void Enter() {
        canEnter = true;
        targetTime = maxTime;
        state = CastleSoldierState.Walk;
    }
    /// <summary>
    /// Trip time is a round trip, length / Speed * 2, and progress is kept as a fraction when it
    /// changes. Each index stands back by 15% of the trip; e.g. length 2, Speed 2 gives maxTime 2,
    /// index 0 target 1.8, index 1 target 1.5.
    /// </summary>
    public void SetTarget() {
        float progress = curTime / maxTime;
        maxTime = castleInfo.length / castleInfo.Speed * roundCount;
        if (progress > 0) {
            curTime = maxTime * progress;
        }
        scaleTime = scaleLength * maxTime;
        targetTime = maxTime * idleProgress - scaleTime * index;
    }

    /// <summary>
    /// Soldiers already waiting or entering keep their state; the others retarget and walk to the
    /// new slot.
    /// </summary>
    public void ChangeIndex(int _index) {
        index = _index;
        if (!(state == CastleSoldierState.WaitEnter || state == CastleSoldierState.Enter || canEnter)) {
            SetTarget();
            state = CastleSoldierState.Walk;
        }
    }
}
