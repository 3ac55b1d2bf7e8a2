/*
 * Drives the market quest chain and a separately looked-up quest, mirroring each into the
 * MarketModel's currentQuest and findQuest records, which hold the id, tracked statistic,
 * objective, start counter, progress and display text. Init must run first: it registers Quest
 * objects built from saved data and static templates into the warehouse, then resumes the stored
 * quest or advances to the next open one. Progress compares MarketSystem statistics against the
 * objective, and gain quests are measured from a baseline taken at start. Claim and DeleteCurQuest
 * go through server calls and advance on success.
 */
using System;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Scripts.Core.Game.Base.Model.Quests;
using Zaltanix.IdleMarket.Games.Metro;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.Utils;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.quests;
using zaltanix.corebase;
using FuturiPlugins.ThirdParty.Plugins.FutuReport.Logs.runtime.logs.client;
using UnityEngine;
using Zenject;
using Zaltanix.Core.Game.Base.Campaigns;

namespace Zaltanix.IdleMarket.Quests
{
    public class QuestController
    {
        /// <summary>
        /// Set by Init rather than injected; it supplies the MarketModel and every statistic used
        /// for progress.
        /// </summary>
        private MarketSystem _marketSystem;

        [Inject] private IWarehouse<Quest> _questsWarehouse;
        [Inject] private CallFactory _callFactory;

        private MarketGameDynamicModel _gameDynamicModel;
        [Inject] private IGameStaticModel _gameStaticModel;

        private MarketModel _marketModel;

        /// <summary>
        /// Multicast delegate: SetListener only adds, so a handler registered twice runs twice per
        /// completion.
        /// </summary>
        private Action _onQuestCompleted;

        /// <summary>
        /// The quest the chain is on; it is null when the stored id is unknown or when the group
        /// has no open quest left.
        /// </summary>
        private Quest _currentQuestModel;
        /// <summary>
        /// The quest last fetched by GetFindQuestModel; it is tracked apart from the chain and
        /// never advanced.
        /// </summary>
        private Quest _findQuestModel;

        public void Init(MarketSystem marketSystem, MarketGameDynamicModel marketGameDynamicModel)
        {
            _gameDynamicModel = marketGameDynamicModel;
            _marketSystem = marketSystem;
            _marketModel = _marketSystem.GetModel();

            // Quests from saved data are registered first, otherwise the Find below could miss
            // quests the warehouse has not yet seen.
            RefreshQuests();

            // Si no tenemos quest actual, avanzar a la primera disponible
            if (_marketModel.currentQuest.currentQuestId == CurrentQuestModel.NO_QUEST)
            {
                NextQuest();
                return;
            }

            // Resuming keeps the statistic, objective and start counter already stored in
            // currentQuest instead of calling StartQuest, so a gain quest keeps its original
            // baseline.
            _currentQuestModel = _questsWarehouse.Find(_marketModel.currentQuest.currentQuestId);

            // This runs before the claimed check, so a claimed quest gets progress 1 and full
            // display text before NextQuest moves on.
            UpdateQuestProgress();

            // Si la quest local ya está claimeada, avanzar
            if (_currentQuestModel != null && _currentQuestModel.IsClaimed)
            {
                NextQuest();
                return;
            }

            // Si la quest del modelo local no se encontró en el warehouse, 
            // avanzar a la siguiente quest disponible.
            if (_currentQuestModel == null &&
                _marketModel.currentQuest.currentQuestId != "QUEST_219")
            {
                NextQuest();
                return;
            }
        }

        /// <summary>
        /// Progress is not recomputed here; the last values in currentQuest are copied into the
        /// Quest's data, so callers see what UpdateQuestProgress stored.
        /// </summary>
        public Quest GetCurrentQuestModel()
        {
            if (_currentQuestModel == null) return null;

            LinkProgressFromLocalQuest(_currentQuestModel);

            return _currentQuestModel;
        }

        /// <summary>
        /// Each call restarts the find quest with its objective counted from zero. The id is
        /// expected to resolve in the warehouse, because StartFindQuest reads the result's fields
        /// directly.
        /// </summary>
        public Quest GetFindQuestModel(string id)
        {
            _findQuestModel = _questsWarehouse.Find(id);
            StartFindQuest(_findQuestModel);

            LinkProgressFromFindQuest(_findQuestModel);

            return _findQuestModel;
        }

        public void SetListener(Action onCompletedListener)
        {
            _onQuestCompleted += onCompletedListener;
        }

