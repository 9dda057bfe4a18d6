/*
 * Builds the game's levels in code, the way their scene files would. Scenes.Register gives each
 * Navigation.LEVEL value a builder under its int value and name. Build lays out the objects every
 * level shares (camera, event system, localization, sound, fading, navigation, popups, settings)
 * before the level's own objects. World.Start resets the host's services, seeds players, friends,
 * a gift and a granted permission, and starts the house-ad server. It then registers the scenes,
 * loads GAMEPLAY and steps once. OnStart holds back a call until Start, so the call runs after the
 * builder has created the whole level.
 */
using System;
using System.Linq;
using com.ralvetro.services.AdManager;
using com.ralvetro.services.PushNotificationService;
using Facebook.Unity;
using HouseAdServerStub;
using UnityApp.HouseAd;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Plays the part of a scene's inspector wiring: calls what the scene would call when it starts.
public class OnStart : MonoBehaviour
{
    /// <summary>
    /// Must be assigned right after AddComponent, before the object's Start runs, because Start
    /// calls it without a check.
    /// </summary>
    public Action action;
    /// <summary>
    /// Unity calls Start after the builder has returned, not inside AddComponent, so the action
    /// sees every object the level creates.
    /// </summary>
    void Start() => action();
}

// The host's scenes: each level of Navigation.LEVEL built from the game's components as its scene file would be.
public static class Scenes
{
    /// <summary>
    /// Each value's int is the index it is registered under and its ToString is the name.
    /// World.Start then loads GAMEPLAY by that int.
    /// </summary>
    public static void Register()
    {
        // A foreach variable is fresh on each pass, so each lambda builds its own level rather
        // than the last one.
        foreach (Navigation.LEVEL level in Enum.GetValues(typeof(Navigation.LEVEL)))
            EngineHost.RegisterScene((int)level, level.ToString(), () => Build(level));
    }

    static void Build(Navigation.LEVEL level)
    {
        // Common runs first, so every level has the shared singletons before its own objects; a
        // level without a case below gets only these.
        Common();
        switch (level)
        {
            case Navigation.LEVEL.GAMEPLAY: Gameplay(); break;
            // Each key becomes a child object of that name under Stats, holding a UILocalization
            // and a Text.
            case Navigation.LEVEL.STAT: Labels(Go("Stats"), "stats", "game_played", "total_score", "time_spent"); break;
            case Navigation.LEVEL.LANGUAGE: Language(); break;
            case Navigation.LEVEL.MORE_GAMES: MoreGames(); break;
            case Navigation.LEVEL.PURCHASE: Purchase(); break;
            // The wheel gets its RotateFortuneWheel with no fields set.
            case Navigation.LEVEL.FORTUNE_WHEEL: Go("Wheel").AddComponent<RotateFortuneWheel>(); break;
        }
    }

    // ---- building blocks ----

