/*
 * Pairs a preview sprite with a value range set by an inspector slider, and exposes the two ends
 * of that range as whole numbers.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Zaltanix.IdleMarket.UI.Utils
{
    [Serializable]
    public struct StatDynamicVisuals
    {
        [PreviewField]
        public Sprite Image;
        [SerializeField]
        [MinMaxSlider(0,99,true)]
        Vector2 MinMaxValues;
        /// <summary>
        /// Floors rather than rounds, so a slider end of 4.9 gives 4.
        /// </summary>
        [HideInInspector]
        public int MinValue => Mathf.FloorToInt(this.MinMaxValues.x);
        [HideInInspector]
        public int MaxValue => Mathf.FloorToInt(this.MinMaxValues.y);
    }
}
