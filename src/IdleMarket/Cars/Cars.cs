/*
 * Moves customers' cars through a timed cycle of arriving, parking and leaving, with each drive
 * lasting car_drive_time seconds. A normal car takes a parking slot before it drives in. When it
 * parks, it hands each passenger to the market, and the last passenger to return sends it off.
 * Once gone, it frees its slot and goes back to the gameplay pool. A VIP car never touches the
 * slots: it parks at the first VIP money-path point, waits for a tap, and leaves only when
 * ExitParking is called. CarSystem gives both kinds of car their ids from one shared counter.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Zenject;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.Pool;
using Zaltanix.IdleMarket.VIP;

namespace Zaltanix.IdleMarket.Cars
{
    public class CarModel
    {
        public CarModel(int id)
        {
            this.id = id;
        }

        public int id;
        public bool isVIP;
        public List<PeopleController> peopleInside = new List<PeopleController>();
    }

    /// <summary>
    /// A customers' car: it takes a parking slot, drives in, lets its people out, and once they
    /// are all back it drives off and frees the slot.
    /// </summary>
    public class CarController : MonoBehaviour
    {
        protected enum State
        {
            Arriving,
            Parked,
            Leaving,
        }

        [SerializeField] private TextMeshPro _label;

        [Inject] protected MarketSystem Market { get; private set; }
        [Inject] protected MarketGameStaticModel Data { get; private set; }
        [Inject(Id = "gameplay")] protected GameObjectPool Pool { get; private set; }

        private State _state;
        /// <summary>
        /// Seconds left in the current Arriving or Leaving drive; Drive resets it to
        /// car_drive_time.
        /// </summary>
        private float _driveLeft;
        /// <summary>
        /// Counts the passengers back at the car and is compared with the passenger count. Init
        /// sets it to 0 so that a car reused from the pool starts counting afresh.
        /// </summary>
        private int _returned;

        public CarModel Model { get; private set; }

        public void Init(CarModel model)
        {
            Model = model;
            _returned = 0;
            _label.text = model.isVIP ? "VIP car" : "car";
        }

        public void AddPeople(PeopleController people)
        {
            Model.peopleInside.Add(people);
            people.Car = this;
        }

        public virtual void StartParking()
        {
            // The slot taken here is freed in Gone, so a normal car holds exactly one slot from
            // the moment it starts parking until it has left.
            Market.parkingController.TakeSlot();
            Drive(State.Arriving);
        }

        public void ForceParked()
        {
            Park();
        }

        public void OnPersonReturned()
        {
            // Example: with 3 passengers, the third return makes _returned 3, and 3 >= 3 starts
            // the leaving drive.
            if (++_returned >= Model.peopleInside.Count)
            {
                Drive(State.Leaving);
            }
        }

        protected void Drive(State state)
        {
            _state = state;
            _driveLeft = Data.car_drive_time;
        }

        protected virtual void Park()
        {
            _state = State.Parked;
            foreach (PeopleController people in Model.peopleInside)
            {
                Market.EnterToParking(people.GetId(), people, people.GetModel());
            }
        }

        protected virtual void Gone()
        {
            Market.parkingController.FreeSlot();
            Pool.unloadObject(gameObject);
        }

        private void Update()
        {
            // Init does not reset _state, so a car reused from the pool should get StartParking or
            // a forced park after Init. A null Model means the car is gone or not yet set up.
            if (_state == State.Parked || Model == null)
            {
                return;
            }
            _driveLeft -= Time.deltaTime;
            if (_driveLeft > 0)
            {
                return;
            }
            if (_state == State.Arriving)
            {
                Park();
            }
            else
            {
                Gone();
                // Clearing Model stops Update, so Gone runs once per trip.
                Model = null;
            }
        }
    }

    /// <summary>
    /// A VIP car: it parks in the VIP zone, without a parking slot, and waits for the player: a tap
    /// on it offers its VIP's reward.
    /// </summary>
    public class CarVIPController : CarController
    {
        public class Factory : PlaceholderFactory<CarModel, CarVIPView, CarVIPController>
        {
            /// <summary>The controller is the one on the pooled view.</summary>
            public override CarVIPController Create(CarModel model, CarVIPView view)
            {
                var car = view.GetComponent<CarVIPController>();
                car.Init(model);
                return car;
            }
        }

        [Inject] private VIPSystem _vipSystem;
        [Inject] private Zaltanix.IdleMarket.UI.UISystem _ui;

        private void OnTapped()
        {
            if (Model != null && Model.peopleInside.Count > 0)
            {
                // Only the first passenger's model is offered in the VIP popup.
                _ui.Popups.ShowVIPPopup(Model.peopleInside[0].GetModel());
            }
        }

        public override void StartParking()
        {
            // No slot is taken here, and the Gone override below frees none.
            Drive(State.Arriving);
        }

        public void ForcePark()
        {
            Park();
        }

        protected override void Park()
        {
            base.Park();
            // Passengers are handed to the market first, then the car moves. The listener is
            // removed before it is added, so parking again does not attach a second handler.
            transform.position = Market.GetVIPMoneyPathPoints()[0].position;
            var button = GetComponent<UnityEngine.UI.Button>();
            button.onClick.RemoveListener(OnTapped);
            button.onClick.AddListener(OnTapped);
        }

        public void RemovePeopleInside()
        {
            foreach (PeopleController people in Model.peopleInside)
            {
                Market.PeopleSystem.ExitMarket(people.GetId());
                _vipSystem.RemovePerson(people.GetId());
            }
            // Each passenger leaves the market and the VIP system before the list is emptied.
            Model.peopleInside.Clear();
        }

        public void ExitParking()
        {
            Drive(State.Leaving);
        }

        protected override void Gone()
        {
            // This override does not call the base Gone, so no parking slot is freed.
            _vipSystem.RemoveCar(Model.id);
            Pool.unloadObject(gameObject);
        }
    }

    public class CarVIPView : MonoBehaviour
    {
    }

    /// <summary>Takes the cars from the gameplay pool; a VIP car comes through the VIP system.</summary>
    public class CarSystem
    {
        [Inject(Id = "gameplay")] private GameObjectPool _pool;
        [Inject] private DiContainer _container;
        private readonly List<CarController> _cars = new List<CarController>();
        private int _nextId = 1;

        public CarController CreateNormalCar()
        {
            var car = _pool.Provide<CarController>(nameof(CarController));
            car.Init(new CarModel(_nextId++));
            // The pool can hand back an object that is already listed, so the check keeps one
            // entry per car.
            if (!_cars.Contains(car))
            {
                _cars.Add(car);
            }
            return car;
        }

        /// <summary>Sends every customers' car away at once (the market starts again).</summary>
        public void Clear()
        {
            foreach (CarController car in _cars)
            {
                // Only active cars are unloaded, but the list is emptied either way.
                if (car.gameObject.activeSelf)
                {
                    _pool.unloadObject(car.gameObject);
                }
            }
            _cars.Clear();
        }

        public CarVIPController CreateVipCar()
        {
            // VIPSystem is resolved from the container on every call. The id comes from the same
            // counter as normal cars, so the two kinds never share an id.
            return _container.Resolve<VIPSystem>().CreateCar(_nextId++);
        }
    }
}
