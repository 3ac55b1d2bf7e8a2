/*
 * Per-employee generator state: an index fixed at construction, a phase, and public timing and
 * dispatch fields read and written directly.
 */
using UnityEngine;
using Zaltanix.IdleMarket.People;

namespace Zaltanix.IdleMarket.Generators
{
    public class EmployeeModel
    {
        public int Index { get; private set; }

        public ePhase phase;
        public float nextTimeSearch;
        public bool remainingCustomersToArrive;
        public float timeToEndProduction;
        public PeopleController peopleDispatching;

        public EmployeeModel(int index)
        {
            Index = index;
        }

        public void StartSearching()
        {
            // Only the phase changes; the timers and peopleDispatching keep their old values.
            phase = ePhase.WAITING_TO_SEARCH;
        }

        public enum ePhase
        {
            /// <summary>
            /// A new model starts here because the constructor never sets phase.
            /// </summary>
            NONE,
            WAITING_TO_SEARCH,
            READY,
            WAIT_PEOPLE_TO_ARRIVE,
            PRODUCING
        }
    }
}
