/*
 * Base for entity components: parent is null until SetParent runs, and Entity calls Update and
 * Draw on each component in list order.
 */
namespace MonoProtoFramework.Entity
{
    public abstract class ComponentBase
    {
        protected Entity parent;

        public abstract void Draw(BaseGame game);

        public abstract void Update();

        public abstract void Init();

        public void SetParent(Entity parent)
        {
            this.parent = parent;
        }
    }
}