        /// <summary>
        /// Claims the quest id stored in the model. On the server's OK the controller advances to
        /// the next open quest before the caller's callback runs, so the callback already sees the
        /// new current quest; on a failure it stays on the quest and the cancel callback runs.
        /// </summary>
        public void Claim(Action<CallQuestsClaim> OnOk, Action<CallQuestsClaim> OnCancel)
        {
            var call = _callFactory.Create<CallQuestsClaim>();
            call.QuestGroup = "MARKET_QUESTS";
            // Sends the id held in the model; once the chain has run out, that is still the last
            // quest's id.
            call.QuestId = _marketModel.currentQuest.currentQuestId;
            call.Call(rq =>
            {
                NextQuest();
                OnOk?.Invoke((CallQuestsClaim)rq);
            },
                rq =>
                {
                    OnCancel?.Invoke((CallQuestsClaim)rq);
                });
        }

        /// <summary>
        /// Deletes the quest id stored in the model. It advances to the next quest before invoking
        /// the callback, or calls the cancel callback on a failure, as Claim does.
        /// </summary>
        public void DeleteCurQuest(Action<CallQuestsDelete> OnOk, Action<CallQuestsDelete> OnCancel)
        {
            CallQuestsDelete call = _callFactory.Create<CallQuestsDelete>();
            call.QuestGroup = "MARKET_QUESTS";
            call.QuestId = _marketModel.currentQuest.currentQuestId;
            call.Call(rq =>
            {
                NextQuest();
                OnOk?.Invoke((CallQuestsDelete)rq);
            },
                rq =>
                {
                    OnCancel?.Invoke((CallQuestsDelete)rq);
                });
        }

        /// <summary>
        /// Walks the group in stored order and starts the first quest that is neither completed nor
        /// claimed, skipping ids whose template is unknown. If none is left, the current quest
        /// becomes null while the model fields keep the last quest's values.
        /// </summary>
        public void NextQuest()
        {
            RefreshQuests();

            foreach (var id in _gameDynamicModel.GetQuestGroup("MARKET_QUESTS").quests)
            {
                var q = _questsWarehouse.Find(id);

                if (q != null && !q.IsCompleted && !q.IsClaimed)
                {
                    StartQuest(q);
                    // Updating straight after StartQuest lets a total quest whose statistic
                    // already meets its target reach progress 1 and fire the listener at once. A
                    // gain quest with a positive target cannot, since its objective sits above the
                    // current value.
                    UpdateQuestProgress();
                    return;
                }
            }

            _currentQuestModel = null;
        }

        /// <summary>
        /// Tests the statistic against objective, as UpdateQuestProgress does.
        /// </summary>
        public bool IsCurrentQuestCompleted()
        {
            if (_currentQuestModel == null) return false;

            // Unlike UpdateQuestProgress this ignores IsClaimed, so a claimed quest whose
            // statistic is below its objective reports false.
            var currentQuestModel = _marketModel.currentQuest;
            var current = _marketSystem.GetStatistic(currentQuestModel.statistic);

            return current >= currentQuestModel.objective;
        }

