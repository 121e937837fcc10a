/*
 * Sale configuration. SalesDef holds a list of SaleDef entries, each active while its
 * ServerTimeSpans is active, and ActiveSale returns the first one that is active. SaleDef also
 * builds the text that shows the sale percentage.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CALNEVEL
{
	[System.Serializable]
	public class SalesDef
	{
		public List<SaleDef> sales;

        public SaleDef ActiveSale
        {
            get
            {
                SaleDef sale = null;
                // A null list or one with no active entry gives null; when several are active,
                // list order decides which one wins.
                if(sales != null)
                {
                    for(int i = 0; i < sales.Count; ++i)
                    {
                        SaleDef possibleSale = sales[i];
                        if(possibleSale.IsActive)
                        {
                            sale = possibleSale;
                            break;
                        }
                    }
                }
                return sale;
            }
        }
	}

    [System.Serializable]
    public class SaleDef
    {
        [Range(0, 100)]
        [Tooltip(" Will give a x% amount bonus to the final amount of something")]
        public int saleAmount = 20;
        [Tooltip("isAmountBonus == True: 'Sale +20%'    False: 'Save 20%'")]
        public bool isAmountBonus = true;

        public ServerTimeSpans timeSpans = new ServerTimeSpans();

        public string SaleString
		{
			get 
			{ 
				// With saleAmount 20, the bonus form gives the ui_common_sale text followed by "
				// +20%", and the other form gives the ui_common_save text followed by " 20%".
				if (isAmountBonus) {
					return Game.TEXT("ui_common_sale") + " +" + saleAmount.ToString() + "%";
				}
				return Game.TEXT("ui_common_save") + " " + saleAmount.ToString() + "%";
			}
		}

        public bool IsActive
        {
            get
            {
                return timeSpans.IsActive;
            }
        }
	}
}
