/*
 * Handles one store purchase at a time using static callbacks: PurchaseIdentifier saves the
 * caller's success and failure actions and asks UnityServices to buy the product.
 * HandlePurchaseFailed takes a store failure, and HandlePurchaseSucceded sends the receipt to
 * PlatformManager.VerifyReceipt, whose reply goes to PurchaseCallback. Each outcome hides the
 * shop's waiting container and runs the saved action through SafeInvoke. A verified purchase also
 * updates player purchase data and shows a dialogue that hands out rewards and refreshes the shop
 * when it ends.
 */
using System;
using CALNEVEL;
using UnityEngine.Purchasing;

namespace CALNEVEL
{
    public class TinyIAP
    {
        /// <summary>
        /// Only one pair is held, so a second PurchaseIdentifier call before the first one resolves
        /// overwrites them, and the first caller's actions never run.
        /// </summary>
        private static Action _purchaseSuccessCallback;
        private static Action _purchaseFailedCallback;

        public static void PurchaseIdentifier(string identifier, Action purchaseSuccessCallback, Action purchaseFailedCallback = null)
        {
            _purchaseSuccessCallback = purchaseSuccessCallback;
            _purchaseFailedCallback = purchaseFailedCallback;
            UnityServices.BuyProduct(identifier);
        }

        /// <summary>
        /// Every reason is logged and runs the failure action; only PurchasingUnavailable also
        /// shows a connection-error popup.
        /// </summary>
        public static void HandlePurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            UnityEngine.Debug.Log("Purchase failure: " + failureReason);
            InnerScreenShop.instance.ShowWaitingContainer(false);

            _purchaseFailedCallback.SafeInvoke();

            switch (failureReason)
            {
                case PurchaseFailureReason.PurchasingUnavailable:
                    UI.ShowConfirmation(new OkRequest()
                    {
                        title = LocalizationManager.GetText("ui_common_whoops"),
                        body = LocalizationManager.GetText("ui_common_connectionerror"),
                    });
                    break;
                case PurchaseFailureReason.ExistingPurchasePending:
                    //     A product purchase is already in progress. Only one purchase can be in progress at a time.
                    break;
                case PurchaseFailureReason.ProductUnavailable:
                    //     The product is not available for purchase.
                    break;
                case PurchaseFailureReason.SignatureInvalid:
                    //     Signature validation of the purchase's receipt failed.

                    break;
                case PurchaseFailureReason.UserCancelled:
                    //     The user cancelled the purchase.
                    break;
                case PurchaseFailureReason.PaymentDeclined:
                    //     The purchase failed, typically due to card issues
                    break;
                case PurchaseFailureReason.DuplicateTransaction:
                    //     A purchase product delivery was attempted. Complete the purchase.

                    break;
                case PurchaseFailureReason.Unknown:
                    //     The reason is unknown; check details.

                    break;
            }
        }

        /// <summary>
        /// Logs the receipt details and leaves the outcome to receipt verification, so the waiting
        /// container stays visible and the success action waits until PurchaseCallback gets a
        /// successful result.
        /// </summary>
        public static void HandlePurchaseSucceded(PurchaseEventArgs args)
        {
            var iapObject = args.purchasedProduct;
            UnityEngine.Debug.Log("HasReceipt: " + iapObject.hasReceipt);
            UnityEngine.Debug.Log("Receipt length: " + (iapObject.receipt != null ? iapObject.receipt.Length : 0));
            UnityEngine.Debug.Log("TransactionId: " + iapObject.transactionID);
            UnityEngine.Debug.Log(iapObject.ToString());
            PlatformManager.VerifyReceipt(iapObject.definition.id, iapObject.receipt, PurchaseCallback);
        }

        public static void PurchaseCallback(PurchaseResult purchaseResult)
        {
            InnerScreenShop.instance.ShowWaitingContainer(false);
            // A null result counts as a failure and shows the same error popup.
            if (purchaseResult == null || !purchaseResult.success)
            {
                UI.ShowConfirmation(new OkRequest()
                {
                    title = LocalizationManager.GetText("ui_iap_error_title"),
                    body = LocalizationManager.GetText("ui_iap_error_body"),
                    yesText = LocalizationManager.GetText("ui_common_okay"),
                });
                _purchaseFailedCallback.SafeInvoke();
            }
            else
            {
                // Purchase data is updated before the success action runs, so that action sees the
                // new data.
                if (purchaseResult.purchaseData != null)
                {
                    PlayerManager.UpdatePurchaseData(purchaseResult.purchaseData);
                }

                _purchaseSuccessCallback.SafeInvoke();

                DialogueData dd = new DialogueData();
                dd.preLocalizedText = LocalizationManager.GetText("ui_iap_success");
                dd.speaker = Character.Ember;
                dd.oneShot = true;
                // Rewards are handed out only after the success dialogue ends, and the shop
                // refreshes only after HandleRewards finishes.
                dd.onEnd = () =>
                {
                    Game.HandleRewards(purchaseResult.rewardData, () =>
                    {
                        InnerScreenShop.instance.Refresh(true);
                    });
                };

                UI.ShowDialogPopup(dd);
            }
        }
    }
}