        /// <summary>
        /// Keeps currentQuest.progress between 0 and 1 and rewrites its display text from the live
        /// statistic.
        /// </summary>
        public void UpdateQuestProgress()
        {
            if (_currentQuestModel == null) return;

            var currentQuestModel = _marketModel.currentQuest;

            // A claimed quest counts as full, whatever the statistic now reads.
            if (_currentQuestModel.IsClaimed)
            {
                currentQuestModel.progress = 1;
                FormatVisualProgress(currentQuestModel.VisualObjective, currentQuestModel.VisualObjective);
                return;
            }

            var current = _marketSystem.GetStatistic(currentQuestModel.statistic);

            if (current >= currentQuestModel.objective)
            {
                // Only the update that first moves progress to 1 fires the listener, because later
                // updates already see 1. StartQuest resets progress to 0, so each new quest can
                // fire once.
                if (currentQuestModel.progress != 1)
                    _onQuestCompleted?.Invoke();

                currentQuestModel.progress = 1;
                FormatVisualProgress(currentQuestModel.VisualObjective, currentQuestModel.VisualObjective);
            }
            else
            {
                // The total context compares the raw statistic: 30 against an objective of 120
                // gives 0.25 and the text "30 /120 " with empty unit slots.
                if (currentQuestModel.context == Quest.EContext.ConstraintTotal)
                {
                    currentQuestModel.progress = current / currentQuestModel.objective;
                    FormatVisualProgress(current, currentQuestModel.VisualObjective);
                }
                else
                {
                    // Other contexts measure from startCounter: with start 50, objective 150 and
                    // current 80 the result is 30 of 100, so 0.3. Non-gain quests start at 0,
                    // which makes this the plain ratio.
                    var vCurrent = current - currentQuestModel.startCounter;
                    var vTotal = currentQuestModel.objective - currentQuestModel.startCounter;
                    currentQuestModel.progress = vCurrent / vTotal;
                    FormatVisualProgress(vCurrent, vTotal);
                    // A statistic that fell below its baseline gives a negative ratio, which is
                    // clamped to 0, and the later FormatVisualProgress call replaces the text
                    // written above. If vTotal is 0 the division gives negative infinity, and this
                    // check catches that too.
                    if (currentQuestModel.progress < 0)
                    {
                        currentQuestModel.progress = 0;
                        FormatVisualProgress(0, currentQuestModel.VisualObjective);
                    }

                    // Caps progress at 1 and shows the full objective in that case.
                    if (currentQuestModel.progress > 1)
                    {
                        currentQuestModel.progress = 1;
                        FormatVisualProgress(currentQuestModel.VisualObjective, currentQuestModel.VisualObjective);
                    }
                }
            }
        }

        /// <summary>
        /// Same calculation for findQuest, without the listener. Because StartFindQuest sets
        /// startCounter to 0, the last branch reduces to current over objective with clamping.
        /// </summary>
        public void UpdateFindQuestProgress()
        {
            if (_findQuestModel == null) return;

            var findQuestModel = _marketModel.findQuest;

            if (_findQuestModel.IsClaimed)
            {
                findQuestModel.progress = 1;
                FormatFindVisualProgress(findQuestModel.VisualObjective, findQuestModel.VisualObjective);
                return;
            }

            var current = _marketSystem.GetStatistic(findQuestModel.statistic);

            if (current >= findQuestModel.objective)
            {
                findQuestModel.progress = 1;
                FormatFindVisualProgress(findQuestModel.VisualObjective, findQuestModel.VisualObjective);
            }
            else
            {
                if (findQuestModel.context == Quest.EContext.ConstraintTotal)
                {
                    findQuestModel.progress = current / findQuestModel.objective;
                    FormatFindVisualProgress(current, findQuestModel.VisualObjective);
                }
                else
                {
                    var vCurrent = current - findQuestModel.startCounter;
                    var vTotal = findQuestModel.objective - findQuestModel.startCounter;
                    findQuestModel.progress = vCurrent / vTotal;
                    FormatFindVisualProgress(vCurrent, vTotal);
                    if (findQuestModel.progress < 0)
                    {
                        findQuestModel.progress = 0;
                        FormatFindVisualProgress(0, findQuestModel.VisualObjective);
                    }

                    if (findQuestModel.progress > 1)
                    {
                        findQuestModel.progress = 1;
                        FormatFindVisualProgress(findQuestModel.VisualObjective, findQuestModel.VisualObjective);
                    }
                }
            }
        }

        /// <summary>
        /// Builds "current unit/total unit". Values below 10000 use double.ToString in the current
        /// culture, and larger ones use NumToUnitStr with its unit, so small values leave a
        /// trailing space, as in "2500 /9000 ".
        /// </summary>
        public void FormatVisualProgress(double current, double total)
        {
            string strCurrent = "";
            string strTotal = "";
            string unitCurrent = "";
            string unitTotal = "";
            if (current < 10000)
                strCurrent = current.ToString();
            else
                strCurrent = current.NumToUnitStr(out unitCurrent);
            if (total < 10000)
                strTotal = total.ToString();
            else
                strTotal = total.NumToUnitStr(out unitTotal);

            _marketModel.currentQuest.visualProgress = strCurrent + " " + unitCurrent + "/" + strTotal + " " +
                                                       unitTotal;
        }

        /// <summary>
        /// Same formatting as FormatVisualProgress, written to findQuest.visualProgress instead.
        /// </summary>
        public void FormatFindVisualProgress(double current, double total)
        {
            string strCurrent = "";
            string strTotal = "";
            string unitCurrent = "";
            string unitTotal = "";
            if (current < 10000)
                strCurrent = current.ToString();
            else
                strCurrent = current.NumToUnitStr(out unitCurrent);
            if (total < 10000)
                strTotal = total.ToString();
            else
                strTotal = total.NumToUnitStr(out unitTotal);

            _marketModel.findQuest.visualProgress = strCurrent + " " + unitCurrent + "/" + strTotal + " " + unitTotal;
        }

