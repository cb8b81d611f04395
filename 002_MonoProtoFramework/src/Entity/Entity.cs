/*
 * A game object with a centre position, a box size and an ordered list of components. Update adds
 * a debug outline of the box, then updates each component in list order, and Draw draws them in
 * the same order. Components read and change the entity through its public members, for example
 * Position, HealthDisplay and IsDying, so one component can affect what later ones see in the same
 * pass.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework.GUI;
using System.Collections.Generic;

namespace MonoProtoFramework.Entity
{
    public class Entity
    {
        protected Vector3 position;
        protected Vector3 size;

        /// <summary>
        /// Set by components such as HealthComponent and PickupComponent; this class only stores
        /// it.
        /// </summary>
        public bool IsDying;

        public Vector3 facing;
        protected Vector3 up;
        protected int angle;

        public Vector3 Position { get { return position; } set { position = value; } }
        public Vector3 Size { get { return size; } }

        /// <summary>
        /// position is the box centre, so this is the minimum corner: position (10,10,10) with size
        /// (4,2,6) gives (8,9,7).
        /// </summary>
        public Vector3 leftcorner { get { return position - size / 2; } }

        public List<ComponentBase> components = new List<ComponentBase>();

        /// <summary>
        /// X and Y are overwritten by HealthComponent.Draw with the projected screen position;
        /// width and height set the bar's size.
        /// </summary>
        public Rectangle HealthDisplay = new Rectangle(100, 100, 30, 10);

        public Entity()
        {
        }

        public Entity(List<ComponentBase> list, Vector3 pos, Vector3 size)
        {
            // InitComponents runs before position and size are assigned, so each component's Init
            // sees them still zero.
            InitComponents(list);
            position = pos;
            this.size = size;
        }

        public void InitComponents(List<ComponentBase> list)
        {
            // The caller's list object becomes the entity's list, so later changes through either
            // reference show in both.
            components = list;
            foreach (var comp in components)
            {
                comp.SetParent(this);
                comp.Init();
            }
        }

        public void AddComponent(ComponentBase comp)
        {
            // Unlike InitComponents, this does not call Init on the new component.
            components.Add(comp);
            comp.SetParent(this);

        }

        public virtual void Update()
        {
            // Queued every update, before the components run, so the outline uses the position
            // from before this update's movement.
            Debug3DLines.AddNewBox(leftcorner, size.X, size.Y, size.Z);
            foreach (var comp in components)
            {
                comp.Update();
            }
        }

        public virtual void Draw(BaseGame game)
        {
            foreach (var comp in components)
            {
                comp.Draw(game);
            }
        }

        public CollisionComponent GetCollisionComponent()
        {
            foreach (var comp in components)
            {
                if (comp is CollisionComponent)
                {
                    return comp as CollisionComponent;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first component that is a T or derives from it, or null when there is none.
        /// </summary>
        public T GetComponent<T>() where T : ComponentBase
        {
            foreach (var comp in components)
            {
                if (comp is T)
                {
                    return (T)comp;
                }
            }
            return null;
        }
    }
}
