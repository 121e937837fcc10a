using System;

namespace CALNEVEL
{
	[Serializable]
	public class GuildPowerupInst : IActiveEffect
	{
		public int powerupDefId;
		public int level;
		public int expirationUnixTimestamp;

		[NonSerialized]
		private GuildPowerupDef _def;

		public GuildPowerupDef Def
		{
			get
			{
				if (_def == null)
				{
					_def = DefManager.GetGuildPowerupByDefId(powerupDefId);
				}
				return _def;
			}
		}

		public void ApplyBonus(Attributes attribs)
		{
			int levelGrowth = Def.accruedPowerUp ? Math.Max(0, level - 1) : 0;
			for (int i = 0; i < Def.affectedAttributes.Length; ++i)
			{
				GuildPowerupAttribute attrib = Def.affectedAttributes[i];
				float value = attrib.attribBaseIncrease + attrib.attribBaseGrowthPerLevel * levelGrowth;
				float multiplier = attrib.attribMultiplier + attrib.attribMultiGrowthPerLevel * levelGrowth;
				if (attrib.attributeBonus == AttributeBonusType.Raw)
				{
					attribs.AddRawBonus(new RawAttributeBonus(attrib.theAttrib, value, 0f, true));
				}
				else
				{
					float minimum = attrib.hasMinimum ? attrib.attribMinimumIncrease : float.MinValue;
					attribs.AddFinalBonus(new FinalAttributeBonus(attrib.theAttrib, value, multiplier, minimum, true));
				}
			}
		}

		public UIAtlas GetActiveEffectUIAtlas()
		{
			return Game.Def.miscAtlas;
		}

		public string GetActiveEffectIconName()
		{
			return "powerup_icon_" + powerupDefId;
		}

		public string GetActiveEffectName()
		{
			return Def.LocalizedName;
		}

		public string GetActiveEffectDesc()
		{
			return Def.LocalizedDesc;
		}

		public string GetActiveEffectTimeLeft()
		{
			return ServerManager.GetTimeSpanUntil(expirationUnixTimestamp).ToHMSTimeLeftString();
		}

		public bool IsActiveEffectExpired()
		{
			return expirationUnixTimestamp <= ServerManager.CurrentUnixTime;
		}
	}
}
