/*
 * Exercises the catalog, brand and product screens and the inquiry and purchase requests against
 * each App's own server copy. Lists are moved by LockScrollView presses that set the scroll
 * position. The tests then count ProductItem(Clone) entries or download_start marks in App.Show()
 * to see how many items loaded and how often they were started. Requests the app sends show up as
 * lines of App.Recorded, and the inquiry form is checked through its shown lines. OpenProduct
 * gives the common start: the catalog loaded and its first item opened.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>Catalog, Brands, Product page, inquiry and purchase.</summary>
public class CatalogTests
{
    /// <summary>
    /// Splitting on part gives one more piece than there are non-overlapping matches. For example,
    /// "a-b-c" split on "-" gives 3 pieces, so the count is 2.
    /// </summary>
    static int Count(string text, string part) { return text.Split(part).Length - 1; }

    [Fact]
    public void CatalogLoadsTenThenTheRestOnScrollingWithTheMissingImageMarked()
    {
        using (var app = new App())
        {
            app.Run("wait 1", "press ScreenManager ReloadScreen Catalog", "wait 3");
            Assert.Equal(10, Count(app.Show(), "ProductItem(Clone)"));
            Assert.Contains("image=product10.png", app.Show());
            Assert.Contains("offset=(0, -360)", app.Line("Content"));

            // Scrolling down to 0.5 and then 0.4 is expected to load the remaining two items. One
            // of them has an image the server copy lacks, so its slot shows the noConnection image
            // and the no-connection text.
            app.Run("press CatalogScrollView LockScrollView 0,0.5", "wait 3", "press CatalogScrollView LockScrollView 0,0.4", "wait 1");
            string show = app.Show();
            Assert.Equal(12, Count(show, "ProductItem(Clone)"));
            Assert.Contains("Text  text=\"Product 11\"", show);
            Assert.Contains("Dynamic Image  image=noConnection", show);
            Assert.Contains("Text  text=\"No internet Connection\"", show);
        }
    }

    [Fact]
    public void PullPastTheTopReloadsTheShownItemsOnce()
    {
        using (var app = new App())
        {
            // The brand's catalog holds three items, and each is expected to be started once.
            app.Run("wait 1", "press ScreenManager ReloadScreen Brands", "wait 3", "press ProductItem(Clone) ButtonClick", "wait 3");
            Assert.Equal(3, Count(app.Show(), "ProductItem(Clone)"));
            // Resting at 0.95, short of the top, must not reload anything.
            app.Run("press CatalogScrollView LockScrollView 0,0.95", "wait 2");
            Assert.Equal(3, Count(app.Show(), "download_start"));
            // Passing 1.01 and returning to 1 is not far enough past the top, so the count stays
            // at 3.
            app.Run("press CatalogScrollView LockScrollView 0,0.95", "press CatalogScrollView LockScrollView 0,1.01", "press CatalogScrollView LockScrollView 0,1", "wait 2");
            Assert.Equal(3, Count(app.Show(), "download_start"));
            // Going to 1.05 and back to 1 reloads once: each of the three items starts again, so 3
            // + 3 = 6 in total.
            app.Run("press CatalogScrollView LockScrollView 0,1.05", "press CatalogScrollView LockScrollView 0,1", "wait 2");
            Assert.Equal(6, Count(app.Show(), "download_start"));
        }
    }

    [Fact]
    public void BrandOpensItsCatalogAndAnItemOpensItsProductPage()
    {
        using (var app = new App())
        {
            app.Run("wait 1", "press ScreenManager ReloadScreen Brands", "wait 3");
            Assert.Contains("Text  text=\"Brand 2\"", app.Show());
            app.Run("press ProductItem(Clone) ButtonClick", "wait 3");
            Assert.Equal(LRCommon.LR_STATES.CATALOG, LRCommon.LR_CURRENT_STATE);
            Assert.Contains("Text  text=\"Brand 1 product 3\"", app.Show());
            app.Run("press ProductItem(Clone) ButtonClick", "wait 0.1");
            Assert.Equal(LRCommon.LR_STATES.PRODUCT, LRCommon.LR_CURRENT_STATE);
            // The product page keeps the pressed item's id, 201, in LR_CURRENT_SCENE_ID.
            Assert.Equal("201", LRCommon.LR_CURRENT_SCENE_ID);
            Assert.Equal("MessageLabel  text=\"Product\" alpha=1", app.Line("MessageLabel"));
        }
    }

    [Fact]
    public void BackFromTheProductPageRetriesTheImagesNotLoaded()
    {
        using (var app = new App())
        {
            app.Run("wait 1", "press ScreenManager ReloadScreen Catalog", "wait 3", "press CatalogScrollView LockScrollView 0,0.5", "wait 3");
            Assert.Contains("image=noConnection", app.Show());
            // A copy placed under the missing name lets the retry after Back succeed.
            File.Copy(Path.Combine(app.ServerData, "images/product1.png"), Path.Combine(app.ServerData, "images/missing.png"));
            // Opening a product and going Back is expected to return to the catalog and retry the
            // image that failed, which is now found.
            app.Run("press ProductItem(Clone) ButtonClick", "wait 0.1", "press ScreenManager Back", "wait 3");
            Assert.Equal(LRCommon.LR_STATES.CATALOG, LRCommon.LR_CURRENT_STATE);
            Assert.DoesNotContain("image=noConnection", app.Show());
            Assert.Contains("Text  text=\"Product 12\"", app.Show());
        }
    }

    /// <summary>
    /// Opens the catalog and presses its first item. The inquiry and purchase tests that use it
    /// expect that item to be product 101, as their recorded paths show.
    /// </summary>
    static void OpenProduct(App app)
    {
        app.Run("wait 1", "press ScreenManager ReloadScreen Catalog", "wait 3", "press ProductItem(Clone) ButtonClick", "wait 0.1");
    }

    [Fact]
    public void ValidInquiryIsSentAndThePhoneSaved()
    {
        using (var app = new App())
        {
            OpenProduct(app);
            // The form box must be open before the phone number and message are set.
            app.Run("press InquireProduct PrepareInquireRequest");
            Assert.NotNull(app.Line("InquireBox"));
            app.Run("press InquireProduct SetPhoneNumber 0712345678", "press InquireProduct SetMessage Is it in stock?", "press InquireProduct SendInquireRequest", "wait 0.2");
            // The path carries the product id 101, a title, the phone, the message and two zeros.
            // The spaces and question mark appear as typed because ServerStandIn unescapes the
            // path before logging it.
            Assert.Equal(new[] { "/message/101/SybeTec Product Inquire/0712345678/Is it in stock?/0/0" }, app.Recorded);
            Assert.Null(app.Line("InquireBox"));
            Assert.Contains("Inquire is succesfully sent", app.Line("SuccessText"));
            app.Run("press InquireProduct CloseSuccessMessage", "press InquireProduct PrepareInquireRequest");
            Assert.Null(app.Line("InquireSuccessBox"));
            // After a successful send, reopening the form shows the phone number kept from that
            // send.
            Assert.Equal("PhoneInput  field=\"0712345678\"", app.Line("PhoneInput"));
        }
    }

    /// <summary>
    /// Each row breaks one rule: an empty message, a nine-digit phone, or a phone containing a
    /// letter. The valid case is ten digits plus a message, as in the test above.
    /// </summary>
    [Theory]
    [InlineData("0712345678", "")]
    [InlineData("071234567", "Is it in stock")]
    [InlineData("07123456x8", "Is it in stock")]
    public void InvalidInquiryShowsTheErrorAndSendsNothing(string phone, string message)
    {
        using (var app = new App())
        {
            OpenProduct(app);
            app.Run("press InquireProduct PrepareInquireRequest", "press InquireProduct SetPhoneNumber " + phone, "press InquireProduct SetMessage " + message,
                "press InquireProduct SendInquireRequest", "wait 0.2");
            Assert.Empty(app.Recorded);
            Assert.Contains("Data you enterd are not valid", app.Line("SuccessText"));
            app.Run("press InquireProduct PrepareInquireRequest");
            // After a refused send, reopening the form shows an empty phone field, unlike after a
            // success.
            Assert.Equal("PhoneInput  field=\"\"", app.Line("PhoneInput"));
        }
    }

    [Fact]
    public void InquiryWithTheServerDownShowsTheSorryText()
    {
        using (var app = new App())
        {
            OpenProduct(app);
            // With the server stopped, the send fails at the connection and shows the sorry text
            // instead of the invalid-data text.
            app.StopServer();
            app.Run("press InquireProduct PrepareInquireRequest", "press InquireProduct SetPhoneNumber 0712345678", "press InquireProduct SetMessage Hello",
                "press InquireProduct SendInquireRequest", "wait 0.2");
            Assert.Contains("Sorry! An error occured", app.Line("SuccessText"));
        }
    }

    [Fact]
    public void PurchaseSendsTheProductAndLocation()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        using (var app = new App(location: "7.5,80.25"))
        {
            OpenProduct(app);
            // A device whose locale writes 7,5.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            app.Run("press ScriptHolder TriggerOnPurchaseButtonPressed", "wait 0.2");
            // The culture is restored right after the press, so the asserts and later tests run
            // under the old one. The path must still write 80.25 and 7.5 with dots, longitude
            // first.
            CultureInfo.CurrentCulture = culture;
            Assert.Equal(new[] { "/purchase/101/80.25/7.5/Android" }, app.Recorded);
        }
    }
}
