/*
 * Plays a countdown on each enable: after a delay tied to the fade duration, one DOTween sequence
 * shows each number from seconds down to 1, then "START", sliding the text right and back, and
 * finally calls StartRace.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class CountdownWindow : MonoBehaviour {
    /// <summary>
    /// 倒數秒數顯示文字
    /// </summary>
    public Text timerTxt;

    /// <summary>
    /// 倒數秒數，必須為大於1的正整數
    /// </summary>
    public int seconds;

    /// <summary>
    /// 倒數秒數顯示文字的起始位置
    /// </summary>
    private Vector2 originPos;

    /// <summary>
    /// 倒數秒數顯示文字的起始顏色
    /// </summary>
    private Color originColor;

    /// <summary>
    /// Saved once so that every countdown step starts from the same position and colour.
    /// </summary>
    void Awake() {
        originPos = timerTxt.rectTransform.anchoredPosition;
        originColor = timerTxt.color;
    }

    /// <summary>
    /// 打開倒數畫面的時候同時打開下一幀開始的協程
    /// </summary>
    void OnEnable() {
        StartCoroutine(this.DelayOnEnable());
    }

    /// <summary>
    /// 等待打開倒數畫面的轉場動畫完成後，開始倒數顯示的DOTween動畫
    /// </summary>
    IEnumerator DelayOnEnable() {
        yield return new WaitForSeconds(Singleton<GameController>.Instance.fadeDuration * 2.0f);
        Sequence sq = DOTween.Sequence();
        //根據倒數秒數，開始顯示倒數動畫
        for(int i = seconds; i >= 0; i--) {
            // Copy the loop variable so that each closure keeps its own number rather than the
            // shared loop variable.
            int n = i;
            sq.AppendCallback(() => {
                timerTxt.color = new Color(originColor.r, originColor.g, originColor.b, 0.0f);
                // Two yoyo loops of 0.4 s give a fade-in and fade-out lasting 0.8 s.
                timerTxt.DOFade(originColor.a, 0.4f).SetLoops(2, LoopType.Yoyo).SetUpdate(true);
                timerTxt.text = n <= 0 ? "START" : n.ToString(); 
            })
            .Append(timerTxt.rectTransform.DOAnchorPosX(originPos.x + 100.0f, 0.8f))
            .Append(timerTxt.rectTransform.DOAnchorPosX(originPos.x - 100.0f, 0.2f));
        }

        //倒數顯示完成之後開始玩家遊玩時段
        sq.AppendCallback(() => {
            // Each step takes 0.8 + 0.2 s, so with seconds = 3 this runs after four steps, about 4
            // s.
            Singleton<GameController>.Instance.StartRace();
        })
        .SetUpdate(true);
    }
}
