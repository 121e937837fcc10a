using UnityEngine;
using PRIDALIN;

namespace CALNEVEL
{
    /// <summary>
    /// This is the object that will hold the Key name to Clip relationship to
    /// each instance of a tiny animator.
    /// </summary>
    [System.Serializable]
    public class TinyAnimationKey {

        /// <summary>
        /// The string name of the clip.
        /// </summary>
        public string name;
        
        /// <summary>
        /// The clip for the Generic Tiny animator.
        /// </summary>
        public TinyAnimationClip clip;
    }
}
