/*
 * Shows a two-sided strength bar for a fight, placed at a world position and scaled in and out
 * with DOTween. SetPower stores both totals and draws full bars, and later PowerProgress calls
 * redraw both sides as fractions of those totals. Show and Hide animate the panel's scale, and the
 * tweener field doubles as a busy flag: while any tween runs, both calls return at once. Reset
 * kills a running tween and hides the object without animation.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FightUI
{

    GameObject go;
    /// <summary>
    /// 显示过程
    /// </summary>
    Transform panel;
    /// <summary>
    /// 敌方填充
    /// </summary>
    Image imgEnemyFill;
    /// <summary>
    /// 敌方战力
    /// </summary>
    Text txtEnemyPower;
    /// <summary>
    /// 我方填充
    /// </summary>
    Image imgOurFill;
    /// <summary>
    /// 我方战力
    /// </summary>
    Text txtOurPower;
    /// <summary>
    /// 显示比例
    /// </summary>
    Vector3 showScale = Vector3.one;

    /// <summary>
    /// 动画时间
    /// </summary>
    float animaTime = 0.25f;
    /// <summary>
    /// tween
    /// </summary>
    Tweener tweener;
    /// <summary>
    /// 我方 总战力
    /// </summary>
    BigNumber ourPower = new BigNumber();
    /// <summary>
    /// 敌方 总战力
    /// </summary>
    BigNumber enemyPower = new BigNumber();
    /// <summary>
    /// 偏移像素
    /// </summary>
    Vector3 offsetPos = new Vector3(2.5f,0,0);
    /// <summary>
    /// The child paths are fixed and resolved once. The root starts inactive, so Show is what first
    /// makes it visible.
    /// </summary>
    public FightUI(GameObject _go)
    {
        go = _go;
        panel = Util.GetChildControl<Transform>(go, "panel");

        imgEnemyFill = Util.GetChildControl<Image>(go, "panel/enemy/imgFill");
        txtEnemyPower = Util.GetChildControl<Text>(go, "panel/enemy/txtPower");
        imgOurFill = Util.GetChildControl<Image>(go, "panel/our/imgFill");
        txtOurPower = Util.GetChildControl<Text>(go, "panel/our/txtPower");
        go.SetActive(false);
    }

    /// <summary>
    /// 设置战力
    /// </summary>
    /// <param name="_our"></param>
    /// <param name="_enemy"></param>
    public void SetPower(BigNumber _our, BigNumber _enemy)
    {
        // The stored totals are the base of every PowerProgress calculation, so this must run
        // before progress updates. Calling PowerProgress(1, 1) draws both bars full with their
        // full totals.
        ourPower.SetNumber(_our);
        enemyPower.SetNumber(_enemy);
        this.PowerProgress(1, 1);
    }

    /// <summary>
    /// 显示 战斗UI
    /// </summary>
    public void Show(Vector3 _pos)
    {
        // A Show that arrives during the grow or shrink tween is dropped, including its new
        // position.
        if (tweener != null) return;
        go.transform.position = _pos+ offsetPos;
        go.SetActive(true);

        panel.localScale = Vector3.zero;
        // The panel grows from zero to 110% over animaTime, then settles to full size in 0.1s. The
        // busy flag clears only after the second step.
        tweener = panel.DOScale(showScale * 1.1f, this.animaTime).OnComplete(() =>
        {
            tweener = panel.DOScale(showScale,0.1f).OnComplete(() =>
            {
                tweener = null;
            });
        });
    }

 

    /// <summary>
    /// 关闭战斗
    /// </summary>
    public void Hide()
    {
        // Hide does nothing while any tween runs or when the bar is already hidden.
        if (tweener != null || go.activeSelf == false) return;
        // The scale is forced to full size first, so the shrink always starts from full size even
        // after an interrupted grow.
        panel.localScale = showScale;
        tweener = panel.DOScale(Vector3.zero, this.animaTime).OnComplete(() =>
        {
            tweener = null;
            go.SetActive(false);
        });
    }

    /// <summary>
    /// 刷新 战力进度
    /// </summary>
    public void PowerProgress(float _our, float _enemy)
    {
        // The stronger side loses the same absolute amount the weaker side loses. Example: our
        // 100, enemy 40, _enemy 0.5 gives an enemy fill of 0.5 (text 20), a ratio of 0.4, our fill
        // 1 - 0.4 + 0.2 = 0.8 and our text 100 - 40 + 20 = 80. In this branch only _enemy is read.
        if (ourPower >= enemyPower)
        {
            imgEnemyFill.fillAmount = _enemy;
            txtEnemyPower.text = (enemyPower * _enemy).To3LengthString();

            float beilv = (float)(enemyPower / ourPower).ToDouble();
            imgOurFill.fillAmount = 1 - beilv + _enemy * beilv;
            
            txtOurPower.text = (ourPower - enemyPower + enemyPower * _enemy).To3LengthString();
        }
        else
        {
            // This mirrors the branch above when the enemy is stronger, so only _our drives both
            // bars.
            imgOurFill.fillAmount = _our;
            txtOurPower.text = (ourPower * _our).To3LengthString();

            float beilv = (float)(ourPower / enemyPower).ToDouble();
            imgEnemyFill.fillAmount = 1 - beilv + _our * beilv;
            txtEnemyPower.text = (enemyPower - ourPower + ourPower * _our).To3LengthString();
        }
    }

    public void Reset()
    {
        // DOTween's Kill does not run OnComplete by default, so the flag is cleared here by hand.
        // Otherwise every later Show and Hide would stay blocked.
        if (tweener != null)
        {
            tweener.Kill();
            tweener = null;
        }
        go.SetActive(false);
    }

}
