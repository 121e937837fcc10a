/*
 * Exposes the paletized sprite material by asking Cache for its resource path on every access.
 */
using UnityEngine;

namespace CALNEVEL
{
	public static class MaterialCache
	{
		public const string PALETIZED_PATH = "Materials/Sprite Paletized";
		public static Material PaletizedMaterial { get { return Cache.Get<Material>( PALETIZED_PATH ); } }
	}
}
