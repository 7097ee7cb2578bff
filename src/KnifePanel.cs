/*
 * Opens and closes the knife panel with a bounce on the pressed button; the panel's first child is
 * the animated body and is kept at zero scale while the panel is hidden.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class KnifePanel : MonoBehaviour
{
    /// <summary>
    /// 关闭面板的时候播放动效并关闭面板
    /// </summary>
    /// <param name="target"></param>
    public void CloseDialogPanel(Transform target)
    {
        // The button is disabled during the 0.4 s bounce so it cannot be pressed again
        // mid-animation.
        target.GetComponent<Button>().interactable = false;
        SoundManager.Instance.PlaySound(17, null);
        Sequence flip = DOTween.Sequence();
        flip.Append(target.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        flip.AppendCallback(() =>
        {
            transform.gameObject.SetActive(false);
            transform.GetChild(0).localScale = Vector3.zero;
            target.GetComponent<Button>().interactable = true;
        });
    }
    /// <summary>
    /// 打开面板
    /// </summary>
    public void OpenKnifePanel(Transform target)
    {
        SoundManager.Instance.PlaySound(17, null);
        target.GetComponent<Button>().interactable = false;
        // Zeroing child 0 before activation makes the OutBack pop start from nothing.
        transform.GetChild(0).localScale = Vector3.zero;
        Sequence flip = DOTween.Sequence();
        flip.Append(target.DOScale(1.1f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo));
        flip.AppendCallback(() =>
        {
            transform.gameObject.SetActive(true);
            transform.GetChild(0).DOScale(1, 0.3f).SetEase(Ease.OutBack);
            target.GetComponent<Button>().interactable = true;
        });

    }
    /// <summary>
    /// 点击关闭或者看完激励视频的关闭按钮调用
    /// </summary>
    public void KnifePanelClickClose()
    {
        // Immediate close with no sound or bounce, leaving child 0 at zero for the next open.
        transform.gameObject.SetActive(false);
        transform.GetChild(0).localScale = Vector3.zero;
    }
}
