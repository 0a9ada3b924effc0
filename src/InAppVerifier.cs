/*
 * Checks a store purchase in up to three stages chosen by VerificationStrenght: no check, a local
 * receipt check with Unity's CrossPlatformValidator, then a JSON POST to a remote verifier whose
 * reply text is scanned for marker strings. The public Verify methods only start coroutines, so
 * results arrive on later frames through the success, fail or server-error callback the caller
 * passes in. Android requests are built from GooglePurchaseData, which unwraps the nested receipt
 * JSON.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class InAppVerifier : MonoBehaviour {
    const string kiOSServerURL = "https://iap-verify.example/iap/v-apple/";
    const string kAndroidServerURL = "https://iap-verify.example/iap/v-android/";
    /// <summary>
    /// Replies are tested by substring in this order, and only a reply containing this mark counts
    /// as success; any other finished reply goes to the fail callback.
    /// </summary>
    const string kValidatedSign = "VALIDATED";
    const string kNotValidatedSign = "NOT VALID";
    const string kValidateErrorSign = "VALIDATEERROR";
    /// <summary>
    /// Polling step in seconds; with the default 8 second timeout the wait loop runs about 80 times
    /// before giving up.
    /// </summary>
    const float kCheckPeriod = 0.1f;

    [SerializeField]
    float _checkTimeout = 8f;
    /// <summary>
    /// Sent as the password in the iOS request; the IOSAPPINAPPKEY remote setting overrides it when
    /// present.
    /// </summary>
    [SerializeField]
	string _iOSPrivateKey = string.Empty;
    /// <summary>
    /// Sent as pkl in the Android request, next to the sandbox key sent as pks.
    /// </summary>
    [SerializeField]
    string _googlePublicLiveKey = string.Empty;
    [SerializeField]
    string _googlePublicSandboxKey = string.Empty;
    /// <summary>
    /// Set by AdvertisingIdentifierCallback; it stays empty until that callback runs.
    /// </summary>
    public string idfa = string.Empty;

    /// <summary>
    /// The return value only picks the log message; idfa is set later, if at all, by the callback.
    /// </summary>
    void Start() {
        if (Application.RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback)) {
            MyDebug.Log("Verifier: AdvertisingIdentifier requested succesfully");
        } else {
            MyDebug.Log("Verifier: AdvertisingIdentifier does not supported");
        }
    }

    /// <summary>
    /// Unwraps a Google Play receipt: the outer JSON holds Payload as a string, which is itself
    /// JSON with json and signature fields, so it is parsed twice.
    /// </summary>
    public class GooglePurchaseData {
        [Serializable]
        struct GooglePurchasePayload {
            public string json;
            public string signature;
        }

        [Serializable]
        struct GooglePurchaseReceipt {
            public string Payload;
        }

        public string inAppPurchaseData;
        public string inAppDataSignature;

        public GooglePurchaseData(string receipt) {
            try {
                GooglePurchaseReceipt r = JsonUtility.FromJson<GooglePurchaseReceipt>(receipt);
                GooglePurchasePayload p = JsonUtility.FromJson<GooglePurchasePayload>(r.Payload);
                inAppPurchaseData = p.json;
                inAppDataSignature = p.signature;
            }
            catch {
                // Any parse failure leaves both fields empty, so GetVerifierReceiptData then
                // returns an empty string.
                MyDebug.Log("Could not parse receipt: " + receipt);
                inAppPurchaseData = string.Empty;
                inAppDataSignature = string.Empty;
            }
        }

        /// <summary>
        /// The data is embedded unquoted because it is already a JSON object, while the signature
        /// is quoted; for example data {"orderId":"A"} and signature S give {
        /// "data":{"orderId":"A"}, "signature":"S"}.
        /// </summary>
        public string GetVerifierReceiptData() {
            if (string.IsNullOrEmpty(inAppPurchaseData) || string.IsNullOrEmpty(inAppDataSignature)) {
                return string.Empty;
            }
            string googleReceiptdata = "{ \"data\":" + inAppPurchaseData + ", \"signature\":\"" + inAppDataSignature + "\"}";
            return googleReceiptdata;
        }
    }

    /// <summary>
    /// Mirrors Unity IAP's unified receipt; JsonUtility fills these public fields by name, and
    /// Payload carries the store-specific receipt.
    /// </summary>
    [Serializable]
    public class ReceiptInfo {
        public string Store;
        public string TransactionID;
        public string Payload;
    }

    /// <summary>
    /// Each level runs the stages of the ones before it: DontVerify reports success at once,
    /// LocalVerify stops after the local check, ServerVerify also queries the server.
    /// </summary>
    public enum VerificationStrenght {
        DontVerify,
        LocalVerify,
        ServerVerify
    }

    public delegate void VerifySuccess(Product product);
    public delegate void VerifyFail(Product product);
    public delegate void VerifyServerError(Product product);
    public delegate void SubscriptionSent(Product product, bool isOK);

    /// <summary>
    /// Returns immediately; the coroutine runs on this component, so it stops if its GameObject is
    /// deactivated or destroyed.
    /// </summary>
    public void VerifyPurchaseIOS(Product product, VerifySuccess VSuccsessFunc, VerifyFail VFailFunc, VerifyServerError VServerErrorFunc, VerificationStrenght verificationStrenght = VerificationStrenght.ServerVerify) {
        StartCoroutine(VerifyPurchaseIOSAppStoreCorutine(product, VSuccsessFunc, VFailFunc, VServerErrorFunc, verificationStrenght));
    }

    public void VerifyPurchaseAndroidGoogle(Product product, VerifySuccess VSuccsessFunc, VerifyFail VFailFunc, VerifyServerError VServerErrorFunc, VerificationStrenght verificationStrenght = VerificationStrenght.ServerVerify) {
        StartCoroutine(VerifyPurchaseAndroidGoogleCorutine(product, VSuccsessFunc, VFailFunc, VServerErrorFunc, verificationStrenght));
    }

    private void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg) {
        this.idfa = advertisingId;
    }

    IEnumerator VerifyPurchaseIOSAppStoreCorutine(Product product, VerifySuccess VSuccsessFunc, VerifyFail VFailFunc, VerifyServerError VServerErrorFunc, VerificationStrenght verificationStrenght) {
        // For App Store receipts Payload is the base64 receipt, sent to the server unchanged.
        var rInfo = JsonUtility.FromJson<InAppVerifier.ReceiptInfo>(product.receipt);
        var receipt = rInfo.Payload;
        var transactionID = product.transactionID;

        if (Debug.isDebugBuild) {
            var b64_bytes = Convert.FromBase64String(receipt);
            var result = Encoding.UTF8.GetString(b64_bytes);
            MyDebug.Log("InAppVerifier: " + transactionID + " " + rInfo.TransactionID + "receipt: " + result);
        }

        if (verificationStrenght == VerificationStrenght.DontVerify) {
            MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Validation disabled, success");
            VSuccsessFunc(product);
            yield break;
        }

        MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Starting local verification");
        // Validate throws IAPSecurityException when the receipt fails the checks against the
        // tangle data and this app's identifier; that path ends in the fail callback.
        CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
        try {
            // On Google Play, result will have a single product Id.
            // On Apple stores receipts contain multiple products.
            var result = validator.Validate(product.receipt);
            MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Local validating finished");
        }
        catch (IAPSecurityException) {
            MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Local validation failed");
            VFailFunc(product);
            yield break;
        }

        if (verificationStrenght == VerificationStrenght.LocalVerify) {
            VSuccsessFunc(product);
            yield break;
        }

        var iosKey = RemoteSettings.GetString("IOSAPPINAPPKEY", _iOSPrivateKey);

        // With no key the server step is skipped and the local result counts as success.
        if (string.IsNullOrEmpty(iosKey)) {
            VSuccsessFunc(product);
            yield break;
        }

        MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Starting server verification");
        // Built by concatenation; a base64 receipt contains no quotes or backslashes, so it needs
        // no escaping here.
        var textQuary = "{\"receiptdata\":\"" + receipt + "\",\"password\":\"" + iosKey+"\"}";
        var postData = Encoding.UTF8.GetBytes( textQuary);
        var headers = new Dictionary<string, string> {
            {"Content-Type", "application/json"}
        };
        var timeOut = _checkTimeout;
        WWW www = new WWW(kiOSServerURL, postData, headers);
        while (!www.isDone && timeOut > 0) {
            timeOut -= kCheckPeriod;
            yield return new WaitForSeconds(kCheckPeriod);
        }
        // Any request that finished, even with an empty or unexpected body, ends in success or
        // fail; only an unfinished request reaches the server-error branch.
        if (www.isDone) {
            MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Server answer recieved");

            var answer = www.text;
            if (answer.Contains(kValidatedSign)) {
                VSuccsessFunc(product);
            }
            else if (answer.Contains(kNotValidatedSign)) {
                VFailFunc(product);
            }
            else if (answer.Contains(kValidateErrorSign)) {
                VFailFunc(product);
            }
            else {
                VFailFunc(product);
            }
        }
        else {
            MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Server timed out!");
            VServerErrorFunc(product);
        }
    }

    /// <summary>
    /// Same stages as the iOS path, but the receipt is unwrapped first and the server gets the
    /// Google data and signature plus both public keys.
    /// </summary>
    IEnumerator VerifyPurchaseAndroidGoogleCorutine(Product product, VerifySuccess VSuccsessFunc, VerifyFail VFailFunc, VerifyServerError VServerErrorFunc, VerificationStrenght verificationStrenght) {
        var googleReceiptdata = new GooglePurchaseData(product.receipt);
        var transactionID = product.transactionID;

        if (verificationStrenght == VerificationStrenght.DontVerify) {
            MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Validation disabled, success");
            VSuccsessFunc(product);
            yield break;
        }

        MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Starting local verification");
        CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
        try {
            var result = validator.Validate(product.receipt);
            MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Local validating finished");
        }
        catch (IAPSecurityException) {
            MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Local validation failed");
            VFailFunc(product);
            yield break;
        }

        if (verificationStrenght == VerificationStrenght.LocalVerify) {
            VSuccsessFunc(product);
            yield break;
        }

        MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Starting server verification");
        // Empty when GooglePurchaseData could not parse the receipt; it is inserted unquoted below
        // since it is already a JSON object.
        var receiptData = googleReceiptdata.GetVerifierReceiptData();
        MyDebug.Log("Verifier: receiptdata: " + receiptData);
        var textQuary = "{\"receiptdata\":" + receiptData + ",\"pks\":\"" + _googlePublicSandboxKey + "\", \"pkl\":\"" + _googlePublicLiveKey + "\"}";  
        MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: quary:  " + textQuary);
        var postData = Encoding.UTF8.GetBytes(textQuary);
        var headers = new Dictionary<string, string> {
            {"Content-Type", "application/json"}
        };

        var timeOut = _checkTimeout;
        WWW www = new WWW(kAndroidServerURL, postData, headers);
        while (!www.isDone && timeOut > 0) {
            timeOut -= kCheckPeriod;
            yield return new WaitForSeconds(kCheckPeriod);
        }
        if (www.isDone) {
            MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Server answer recieved");
            var answer = www.text;
            if (answer.Contains(kValidatedSign)) {
                VSuccsessFunc(product);
            }
            else if (answer.Contains(kNotValidatedSign)) {
                VFailFunc(product);
            }
            else if (answer.Contains(kValidateErrorSign)) {
                VFailFunc(product);
            }
            else {
                VFailFunc(product);
            }
        }
        else {
            MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Server timed out!");
            VServerErrorFunc(product);
        }
    }
}
