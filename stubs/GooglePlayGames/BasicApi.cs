// Stand-in for Google Play Games (GooglePlayGames.BasicApi): the client configuration.
namespace GooglePlayGames.BasicApi
{
	public enum DataSource
	{
		ReadNetworkOnly
	}

	public struct PlayGamesClientConfiguration
	{
		public readonly bool enableSavedGames;

		private PlayGamesClientConfiguration(Builder builder)
		{
			enableSavedGames = builder.savedGamesEnabled;
		}

		public class Builder
		{
			internal bool savedGamesEnabled;

			public Builder EnableSavedGames()
			{
				savedGamesEnabled = true;
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration(this);
			}
		}
	}
}