    public static GameObject Go(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // worldPositionStays false keeps the child's local position, rotation and scale as created
        // instead of adjusting them to the parent's world transform.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        // Components added after this to an inactive object get their Awake only when it is
        // activated. An inactive object is also skipped by GameObject.Find, so Program.Click can't
        // press it.
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// The component is added after SetActive, so with active false its Awake waits until the
    /// object is shown.
    /// </summary>
    static T Add<T>(string name, GameObject parent, bool active = true) where T : Component => Go(name, parent, active).AddComponent<T>();

    static Text Label(string name, GameObject parent) => Add<Text>(name, parent);

    static void Labels(GameObject parent, params string[] keys)
    {
        // The Text is added after the UILocalization, on the same object named after the key.
        foreach (string key in keys) Add<UILocalization>(key, parent).gameObject.AddComponent<Text>();
    }

    static GameObject Button(string name, GameObject parent, params UnityAction[] onClick)
    {
        // The Image gives the button a graphic, and the Button is added to the same object.
        Button button = Add<Image>(name, parent).gameObject.AddComponent<Button>();
        // Listeners run in the order given, so Button("SoundButton", ...) plays the click sound
        // before toggling sound.
        foreach (UnityAction action in onClick) button.onClick.AddListener(action);
        return button.gameObject;
    }

    /// <summary>
    /// A 128 × 128 texture named after the art, so the sprite can be told apart. Its pivot
    /// Vector2.zero is the bottom-left corner.
    /// </summary>
    static Sprite Art(string name) => Sprite.Create(new Texture2D(128, 128) { name = name }, new Rect(0, 0, 128, 128), Vector2.zero);

    /// <summary>
    /// Writes a field by its name through EngineHost.Set. It is used below wherever the builder
    /// assigns fields by name instead of through a member access.
    /// </summary>
    static void Set(object target, string field, object value) => EngineHost.Set(target, field, value);

    // ---- every level ----

    static void Common()
    {
        // The MainCamera tag is what Camera.main looks up.
        Go("Main Camera").AddComponent<Camera>().tag = "MainCamera";
        Go("EventSystem").AddComponent<EventSystem>();
        Go("Localize").AddComponent<Localize>();
        Go("Manage").AddComponent<Manage>();
        SoundManager sound = Add<SoundManager>("SoundManager", null);
        sound.audioSource = sound.gameObject.AddComponent<AudioSource>();
        sound.button = new AudioClip { name = "button" };
        sound.notEnoughRuby = new AudioClip { name = "notEnoughRuby" };
        // A 1 × 1 texture is enough for Fading to have a texture to draw.
        Go("Fading").AddComponent<Fading>().fadeOutTexture = new Texture2D(1, 1);

        Navigation navigation = Add<Navigation>("Navigation", null);
        navigation.loadingPanel = Add<Image>("LoadingPanel", navigation.gameObject);
        PopUps();

        Settings settings = Add<Settings>("Settings", null);
        // The settings panel starts inactive, while the popup below is active.
        settings.settingPanel = Add<Image>("SettingsPanel", settings.gameObject, false).gameObject;
        settings.settingPopup = Go("SettingsPopUp", settings.gameObject);
        settings.settingPopup.transform.localPosition = new Vector3(-800, 0, 0);
        Labels(settings.settingPopup, "settings");
        Button("SoundButton", settings.settingPopup, () => Notification.Instance.ButtonSound(), () => Notification.Instance.ToggleSound());
        Button("LanguageButton", settings.settingPopup, () => Navigation.Instance.LoadLevel(Navigation.LEVEL.LANGUAGE));
        Button("MoreGamesButton", settings.settingPopup, () => Navigation.Instance.LoadLevel(Navigation.LEVEL.MORE_GAMES));
        Button("LikeButton", settings.settingPopup, () => FBActionHandler.Instance.FBLike());
        // ToggleSettings takes a callback; this button passes one that does nothing.
        Button("SettingsButton", null, () => Settings.Instance.ToggleSettings(on => { }));
        Button("BackButton", null, () => Navigation.Instance.Back());
    }

    static void PopUps()
    {
        Notification n = Add<Notification>("Notification", null);
        // The whole canvas starts inactive. Program.Screen reads only active objects, so no popup
        // text shows until something activates it.
        n.canvas = Go("NotificationCanvas", n.gameObject, false);
        n.canvas.AddComponent<Canvas>();
        n.canvas.AddComponent<GraphicRaycaster>();
        n.NotificationPanel = Add<Image>("Panel", n.canvas);
        // Color.clear makes the panel fully transparent.
        n.NotificationPanel.color = Color.clear;
        n.UIParentPopUp = Go("PopUp", n.canvas);
        // The popup starts at zero scale, so it takes no space until scaled up.
        n.UIParentPopUp.transform.localScale = Vector3.zero;
        n.UIPopUpTitle = Label("Title", n.UIParentPopUp);
        n.UIPopUpDescription = Label("Description", n.UIParentPopUp);
        n.UIRateImage = Add<Image>("RateIcon", n.UIParentPopUp, false).gameObject;
        n.UIRevivalImage = Add<Image>("RevivalIcon", n.UIParentPopUp, false).gameObject;
        n.UICoinRevivalImage = Add<Image>("CoinRevivalIcon", n.UIParentPopUp, false).gameObject;
        n.UISuccessImage = Add<Image>("SuccessIcon", n.UIParentPopUp, false).gameObject;
        n.UIErrorImage = Add<Image>("ErrorIcon", n.UIParentPopUp, false).gameObject;
        n.UIPAUSEImage = Add<Image>("PauseIcon", n.UIParentPopUp, false).gameObject;
        n.UIWowImage = Add<Image>("WowIcon", n.UIParentPopUp, false).gameObject;
        // actions[i] pairs with names[i], so both arrays must keep the same length and order. For
        // example, index 4, PopUpMenu, calls Submit(true), and index 1, PopUpNo, calls ClosePopUp.
        UnityAction[] actions = {
            () => n.Submit(), () => n.ClosePopUp(), () => n.Submit(), () => n.Submit(), () => n.Submit(true), () => n.ToggleSound()
        };
        string[] names = { "PopUpYes", "PopUpNo", "PopUpOk", "PopUpShare", "PopUpMenu", "PopUpSound" };
        // Every popup button plays ButtonSound before its own action.
        n.buttons = names.Select((name, i) => Button(name, n.UIParentPopUp, n.ButtonSound, actions[i])).ToArray();
        // buttonTexts[i] is the "Text" child of buttons[i].
        n.buttonTexts = n.buttons.Select(b => Label("Text", b)).ToArray();
        // Index 5 is PopUpSound in the names array, so reordering names changes which image this
        // is.
        n.UISound = n.buttons[5].GetComponent<Image>();
        n.UIParentProgressBar = Go("ProgressBar", n.canvas, false);
        n.UIProgressBarLoading = Go("Loading", n.UIParentProgressBar);
        // The progress bar uses the same Image as the notification panel, not a second one.
        n.UIProgressBarPanel = n.NotificationPanel;
    }

    // ---- GAMEPLAY ----

    static void Gameplay()
    {
        GameObject menu = Go("Menu");
        Labels(menu, "tap", "best_score");
        Add<TextMeshLocalization>("game_over", menu).isNewLineInstadeOfSpace = true;
        // Find looks up the "game_over" child just added under menu; its TextMesh gets a
        // MeshRenderer so it can draw.
        menu.transform.Find("game_over").gameObject.AddComponent<TextMesh>().gameObject.AddComponent<MeshRenderer>();
        Button("StatsButton", menu, () => Navigation.Instance.LoadLevel(Navigation.LEVEL.STAT));
        Button("StoreButton", menu, () => Navigation.Instance.LoadLevel(Navigation.LEVEL.PURCHASE));
        Button("WheelButton", menu, () => Navigation.Instance.LoadLevel(Navigation.LEVEL.FORTUNE_WHEEL));
        // ScoreManager's Awake runs here and reads the saved high score at once.
        Go("ScoreManager").AddComponent<ScoreManager>();
        ContextMenu context = Add<ContextMenu>("ContextMenu", null);
        context.rubyInfo = Add<Animator>("RubyInfo", context.gameObject).gameObject;

        Facebook();
        Go("NativeActivity").AddComponent<NativeActivity>();
        GameObject houseAd = Go("HouseAd");
        // The permission check runs when Start calls the action, not while building. It uses the
        // WRITE_EXTERNAL_STORAGE grant made in World.Seed.
        houseAd.AddComponent<OnStart>().action = () => HouseAd.Initialize(houseAd, NativeActivity.IsPermitted(AndroidPermission.WRITE_EXTERNAL_STORAGE));
        FeaturedAd();
        Ads();
        Push();

        BonusScoreHandler bonus = Add<BonusScoreHandler>("BonusScore", null);
        // The pooled bonus effect is a prefab object with a PoolObject and an Image for the
        // sprites below.
        bonus.bonusScorePrefab = EngineHost.Prefab(Go("BonusScoreEffect")).AddComponent<PoolObject>();
        bonus.bonusScorePrefab.image = bonus.bonusScorePrefab.gameObject.AddComponent<Image>();
        // Four sprites, bonus1 to bonus4, for BonusScoreHandler to pick from.
        bonus.bonusSprites = new[] { Art("bonus1"), Art("bonus2"), Art("bonus3"), Art("bonus4") };

        // The left side is evaluated first, so the root "Character" exists and is active when Find
        // looks for it; Model then becomes its child.
        Add<CharacterRotation>("Character", null).characterTransform = Go("Model", GameObject.Find("Character")).transform;
        Go("Saw").AddComponent<SimpleRotation>();
        GameObject edges = Go("Edges");
        foreach (AllignScreenEdge.ScreenEdge edge in Enum.GetValues(typeof(AllignScreenEdge.ScreenEdge)))
        {
            // One child per ScreenEdge value, named after the value plus "Edge".
            AllignScreenEdge e = Add<AllignScreenEdge>(edge + "Edge", edges);
            e.se = edge;
            // Every edge object gets the "Edge" tag.
            e.tag = "Edge";
        }
        Go("Sawdust").AddComponent<ParticleSystem>().gameObject.AddComponent<ParticleEffect>();
        Go("FPS").AddComponent<FPSHandler>();
        Go("Music").AddComponent<DontDestroy>();
        Go("Pool").AddComponent<ObjectPool>();
        Go("Background").AddComponent<SpriteRenderer>();
    }

    static void Facebook()
    {
        FBActionHandler fb = Add<FBActionHandler>("FBCanvas", null);
        fb.gameObject.AddComponent<FBEventReceiver>();
        // The lambda reads fb.fbButton only when clicked, after the assignment has finished, so it
        // isn't null then.
        fb.fbButton = Button("FBButton", fb.gameObject, () => fb.ToggleFBBar(fb.fbButton.transform));
        Go("Open", fb.fbButton);
        // Open starts shown and Close hidden under the FB button.
        Go("Close", fb.fbButton, false);
        fb.backDrop = Add<Image>("BackDrop", fb.gameObject, false).gameObject;
        fb.friendListScrollRect = Add<ScrollRect>("FriendList", fb.gameObject);
        fb.friendList = fb.friendListScrollRect.gameObject;
        ((RectTransform)fb.friendList.transform).anchoredPosition = new Vector2(1000, 0);
        fb.FBScrollViewList = Go("Rows", fb.friendList);
        fb.connect = Button("Connect", fb.gameObject, fb.FBLogin);
        fb.connectText = Add<UILocalization>("connect", fb.connect).gameObject.AddComponent<Text>();
        fb.profileBar = Art("profileBar");
        fb.userProfileBar = Art("userProfileBar");

        // The row is built as a root object, then handed to EngineHost.Prefab as the template for
        // friend rows.
        GameObject row = Go("FBRow");
        DataFB data = row.AddComponent<DataFB>();
        Add<Image>("Bar", row);
        data.rank = Label("Rank", row);
        data.userPic = Add<Image>("Picture", row);
        data.userName = Label("Name", row);
        data.scoreText = Label("Score", row);
        data.challengeButton = Button("Challenge", row, data.ChallengeThisUser);
        Button("Gift", row, data.SendGiftToThisUser);
        data.inviteButton = Button("Invite", row, data.SendInvites);
        data.logoutButton = Button("Logout", row, data.Logout);
        // Invite and Logout start hidden in the template row.
        data.inviteButton.SetActive(false);
        data.logoutButton.SetActive(false);
        fb.FBScrollRow = EngineHost.Prefab(row);

        GiftNotification gifts = Add<GiftNotification>("Gifts", fb.gameObject);
        // GiftPopup is created inactive, so its Awake waits until a copy is shown.
        GiftPopup popup = Go("GiftPopup", null, false).AddComponent<GiftPopup>();
        popup.userName = Label("UserName", popup.gameObject);
        popup.userPic = Add<Image>("UserPic", popup.gameObject);
        popup.giftStar = Label("GiftStar", popup.gameObject);
        Button("CloseGift", popup.gameObject, popup.DeleteSelf);
        gifts.GiftPopup = EngineHost.Prefab(popup.gameObject);

        // FightPopup is inactive too; its Awake is deferred the same way.
        FightPopup fight = Add<FightPopup>("FightPopup", fb.gameObject, false);
        fight.rank1Icon = Add<Image>("Rank1Icon", fight.gameObject);
        fight.rank1Name = Label("Rank1Name", fight.gameObject);
        fight.rank1Score = Label("Rank1Score", fight.gameObject);
        fight.rank2Icon = Add<Image>("Rank2Icon", fight.gameObject);
        fight.rank2Name = Label("Rank2Name", fight.gameObject);
        fight.rank2Score = Label("Rank2Score", fight.gameObject);
    }

    static void FeaturedAd()
    {
        FeaturedAdUi ui = Add<FeaturedAdUi>("FeaturedAd", null);
        GameObject parent = Go("FeaturedAdParent", ui.gameObject);
        Set(ui, "parent", parent);
        Set(ui, "overlay", Add<Image>("Overlay", parent));
        RawImage image = Add<RawImage>("FeaturedImage", parent);
        image.gameObject.AddComponent<Button>().onClick.AddListener(ui.OnClickAdImage);
        Set(ui, "featuredAd", image);
        Image close = Add<Image>("CloseFeatured", parent);
        // Close is passed as a static method, so it needs no FeaturedAdUi reference.
        close.gameObject.AddComponent<Button>().onClick.AddListener(FeaturedAdUi.Close);
        Set(ui, "closeImage", close);
    }

    static void Ads()
    {
        GameObject ads = Go("Ads");
        ads.AddComponent<AdManager>();
        var priority = new AdPriority();
        // No network is listed for banners; interstitials and reward videos use only Applovin.
        Set(priority, "banner", new AdNetworkName[0]);
        Set(priority, "interstitial", new[] { AdNetworkName.Applovin });
        Set(priority, "rewardVideo", new[] { AdNetworkName.Applovin });
        AdPriorities priorities = ads.AddComponent<AdPriorities>();
        Set(priorities, "android", priority);
        // Android and iOS share one AdPriority object, so a change to it affects both.
        Set(priorities, "ios", priority);
        var id = new Id();
        Set(id, "android", "applovin-android-sdk-key");
        // Only the android key of the id is set.
        Set(ads.AddComponent<AppLovinAd>(), "id", id);
    }

    static void Push()
    {
        PushNotificationHandler handler = Add<PushNotificationHandler>("PushNotificationHandler", null);
        Set(handler, "oneSignalId_Android", "onesignal-android-app-id");
        Set(handler, "googleAppId", "google-project-number");
        // The name matches the one Register gives GAMEPLAY, because both come from the enum's
        // ToString.
        Set(handler, "SCENE_TO_SHOW_PN", Navigation.LEVEL.GAMEPLAY.ToString());
        Set(handler, "averageScoreThreshold", 100);
        Set(handler, "expertScoreThreshold", 300);
        PushNotification push = Add<PushNotification>("PushNotification", null);
        GameObject components = Go("Components", push.gameObject);
        Set(push, "components", components);
        // The RectTransform replaces the plain Transform of Components.
        Set(push, "componentRect", components.AddComponent<RectTransform>());
        Set(push, "UITitle", Label("PushTitle", components));
        Set(push, "UIMessage", Label("PushMessage", components));
        Set(push, "giftBox", Go("GiftBox", components));
        Button("ClosePush", components, push.HideNotification);
        GameObject background = Go("Background", push.gameObject);
        Set(push, "background", background);
        Set(push, "blackLayerRend", Add<Image>("BlackLayer", background));
        Set(push, "lightRend", Add<Image>("Light", background));
    }

    // ---- other levels ----

    static void Language()
    {
        LanguagePage page = Add<LanguagePage>("LanguagePage", null);
        // The page is its own parent object.
        page.parent = page.gameObject;
        page.languageTitle = Label("language", page.gameObject);
        page.languageTitle.gameObject.AddComponent<UILocalization>();
        page.selectedLanguageButtonSprite = Art("selected");
        page.deselectedLanguageButtonSprite = Art("deselected");
        // One button per Localize.Languages name.
        page.buttons = Enum.GetNames(typeof(Localize.Languages)).Select(name =>
        {
            GameObject button = Button(name, page.gameObject);
            // The lambda captures this iteration's button, so each button passes itself to
            // ChangeLanguage.
            button.GetComponent<Button>().onClick.AddListener(() => page.ChangeLanguage(button));
            Add<Image>("BG", button);
            return button;
        }).ToArray();
    }

    static void MoreGames()
    {
        Labels(Go("Title"), "more_games");
        GameObject holder = Go("MoreGamesHolder");
        // The item template is a prefab with a RawImage for the ad picture and a Button that calls
        // OnClick.
        MoreGameUiItem item = EngineHost.Prefab(Go("MoreGameItem")).AddComponent<MoreGameUiItem>();
        Set(item, "image", item.gameObject.AddComponent<RawImage>());
        item.gameObject.AddComponent<Button>().onClick.AddListener(item.OnClick);
        // Deferred to Start so the holder and item exist when HouseAd fills the list.
        holder.AddComponent<OnStart>().action = () => HouseAd.PrepareMoreGamesAd(holder.transform, item);
    }

    static void Purchase()
    {
        Labels(Go("Title"), "purchase");
        PurchaseManager manager = Add<PurchaseManager>("PurchaseManager", null);
        string[] names = { "Carpenter", "Lumberjack", "Builder", "Oak", "Pine", "Ebony" };
        // Items are created after the manager's Awake but before its Start, so Start finds items
        // already set.
        manager.items = names.Select((name, i) =>
        {
            ItemInfo item = Add<ItemInfo>(name, manager.gameObject);
            // Indices 0 to 2 (Carpenter, Lumberjack, Builder) are CHARACTER; 3 to 5 (Oak, Pine,
            // Ebony) are WOOD.
            item.type = i < 3 ? TYPE.CHARACTER : TYPE.WOOD;
            // storeID is the lower-case name, for example "oak". This is the value PurchaseManager
            // saves under the TYPE's name.
            item.storeID = name.ToLowerInvariant();
            item.itemImage = item.gameObject.AddComponent<Image>();
            item.gameObject.AddComponent<Button>().onClick.AddListener(item.Select);
            // i % 3 == 0 selects Carpenter and Oak, the first item of each TYPE.
            item.selectImage = Go("Selected", item.gameObject, i % 3 == 0);
            // i % 3 == 2 locks Builder and Ebony, so PurchaseManager.Select ignores them.
            item.locker = Go("Locker", item.gameObject, i % 3 == 2);
            // Characters get a mesh and woods a colour, as TYPE describes.
            if (i < 3) item.mesh = new Mesh(); else item.woodColor = new Color(0.6f, 0.4f, 0.2f);
            return item;
        }).ToArray();
    }
}

// The world around the game: the stand-ins' data and the scenes, started as the player would start the game.
public static class World
{
    public static void Reset()
    {
        // Every host service is reset before anything is seeded, so runs start from the same data.
        EngineHost.Reset();
        FacebookHost.Reset();
        AppLovinHost.Reset();
        OneSignalHost.Reset();
        AndroidDevice.Reset();
        UnityEngine.Analytics.Analytics.Reset();
        HouseAdServer.Reset();
    }

