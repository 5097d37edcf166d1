/*
 * Wraps the native plugin's billing service for a test screen: four on-screen buttons request the
 * products set in the plugin settings, restore earlier purchases, buy the first configured
 * product, or ask whether it is owned. Requests return nothing directly; results come back later
 * through two static plugin events, which this component subscribes to while enabled and handles
 * only by logging. The product list is read once in Awake and shared by the request button and the
 * first-product buttons. A static instance property exposes the most recently awakened component
 * to other scripts.
 */
using UnityEngine;
using System.Collections;

using VoxelBusters.NativePlugins;

public class BillingManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it stays null until a component has woken; if several exist, the last
    /// one to wake replaces the others.
    /// </summary>
    public static BillingManager instance { get; private set; }

    private int m_productIter;
  

    //====================================================================================================
    // List of products.
    //====================================================================================================
    private System.Collections.Generic.List<BillingProduct> _products;

    void Awake()
    {
        instance = this;
        // Taken from the plugin settings rather than built here; the buy and ownership buttons
        // read element 0, so at least one product must be configured or the indexing throws.
        _products = NPSettings.Billing.Products;
    }
    void OnEnable()
    {
        // Subscribing here and removing in OnDisable ties the handlers to the enabled period, so a
        // disabled or destroyed component gets no callbacks and re-enabling does not add the same
        // handler twice.
        Billing.DidFinishProductsRequestEvent += BillingProductsRequestFinishedEvent;
        Billing.DidFinishTransactionEvent += TransactionFinishedEvent;
    }

    void OnDisable()
    {
        Billing.DidFinishProductsRequestEvent -= BillingProductsRequestFinishedEvent;
        Billing.DidFinishTransactionEvent -= TransactionFinishedEvent;
    }

    //====================================================================================================
    // PUBLIC METHODs : Billing Service 
    //====================================================================================================
    public void RequestBillingProducts(System.Collections.Generic.List<BillingProduct> products)
    {
        // Returns at once; the fetched products or an error arrive later in
        // BillingProductsRequestFinishedEvent.
        NPBinding.Billing.RequestForBillingProducts(products);
    }

    public void RestoreCompletedTransactions()
    {
        // Restored purchases come back through TransactionFinishedEvent, where RESTORED is handled
        // the same way as PURCHASED.
        NPBinding.Billing.RestoreCompletedTransactions();
    }

    public void BuyProduct(string _productIdentifier)
    {
        // Nothing is returned here; the outcome is reported through TransactionFinishedEvent.
        NPBinding.Billing.BuyProduct(_productIdentifier);
    }

    public bool IsProductPurchased(string _productIdentifier)
    {
        // Answered synchronously, unlike the request, restore and buy calls above.
        return NPBinding.Billing.IsProductPurchased(_productIdentifier);
    }
    //====================================================================================================
    //====================================================================================================
    // EVENT FUNCTIONs and CALLBACKS        
    //
    // Event Functions: Called when events are raised by Native Services Plugin.
    // That are usually a response to some request.
    //====================================================================================================
    //====================================================================================================

    //====================================================================================================
    // BILLING
    //
    // Called when we receive response back for requested list of products.
    //
    // _regProductsList     :   list of products.
    // _error               :   error, if an error has occured while retrieving products.
    //====================================================================================================
    void BillingProductsRequestFinishedEvent(System.Collections.IList _regProductsList, string _error)
    {
        Debug.Log("Received Billing Products Request Event =======================");

        // A null or empty error means success; the product list is read only in that case, so what
        // it holds on failure does not matter.
        if (string.IsNullOrEmpty(_error))
        {
            Debug.Log("Received products count  ======================= " + _regProductsList.Count);

            // Each element is cast to BillingProduct by foreach; an element of another type would
            // throw InvalidCastException.
            foreach (BillingProduct _iProduct in _regProductsList)
            {
                Debug.Log(_iProduct.ToString());
            }
        }
        else
        {
            Debug.Log("Error = ======================= " + _error);
        }
    }

    //====================================================================================================
    // BILLING
    //
    // Called whenever transaction is finished.
    //
    // _finishedTransactions    :   list of all finished transactions.
    //====================================================================================================
    void TransactionFinishedEvent(System.Collections.IList _finishedTransactions)
    {
        // The list can hold more than one transaction, so each is handled below in turn.
        Debug.Log("========== New Transaction Event Received. Transactions Received = " + _finishedTransactions.Count);

        // Iterate through all purchases
        foreach (BillingTransaction _iTransaction in _finishedTransactions)
        {
            // Check for the transaction state
            if (_iTransaction.TransactionState == eBillingTransactionState.PURCHASED || _iTransaction.TransactionState == eBillingTransactionState.RESTORED)
            {
                // Check for the verification status. 
                if(_iTransaction.VerificationState == eBillingTransactionVerificationState.SUCCESS)
                {
                    // Reached only when the state is PURCHASED or RESTORED and verification is
                    // SUCCESS; this warning is the only action taken, and no content is granted in
                    // this class.
                    Debug.LogWarning("========================== Purchase Sucess");
                }
            }

            // Accessing properties
            // Product Identifier Type
            System.String _productIdentifier = _iTransaction.ProductIdentifier;
            // UTC time stamp
            System.DateTime _transactionDateUTC = _iTransaction.TransactionDateUTC;
            // Local time stamp
            System.DateTime _transactionDateLocal = _iTransaction.TransactionDateLocal;
            // Transaction Identifier. Same as transaction identifier in iTunesConnect report.
            System.String _transactionIdentifier = _iTransaction.TransactionIdentifier;
            // Transaction receipt hash code.
            System.String _transactionReceipt = _iTransaction.TransactionReceipt;
            // Transaction state; Purchased, Failed, Restored, Refunded
            eBillingTransactionState _transactionState = _iTransaction.TransactionState;
            // Verification state; Success, Failed
            eBillingTransactionVerificationState _verificationState = _iTransaction.VerificationState;
            // Error description for failed purchases.
            System.String _errorDescription = _iTransaction.Error;
            // Raw purchase data [Android Purchases]
            System.String _rawPurhcaseData = _iTransaction.RawPurchaseData;

            // Print error description for failed cases.
            if (!string.IsNullOrEmpty(_errorDescription))
            {
                // Logged only when an error text exists, so successful transactions skip this
                // line.
                Debug.Log("========== Error Description = " + _errorDescription);
            }

            Debug.Log("========== Product Identifier = " + _productIdentifier);
            Debug.Log("========== Transaction State " + _transactionState);
            Debug.Log("========== Transaction Verification State " + _verificationState);
            Debug.Log("========== Transaction Date[UTC] = " + _transactionDateUTC);
            Debug.Log("========== Transaction Date[Local] = " + _transactionDateLocal);
            Debug.Log("========== Transaction Identifier = " + _transactionIdentifier);
            // The receipt and raw purchase data are reported only as present or absent, never
            // printed in full.
            Debug.Log("========== Transaction Receipt = " + (string.IsNullOrEmpty(_transactionReceipt) ? "none" : "received"));
            Debug.Log("========== Raw Purchase Data = " + (string.IsNullOrEmpty(_rawPurhcaseData) ? "none" : "received"));
        }
    }

    //====================================================================================================
    // C# UNITY
    //
    // Callback for OnGUI.
    //====================================================================================================
    void OnGUI()
    {
        
        // OnGUI can run several times a frame, but GUI.Button returns true only for the click
        // event, so each press sends one request; the buttons stack at x 310, y 10, 120, 230 and
        // 340, each 100 high with 10-pixel gaps.
        if (GUI.Button(new Rect(310, 10, 120, 100), "Request\nBilling\nProducts"))
        {
            RequestBillingProducts(_products);
        }
        if (GUI.Button(new Rect(310, 120, 120, 100), "Restore\nCompleted\nTransactions"))
        {
            RestoreCompletedTransactions();
        }
        if (GUI.Button(new Rect(310, 230, 120, 100), "BuyProduct 1"))
        {
            // Only the first configured product can be bought from this screen.
            BuyProduct(_products[0].ProductIdentifier);
        }
        if (GUI.Button(new Rect(310, 340, 120, 100), "Is\nProduct\nPurchased"))
        {
            // Logs True or False for the first configured product.
            Debug.Log("=========== " + IsProductPurchased(_products[0].ProductIdentifier ));
        }
       

    }
    //====================================================================================================
}
