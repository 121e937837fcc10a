namespace CALNEVEL
{
	public static class MiscUtils
	{
		static readonly string[] SIZE_UNITS = { "B", "KB", "MB", "GB" };

		// 1536 -> "1.5 KB"
		public static string GetSizeText(long bytes)
		{
			double size = bytes;
			int unit = 0;
			while (size >= 1024d && unit < SIZE_UNITS.Length - 1)
			{
				size /= 1024d;
				unit++;
			}
			return (unit == 0 ? size.ToString("0") : size.ToString("0.#")) + " " + SIZE_UNITS[unit];
		}
	}
}
