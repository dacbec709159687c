/*
 * Singleton MonoBehaviour that holds the product catalogue and routes the purchase flow, while
 * platform subclasses supply the *Native hooks and event handlers. Init copies the products once,
 * then runs native setup, price retrieval and an automatic restore in that order. Every result
 * callback first calls its native hook, then raises the matching event with the product looked up
 * by name id, which is null when the id is unknown.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class InAppBase : MonoBehaviour {
	//// Products list
	protected List<InAppProduct> productsList = new List<InAppProduct>();

	/// <summary>
	/// One store product. price holds store text, and the value "0" sends a purchase straight to
	/// completion.
	/// </summary>
	public class InAppProduct{
		public int id;
		public string name_id;
		public string name_literal;
		public string desc_literal;
		public string price;
		public float price_euros;
		public bool permanent;
		public int purchase_level;

		public InAppProduct(int _id, string _nameId, string _price, bool _permanent, int _level, float euros){
			id = _id;
			name_id = _nameId;
			price = _price;
			permanent = _permanent;
			purchase_level = _level;
			price_euros = euros;
		}
	}

	/// <summary>
	/// Set by the first Awake. Any later copy destroys its own GameObject.
	/// </summary>
	private static InAppBase instance = null;
	private bool initialized = false;

	//// Abstract methods
	protected abstract void eventPricesRetrieved ();
	protected abstract void eventPurchaseCompleted (InAppBase.InAppProduct prod);
	protected abstract void eventPurchaseCancelled (InAppBase.InAppProduct prod);
	protected abstract void eventPurchaseError (InAppBase.InAppProduct prod);
	protected abstract void eventRestoreCompleted (InAppBase.InAppProduct prod);
	
	protected abstract void InitNative();
	protected abstract void RequestPurchaseNative(string name);
	protected abstract void RequestRestoreNative(bool auto = false);
	protected abstract void retrieveInAppPricesNative();
	
	protected abstract void purchaseCompleteCallbackNative(string productId);
	protected abstract void purchaseCancelledCallbackNative(string productId);
	protected abstract void purchaseErrorCallbackNative(string productId);
	protected abstract void purchaseRestoreCallbackNative(string productList);

	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <returns>The instance.</returns>
	public static InAppBase GetInstance()
	{
		return instance;
	}

	//------------------------------------------
	void Awake () {

		if (instance != null && instance != this){
			Destroy(gameObject);
			return;
		}
		
		instance = this;
		// Keeps the surviving instance across scene loads.
		DontDestroyOnLoad(gameObject);
	}

	//------------------------------------------
	public virtual void Start () {
	}

	//------------------------------------------
	public List<InAppProduct> getProductList(){
		return productsList;
	}

	public InAppProduct getProductByNameID(string name_id){
		// Linear search that returns the first match, so a duplicated id always resolves to the
		// earlier entry. It returns null when nothing matches.
		for (int i = 0; i< productsList.Count; i++) {
			if(productsList[i].name_id == name_id){
				return productsList[i];
			}
		}
		return null;
	}
	
	public InAppProduct getProductByID(int id){
		for (int i = 0; i< productsList.Count; i++) {
			if(productsList[i].id == id){
				return productsList[i];
			}
		}
		return null;
	}

	//------------------------------------------
	public void Init(List<InAppProduct> _products) {
		// Later calls are ignored, so the product list and native setup happen only once.
		if (initialized) return;
		
		productsList.Clear();
		// The list itself is copied, but the InAppProduct objects are shared, so price updates
		// also show in the caller's objects.
		productsList.AddRange(_products);

		InitNative();
		retrieveInAppPrices();		
		// Passes true, marking this as the automatic restore.
		RequestRestore(true);
		
		initialized = true;
	}
	
	//------------------------------------------
	public void RequestPurchase(string name){
		// An unknown name makes the lookup return null, and reading price then throws.
		if (getProductByNameID(name).price != "0") {
			RequestPurchaseNative(name);
		}else{
			// A price of exactly "0" skips the store and reports completion directly.
			purchaseCompleteCallback(name);
		}
	}
	
	//------------------------------------------
	public void RequestPurchase (int id){
		Debug.Log(id);
		// Returns null for an unknown id, so the log line below would throw.
		InAppProduct product = getProductByID(id);
		Debug.Log(product.name_id);
		Debug.Log(product.price);
		if (product.price != "0"){
			Debug.Log("RequestPurchaseNative");
			RequestPurchaseNative(product.name_id);
		}else{
			Debug.Log("purchaseCompleteCallback");
			purchaseCompleteCallback(product.name_id);
		}
	}
	
	//------------------------------------------
	public void RequestRestore(bool auto = false){
		RequestRestoreNative(auto);
	}

	private void retrieveInAppPrices(){
		retrieveInAppPricesNative();
	}

	protected void purchaseCompleteCallback(string productId) {
		// The native hook runs before the event. The event receives null when productId is not in
		// the list.
		purchaseCompleteCallbackNative(productId);
		eventPurchaseCompleted(getProductByNameID(productId));
	}
	
	protected void purchaseCancelledCallback(string productId) {
		purchaseCancelledCallbackNative(productId);
		eventPurchaseCancelled(getProductByNameID(productId));
	}
	
	protected void purchaseErrorCallback(string productId) {
		purchaseErrorCallbackNative(productId);
		eventPurchaseError(getProductByNameID(productId));
	}
	
	protected void purchaseRestoreCallback(string productId) {
		purchaseErrorCallbackNative(productId);
		eventRestoreCompleted(getProductByNameID(productId));
	}

}
