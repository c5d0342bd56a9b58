/*
 * Plain data holder pairing a url, a name and a product ID.
 */
using UnityEngine;

class CatalogItem {

	public string url;
	public string name;
	public string productID;

}
