/*
 * Fills one quest row from the quest looked up by ID. It shows the reward icon and amount, the
 * description, the progress text and the slider, and it switches between a go-to button and a
 * collect image depending on whether progress has reached 1. The claim button does one of three
 * things: it sends the player to the screen where the quest can be advanced, shows a label popup
 * while CanReceive is false, or opens the receive popup for the quest. Sending the player to a
 * screen reads the quest's parameter string: prefix checks pick a family handler, exact matches
 * pick a single menu, and the current menu is then hidden. SetQuestID must run before the claim
 * button or the show and hide animations are used, because it supplies the model and canvas groups
 * they read.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Quests;
using Zaltanix.Core.Game.Base.Model.Quests;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using DG.Tweening;
using TMPro;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.UI.OfficeManager;
using Zaltanix.IdleMarket.Tutorial;
using Zaltanix.IdleMarket.Utils;

namespace Zaltanix.IdleMarket.UI.Widgets
{
    /// <summary>
    /// Overrides MarketMenu's animated show and hide hooks and its event subscription hooks for a
    /// single quest row.
    /// </summary>
    public class QuestItemWidget : MarketMenu
    {
        [Inject] private QuestController _questController;
        [Inject] private IAssetProvider _assetProvider;
        [Inject] private MarketSystem _marketSystem;
        [Inject] private UISystem _uiSystem;
        
        [SerializeField] private MarketButton _claimButton;
        [SerializeField] public Button _deleteQuesButton;
        [SerializeField] private Image _getImage;
        [SerializeField] private Image _goComplete;
        [SerializeField] private Image _questRewardIcon;
        [SerializeField] private Image _questIcon;
        [SerializeField] private TextMeshProUGUI _questDesc;
        [SerializeField] private TextMeshProUGUI _questProgressLabel;
        [SerializeField] private TextMeshProUGUI _questRewardLabel;
        [SerializeField] private Slider _progressSlider;

        /// <summary>
        /// Quest resolved in SetQuestID and null until then; the claim and routing methods read it.
        /// </summary>
        private Quest _questModel;
        private QuestsMenu _questsMenu;
        /// <summary>
        /// Canvas groups passed in by the owning menu and animated together by the show and hide
        /// overrides; they are assigned only in SetQuestID, so the animations need that call first.
        /// </summary>
        private CanvasGroup _header;
        private CanvasGroup _content;
        public GameObject button;
        private bool _canReceive;
        /// <summary>
        /// Set from outside the widget; when false, a finished quest shows a label popup instead of
        /// the receive popup.
        /// </summary>
        public bool CanReceive
        {
            get => _canReceive;
            set => _canReceive = value;
        }

        /// <summary>
        /// Must run before any other member is used: it resolves the quest, fills every label and
        /// sets the slider value that OnClaimButtonClick later tests.
        /// </summary>
        public void SetQuestID(string questID, QuestsMenu questsMenu, CanvasGroup head, CanvasGroup content)
        {
            _header = head;
            _content = content;
            _questsMenu = questsMenu;

            _questModel = _questController.GetFindQuestModel(questID);

            // Only the exact id "gems" gets the gem icon; any other id, null included, falls back
            // to the money icon.
            if (_questModel.GetResourceRewardId() == "gems")
            {
                _questRewardIcon.sprite = _assetProvider.ProvideResourceByName<Sprite>("icon_gem");
            }else {
                _questRewardIcon.sprite = _assetProvider.ProvideResourceByName<Sprite>("icon_money");
            }

            var iconName = _questModel.GetQuestIconStr();
            _questIcon.sprite = _assetProvider.ProvideResourceByName<Sprite>(iconName);

            // The localized description template gets as many format arguments as the quest has
            // target values, each cast to int, so a target of 2.9 prints as 2. Counts other than 1
            // or 2 leave the description text as it was.
            int targetNum = _questModel.GetTargetValueCount();
            if (targetNum == 1)
            {
                _questDesc.text = string.Format(Language.Get(_questModel.Template.description, "QUEST"), (int)_questModel.GetTargetValueDouble());
            }
            else if (targetNum == 2)
            {
                _questDesc.text = string.Format(Language.Get(_questModel.Template.description, "QUEST"), (int)_questModel.GetTargetValueDouble(0), (int)_questModel.GetTargetValueDouble(1));
            }

            _questProgressLabel.text = _questModel.GetVisualProgress();
            // Amounts below 10000 print as plain digits, so 9999 shows as "9999"; from 10000 up
            // the NumToUnitStr extension formats them.
            if (_questModel.GetResourceRewardAmount() < 10000)
            {
                _questRewardLabel.text = _questModel.GetResourceRewardAmount().ToString();
            }
            else
            {
                _questRewardLabel.text =_questModel.GetResourceRewardAmount().NumToUnitStr();
            }
            
            // The slider doubles as the completion flag. Below 1 the go-to button and its image
            // are shown; at 1 or above the collect image replaces them. OnClaimButtonClick tests
            // the same slider value.
            _progressSlider.value = _questModel.GetProgress();
            if (_progressSlider.value < 1) {
                button.gameObject.SetActive(true);
                _getImage.gameObject.SetActive(false);
                _goComplete.gameObject.SetActive(true);
            }else {
                button.gameObject.SetActive(false);
                _getImage.gameObject.SetActive(true);
                _goComplete.gameObject.SetActive(false);
            }
            // Called last, so the claim handler is attached only after the model and slider it
            // reads have been set.
            SubscribeToEvents();
        }

        /// <summary>
        /// Only opens the cancel popup; the quest itself is not touched here.
        /// </summary>
        public void Delete()
        {
            UiSystem.Popups.ShowCancelPopup();
        }

        /// <summary>
        /// Header and content are faded together over duration seconds, which defaults to 0.2.
        /// </summary>
        protected override Sequence HideAnimatedInternal(float duration = 0.2f)
        {
            return UIAnimations.HideMenu(_header, new[] { _content }, duration);
        }

        protected override Sequence ShowAnimatedInternal(float duration = 0.2f)
        {
            return UIAnimations.ShowMenu(_header, new[] { _content }, duration);
        }

        /// <summary>
        /// Adding and removing use the same method reference so the listener can be detached again.
        /// </summary>
        protected override void SubscribeToEventsInternal()
        {
            _claimButton.onClick.AddListener(OnClaimButtonClick);
        }

        protected override void UnSubscribeToEventsInternal()
        {
            _claimButton.onClick.RemoveListener(OnClaimButtonClick);
        }

        /// <summary>
        /// Three outcomes, checked in order. An unfinished quest sends the player to where it can
        /// be advanced. A finished quest with CanReceive false gets an informational popup.
        /// Otherwise the receive popup gets both the quest and the owning menu.
        /// </summary>
        public void OnClaimButtonClick()
        {
            if (_progressSlider.value < 1) {
                OnJumpToUI();
                return;
            }
            if (!CanReceive) {
                _uiSystem.Popups.ShowLabelPopup(
                        "UI_LABEL_POPUP_TITLE",
                        "UI_QUEST_TURN_MESSAGE",
                        null);
                return;
            }
            
            if (_questModel != null)
            {
                UiSystem.Popups.ShowReceiveQuestPopup(_questModel, _questsMenu);
            }
        }

        /// <summary>
        /// Routes by the quest's parameter string, testing prefix families first and then exact
        /// names. For example, "REACHLEVEL_FRUIT" goes to OnJumpToLevelUp, while
        /// "REACHPARKING_LEVEL" does not start with "REACHLEVEL_" and so reaches the switch below.
        /// </summary>
        public void OnJumpToUI()
        {
            var task = _questModel.GetParameter();
            if (task.StartsWith("REACHLEVEL_")){
                OnJumpToLevelUp(task);
            } else if (task.StartsWith("BUILD_")) {
                OnJumpBuild(task);
            } else if (task.StartsWith("ATTENDEDCUSTOMERS_")) {
                OnJumpToAttendedCustomers(task);
            } else if (task.StartsWith("HIRE_EMPLOYEES_")) {
                OnJumpToEmployees(task);
            } else if (task.StartsWith("SALARY_PROMOTION_")) {
                OnJumpToSalaryPromotion(task);
            } else if (task.StartsWith("CASHIER_CHECKOUT") || task == "CASHIER_HIRE") {
                _uiSystem.ShowCashiersMenu();
            } else {
                switch (task)
                {
                    case "TRUCKS_COLLECTED":
                        // Moves the camera to a fixed world position through the first
                        // TutorialsController found in the scene.
                        FindObjectOfType<TutorialsController>().MoveCameraTo(new Vector3 (-555, 80, 70), 1);
                        break;
                    case "MANAAGER_OFFLINE":
                        _uiSystem.ShowGeneralManagerMenu();
                        break;
                    case "REACHPARKING_LEVEL":
                        _uiSystem.ShowParkingMenu(_marketSystem.parkingController);
                        break;
                    case "REACH_EVOLUTION":
                        _uiSystem.ShowEvolutionMenu();
                        break;
                    case "REACH_AD":
                        _uiSystem.ShowMultiplierMenu();
                        break;
                    // All these research names open the premium research menu and pass the
                    // parameter itself on.
                    case "COMPULSIVE_CLIENTS":
                    case "MANAGER_FRUIT":
                    case "MANAGER_BAKERY":
                    case "MANAGER_FISH":
                    case "MONEY_VAN_MULT":
                    case "ROBOTIC_ASSISTANCE":
                    case "MANAGER_BUTCHERY":
                    case "FAMILY_MARKETING":
                    case "LABOUR_SUBSIDY":
                    case "PROVIDER_AGREEMENT":
                    case "MARKETING_VIP":
                    case "TAX_REDUCTIONS":
                    case "I+D_FRUIT":
                    case "I+D_BAKERY":
                    case "I+D_BUTCHERY":
                        _uiSystem.ShowPremiumResearchesMenu(task);
                        break;
                    // Unrecognized names open nothing, but the current menu is still hidden below.
                    default:
                        break;
                }
            }

            // Runs for every parameter, matched or not, after the target menu has been requested.
            _uiSystem.HideCurrentMenu();
        }

        /// <summary>
        /// Every listed building parameter opens the office manager on its Buildings tab; unlisted
        /// ones do nothing.
        /// </summary>
        public void OnJumpBuild(string param) {
            switch (param) {
                case "BUILD_BAKERY":
                _uiSystem.ShowOfficeManagerMenu(OfficeManagerMenu.Tab.Buildings);
                break;
                case "BUILD_MEAT":
                _uiSystem.ShowOfficeManagerMenu(OfficeManagerMenu.Tab.Buildings);
                break;
                case "BUILD_FISH":
                _uiSystem.ShowOfficeManagerMenu(OfficeManagerMenu.Tab.Buildings);
                break;
                case "BUILD_CLOTHING":
                _uiSystem.ShowOfficeManagerMenu(OfficeManagerMenu.Tab.Buildings);
                break;
                case "BUILD_FRAGANCE":
                _uiSystem.ShowOfficeManagerMenu(OfficeManagerMenu.Tab.Buildings);
                break;
                case "BUILD_ELECTRONICS":
                _uiSystem.ShowOfficeManagerMenu(OfficeManagerMenu.Tab.Buildings);
                break;
                case "BUILD_SMARTPHONE":
                _uiSystem.ShowOfficeManagerMenu(OfficeManagerMenu.Tab.Buildings);
                break;
                case "BUILD_JEWEL":
                _uiSystem.ShowOfficeManagerMenu(OfficeManagerMenu.Tab.Buildings);
                break;
                case "BUILD_CARS":
                _uiSystem.ShowOfficeManagerMenu(OfficeManagerMenu.Tab.Buildings);
                break;
                case "BUILD_HOUSE":
                _uiSystem.ShowOfficeManagerMenu(OfficeManagerMenu.Tab.Buildings);
                break;
                default:
                break;
            }
        }

        /// <summary>
        /// Maps each "REACHLEVEL_" parameter to the selling point menu of the generator whose id is
        /// the suffix, so "REACHLEVEL_CARS" looks up "CARS". "REACHLEVEL_PARKING" opens the parking
        /// menu instead, and unlisted parameters open nothing.
        /// </summary>
        public void OnJumpToLevelUp(string param)
        {
            switch (param){
            case "REACHLEVEL_PARKING":
                _uiSystem.ShowParkingMenu(_marketSystem.parkingController);
                 break;
            case "REACHLEVEL_FRUIT":
                 var fruit = _marketSystem.GetGeneratorModel("FRUIT");
                 _uiSystem.ShowSellingPointMenu(fruit);
                 break;   
            case "REACHLEVEL_BAKERY":
                 var bakery = _marketSystem.GetGeneratorModel("BAKERY");
                 _uiSystem.ShowSellingPointMenu(bakery);
                 break;   
            case "REACHLEVEL_MEAT":
                 var meat = _marketSystem.GetGeneratorModel("MEAT");
                 _uiSystem.ShowSellingPointMenu(meat);
                 break;   
            case "REACHLEVEL_FISH":
                 var fish = _marketSystem.GetGeneratorModel("FISH");
                 _uiSystem.ShowSellingPointMenu(fish);
                 break;   
            case "REACHLEVEL_CLOTHING":
                 var clothing = _marketSystem.GetGeneratorModel("CLOTHING");
                 _uiSystem.ShowSellingPointMenu(clothing);
                 break;   
            case "REACHLEVEL_FRAGANCE":
                 var fragance = _marketSystem.GetGeneratorModel("FRAGANCE");
                 _uiSystem.ShowSellingPointMenu(fragance);
                 break;   
            case "REACHLEVEL_ELECTRONICS":
                 var electronics = _marketSystem.GetGeneratorModel("ELECTRONICS");
                 _uiSystem.ShowSellingPointMenu(electronics);
                 break;   
            case "REACHLEVEL_SMARTPHONE":
                 var smartphone = _marketSystem.GetGeneratorModel("SMARTPHONE");
                 _uiSystem.ShowSellingPointMenu(smartphone);
                 break;   
            case "REACHLEVEL_JEWEL":
                 var jewel = _marketSystem.GetGeneratorModel("JEWEL");
                 _uiSystem.ShowSellingPointMenu(jewel);
                 break;   
            case "REACHLEVEL_CARS":
                 var car = _marketSystem.GetGeneratorModel("CARS");
                 _uiSystem.ShowSellingPointMenu(car);
                 break;   
            case "REACHLEVEL_HOUSE":
                 var house = _marketSystem.GetGeneratorModel("HOUSE");
                 _uiSystem.ShowSellingPointMenu(house);
                 break;   
            default:
                 break;
            }
        }

        /// <summary>
        /// No case opens a menu, so for these parameters OnJumpToUI only hides the current menu.
        /// </summary>
        public void OnJumpToAttendedCustomers(string param)
        {
            switch (param){
            case "ATTENDEDCUSTOMERS_FRUIT":
                break;
            case "ATTENDEDCUSTOMERS_BAKERY":
                break;
            case "ATTENDEDCUSTOMERS_FISH":
                break;
            case "ATTENDEDCUSTOMERS_CLOTHING":
                break;
            case "ATTENDEDCUSTOMERS_FRAGANCE":
                break;
            }
        }

        /// <summary>
        /// Maps each "HIRE_EMPLOYEES_" suffix to a generator id and opens that generator's selling
        /// point menu, so "HIRE_EMPLOYEES_FISH" looks up "FISH". Values outside the ten listed open
        /// nothing.
        /// </summary>
        public void OnJumpToEmployees(string param)
        {
            switch (param){
            case "HIRE_EMPLOYEES_FRUIT":
                var fruit = _marketSystem.GetGeneratorModel("FRUIT");
                _uiSystem.ShowSellingPointMenu(fruit);
                break;

            case "HIRE_EMPLOYEES_BAKERY":
                var bakery = _marketSystem.GetGeneratorModel("BAKERY");
                _uiSystem.ShowSellingPointMenu(bakery);
                break;    

            case "HIRE_EMPLOYEES_MEAT":
                var meat = _marketSystem.GetGeneratorModel("MEAT");
                _uiSystem.ShowSellingPointMenu(meat);
                break;
                
            case "HIRE_EMPLOYEES_FISH":
                var fish = _marketSystem.GetGeneratorModel("FISH");
                _uiSystem.ShowSellingPointMenu(fish);
                break;    
            case "HIRE_EMPLOYEES_CLOTHING":
                var clothing = _marketSystem.GetGeneratorModel("CLOTHING");
                _uiSystem.ShowSellingPointMenu(clothing);
                break;                        

            case "HIRE_EMPLOYEES_FRAGANCE":
                var fragance = _marketSystem.GetGeneratorModel("FRAGANCE");
                _uiSystem.ShowSellingPointMenu(fragance);
                break;    
                
            case "HIRE_EMPLOYEES_ELECTRONICS":
                var electronics = _marketSystem.GetGeneratorModel("ELECTRONICS");
                _uiSystem.ShowSellingPointMenu(electronics);
                break;

            case "HIRE_EMPLOYEES_SMARTPHONE":
                var smartphone = _marketSystem.GetGeneratorModel("SMARTPHONE");
                _uiSystem.ShowSellingPointMenu(smartphone);
                break;    

            case "HIRE_EMPLOYEES_JEWEL":
                var jewel = _marketSystem.GetGeneratorModel("JEWEL");
                _uiSystem.ShowSellingPointMenu(jewel);
                break;    

            case "HIRE_EMPLOYEES_CARS":
                var car = _marketSystem.GetGeneratorModel("CARS");
                _uiSystem.ShowSellingPointMenu(car);
                break;
            }
        }

        /// <summary>
        /// Maps each "SALARY_PROMOTION_" suffix to a generator id and opens that generator's
        /// selling point menu, so "SALARY_PROMOTION_JEWEL" looks up "JEWEL". Eleven suffixes are
        /// listed, and anything else opens nothing.
        /// </summary>
        public void OnJumpToSalaryPromotion(string param)
        {
            switch (param){
            case "SALARY_PROMOTION_FRUIT":
                var fruit = _marketSystem.GetGeneratorModel("FRUIT");
                _uiSystem.ShowSellingPointMenu(fruit);
                break;

            case "SALARY_PROMOTION_BAKERY":
                var bakery = _marketSystem.GetGeneratorModel("BAKERY");
                _uiSystem.ShowSellingPointMenu(bakery);
                break;    

            case "SALARY_PROMOTION_MEAT":
                var meat = _marketSystem.GetGeneratorModel("MEAT");
                _uiSystem.ShowSellingPointMenu(meat);
                break;
                
            case "SALARY_PROMOTION_FISH":
                var fish = _marketSystem.GetGeneratorModel("FISH");
                _uiSystem.ShowSellingPointMenu(fish);
                break;    
            case "SALARY_PROMOTION_CLOTHING":
                var clothing = _marketSystem.GetGeneratorModel("CLOTHING");
                _uiSystem.ShowSellingPointMenu(clothing);
                break;                        

            case "SALARY_PROMOTION_FRAGANCE":
                var fragance = _marketSystem.GetGeneratorModel("FRAGANCE");
                _uiSystem.ShowSellingPointMenu(fragance);
                break;    
                
            case "SALARY_PROMOTION_ELECTRONICS":
                var electronics = _marketSystem.GetGeneratorModel("ELECTRONICS");
                _uiSystem.ShowSellingPointMenu(electronics);
                break;

            case "SALARY_PROMOTION_SMARTPHONE":
                var smartphone = _marketSystem.GetGeneratorModel("SMARTPHONE");
                _uiSystem.ShowSellingPointMenu(smartphone);
                break;    

            case "SALARY_PROMOTION_JEWEL":
                var jewel = _marketSystem.GetGeneratorModel("JEWEL");
                _uiSystem.ShowSellingPointMenu(jewel);
                break;    

            case "SALARY_PROMOTION_CARS":
                var car = _marketSystem.GetGeneratorModel("CARS");
                _uiSystem.ShowSellingPointMenu(car);
                break;

            case "SALARY_PROMOTION_HOUSE":
                var house = _marketSystem.GetGeneratorModel("HOUSE");
                _uiSystem.ShowSellingPointMenu(house);
                break;
            }
        }
    }

}
