using System.Collections.Generic;
using CALNEVEL;

namespace PRIDALIN
{
	// TinyAnimationClips loaded from Resources by path, each loaded once
	public static class AnimationCache
	{
		static Dictionary<string, TinyAnimationClip> _clips = new Dictionary<string, TinyAnimationClip>();

		public static TinyAnimationClip GetClip(string path)
		{
			TinyAnimationClip clip;
			if (!_clips.TryGetValue(path, out clip))
			{
				clip = Game.LoadRes<TinyAnimationClip>(path);
				_clips.Add(path, clip);
			}
			return clip;
		}
	}
}
