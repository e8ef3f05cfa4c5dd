// Stand-in for XInputDotNetPure (XInput gamepads): no pad is plugged in; SetVibration remembers the last values per player.
namespace XInputDotNetPure
{
	public enum PlayerIndex
	{
		One = 0
	}

	public static class GamePad
	{
		static readonly float[] leftMotors = new float[4];
		static readonly float[] rightMotors = new float[4];

		public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
		{
			leftMotors[(int)playerIndex] = leftMotor;
			rightMotors[(int)playerIndex] = rightMotor;
		}

		/// <summary>Forgets the vibration values (tests call it between runs).</summary>
		public static void Reset()
		{
			for (int i = 0; i < leftMotors.Length; i++)
			{
				leftMotors[i] = 0f;
				rightMotors[i] = 0f;
			}
		}
	}
}
