/*
 * A runtime behaviour-tree node, built from a BaseBehaviourData and owned by one BehaviourTree. A
 * node moves through a cycle: Start loads it and marks it active, the tree calls Update each tick,
 * and Update runs Run and stops the node once the status is anything but InProgress. Stop unloads
 * the node, removes it from the active set, starts Next on Success and resets the node to Startup.
 * Only the root is added to the active list directly; every other node goes through the tree's
 * queues.
 */
namespace TopDownEditor.AI
{
    using System.Collections.Generic;

    public abstract class Behaviour
    {
        public Behaviour Next = null;
        public List<Behaviour> Children = new List<Behaviour>();
        public BehaviourTree Tree;
        public BaseBehaviourData BaseData;
        public bool SuppressRunNext = false;
        public BehaviourStatus Status;
        public BehaviourType Type; // Copy of BaseData.Type, kept so behaviour
                                   // code need not reference the BaseData object.

        public Behaviour(BehaviourTree tree, BehaviourType type, BaseBehaviourData baseData)
        {
            Tree = tree;
            Type = type;
            BaseData = baseData;
		}

        public virtual Behaviour AddNext(Behaviour next)
        {
            Next = next;

            return next;
        }

        public virtual Behaviour AddChild(Behaviour child)
        {
            Children.Add(child);

            return child;
        }

        public abstract BehaviourStatus Run();

        public virtual BehaviourStatus RunWithType<T>()
        {
            return BehaviourStatus.Success;
        }

        /// <summary>
        /// Maps a list variable kind to a generic call, so a subclass overrides
        /// RunWithType&lt;T&gt; once for all element types. Any kind not listed yields Failure.
        /// </summary>
        public BehaviourStatus RunWithListType(ListVariableType listVariableType)
        {
            switch (listVariableType)
            {
                case ListVariableType.Int: return RunWithType<int>();
                case ListVariableType.LevelRegion: return RunWithType<LevelRegion>();
                case ListVariableType.PickupableObject: return RunWithType<PickupableObject>();
            }

            return BehaviourStatus.Failure;
        }

        public virtual BehaviourStatus Load()
        {
            return BehaviourStatus.Success;
        }

        public virtual void Unload()
        {
        }

        /// <summary>
        /// Start only acts in Startup. A node that is already InProgress, or has finished without
        /// being reset, is ignored, so a second Start does not register it twice.
        /// </summary>
        public virtual void Start()
        {
            if (this.Status == BehaviourStatus.Startup)
            {
                if (this.Load() != BehaviourStatus.Success)
                {
                    this.Stop();
                }
                else
                {
                    this.Status = BehaviourStatus.InProgress;
                    // The root goes straight into ActiveBehaviours so it is active as soon as
                    // Reset returns. Other nodes wait in AddActiveQueue until Update drains it
                    // after its loop, which keeps the list unchanged while Update enumerates it.
                    if (this == this.Tree.Root)
                    {
                        this.Tree.ActiveBehaviours.Add(this);
                    }
                    else
                    {
                        this.Tree.AddActive(this);
                    }
                }
            }
        }

        public virtual void Stop()
        {
            this.Unload();
            this.Tree.RemoveActive(this);
            // Status is read before Reset sets it back to Startup. Only Success chains into Next,
            // so a Failure, or a failed Load that leaves Status at Startup, ends the sequence
            // here.
            if (!this.SuppressRunNext && this.Next != null && this.Status == BehaviourStatus.Success)
            {
                this.Next.Start();
            }

            this.Reset();
        }

        public virtual BehaviourStatus Update()
        {
            BehaviourStatus status = this.Run();
            this.Status = status;
            if (this.Status != BehaviourStatus.InProgress)
            {
                this.Stop();
            }

            return status;
        }

        public virtual void Reset()
        {
            this.Status = BehaviourStatus.Startup;
        }
    }
}
