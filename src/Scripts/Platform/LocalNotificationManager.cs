namespace CALNEVEL
{
	// device notifications are only for while the game is away: cleared when it has focus, set when it loses it
	public static class LocalNotificationManager
	{
		const int MISS_YOU_DELAY_SECONDS = 3 * 24 * 60 * 60;

		public static void Init()
		{
			for (int i = 0; i < (int)LocalNotificationType.Count; i++)
			{
				PlatformManager.CancelLocalNotification(i);
			}
		}

		public static void SetClosingNotifications()
		{
			PlatformManager.QueueLocalNotification(MISS_YOU_DELAY_SECONDS, (int)LocalNotificationType.MissYou);
		}
	}
}
