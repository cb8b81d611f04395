/*
 * Queues a state machine that walks the sim to the valid tile nearest a fish. Then, three times,
 * it faces the fish, shows the "CatPlay" line for 2 seconds and idles 5 to 10 seconds. With no
 * valid tile, or a machine that won't start, the order cancels.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.Entity;

namespace TopDownEditor;

public class SimOrder_WatchFish : SimOrder
{
    public readonly GameObject_Fish TargetFish;

    public SimOrder_WatchFish(GameObject_Fish targetFish)
    {
        TargetFish = targetFish;
    }

    public override SimActivity GetActivity()
    {
        return SimActivity.NONE;
    }

    public override void Init(ScriptSimBase sim, object inObject)
    {
        CancelOnRouteFailed = true;
        
        base.Init(sim, inObject);

        StateMachine = new SimpleStateMachine(true);
        if (!TopDownMap.TryGetNearestValidTile(TopDownMap.ToTilePoint(TargetFish.Location.Center), out Point validSpot))
        {
            Cancel();
            return;

        }
        StateMachine.QueueState(new SimOrderState_MoveToDestination(sim, this, TopDownMap.ToWorldPoint(validSpot)));

        for (int i =0; i < 3; i++)
        {
            // The facing target is the fish centre as read here, when the order starts, not where
            // the fish later swims.
            StateMachine.QueueState(new SimOrderState_FaceTowards(sim, this, TargetFish.Location.Center.ToVector2()));
            StateMachine.QueueState(new SimOrderState_ShowDialogueLine(sim, this, "CatPlay", 2f));
            // Next(5, 11) gives 5 to 10 whole seconds, rolled separately for each of the three
            // rounds.
            StateMachine.QueueState(new SimOrderState_IdleForSeconds(sim,this, BaseGame.randgenerator.Next(5,11)));

        }

        if (!StateMachine.Start())
        {
            Cancel();
        }

    }

    public override void Update()
    {
        StateMachine.Update(GameStatePlayGame.GameTime);
    }

    public override bool PetAICanInterrupt()
    {
        return true;
    }

    internal override int GetLevelForOrder()
    {
        // Tied to the sim's associated level rather than the level it is on.
        return sim.AssociatedLevel;
    }
}
