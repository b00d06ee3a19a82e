/*
 * Plays a one-shot break effect on start: the object rises 0.5 units and grows to scale 1.5 while
 * its halves slide to local x of ±0.1 and tilt ±15 degrees, all over _duration, then it destroys
 * itself when the scale tween ends.
 */
using DG.Tweening;
using MovementEffects;
using UnityEngine;

public class BrokenHearth : MonoBehaviour
{
    [SerializeField] SpriteRenderer _leftSide;
    [SerializeField] SpriteRenderer _rightSide;
    [SerializeField] float _duration = 0.7f;

    void Start()
    {
        transform.DOMoveY(transform.position.y + 0.5f, _duration);
        _leftSide.transform.DOLocalMoveX(-0.1f, _duration).SetEase(Ease.OutExpo);
        _rightSide.transform.DOLocalMoveX(0.1f, _duration).SetEase(Ease.OutExpo);
        _leftSide.transform.DOLocalRotate(new Vector3(0f, 0f, 15f), _duration, RotateMode.Fast);
        _rightSide.transform.DOLocalRotate(new Vector3(0f, 0f, -15f), _duration, RotateMode.Fast);
        Tweener scaleTween = transform.DOScale(1.5f, _duration);
        scaleTween.OnComplete(()=> 
        {
            if (this != null)
            {
                Destroy(gameObject);
            }
        });
    }
}
