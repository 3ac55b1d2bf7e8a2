/*
 * Shows the market model's elapsed time in a UI label, refreshing it on every server-time second
 * event received through the message bus.
 */
namespace Zaltanix.IdleMarket.Utils
{
    using System;
    using zaltanix.coreserver.controllers;
    using Core.Game.Utils.ExtensionMethods;
    using IdleMarket.Gameplay;
    using Market;
    using Messaging;
    using TMPro;
    using UI;
    using UnityEngine;
    using Zenject;

    public class Timer : DisplayerBase<MarketModel>
    {
        [SerializeField] private TextMeshProUGUI _label;
        [Inject] protected IMessageBus MessageBus { get;  private set; }

        protected override void SubscribeToEventsInternal()
        {
            MessageBus.Subscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsedEvent);
        }

        protected override void UnSubscribeToEventsInternal()
        {
            MessageBus.UnSubscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsedEvent);
        }

        /// <summary>
        /// Showing a model draws nothing by itself; the label changes only in Refresh, which runs
        /// on each tick.
        /// </summary>
        protected override void ShowInternal(MarketModel element)
        {
            
        }

        public override void Refresh()
        {
            // Reads the model field from the base class, which must hold a model before the first
            // tick arrives.
            _label.text = model.elapsedTime.ToShortReadableTime();
        }
        
        private void OnSecondElapsedEvent(IMessageBusEvent eventData)
        {
            Refresh();
        }
    }
}
