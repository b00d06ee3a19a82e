/*
 * Shows the end screen. It fills both counters from LoveController, fades the background to 0.8
 * alpha over 1 s, pops the panel in after 0.5 s, then pops each extra element in 0.15 s after the
 * one before. BackToMenu and Retry load another scene.
 */
using DG.Tweening;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;

public class GameOverView : com.RalleVel.Singleton<GameOverView>
{
    [SerializeField] RectTransform _gameOverContainer;
    [SerializeField] Image _backgroundImage;
    [SerializeField] RectTransform _gameOverPanel;
    [SerializeField] RectTransform[] _uiApparitionElements;
    [SerializeField] Text _shiningHearthText;
    [SerializeField] Text _brokenHearthText;

    public void Show()
    {
        _shiningHearthText.text = $"x{com.RalleVel.Singleton<LoveController>.Instance.CountGoodConnections}";
        _brokenHearthText.text = $"x{com.RalleVel.Singleton<LoveController>.Instance.CountBadConnections}";
        // Everything starts at zero scale so the pops grow from nothing.
        _gameOverPanel.localScale = new Vector3(0f, 0f, 1f);
        for (int i = 0; i < _uiApparitionElements.Length; i++)
        {
            _uiApparitionElements[i].localScale = new Vector3(0f, 0f, 1f);
        }

        _gameOverContainer.gameObject.SetActive(true);
        _backgroundImage.DOFade(0.8f, 1f).SetEase(Ease.InOutQuad);
        Timing.CallDelayed(0.5f, () =>
        {
            _gameOverPanel.DOScale(1f, 0.25f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                for (int i = 0; i < _uiApparitionElements.Length; i++)
                {
                    // Copied on each pass because the lambda runs later; with three elements, they
                    // start 0, 0.15 and 0.3 s after the panel lands.
                    RectTransform element = _uiApparitionElements[i];

                    Timing.CallDelayed(i * 0.15f, () => { element.DOScale(1f, 0.3f).SetEase(Ease.OutBack); });
                }
            });
        });
    }

    public void BackToMenu()
    {
        // Stops every pending MEC delayed call, such as the kill and spawn timers, before the
        // scene changes.
        Timing.KillAllCoroutines();
        com.RalleVel.GlobalSingleton<com.RalleVel.ScenesManager>.Instance.LoadScene(com.RalleVel.ScenesManager.Scene.MenuScene);
    }

    public void Retry()
    {
        Timing.KillAllCoroutines();
        com.RalleVel.GlobalSingleton<com.RalleVel.ScenesManager>.Instance.LoadScene(com.RalleVel.ScenesManager.Scene.GameScene);
    }

    public void Hide()
    {
        _brokenHearthText.text = $"x{com.RalleVel.Singleton<LoveController>.Instance.CountBadConnections}";
        _gameOverContainer.gameObject.SetActive(false);
    }
}
