/*
 * Moves customers from the market's shared checkout queue into this checkout's own queue while the
 * checkout is built and has room, and walks each one to a spot in line. The front customer is
 * served only after reaching their spot, and then only once a full TimeToProduce has built up; the
 * served id goes to Market.Checkout. CheckoutSystem holds the checkout zones and adds up how many
 * customers a minute they serve.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.People;

namespace Zaltanix.IdleMarket.Checkout
{
    /// <summary>
    /// A checkout: takes customers from the market's checkout queue while its own queue has room,
    /// and serves them in order, one every TimeToProduce seconds once they have arrived.
    /// </summary>
    public class CheckoutController : GeneratorControllerBase
    {
        [Inject] private MarketGameStaticModel _data;
        /// <summary>
        /// Holds the ids that have finished walking to their spot. Service waits for the front id
        /// to be in this set, so a later customer who arrives first is still served after the one
        /// ahead.
        /// </summary>
        private readonly HashSet<int> _arrived = new HashSet<int>();
        private float _serving;

        public bool CanPlaceNew()
        {
            return Model.IsBuilt && Model.queueCheckout.Count < _data.checkout_queue_size;
        }

        public void SetPeopleOnQueue(PeopleController people)
        {
            int id = people.GetId();
            Model.queueCheckout.Add(id);
            // Spots are spaced by queue length: the third customer in line stands 3 units forward
            // of the checkout.
            Vector3 spot = transform.position + Vector3.forward * Model.queueCheckout.Count;
            people.GoTo(spot, () => _arrived.Add(id));
        }

        public override void Tick(float deltaTime)
        {
            if (Model == null || !Model.IsBuilt)
            {
                return;
            }
            // The loop stops when the market's queue reports a negative id (empty) or this queue
            // is full. An id that has no controller is still removed from the market's queue, so
            // it is not tried again.
            for (int next = Market.GetNextCheckoutInQueue(); next >= 0 && CanPlaceNew(); next = Market.GetNextCheckoutInQueue())
            {
                Market.RemoveFirstCheckoutQueue();
                PeopleController people = Market.PeopleSystem.GetControllerFor(next);
                if (people != null)
                {
                    SetPeopleOnQueue(people);
                }
            }
            if (Model.queueCheckout.Count == 0 || !_arrived.Contains(Model.queueCheckout[0]))
            {
                return;
            }
            _serving += deltaTime;
            // Example: with TimeToProduce 2 s and 0.5 s ticks, the fourth tick serves a customer.
            // The timer is set to 0 rather than reduced, so any overshoot is dropped.
            if (_serving >= Model.TimeToProduce)
            {
                _serving = 0;
                int id = Model.queueCheckout[0];
                Model.queueCheckout.RemoveAt(0);
                _arrived.Remove(id);
                Market.Checkout(id);
            }
        }

        protected override void OnTapped()
        {
            Ui.ShowCashiersMenu();
        }

        public override void Reset()
        {
            // Model can be null for a checkout that was never initialised.
            Model?.queueCheckout.Clear();
            _arrived.Clear();
            _serving = 0;
            base.Reset();
        }
    }

    /// <summary>The checkouts of the market.</summary>
    public class CheckoutSystem
    {
        private readonly List<GeneratorControllerBase> _checkouts = new List<GeneratorControllerBase>();

        public void AddCheckout(GeneratorControllerBase checkout)
        {
            if (!_checkouts.Contains(checkout))
            {
                _checkouts.Add(checkout);
            }
        }

        /// <summary>The customers a minute all built checkouts serve; 0 with none.</summary>
        public double GetCheckoutsClientPerMin()
        {
            // Checkouts with no model are skipped, and an unbuilt one reports 0 customers a
            // minute.
            return _checkouts.Where(c => c.Model != null).Sum(c => (double)c.Model.ClientsPerMinute);
        }
    }
}
