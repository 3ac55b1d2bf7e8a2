using System;
using System.Collections.Generic;

namespace zaltanix.taskmanager
{
    /// <summary>A start-up step: DoStart begins the work, Complete reports it done.</summary>
    public abstract class Task
    {
        private Action _onCompleted;

        public bool IsCompleted { get; private set; }

        public void Start(Action onCompleted)
        {
            _onCompleted = onCompleted;
            DoStart();
        }

        protected abstract void DoStart();

        protected void Complete()
        {
            if (IsCompleted)
            {
                return;
            }
            IsCompleted = true;
            _onCompleted?.Invoke();
        }
    }

    /// <summary>Starts tasks one after another, each once the one before has completed.</summary>
    public class TaskManager
    {
        public void Run(IEnumerable<Task> tasks, Action onFinished)
        {
            RunNext(new Queue<Task>(tasks), onFinished);
        }

        private void RunNext(Queue<Task> tasks, Action onFinished)
        {
            if (tasks.Count == 0)
            {
                onFinished?.Invoke();
                return;
            }
            tasks.Dequeue().Start(() => RunNext(tasks, onFinished));
        }
    }
}