    // A signed-in player on the device, friends who play (with and without a score), one who doesn't,
    // and a gift waiting for the player.
    public static void Seed()
    {
        FacebookHost.AddUser("p1", "Player", true, 120);
        FacebookHost.AddUser("f1", "Anna", true, 300);
        FacebookHost.AddUser("f2", "Ben", true, 80);
        FacebookHost.AddUser("f3", "Cara");
        FacebookHost.AddUser("f4", "Dan", false);
        FacebookHost.MakeFriends("p1", "f1", "f2", "f3", "f4");
        FacebookHost.DeviceUser = "p1";
        FacebookHost.AddRequest("f1", "p1", "gift");
        // This matches "android.permission." + WRITE_EXTERNAL_STORAGE, the name NativeActivity
        // builds for the check in Gameplay.
        AndroidDevice.Granted.Add("android.permission.WRITE_EXTERNAL_STORAGE");
    }

    public static void Start()
    {
        // Reset comes before Seed; the other order would wipe the seeded players.
        Reset();
        Seed();
        // The server starts before the scenes are registered and loaded, so it is already running
        // when GAMEPLAY's HouseAd starts.
        HouseAdServer.Start(HouseAdSettings.GetInstance().GetJsonRequestUrl());
        Scenes.Register();
        // Scenes must be registered before this load, which asks for GAMEPLAY by its int.
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync((int)Navigation.LEVEL.GAMEPLAY);
        EngineHost.Step();
    }
}
