/*
 * Builds DOTween sequences that place a floating money label at a world point, turn it to face the
 * main camera, move it and fade it. Show, Stay and Hide are separate phases a caller can chain,
 * while ShowAndHide runs the whole cycle in one sequence. Every sequence drives the same label, so
 * overlapping sequences act on the same transform and alpha.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Zaltanix.IdleMarket.Utils
{
    public class MoneyFeedback : MonoBehaviour
    {
        [SerializeField] private TextMeshPro _label;
        [SerializeField] private Vector3     _offset;

        /// <summary>
        /// Setup runs in a callback at the start of the sequence, so text, position and rotation
        /// are applied when it plays rather than when it is built. DOMoveY targets world height 3,
        /// not an offset, and the fade-in is inserted at time 0 so it runs alongside the move.
        /// </summary>
        public Sequence Show(double amount, Vector3 point, float duration = 0.2f)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.SetId("Gameplay");
            sequence.AppendCallback(() =>
                                    {
                                        _label.text               = amount.NumToUnitStr();
                                        _label.transform.position = point + _offset;
                                        Camera cam         = Camera.main;
                                        Vector3          direction = (_label.transform.position - cam.transform.position).normalized;
                                        _label.transform.rotation = Quaternion.LookRotation(direction);
                                    });
            sequence.Append(_label.transform.DOMoveY(3, duration).SetEase(Ease.OutBack));
            sequence.Insert(0, _label.DOFade(1, duration));

            return sequence;
        }

        /// <summary>
        /// Only keeps moving toward world height 3 at constant speed; it changes neither text nor
        /// alpha.
        /// </summary>
        public Sequence Stay(float duration = 0.2f)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.SetId("Gameplay");
            sequence.Append(_label.transform.DOMoveY(3, duration).SetEase(Ease.Linear));
            return sequence;
        }

        public Sequence Hide(float duration = 0.2f)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.SetId("Gameplay");
            sequence.Append(_label.transform.DOMoveY(3, duration));
            sequence.Insert(0, _label.DOFade(0, duration));
            return sequence;
        }

        /// <summary>
        /// With the default duration of 1, the label rises until 1.0, fades in from 0 to 0.5 and
        /// fades out from 0.5 to 0.7, so it is invisible for the last 0.3 of the move. Unlike Show,
        /// it skips turning toward the camera when there is no main camera.
        /// </summary>
        public Sequence ShowAndHide(double amount, Vector3 point, float duration = 1f)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.SetId("Gameplay");
            sequence.AppendCallback(() =>
                                    {
                                        _label.text               = amount.NumToUnitStr();
                                        _label.transform.position = point + _offset;
                                        Camera cam = Camera.main;
                                        if (cam != null)
                                        {
                                            Vector3 direction = (_label.transform.position - cam.transform.position).normalized;
                                            _label.transform.rotation = Quaternion.LookRotation(direction);
                                        }
                                    });
            sequence.Append(_label.transform.DOMoveY(3, duration));
            sequence.Insert(0, _label.DOFade(1, duration * 0.5f));
            sequence.Insert(duration * 0.5f, _label.DOFade(0, duration * 0.2f));


            return sequence;
        }
    }
}
