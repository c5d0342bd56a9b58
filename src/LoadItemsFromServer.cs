/*
 * Fills one product tile from the server. SetDetailsOfItems stores its arguments, shows the
 * loading icon and downloads the image. After the loading animation fades out, it shows either the
 * picture with the item name or a no-connection icon and text. The stored arguments let
 * LoadIfNotLoaded retry the same download when the product back-button event fires while the
 * object is enabled. A tile that has already loaded only replays its finish animation. ButtonClick
 * forwards the stored id through the event manager.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LoadItemsFromServer : MonoBehaviour {

    public GameObject mDynamicImage;
    public Sprite mLoadIcon;
    public Sprite mNoConnection;
    private string mObjectId;
    private GameObject mScriptHolder;

    /// <summary>
    /// Set only on a successful download. It decides whether the back-button event retries the
    /// download or just hides the loading icon.
    /// </summary>
    private bool isLoaded;

    private string mUrl;
    private GameObject mLoadDynamicImage;
    private GameObject mLoadingAnim;
    private GameObject mTextBox;
    private string mItemName;

	// Use this for initialization
	void Start () {
        mScriptHolder = GameObject.Find("ScriptHolder");
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnEnable()
    {
        // Subscribing in OnEnable and unsubscribing in OnDisable keeps a disabled tile from
        // reacting to the static event.
        EventManager.OnBackButtonOfProductPressed += LoadIfNotLoaded;
    }

    void OnDisable()
    {
        EventManager.OnBackButtonOfProductPressed -= LoadIfNotLoaded;
    }

    public IEnumerator SetDetailsOfItems(string url, GameObject dynamicimage, GameObject loadinganim, GameObject textbox, string itemname, string id)
    {
        mObjectId = id;
        mUrl = url;
        mLoadDynamicImage = dynamicimage;
        mLoadingAnim = loadinganim;
        mTextBox = textbox;
        mItemName = itemname;


        //Set Loading animation as default
        loadinganim.GetComponent<Image>().sprite = mLoadIcon;
        // Start downloading 
        Image img = dynamicimage.GetComponent<Image>();
        WWW www = new WWW(url);
        yield return www;

        // For both outcomes, the loading animation finishes and fades out over one second before
        // the result is shown.
        loadinganim.GetComponent<Animator>().SetTrigger("download_complete");
        loadinganim.GetComponent<Image>().CrossFadeAlpha(0f, 1f, false);
        yield return new WaitForSeconds(1f);


        if (!string.IsNullOrEmpty(www.error))
        {
            // On an error the image gets the no-connection sprite and isLoaded stays false, so a
            // later back-button event downloads again.
            img.sprite = null;
            loadinganim.GetComponent<Image>().sprite = null;
             dynamicimage.GetComponent<Image>().sprite = mNoConnection;
             loadinganim.GetComponent<Image>().CrossFadeAlpha(0f, 1f, false);
             textbox.GetComponent<Text>().text = "No internet Connection";
        }
        else
        {
            // Each read of www.texture makes a new texture, so it is read once.
            Texture2D texture = www.texture;
            img.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            textbox.GetComponent<Text>().text = itemname;
            isLoaded = true;
        }
        img.CrossFadeAlpha(1f, 1f, false);

        yield return new WaitForSeconds(1f);
        
    }

    //for retry
    public void ReloadLoadIcon(GameObject image)
    {
        image.GetComponent<Image>().CrossFadeAlpha(1f, 1f, false);
        image.GetComponent<Image>().sprite = mLoadIcon;
        image.GetComponent<Animator>().SetTrigger("download_start");
    }

    public void ButtonClick()
    {
        // Perform events like open a dialog box show product info from 3rd party with id
        mScriptHolder.GetComponent<EventManager>().TriggerOnProductItemClicked(mObjectId);
    }

    private void LoadIfNotLoaded()
    {
        if(!isLoaded)
            StartCoroutine(SetDetailsOfItems(mUrl, mLoadDynamicImage, mLoadingAnim, mTextBox, mItemName, mObjectId));
        else
        {
            mLoadingAnim.GetComponent<Animator>().SetTrigger("download_complete");
            mLoadingAnim.GetComponent<Image>().CrossFadeAlpha(0f, 1f, false);
        }
    }


}
