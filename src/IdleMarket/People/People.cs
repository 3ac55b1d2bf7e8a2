/*
 * Customers as plain objects: PeopleSystem creates each one under the next id, keeps them in a
 * dictionary, ticks them, and answers the market's calls by id. For an id it no longer holds it
 * does nothing or returns zero. A PeopleController walks in a straight line from its position to a
 * target, over the time GetWalkTime gives, and on arrival runs one callback that starts the next
 * leg: car to exit point and EnterMarket, then a waiting spot, then either the waiting-zone queue
 * or a checkout spot and its queue, and finally the exit and ExitMarket. The VIP subclass skips
 * the walk in and the counter, and on exit also removes itself from the VIP system.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Zenject;
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.PathFinding;
using Zaltanix.IdleMarket.VIP;

namespace Zaltanix.IdleMarket.People
{
    /// <summary>
    /// Per-customer data; for a normal customer CreateNormalClient sets only id, and the other
    /// fields keep their defaults.
    /// </summary>
    public class PeopleModel
    {
        /// <summary>
        /// How a VIP is paid; PeopleVIPView labels only Money as "VIP $", and both other values as
        /// "VIP gems".
        /// </summary>
        public enum RewardType
        {
            Money,
            Gems,
            MoneyFromMissingGems,
        }

        public int id;
        public bool isVIP;
        public RewardType reward;
        public float rewardVIPMoneyMultiplier;
        public double accumulatedCash;
        public int rewardVIPGems;
    }

    /// <summary>
    /// One customer: walks (taking the time its path needs at the people's speed), remembers the
    /// shops visited as bits, carries the value of what it bought, and goes from the car to the
    /// waiting zone, the shops, a checkout and back out.
    /// </summary>
    public class PeopleController
    {
        protected readonly MarketSystem Market;
        protected readonly PeopleSystem People;
        protected readonly PeopleModel Model;
        /// <summary>
        /// Bit set of shops visited; each zone's bitId is OR-ed in, so visiting zones with bits 1
        /// and 4 leaves 5.
        /// </summary>
        private int _visited;
        private Vector3 _from;
        private Vector3 _to;
        /// <summary>
        /// Seconds the current leg takes; zero or less makes the next Tick arrive at once.
        /// </summary>
        private float _walkTime;
        private float _walked;
        /// <summary>
        /// Null means not walking, and Tick then leaves the position alone.
        /// </summary>
        private Action _onArrived;

        public PeopleController(MarketSystem market, PeopleModel model, PeopleSystem peopleSystem)
        {
            Market = market;
            Model = model;
            People = peopleSystem;
        }

        public CarController Car { get; set; }

        public double Value { get; private set; }

        public Vector3 Position { get; private set; }

        public int GetId()
        {
            return Model.id;
        }

        public PeopleModel GetModel()
        {
            return Model;
        }

        /// <summary>
        /// True if any bit of zoneBitId is set in the mask: with _visited 5, zone bit 4 counts as
        /// visited and zone bit 2 does not.
        /// </summary>
        public bool HasVisited(int zoneBitId)
        {
            return (_visited & zoneBitId) != 0;
        }

        public void MarkHasVisited(int zoneBitId)
        {
            _visited |= zoneBitId;
        }

        public void AddValue(double value)
        {
            Value += value;
        }

        public void Pay()
        {
            // Only the carried value is cleared here.
            Value = 0;
        }

        /// <summary>Out of the parked car, on the way into the market.</summary>
        public virtual void EnterParking()
        {
            // Counted before the walk starts; the VIP override skips this.
            Market.GetModel().InParkingCounter++;
            // Starts at the car when there is one, otherwise where it already stands; TeleportTo
            // also drops any leg in progress.
            TeleportTo(Car != null ? Car.transform.position : Position);
            // EnterMarket is reported only on the Tick that completes the walk to the exit point.
            GoTo(Market.GetExitTransform().position, () => Market.EnterMarket(GetId()));
        }

        /// <summary>To a waiting spot; there it waits for a shop it has not visited, or heads for the checkouts.</summary>
        public void GoToWaitZone()
        {
            GoTo(Market.GetRandomWaitingPosition(), ArriveAtWaitZone);
        }

        public void TeleportToWaitZone()
        {
            // Skips the walk but still decides between queue and checkout at once, the same as
            // arriving on foot.
            TeleportTo(Market.GetRandomWaitingPosition());
            ArriveAtWaitZone();
        }

        private void ArriveAtWaitZone()
        {
            // A shop counts only if built and not yet visited; with no such shop, including when
            // there are no zones at all, the customer heads for the checkouts.
            bool shopLeft = Market.GetModel().zones.Values.Any(z => z.isShop && z.IsBuilt && !HasVisited(z.bitId));
            if (shopLeft)
            {
                Market.AddToWaitingZoneQueue(GetId());
            }
            else
            {
                // Two steps: first a checkout waiting spot, and the checkout queue is joined only
                // on arriving there.
                GoTo(Market.GetRandomCheckoutWaitingPosition(), () => Market.AddToCheckoutQueue(GetId()));
            }
        }

        public virtual void GoToExit()
        {
            GoTo(Market.GetExitTransform().position, OnExited);
        }

        protected virtual void OnExited()
        {
            Market.ExitMarket(GetId());
        }

        public void GoTo(Vector3 target, Action onArrived)
        {
            // Starts a new leg from the current position, replacing any leg in progress without
            // running its callback.
            _from = Position;
            _to = target;
            _walked = 0;
            // Computed once per leg, so a speed multiplier changed mid-walk affects only later
            // legs.
            _walkTime = People.GetWalkTime(_from, _to);
            // A null callback becomes a no-op so the walk still runs, since a null _onArrived
            // stops Tick from moving.
            _onArrived = onArrived ?? (() => { });
        }

        /// <summary>Puts it there at once, dropping the walk it was on.</summary>
        public void TeleportTo(Vector3 position)
        {
            Position = position;
            _onArrived = null;
        }

        public void Tick(float deltaTime)
        {
            if (_onArrived == null)
            {
                return;
            }
            // Linear by elapsed time: with a 4 s leg and 1 s frames, t goes 0.25, 0.5, 0.75, 1,
            // and the callback runs on the fourth frame.
            _walked += deltaTime;
            // A leg of zero or negative time jumps to the target on the first Tick.
            float t = _walkTime <= 0 ? 1 : Math.Min(1, _walked / _walkTime);
            Position = _from + (_to - _from) * t;
            if (t >= 1)
            {
                Action arrived = _onArrived;
                // Cleared before the call, so a callback that calls GoTo or TeleportTo sets the
                // next leg and does not have it wiped afterward.
                _onArrived = null;
                arrived();
            }
        }
    }

    /// <summary>A VIP customer: waits by its car for the player, and is taken off by the VIP system.</summary>
    public class PeopleVIPController : PeopleController
    {
        private readonly VIPSystem _vipSystem;

        public PeopleVIPController(MarketSystem market, PeopleModel model, PeopleVIPView view, PeopleSystem peopleSystem, VIPSystem vipSystem)
            : base(market, model, peopleSystem)
        {
            this.view = view;
            _vipSystem = vipSystem;
        }

        public PeopleVIPView view { get; }

        public void Initialize()
        {
            view.Show(Model);
        }

        public override void EnterParking()
        {
            // The VIP and its view are placed at the car and stay there: TeleportTo clears the
            // callback, so Tick does not move it and no EnterMarket is reported here.
            TeleportTo(Car != null ? Car.transform.position : Position);
            view.transform.position = Position;
        }

        protected override void OnExited()
        {
            // Leaves the market through the base path first, then the VIP system drops it by id.
            base.OnExited();
            _vipSystem.RemovePerson(GetId());
        }
    }

    public class PeopleVIPView : MonoBehaviour
    {
        [SerializeField] private TextMeshPro _label;

        /// <summary>
        /// One unit above the view object's position.
        /// </summary>
        public Vector3 VisualWorldPosition => transform.position + Vector3.up;

        public void Show(PeopleModel model)
        {
            _label.text = model.reward == PeopleModel.RewardType.Money ? "VIP $" : "VIP gems";
        }
    }

    /// <summary>Every customer in the market, by id: creates them, moves them, answers for them.</summary>
    public class PeopleSystem
    {
        [Inject] private MarketSystem _market;
        [Inject] private MarketGameStaticModel _data;
        [Inject] private PathFindingSystem _pathFinding;
        [Inject] private DiContainer _container;

        /// <summary>
        /// Live customers by id; a customer leaves only through ExitMarket or Clear.
        /// </summary>
        private readonly Dictionary<int, PeopleController> _people = new Dictionary<int, PeopleController>();
        /// <summary>
        /// Shared by normal and VIP customers, so their ids never collide; Clear does not reset it,
        /// so ids keep rising.
        /// </summary>
        private int _nextId = 1;

        /// <summary>
        /// Counts every customer held, whatever stage it is at.
        /// </summary>
        public int PeoplePurchasingCount => _people.Count;

        public PeopleController GetControllerFor(int id)
        {
            return _people.TryGetValue(id, out PeopleController people) ? people : null;
        }

        public double GetValueFor(int id)
        {
            // Zero for an id no longer held, as after ExitMarket.
            return GetControllerFor(id)?.Value ?? 0;
        }

        public Vector3 GetWorldPosition(int id)
        {
            return GetControllerFor(id)?.Position ?? Vector3.zero;
        }

        public void SetInWaitingZone(int id)
        {
            GetControllerFor(id)?.GoToWaitZone();
        }

        public void PayInCheckout(int id)
        {
            GetControllerFor(id)?.Pay();
        }

        public void GoToExit(int id)
        {
            GetControllerFor(id)?.GoToExit();
        }

        /// <summary>Back in its car: out of the market, and the car may leave.</summary>
        public void ExitMarket(int id)
        {
            // Looked up before removal so its car can still be told afterward; for an unknown id
            // the removal does nothing, the market is still told, and no car is notified.
            PeopleController people = GetControllerFor(id);
            _people.Remove(id);
            _market.RemovePeople(id);
            people?.Car?.OnPersonReturned();
        }

        public PeopleController CreateNormalClient()
        {
            var people = new PeopleController(_market, new PeopleModel { id = _nextId++ }, this);
            _people.Add(people.GetId(), people);
            return people;
        }

        public PeopleController CreateVIPClient()
        {
            // VIPSystem is resolved from the container at each call, and it builds the controller
            // under the id given here.
            PeopleVIPController people = _container.Resolve<VIPSystem>().CreatePerson(_nextId++);
            _people.Add(people.GetId(), people);
            return people;
        }

        public void AddValueTo(int id, double value)
        {
            GetControllerFor(id)?.AddValue(value);
        }

        public void ForceExitWaiting(int id)
        {
            _market.RemoveFromWaitingZone(id);
            GoToExit(id);
        }

        public float GetWalkTime(Vector3 from, Vector3 to)
        {
            // Seconds = hub path length / (base speed × research multiplier): a 10-unit path at
            // speed 2 with multiplier 1.25 takes 4 s.
            return _pathFinding.GetDistance(from, to) / (_data.people_speed * _market.GetModel().research.peopleSpeedMultiplier);
        }

        public void Tick(float deltaTime)
        {
            // Walks a copy, because an arrival callback can add or remove customers (ExitMarket,
            // the Create methods), which would break enumeration of the dictionary itself.
            foreach (PeopleController people in _people.Values.ToList())
            {
                people.Tick(deltaTime);
            }
        }

        public void Clear()
        {
            // Drops every customer without running callbacks or notifying cars; ids continue from
            // the current counter.
            _people.Clear();
        }
    }
}
