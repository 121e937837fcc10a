namespace CALNEVEL
{
	public static class LocalNotificationDefs
	{
		static LocalNotificationDef[] _defs;

		public static LocalNotificationDef GetNotificationForType(int type)
		{
			if (_defs == null)
			{
				_defs = new LocalNotificationDef[(int)LocalNotificationType.Count];
				for (int i = 0; i < _defs.Length; i++)
				{
					_defs[i] = new LocalNotificationDef { type = (LocalNotificationType)i };
				}
			}
			return type >= 0 && type < _defs.Length ? _defs[type] : null;
		}
	}
}
