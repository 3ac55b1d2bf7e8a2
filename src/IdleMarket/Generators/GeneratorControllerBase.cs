using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.Utils;

namespace Zaltanix.IdleMarket.Generators
{
    /// <summary>
    /// The scene object of one zone, taken from the gameplay pool by its prefab name and named after
    /// the zone: it is placed on the zone's anchor, shows the zone while built, runs its work each
    /// tick, and a tap on it opens its menu.
    /// </summary>
    public class GeneratorControllerBase : MonoBehaviour
    {
        [SerializeField] private GeneratorViewBase _view;

        [Inject] protected MarketSystem Market { get; private set; }
        [Inject] protected UISystem Ui { get; private set; }

        public GeneratorViewBase View => _view;

        public GeneratorModel Model { get; private set; }

        public string GetId()
        {
            return Model?.id;
        }

        public void Init(GeneratorModel model)
        {
            Model = model;
            name = model.id;
            model.RefreshEmployees();
            RefreshVisuals();
            var button = GetComponent<Button>();
            button.onClick.RemoveListener(OnTapped);
            button.onClick.AddListener(OnTapped);
        }

        protected virtual void OnTapped()
        {
            Ui.ShowSellingPointMenu(Model);
        }

        public virtual void Tick(float deltaTime)
        {
        }

        /// <summary>Shows or hides the zone as it is built; true when that changed.</summary>
        public bool RefreshVisuals()
        {
            bool changed = _view.gameObject.activeSelf != Model.IsBuilt;
            _view.gameObject.SetActive(Model.IsBuilt);
            _view.Refresh(Model);
            return changed;
        }

        public bool BuildOrLevelUp(bool updateVisuals)
        {
            Model.RefreshEmployees();
            return updateVisuals && RefreshVisuals();
        }

        public void SetPosition(Transform anchor)
        {
            transform.position = anchor.position;
        }

        /// <summary>Leaves the zone before it goes back to the pool.</summary>
        public virtual void Reset()
        {
            Model = null;
        }
    }

    /// <summary>The visual of a zone: its name, level and what it is doing, on a label.</summary>
    public class GeneratorViewBase : MonoBehaviour
    {
        [SerializeField] private TextMeshPro _label;

        public void Refresh(GeneratorModel model)
        {
            _label.text = $"{model.id} lvl {model.level} x{model.TotalEmployees}";
        }
    }
}
