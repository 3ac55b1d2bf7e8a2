/*
 * Runs each employee of a shop as a small state machine every tick. An idle employee starts
 * searching. A searching employee asks the market every half second for a customer matching this
 * shop's bitId and sends them walking over. Once the customer arrives, the employee produces for
 * TimeToProduce seconds, then dispatches: the customer is marked as visited, feedback is shown,
 * and the unit's value goes to Market.PeopleDispatched. All per-employee state lives on the
 * model's EmployeeModel entries.
 */
using UnityEngine;
using Zaltanix.IdleMarket.People;

namespace Zaltanix.IdleMarket.Generators
{
    /// <summary>
    /// A shop: each employee takes a waiting customer who has not been here, makes one unit for
    /// them once they arrive, and hands its value on.
    /// </summary>
    public class GeneratorController : GeneratorControllerBase
    {
        /// <summary>
        /// Seconds to wait before searching again when the market has no customer to give.
        /// </summary>
        private const float SEARCH_INTERVAL = 0.5f;

        public override void Tick(float deltaTime)
        {
            if (Model == null || !Model.IsBuilt)
            {
                return;
            }
            // Indexes up to TotalEmployees, so shopEmployees must already hold that many entries;
            // RefreshEmployees fills the list in Init and in BuildOrLevelUp.
            for (int i = 0; i < Model.TotalEmployees; i++)
            {
                TickEmployee(Model.shopEmployees[i], deltaTime);
            }
        }

        private void TickEmployee(EmployeeModel employee, float deltaTime)
        {
            switch (employee.phase)
            {
                case EmployeeModel.ePhase.NONE:
                    employee.StartSearching();
                    break;
                case EmployeeModel.ePhase.WAITING_TO_SEARCH:
                    employee.nextTimeSearch -= deltaTime;
                    if (employee.nextTimeSearch > 0)
                    {
                        break;
                    }
                    // The market chooses the customer by this shop's bitId, the same bit that
                    // Dispatch marks on the customer.
                    PeopleController customer = Market.GetCustomer(Model.bitId);
                    if (customer == null)
                    {
                        employee.nextTimeSearch = SEARCH_INTERVAL;
                        break;
                    }
                    employee.peopleDispatching = customer;
                    employee.remainingCustomersToArrive = true;
                    employee.phase = EmployeeModel.ePhase.WAIT_PEOPLE_TO_ARRIVE;
                    // The WAIT_PEOPLE_TO_ARRIVE phase has no case in the switch, so the employee
                    // does nothing until this arrival callback moves it on to producing.
                    customer.GoTo(transform.position, () => OnCustomerArrived(employee));
                    break;
                case EmployeeModel.ePhase.PRODUCING:
                    employee.timeToEndProduction -= deltaTime;
                    // The overshoot is not carried over: each unit restarts from the full
                    // TimeToProduce when the next customer arrives.
                    if (employee.timeToEndProduction <= 0)
                    {
                        Dispatch(employee);
                    }
                    break;
            }
        }

        private void OnCustomerArrived(EmployeeModel employee)
        {
            employee.remainingCustomersToArrive = false;
            employee.phase = EmployeeModel.ePhase.PRODUCING;
            employee.timeToEndProduction = (float)Model.TimeToProduce;
        }

        /// <summary>The unit is done: its value goes with the customer, who walks back to wait.</summary>
        private void Dispatch(EmployeeModel employee)
        {
            PeopleController customer = employee.peopleDispatching;
            // The employee is freed and sent back to searching before the null check, so it
            // resumes even if it held no customer. Setting nextTimeSearch to 0 makes the next
            // search happen on the next tick without waiting an interval.
            employee.peopleDispatching = null;
            employee.StartSearching();
            employee.nextTimeSearch = 0;
            if (customer == null)
            {
                return;
            }
            customer.MarkHasVisited(Model.bitId);
            Market.VisualFeedback.ShowProductFeedback(Model.ProductIconName, transform.position, customer.Position);
            Market.PeopleDispatched(customer.GetId(), Model.GetCurrentProduction());
        }

        /// <summary>A customer placed at a busy employee (offline population): served when the unit ends.</summary>
        public void SetPeopleOnEmployee(EmployeeModel employee, PeopleController people)
        {
            employee.peopleDispatching = people;
            // timeToEndProduction is left as it was, so the customer is served when the employee's
            // current countdown ends.
            employee.phase = EmployeeModel.ePhase.PRODUCING;
            people.TeleportTo(transform.position);
        }

        public override void Reset()
        {
            if (Model != null)
            {
                foreach (EmployeeModel employee in Model.shopEmployees)
                {
                    // Customers an employee was holding are dropped here without being dispatched.
                    employee.peopleDispatching = null;
                    employee.StartSearching();
                }
            }
            base.Reset();
        }
    }
}
