/// <summary>
/// Shared game states and the default values used when the remote settings hold no override.
/// </summary>
public static class Constants
{
	public enum GameState { GameStartScreen, GameRunning, GamePaused, GameDead }

	/// <summary>
	/// Sent to the character's Animator as an int.
	/// </summary>
	public enum CharAction { Idle, RunUp, RunDown }

	/// <summary>
	/// Coins in the S, M and L packs of the coins shop.
	/// </summary>
	public static int[] kShopValuesDefaultValue = { 1000, 3000, 10000 };

	/// <summary>
	/// Free gift contents: index 0, a value below 0, is the character gift; the others are coin amounts.
	/// </summary>
	public static int[] kGiftValuesDefaultValue = { -1, 50, 100, 150, 200, 300 };

	/// <summary>
	/// Hours from now of the return reminders.
	/// </summary>
	public static int[] kNotificationHoursDefaultValue = { 24, 72, 168 };

	public static string[] kReturnPhrases =
	{
		"The gates are waiting for you. Come back and beat your best!",
		"Coins are piling up on the field. Time for a run!",
		"Your runner misses you. One more run?"
	};

	public static string[] kChestPhrases =
	{
		"Your free gift is ready. Come and open it!",
		"The chest is full. Claim your free gift now!"
	};
}
