/*
 * Shows a BigNumber in a UI Text after a head string and counts it up toward a target. SetTarget
 * either jumps straight to the new value or stores it for Update to approach. Update clamps the
 * count at the target.
 */
using UnityEngine;
using UnityEngine.UI;

public class BigNumAnimText : Text {
    protected override void OnDisable()
    {
        base.OnDisable();
        // Disabling forces the next SetTarget to jump instead of animating.
        skipAnim = true;
    }
    string headStr = "";
    float showMoneyAddLerpRatio = 0.01f;
    float curAnimTime = 0f;
    BigNumber curValue=new BigNumber(null,0), targetValue = new BigNumber(null,0), showValue=new BigNumber(null,0), lastValue=new BigNumber(null,0);

    bool skipAnim = true;
    BigNumber skipNumLimit = new BigNumber(3);
    public void SetHeadStr(string _headStr){
        headStr = _headStr;
    }
    public void SetTarget(BigNumber _targetValue){
        // Jumps when the target is not higher or at most 3 above the current value.
        if(_targetValue <= curValue || //目标值较低
            (_targetValue - curValue) <= skipNumLimit //差距较小
        ){
            skipAnim = true;
        }

        if(skipAnim){
            lastValue.SetNumber(_targetValue);
            curValue.SetNumber(_targetValue);
            targetValue.SetNumber(_targetValue);

            skipAnim = false;
            Texthandle();
        } else {
            lastValue.SetNumber(curValue);
            targetValue = _targetValue;
        }
    }

    private void Update() {
        if(curValue >= targetValue || skipAnim){
            curValue.SetNumber(targetValue);
        } else {
            // The step is a fixed share of the target, not of the gap. For a target of 1000, it
            // adds 10 per frame, so counting from 0 takes about 100 frames.
            curValue += targetValue * showMoneyAddLerpRatio;
            
            if(curValue > targetValue){
                curValue.SetNumber(targetValue);
            }
        }
        Texthandle();
    }
    void Texthandle(){
        text = headStr + curValue.To3LengthString();
    }
}
