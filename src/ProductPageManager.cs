using UnityEngine;

public class ProductPageManager : MonoBehaviour {
    public GameObject mScriptHolder;

    /// <summary>
    /// Makes the product the current one, so the page's Inquire and Purchase buttons speak of it.
    /// </summary>
    public void LaunchProductPage(string id)
    {
        LRCommon.LR_CURRENT_SCENE_ID = id;
        mScriptHolder.GetComponent<EventManager>().TriggerOnProductScreenLaunched();
    }
}
