namespace CALNEVEL
{
	// The session secret a breakable counts toward; the values match SessionSecretType's (Unspecified = none).
	public enum SecretBreakableType
	{
		Unspecified = 0,
		SavedAnimal,
		ShroudedLights,
		FortressPillars1, FortressPillars2, FortressPillars3,
		TempleHammer1, TempleHammer2, TempleHammer3
	}
}
