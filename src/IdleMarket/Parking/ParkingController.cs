using UnityEngine;
using Zaltanix.IdleMarket.Generators;

namespace Zaltanix.IdleMarket.Parking
{
    /// <summary>
    /// The parking lot: its slots are the zone's employees; while car spawn is enabled and a slot
    /// is free, a car comes at the parking's rate (with two people at the research's chance).
    /// </summary>
    public class ParkingController : GeneratorControllerBase
    {
        private int _occupied;
        private float _nextCar;

        public int TotalSlotsCount => Model.TotalEmployees;

        public bool HasAvailableSlot => _occupied < TotalSlotsCount;

        public float OccupancyRate => (float)_occupied / TotalSlotsCount;

        /// <summary>Customers a minute the parking brings.</summary>
        public double GetProduction()
        {
            return Model.ClientsPerMinute;
        }

        public void TakeSlot()
        {
            _occupied++;
        }

        public void FreeSlot()
        {
            _occupied = Mathf.Clamp(_occupied - 1, 0, int.MaxValue);
        }

        public override void Tick(float deltaTime)
        {
            if (Model == null || !Market.IsCarSpawnEnabled || !HasAvailableSlot || GetProduction() <= 0)
            {
                return;
            }
            _nextCar += deltaTime;
            if (_nextCar >= 60 / GetProduction())
            {
                _nextCar = 0;
                bool twoPeople = Random.Range(0f, 1f) < Model.market.research.probabilityTwoPeopleInside;
                Market.CreateNormalCarWithPeople(twoPeople ? 2 : 1);
            }
        }

        protected override void OnTapped()
        {
            Ui.ShowParkingMenu(this);
        }

        public override void Reset()
        {
            _occupied = 0;
            _nextCar = 0;
            base.Reset();
        }
    }
}
