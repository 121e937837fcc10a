using UnityEngine;

namespace CALNEVEL
{
    [CreateAssetMenu(fileName = "MerchantVisuals", menuName = "DQ2/Defs/MerchantVisuals")]
    public class MerchantVisuals : TinyData
    {
        public MerchantDecorationSet[] decorationSets;

        public MerchantDecorationSet GetMerchantsDecorationsById(int id)
        {
            for (int i = 0; i < decorationSets.Length; i++)
            {
                if (decorationSets[i].id == id)
                {
                    return decorationSets[i];
                }
            }
            return null;
        }
    }
}
