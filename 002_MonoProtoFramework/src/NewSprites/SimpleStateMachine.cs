using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.Entity
{
    /// <summary>
    /// A state of a SimpleStateMachine. Begin runs when it becomes current, End when it stops
    /// being current; CheckEndCondition is asked after each Update, and a state that is done moves
    /// its machine on there (Parent.GoToNextState).
    /// </summary>
    public class SimpleStateBase
    {
        public string Name { get; protected set; }
        public SimpleStateMachine Parent { get; set; }

        public SimpleStateBase(string name)
        {
            Name = name;
        }

        public virtual void Begin() { }

        public virtual void End() { }

        public virtual void Update(GameTime gameTime) { }

        public virtual bool CheckEndCondition()
        {
            return false;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Runs one state at a time. States are either registered and switched to by type or
    /// instance, or queued and run one after another (StateList, the current state first); with
    /// EndWhenQueueEmpty the machine stops when the last queued state is done.
    /// </summary>
    public class SimpleStateMachine
    {
        public SimpleStateBase CurrentState { get; private set; }
        public List<SimpleStateBase> StateList { get; private set; } = new List<SimpleStateBase>();
        public bool EndWhenQueueEmpty;
        private List<SimpleStateBase> registered = new List<SimpleStateBase>();

        public SimpleStateMachine(bool endWhenQueueEmpty)
        {
            EndWhenQueueEmpty = endWhenQueueEmpty;
        }

        public void RegisterState(SimpleStateBase state)
        {
            state.Parent = this;
            registered.Add(state);
        }

        public void QueueState(SimpleStateBase state)
        {
            state.Parent = this;
            StateList.Add(state);
        }

        /// <summary>
        /// Begins the first queued state; false when nothing is queued.
        /// </summary>
        public bool Start()
        {
            if (StateList.Count == 0)
                return false;
            ChangeState(StateList[0]);
            return true;
        }

        public void Start<T>() where T : SimpleStateBase
        {
            SetState<T>();
        }

        public void SetState(SimpleStateBase state)
        {
            state.Parent = this;
            ChangeState(state);
        }

        public void SetState<T>() where T : SimpleStateBase
        {
            T state = GetState<T>();
            if (state != null)
                ChangeState(state);
        }

        /// <summary>
        /// The registered or queued state of type T.
        /// </summary>
        public T GetState<T>() where T : SimpleStateBase
        {
            return registered.OfType<T>().FirstOrDefault() ?? StateList.OfType<T>().FirstOrDefault();
        }

        public bool IsCurrentState<T>() where T : SimpleStateBase
        {
            return CurrentState is T;
        }

        private void ChangeState(SimpleStateBase state)
        {
            if (CurrentState != null && CurrentState != state)
                CurrentState.End();
            CurrentState = state;
            state.Begin();
        }

        /// <summary>
        /// Ends the current queued state and begins the next; with none left the machine stops
        /// when EndWhenQueueEmpty.
        /// </summary>
        public void GoToNextState()
        {
            SimpleStateBase finished = CurrentState;
            if (finished != null)
            {
                finished.End();
                StateList.Remove(finished);
            }
            CurrentState = null;
            if (StateList.Count > 0)
                ChangeState(StateList[0]);
            else if (!EndWhenQueueEmpty && finished != null)
                CurrentState = finished;
        }

        /// <summary>
        /// Drops the queued states that have not begun.
        /// </summary>
        public void ClearQueue()
        {
            StateList.RemoveAll(s => s != CurrentState);
        }

        public void Stop()
        {
            if (CurrentState != null)
                CurrentState.End();
            CurrentState = null;
        }

        public virtual void Update(GameTime gameTime)
        {
            if (CurrentState == null)
                return;
            CurrentState.Update(gameTime);
            CurrentState?.CheckEndCondition();
        }
    }
}
