using System;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Cooking
{
    /// <summary>
    /// The soup grinder: an ingredient dropped in is ground by pressing (clicking) the handle, in
    /// three passes that each go a quarter slower than the one before, then pours into the pot.
    /// The sand timer starts with the first ingredient; the grinder is finished once every
    /// ingredient on the shelf has been ground.
    /// </summary>
    class Grinder : UIElementBase
    {
        public enum CurrentState
        {
            Waiting,
            Grinding,
            Pouring
        }

        private const string SpriteGroup = "UI_Cooking/Grinder";
        private const int PASSES = 3;
        private const float PASS_SLOWDOWN = 0.75f;
        private const float POUR_SECONDS = 2f;
        /// <summary>
        /// Grinding at this many presses a second takes the ingredient's grind seconds a pass.
        /// </summary>
        private const float PRESSES_PER_SECOND = 4f;

        private readonly SandTimer timer;
        private readonly IngredientsShelf shelf;
        private readonly UISprite handle;
        private PickupableObject ingredient;
        private float progress;
        private int pass;
        private float pourTime;
        private int ground;

        public CurrentState State { get; private set; }

        public bool Finished
        {
            get { return ground > 0 && State == CurrentState.Waiting && shelf.IngredientsCount == 0; }
        }

        public Grinder(UIElementBase parent, SandTimer timer, IngredientsShelf shelf)
            : base(parent, new Rectangle(-64, 16, 96, 128), false)
        {
            this.timer = timer;
            this.shelf = shelf;
            new UISprite(this, SpriteGroup, "grinder").Align(Aligns.Center);
            handle = new UISprite(this, SpriteGroup, "handle", new Point(40, -24));
        }

        /// <summary>
        /// Seconds one pass of grinding takes for this ingredient at a steady pace: tougher and
        /// better ingredients take longer.
        /// </summary>
        public static float IngredientGrindSeconds(PickupableObject ingredient)
        {
            CookingItemLookup.IngredientData? data = CookingItemLookup.GetIngredientData(ingredient.UniqueID);
            float seconds = 2f + ingredient.StarRating * 0.5f;
            if (data.HasValue && data.Value.Squish == CookingItemLookup.IngredientData.SquishTypes.Hard)
            {
                seconds += 1f;
            }
            return seconds;
        }

        public void AddIngredient(PickupableObject obj)
        {
            ingredient = obj;
            progress = 0;
            pass = 0;
            State = CurrentState.Grinding;
            timer.Begin();
            SoundManager.Play("Cooking_Grinder_Drop");
        }

        protected override void Update()
        {
            switch (State)
            {
                case CurrentState.Grinding:
                    if (Root.ActionDownOnly(UIManagerBase.Actions.Primary))
                    {
                        float needed = IngredientGrindSeconds(ingredient) * PRESSES_PER_SECOND / (float)Math.Pow(PASS_SLOWDOWN, pass);
                        progress += 1f / needed;
                        handle.Rotation += MathHelper.PiOver2;
                        SoundManager.Play("Cooking_Grinder_Turn");
                        if (progress >= 1)
                        {
                            progress = 0;
                            pass++;
                            if (pass >= PASSES)
                            {
                                State = CurrentState.Pouring;
                                pourTime = 0;
                            }
                        }
                    }
                    break;
                case CurrentState.Pouring:
                    pourTime += 1 / 60f;
                    if (pourTime >= POUR_SECONDS)
                    {
                        Pot pot = Root.FindElementOfType<Pot>() as Pot;
                        pot?.AddIngredient(ingredient);
                        ingredient = null;
                        ground++;
                        State = CurrentState.Waiting;
                    }
                    break;
            }
        }
    }
}
