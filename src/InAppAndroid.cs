/*
 * Connects the shared purchase flow to an Android activity over JNI. Each static helper calls a
 * named method on the Unity player's current activity, and skips the call (or returns a default)
 * when no activity is cached. Price retrieval builds two JSON-style arrays of product ids, sends
 * them to the activity, and copies the returned prices into the product list by id. Purchase
 * results are not pushed back: Update polls the activity's response state and SKU about once per
 * second and routes each finished state to the base class callbacks. Those callbacks reach the
 * native hooks below, which tell the activity the message was read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class InAppAndroid : InAppBase {

	/// <summary>
	/// State codes returned by getResponseStateIAB, which Update switches on. getResponseState
	/// returns -1 when no activity exists, and -1 falls to the default case.
	/// </summary>
	public const int STATE_COMPLETE_OK = 0;
	public const int STATE_PENDING = 1;
	public const int STATE_COMPLETE_CANCEL = 2;
	public const int STATE_COMPLETE_FAIL = 3;
	public const int STATE_COMPLETE_RESTORE = 4;
	
	
	//--- variables ---
	public static AndroidJavaObject currentActivity;
	/// <summary>
	/// Whole seconds of real time at the last poll. Update compares against it so polling runs at
	/// most once per second.
	/// </summary>
	private int previousTime;
	private int responseCode = STATE_PENDING;
	private String skuCode = string.Empty;

	//--------------------------------------
	protected override void InitNative()
	{
		if (currentActivity==null) {
			// Attaches the calling thread to the JVM before the Java class is looked up.
			AndroidJNI.AttachCurrentThread();
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
		}
	}
	
	//--------------------------------------
	protected override void RequestPurchaseNative(string name)
	{		
		startPurchaseInApp(name);
	}
	
	//--------------------------------------
	protected override void RequestRestoreNative(bool auto = false)
	{
		restorePurchases();
	}
	
	//--------------------------------------
	protected override void retrieveInAppPricesNative()
	{
		// Each string starts as "[", so Length>2 means at least one quoted id is already present
		// and a comma is needed first. Ids a and b give ["a","b"].
		string entitlements = "[", permanents = "[";
		string[] iphoneIDs = new string[productsList.Count];
		Debug.Log("productsList:"+productsList.Count);
		
		for (int i=0 ; i<productsList.Count ; i++) {
			//--- ids ---
			iphoneIDs[i] = productsList[i].name_id;

			//--- Android ---
			if (entitlements.Length>2) entitlements+=',';
			entitlements+="\""+productsList[i].name_id+"\"";
			
			if (productsList[i].permanent) {
				if (permanents.Length>2) permanents+=',';
				permanents+="\""+productsList[i].name_id+"\"";
			}
		}
		
		entitlements+=']';
		permanents+=']';
		Debug.Log(entitlements);
		Debug.Log(permanents);
		
		string jsonProductsData = initInapps(entitlements, permanents, iphoneIDs);
		Debug.Log(jsonProductsData);
		// Prices change only when the activity returns non-empty text that parses as an object
		// keyed by product id. eventPricesRetrieved fires in every case.
		if (jsonProductsData!=string.Empty) {
			bool succesfullyParsed = false;
			object nodeContent = JsonParser.JsonDecode(jsonProductsData, ref succesfullyParsed);

			if (succesfullyParsed) {
				Dictionary<string, object> values = (Dictionary<string, object>)nodeContent;
				for (int i=0 ; i<productsList.Count ; i++) {
					if (values.ContainsKey(productsList[i].name_id)) {
						// The price is stored as the returned text, and RequestPurchase in the
						// base class compares it against "0".
						productsList[i].price = values[productsList[i].name_id].ToString();
					}
				}
			}
		}

		eventPricesRetrieved();
	}

	protected override void purchaseCompleteCallbackNative(string productId) {
		unityMessageRead();
	}
	
	protected override void purchaseCancelledCallbackNative(string productId) {
		unityMessageRead();
		// 1 is the STATE_PENDING value, stored after the read acknowledgement.
		responseCode = 1;
	}

	protected override void purchaseErrorCallbackNative(string productId) {
		unityMessageRead();
		responseCode = 1;
	}

	protected override void purchaseRestoreCallbackNative(string productId) {
		unityMessageRead();
		responseCode = 1;
	}

	void Update() {
		//// Control de tiempo
		if (Mathf.Floor(Time.realtimeSinceStartup)>previousTime) {
			previousTime = Mathf.FloorToInt(Time.realtimeSinceStartup);
			responseCode = getResponseState();
			skuCode = getSKU();

			switch (responseCode) {
				case STATE_PENDING: break;
				case STATE_COMPLETE_OK:
					purchaseCompleteCallback(skuCode);
					break;
				case STATE_COMPLETE_CANCEL:
					purchaseCancelledCallback(skuCode);
					break;
				case STATE_COMPLETE_FAIL:
					purchaseErrorCallback(skuCode);
					break;
				case STATE_COMPLETE_RESTORE:
					// In the restore state the SKU text is decoded as a JSON array of product ids,
					// and each id gets its own restore callback.
					ArrayList skus = (ArrayList) JsonParser.JsonDecode(skuCode);
			       	for(int i = 0; i < skus.Count; ++i) {
			        	purchaseRestoreCallback(skus[i].ToString());
			       	}
					break;
				default: break;
			}
		}
	}

	//--------------------------------------
	public static string initInapps(string ent, string permanent, string[] iphoneIds)
	{
		if (currentActivity == null) {
			AndroidJNI.AttachCurrentThread();
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
		}
		string result = string.Empty;
		result = currentActivity.Call<string> ("setProductsIAB",ent, permanent);
		return result;
	}
	
	public static void startPurchaseInApp(string name)
	{
		Debug.Log("startPurchaseInApp: "+name);
		// When no activity is cached, the purchase request is only logged.
		if (currentActivity!=null)
			currentActivity.Call("purchaseIAB", name);
	}

	public static int getResponseState(){
		int result = -1;
		if (currentActivity != null) {
			result = currentActivity.Call<int> ("getResponseStateIAB");
		}
		return result;
	}

	public static string getSKU(){
		string result = string.Empty;
		if (currentActivity != null) {
			result = currentActivity.Call<string> ("getSKU");
		}
		return result;
	}

	public static void restorePurchases(){
		if (currentActivity != null)
			currentActivity.Call("restorePurchasesIAB",string.Empty);
	}

	public static void unityMessageRead(){
		if (currentActivity!=null)
			currentActivity.Call("unityMessageReadIAB");
	}

}
