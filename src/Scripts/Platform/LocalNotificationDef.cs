namespace CALNEVEL
{
	// the texts of one kind of device notification, tokens "notification_title_<type>" and "notification_message_<type>"
	public class LocalNotificationDef
	{
		public LocalNotificationType type;

		public string LocalizedTitle { get { return LocalizationManager.GetText("notification_title_" + ((int)type).ToString()); } }
		public string LocalizedMessage { get { return LocalizationManager.GetText("notification_message_" + ((int)type).ToString()); } }
	}
}
