/*
 * Fetches a JSON list of catalog or brand entries over the web and fills a scroll view's content
 * with item prefabs, creating them in batches of up to ten as the view scrolls. LoadProducts
 * starts the request. When the response arrives, Processjson parses it and StackProducts copies
 * each entry into mItemList, then creates the first batch through CreateProducts. LockScrollView
 * receives scroll positions: it creates later batches near the bottom and calls UpdateProducts to
 * reload every item after an over-pull at the top. DeleteProducts destroys the items, resets state
 * and restores the content offsets saved by LoadProducts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using LitJson;

public class LRScrollController : MonoBehaviour {
	
	/// <summary>
	/// "Catalog" or "Brands" selects the request URL; any other value leaves it empty unless an
	/// external URL has been set.
	/// </summary>
	public string mLoadingCatagory;
	public ScrollRect mScroll;
	public GameObject mProductPrefab,mContent;

	/// <summary>
	/// Number of items that fit before the content has to grow; CreateProducts enlarges it only for
	/// items beyond this count.
	/// </summary>
	private const int NO_PRODUCTS_VISIBLE = 6;
	/// <summary>
	/// Largest number of items created in one batch, both initially and for each scroll-triggered
	/// load.
	/// </summary>
	private const float NO_OF_LOADED_PRODUCTS_AT_A_TIME = 10.0f;

	private int mNumberOfProducts;
	private GameObject[] children;
	private bool mIsRefreshing,mDragged;
	private int mNumberOfLoadedObjectSets;
	/// <summary>
	/// Number of items created so far, which is the end index of the last batch; LockScrollView
	/// uses it to estimate content height.
	/// </summary>
	private int mCurrentLoadedItems;
	/// <summary>
	/// Index in mItemList of the next item to create; advanced after each batch.
	/// </summary>
	private int mStartLoadingFrom;
	/// <summary>
	/// Static, so it is shared by every instance: a URL set through one controller is consumed by
	/// the next request from any of them.
	/// </summary>
	private static string mExternalUrl = string.Empty;
	private List<CatalogItem> mItemList = new List<CatalogItem> ();
	private float mBottomValueOfContent, mTopValueOfContent;
	/// <summary>
	/// Parsed response, indexed in step with mItemList; CreateProducts and UpdateProducts read ids
	/// from it by the same index.
	/// </summary>
	private JsonData jsonvale;
	/// <summary>
	/// Height added to the content for each row of two items beyond the visible count.
	/// </summary>
	public int mProductPrefabHeight = 180, mDefaultPadding = 10;
	public float mRefreshThreashold = 1.02f;

	public GameObject mCatalogScrollView;
	public GameObject mNavDrawer;
	public GameObject mScriptHolder;
	public GameObject mMenuArrow;
	public GameObject mScreenManager;
	public GameObject mLoadingAnim;

	// Use this for initialization
	void Start () {}
	
	// Update is called once per frame
	void Update () {}
	
	void OnEnable(){
	}

	void OnDisable(){}

	public void InitializeCatalog(){
		LoadProducts ();
	}

	public void InitializeBrands(){
		LoadProducts ();
	}

	public void LoadProducts(){
		
		RequestDataFromServer ();
		// The request coroutine suspends at its first yield, so these offsets are saved and the
		// list replaced before the response can add anything to it.
		mBottomValueOfContent = mContent.GetComponent<RectTransform>().offsetMin.y;
		mTopValueOfContent = mContent.GetComponent<RectTransform>().offsetMax.y;
		mItemList = new List<CatalogItem> ();
	}
	
	public void DeleteProducts(){
		// Only objects tagged CatalogItem are destroyed. Destroy takes effect at the end of the
		// frame, so those objects still exist while the state is reset below.
		Transform[] children = this.gameObject.GetComponentsInChildren<Transform> ();
		foreach(Transform child in children){
			if(child.gameObject.tag.Equals("CatalogItem")){
				Destroy (child.gameObject);
			}
		}
		ResetCatalogItems ();

		mContent.GetComponent<RectTransform>().offsetMin = new Vector2(0, mBottomValueOfContent);
		mContent.GetComponent<RectTransform>().offsetMax = new Vector2(0, mTopValueOfContent);
	}
	 
	public void LockScrollView(Vector2 position){
		float y = position.y;
		// A position past the threshold (1.02 by default) marks a pull beyond the top. Once y
		// settles back within 0.0001 of 1, the pull counts as released and every item is reloaded.
		if (y > mRefreshThreashold) {
			mIsRefreshing = true;
		}
		if (mIsRefreshing && Mathf.Abs (y - 1) < 0.0001f) {
			mDragged = true;
		}

		if (mDragged) {
			mIsRefreshing = false;
			mDragged = false;
			UpdateProducts ();
		}

		Debug.Log ("xxxx = " + position.y);
		// Estimates content height as 170 per row of two items plus 20, then scales it by y.
		// Example: with 10 items, 170 × 5 + 20 = 870, so this becomes true once y drops below 609
		// / 870 ≈ 0.7.
		bool vNearBottom = ((170 * Mathf.Ceil (mCurrentLoadedItems / 2f)) + 20) * position.y < 609;

		// The next batch is the remaining items, capped at ten. With 25 products and 10 created,
		// it is 10 (items 10 to 19), then 5, then 0. A zero batch still calls CreateProducts,
		// which then creates nothing.
		int vNumberOfObjects = (int)Mathf.Min ((mNumberOfProducts - mStartLoadingFrom), NO_OF_LOADED_PRODUCTS_AT_A_TIME);
		if (position.y > 0 && vNearBottom && vNumberOfObjects > -1) {
			
			CreateProducts (mStartLoadingFrom, mStartLoadingFrom + vNumberOfObjects);
			Debug.Log ("start = " + mStartLoadingFrom + "x= " + vNumberOfObjects);
			mStartLoadingFrom = mStartLoadingFrom + vNumberOfObjects;
		}
	}

	public void CreateProducts(int start,int end){

		// The items past the first six, halved and rounded up to rows, give the extra height.
		// Example: end 25 gives 19 items, which is 10 rows, or 1800 units below the top offset at
		// the default height of 180.
		int vNumberOfRows = (end - NO_PRODUCTS_VISIBLE);
		int vSethight = Mathf.CeilToInt (vNumberOfRows / 2f) * mProductPrefabHeight;
		float height = mContent.GetComponent<RectTransform>().offsetMax.y;

		// Below six items, the offsets are left as they are.
		if(end >= NO_PRODUCTS_VISIBLE){
			mContent.GetComponent<RectTransform>().offsetMin = new Vector2 (0, height - vSethight);
		}

		// Indexes mItemList and jsonvale with i, so end must not exceed the number of parsed
		// entries.
		for (int i=start; i< end; i++) {
			GameObject itemsPrefab = GameObject.Instantiate (mProductPrefab);
			// SetParent keeps the world transform by default, so the local scale is reset to one
			// after parenting.
			itemsPrefab.transform.SetParent (mContent.transform);
			(itemsPrefab.GetComponent<RectTransform> ()).localScale = new Vector3 (1, 1, 1);
			// Each item fills itself in a coroutine run on this controller, using the prefab's
			// children named Dynamic Image, LoadingAnim and Text.
			StartCoroutine (itemsPrefab.GetComponent<LoadItemsFromServer> ().SetDetailsOfItems (mItemList [i].url, (itemsPrefab.transform.FindChild ("Dynamic Image")).gameObject, (itemsPrefab.transform.FindChild ("LoadingAnim")).gameObject, (itemsPrefab.transform.FindChild ("Text")).gameObject, mItemList [i].name, jsonvale[i]["id"].ToString()));
		}

		// The items under mContent in the order they were created, the order of mItemList.
		children = System.Array.ConvertAll (mContent.GetComponentsInChildren<LoadItemsFromServer> (), item => item.gameObject);
		mCurrentLoadedItems = end;
	}

	public void UpdateProducts(){
		int i=0;
		if (children != null) {
			// Relies on children being in the same order as mItemList, so the counter i matches
			// each object to its entry. The loading icon is reset before the details are requested
			// again.
			foreach (GameObject child in children) {
				child.GetComponent<LoadItemsFromServer>().ReloadLoadIcon((child.transform.FindChild("LoadingAnim")).gameObject);
				StartCoroutine(child.GetComponent<LoadItemsFromServer>().SetDetailsOfItems(mItemList[i].url,(child.transform.FindChild("Dynamic Image")).gameObject, (child.transform.FindChild("LoadingAnim")).gameObject,(child.transform.FindChild("Text")).gameObject, mItemList[i].name,jsonvale[i]["id"].ToString()));
				++i;
			}
		}
	}
	
	public void StackProducts(){
		Debug.Log ("No of products at stack start = " + mNumberOfProducts);
		Debug.Log ("No of products at stack mid = " + mNumberOfProducts);
		
		// Appends one entry per parsed element, reading its name, id and image. mItemList must
		// start empty, which LoadProducts arranges by replacing the list before the response
		// arrives.
		for (int i=0; i<mNumberOfProducts; i++) {
			Debug.Log ("inside for " + i);
			CatalogItem mItem = new CatalogItem ();
			mItem.name = jsonvale[i]["name"].ToString();
			mItem.productID = jsonvale[i]["id"].ToString();
			mItem.url = jsonvale[i]["image"].ToString();
			mItemList.Add (mItem);
		}
		
		// Example: 7 products give 0 full sets, so all 7 are created at once; 23 products give 2
		// sets, so the first batch is 10.
		mNumberOfLoadedObjectSets = (int)Mathf.Floor(mNumberOfProducts/NO_OF_LOADED_PRODUCTS_AT_A_TIME);
		
		if(mNumberOfLoadedObjectSets < 1){
			mCurrentLoadedItems = mNumberOfProducts;
		}else{
			mCurrentLoadedItems = (int)NO_OF_LOADED_PRODUCTS_AT_A_TIME;
		}
		
		Debug.Log ("start from = " + mStartLoadingFrom);
		Debug.Log ("end from = " + mCurrentLoadedItems);

		CreateProducts (mStartLoadingFrom, mCurrentLoadedItems);
		mStartLoadingFrom = mCurrentLoadedItems;
		
		Debug.Log ("No of products at stack end = " + mNumberOfProducts);
	}

	public void ResetCatalogItems(){
		jsonvale = null;
		children = null;
		mCurrentLoadedItems = 0;
		mStartLoadingFrom = 0;
		mNumberOfLoadedObjectSets = 0;
		mNumberOfProducts = 0;
		// With both flags set, the next LockScrollView call runs UpdateProducts at once, which
		// does nothing while children is still null.
		mDragged= true;
		mIsRefreshing = true;
		mExternalUrl = string.Empty;
		mItemList.Clear ();
	}

	public void RequestDataFromServer(){
		string url = string.Empty;
		
		if (mLoadingCatagory == "Catalog") {
			url = "https://www.catalog-service.example/get/0/catalog";
		} else if (mLoadingCatagory == "Brands") {
			url = "https://www.catalog-service.example/get/0/brands";
		}

		// The animation is hidden only when GetDataFromUrl succeeds; on an error it stays shown.
		mLoadingAnim.SetActive (true);

		// A non-empty external URL overrides the category URL for this one request and is cleared
		// right after the coroutine starts.
		if ((mExternalUrl != string.Empty && mExternalUrl != null)) {
			url = mExternalUrl;
		}

		StartCoroutine(GetDataFromUrl(url)); 

		mExternalUrl = string.Empty;
	}

	private void Processjson(string jsonString){
		jsonvale = JsonMapper.ToObject (jsonString); 
		Debug.Log (jsonString);
		// Each parsed element becomes one item, so the element count is the product count that
		// StackProducts uses.
		mNumberOfProducts = jsonvale.Count;
		StackProducts ();
	}

	public IEnumerator GetDataFromUrl(string url){
	
		WWW www = new WWW (url);
		yield return www;
		if (www.error == null) {
			Processjson (www.data);
			Debug.Log(url);
			mLoadingAnim.SetActive(false);
		} else {
			Debug.Log ("WWW Error: " + www.error);
		}
	}

	public void LoadObjectOrCatalog(string id){
		Debug.Log ("Catagory = " + mLoadingCatagory);
		
		if (mLoadingCatagory == "Catalog") {
			ViewProductPage(id);
		} else if (mLoadingCatagory == "Brands") {
		}
	}

	public void LoadCatalogFromBrand(string id){
		LoadProducts ();
	}

	public void SetExternalUrl(string url){
		mExternalUrl = url;
	}

	private void RedirectToCatalogScreen(){
	}

	public void ViewProductPage(string scene_id){
	}
}
