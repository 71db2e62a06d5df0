using UnityEngine;

/// <summary>
/// TextMesh twin of BigNumAnimText: the number counts up to its target by 1% of the target each
/// frame, and jumps straight there when asked to, when the target is lower, or when it is at most
/// 3 higher.
/// </summary>
public class BigNumAnimTextMesh : MonoBehaviour
{
    float showMoneyAddLerpRatio = 0.01f;
    BigNumber curValue = new BigNumber(null, 0), targetValue = new BigNumber(null, 0);
    BigNumber skipNumLimit = new BigNumber(3);

    /// <summary>
    /// The target is copied, so the caller's number is never changed.
    /// </summary>
    public void SetTarget(BigNumber _targetValue, bool skipAnim)
    {
        targetValue.SetNumber(_targetValue);
        if (skipAnim || _targetValue <= curValue || (_targetValue - curValue) <= skipNumLimit)
        {
            curValue.SetNumber(_targetValue);
            TextHandle();
        }
    }

    private void Update()
    {
        if (curValue < targetValue)
        {
            curValue += targetValue * showMoneyAddLerpRatio;
            if (curValue > targetValue)
                curValue.SetNumber(targetValue);
            TextHandle();
        }
    }

    void TextHandle()
    {
        GetComponent<TextMesh>().text = curValue.To3LengthString();
    }
}