        /// <summary>
        /// Only the first goal and the first reward are read, so GoalContext needs at least one
        /// entry. Progress is reset here and computed afterwards by the caller's
        /// UpdateQuestProgress.
        /// </summary>
        private void StartQuest(Quest q)
        {
            _currentQuestModel = q;

            _marketModel.currentQuest.currentQuestId = q.Id;
            _marketModel.currentQuest.context = q.GoalContext[0];
            _marketModel.currentQuest.progress = 0;

            var parameter = q.GetParameter(0);
            var targetValueDouble = q.GetTargetValueDouble(0);

            // A first reward other than "gold" leaves the quest with no money prize.
            if (q.GetResourceRewardId(0) == "gold")
            {
                _marketModel.currentQuest.moneyPrize = q.GetResourceRewardAmount(0);
            }
            else
            {
                _marketModel.currentQuest.moneyPrize = 0;
            }

            _marketModel.currentQuest.statistic = parameter;

            // A gain quest counts from the statistic's current value: a value of 400 with target
            // 100 stores start 400 and objective 500.
            if (q.GoalContext[0] == Quest.EContext.ConstraintGain)
            {
                _marketModel.currentQuest.startCounter = _marketSystem.GetStatistic(parameter);
                _marketModel.currentQuest.objective =
                    targetValueDouble + _marketModel.currentQuest.startCounter;
            }
            else
            {
                _marketModel.currentQuest.startCounter = 0;
                _marketModel.currentQuest.objective = targetValueDouble;
            }
        }

        /// <summary>
        /// Unlike StartQuest there is no gain baseline, so the objective is the raw target.
        /// Progress is computed at once, because UpdateFindQuestProgress sets it on every path.
        /// </summary>
        private void StartFindQuest(Quest q)
        {
            _findQuestModel = q;

            _marketModel.findQuest.currentQuestId = q.Id;
            _marketModel.findQuest.context = q.GoalContext[0];

            var parameter = q.GetParameter(0);
            var targetValueDouble = q.GetTargetValueDouble(0);

            if (q.GetResourceRewardId(0) == "gold")
            {
                _marketModel.findQuest.moneyPrize = q.GetResourceRewardAmount(0);
            }
            else
            {
                _marketModel.findQuest.moneyPrize = 0;
            }

            _marketModel.findQuest.statistic = parameter;
            _marketModel.findQuest.startCounter = 0;
            _marketModel.findQuest.objective = targetValueDouble;

            UpdateFindQuestProgress();
        }

        /// <summary>
        /// Adds a Quest for each saved entry the warehouse lacks, under that entry's key. Existing
        /// quests are left as they are, and entries whose template is missing are skipped and stay
        /// unfindable.
        /// </summary>
        private void RefreshQuests()
        {
            foreach (var pair in _gameDynamicModel.GetQuests())
            {
                var q = _questsWarehouse.Find(pair.Key);

                if (q == null)
                {
                    var qs = _gameStaticModel.GetQuest(pair.Value.template_id);
                    if (qs != null)
                    {
                        q = new Quest(qs, pair.Value);
                        _questsWarehouse.Register(pair.Key, q);
                    }
                }
            }
        }

        /// <summary>
        /// Writes slot 0 of the quest's progress arrays, the single goal StartQuest tracks,
        /// narrowing progress to float; it does nothing if any object in the chain is null.
        /// </summary>
        private void LinkProgressFromLocalQuest(Quest quest)
        {
            if (quest != null && quest.Data != null && _marketModel != null && _marketModel.currentQuest != null)
            {
                quest.Data.progress[0] = (float)_marketModel.currentQuest.progress;
                quest.Data.visual_progress[0] = _marketModel.currentQuest.visualProgress;
            }
        }

        private void LinkProgressFromFindQuest(Quest quest)
        {
            if (quest != null && quest.Data != null && _marketModel != null && _marketModel.findQuest != null)
            {
                quest.Data.progress[0] = (float)_marketModel.findQuest.progress;
                quest.Data.visual_progress[0] = _marketModel.findQuest.visualProgress;
            }
        }
    }
}
