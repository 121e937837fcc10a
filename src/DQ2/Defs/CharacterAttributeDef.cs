using System;

namespace CALNEVEL
{
    [Serializable]
    public class CharacterAttributeDef
    {
        public Attrib attribute;
        public float baseValue;
        public float growthValue;
    }
}
