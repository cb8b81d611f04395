/*
 * Idles a sim for a set number of seconds, counting down by the frame delta each Update and
 * cancelling at zero or below. Pet AI may interrupt it.
 */
namespace TopDownEditor
{
	public class SimOrder_IdleForSeconds : SimOrder
	{
		public float SecondsRemaining;

		public SimOrder_IdleForSeconds(float seconds)
		{
			SecondsRemaining = seconds;
		}

		public override SimActivity GetActivity()
		{
			return SimActivity.NONE;
		}

		public override void Update()
		{
			SecondsRemaining -= AIUtility.GetDeltaS();
			if (SecondsRemaining <= 0)
			{
				Cancel();
			}
		}

		public override string ToString()
		{
			return string.Format("Idle for {0:0.00}s", SecondsRemaining);
		}

		public override bool PetAICanInterrupt()
		{
			return true;
		}
	}
}
